using System.Net.Sockets;

namespace Assets.Code.Libaries.NORTERIXUnity.Net
{
    /// <summary>
    /// Accepts the connections waiting on a server's listening socket.
    /// </summary>
    public class ConnectionManager
    {
        private readonly aServer _server;

        public ConnectionManager(aServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Returns at once when nobody is waiting. Each accepted socket becomes a client of the
        /// server; GetFreeServerClient initializes it.
        /// </summary>
        public void AcceptConnections(Socket listener)
        {
            while (listener.Poll(0, SelectMode.SelectRead))
            {
                Socket connection = listener.Accept();
                _server.AddClient(_server.GetFreeServerClient(connection));
            }
        }
    }
}
