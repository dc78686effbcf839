using System.Net;
using System.Net.Sockets;

namespace NORTERIX
{
    /// <summary>
    /// UDP socket of a client, connected to the server's game port. On creation it sends one
    /// authentication datagram: a flag byte with bit 0 set, the client id as a long, zero padding
    /// up to the size of a TOut. ReadAndExecute splits what has arrived into TIn packets and
    /// executes them.
    /// </summary>
    public class UDPClientHandler<TIn, TOut> where TIn : DatagramPacket, new() where TOut : DatagramPacket, new()
    {
        private readonly UdpClient _udp;

        public UDPClientHandler(IPAddress address, ushort port, ulong clientId)
        {
            _udp = new UdpClient(address.AddressFamily);
            _udp.Connect(address, port);

            ByteStream authentication = new ByteStream();
            authentication.AddFlag(true);
            authentication.AddLong((long)clientId);
            int size = new TOut().Size;
            while (authentication.Length < size)
            {
                authentication.AddByte(0);
            }
            Send(authentication);
        }

        public void Send(TOut packet)
        {
            ByteStream stream = new ByteStream();
            packet.Serialize(stream);
            Send(stream);
        }

        public void ReadAndExecute()
        {
            while (_udp.Available > 0)
            {
                IPEndPoint sender = null;
                byte[] datagram = _udp.Receive(ref sender);
                ByteStream stream = new ByteStream(datagram, 0, datagram.Length);
                for (TIn packet = new TIn(); stream.Remaining >= packet.Size; packet = new TIn())
                {
                    packet.Deserialize(stream);
                    packet.Execute();
                }
            }
        }

        public void Dispose()
        {
            _udp.Close();
        }

        private void Send(ByteStream stream)
        {
            byte[] datagram = stream.ToArray();
            _udp.Send(datagram, datagram.Length);
        }
    }
}
