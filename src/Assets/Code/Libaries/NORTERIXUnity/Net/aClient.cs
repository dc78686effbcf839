using System.Net.Sockets;

namespace Assets.Code.Libaries.NORTERIXUnity.Net
{
    /// <summary>
    /// A connection the server accepted.
    /// </summary>
    public abstract class aClient
    {
        public aServer Server;

        public abstract void Initialize(Socket newConnection);
    }
}
