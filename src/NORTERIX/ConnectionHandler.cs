using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net.Sockets;

namespace NORTERIX
{
    /// <summary>
    /// One TCP connection. Each packet is framed as a 4-byte big-endian length, then its opcode byte
    /// and body. Reading never blocks; packets are queued by SendPacket and written by
    /// FlushOutPackets. The socket is closed when the peer closes its end.
    /// </summary>
    public class ConnectionHandler
    {
        public Socket Socket;

        private readonly PacketExecutor _executor;
        private readonly List<ArraySegment<byte>> _outPackets = new List<ArraySegment<byte>>();
        private byte[] _in = new byte[8192];
        private int _start;
        private int _end;

        public ConnectionHandler(Socket socket, PacketExecutor executor)
        {
            Socket = socket;
            Socket.Blocking = true;
            _executor = executor;
        }

        public bool IsAlive()
        {
            return Socket.Connected;
        }

        /// <summary>
        /// Receives what has arrived and executes every complete packet in it.
        /// </summary>
        public void ReadAndExecute()
        {
            if (!Socket.Connected)
            {
                return;
            }

            if (Socket.Poll(0, SelectMode.SelectRead))
            {
                if (_start > 0)
                {
                    Buffer.BlockCopy(_in, _start, _in, 0, _end - _start);
                    _end -= _start;
                    _start = 0;
                }
                if (_end == _in.Length)
                {
                    Array.Resize(ref _in, _in.Length * 2);
                }

                int read = Socket.Receive(_in, _end, _in.Length - _end, SocketFlags.None);
                if (read == 0)
                {
                    lock (_outPackets)
                    {
                        Socket.Close();
                    }
                    return;
                }
                _end += read;
            }

            while (_end - _start >= 4)
            {
                int length = BinaryPrimitives.ReadInt32BigEndian(_in.AsSpan(_start));
                if (_end - _start - 4 < length)
                {
                    return;
                }

                ByteStream stream = new ByteStream(_in, _start + 4, length);
                _start += 4 + length;

                BasePacket packet = PacketManager.PacketForOpcode(stream.GetUnsignedByte());
                packet.Deserialize(stream);
                _executor.ExecutePacket(packet);
            }
        }

        public void SendPacket(BasePacket packet)
        {
            ByteStream stream = new ByteStream();
            stream.AddInt(0);
            stream.AddByte(packet.OpCode);
            packet.Serialize(stream);

            byte[] frame = stream.ToArray();
            BinaryPrimitives.WriteInt32BigEndian(frame, frame.Length - 4);

            lock (_outPackets)
            {
                _outPackets.Add(new ArraySegment<byte>(frame));
            }
        }

        /// <summary>
        /// Writes every queued packet; the queue is dropped once the socket is closed.
        /// </summary>
        public void FlushOutPackets()
        {
            lock (_outPackets)
            {
                if (_outPackets.Count > 0 && Socket.Connected)
                {
                    Socket.Send(_outPackets);
                }
                _outPackets.Clear();
            }
        }
    }
}
