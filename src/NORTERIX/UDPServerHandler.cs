/*
 * Queues outgoing packets, packs them into datagrams and sends each datagram to every registered
 * endpoint, and runs incoming packets on a background thread started by the constructor.
 * SendPacket only queues, and nothing is sent until FlushOutPackets drains the queue. The receive
 * thread splits each datagram into TIn packets and executes them with the sender's endpoint until
 * Close. The point list and the out queue have separate locks, so any thread may change either
 * one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace NORTERIX
{
    /// <summary>
    /// UDP socket of a server. Queued TOut packets are packed into datagrams of at most
    /// MaxDatagram bytes and sent to every point. A background thread receives datagrams, splits
    /// them into TIn packets and executes each with the sender's endpoint, through TIn's
    /// Execute(IPEndPoint) when it has one, which ties the endpoint to its client.
    /// </summary>
    public class UDPServerHandler<TOut, TIn> where TOut : DatagramPacket where TIn : DatagramPacket, new()
    {
        /// <summary>
        /// A packet is never split across datagrams, so this limit bounds a batch only when each
        /// packet's Size is at most 1200.
        /// </summary>
        private const int MaxDatagram = 1200;

        /// <summary>
        /// Looked up once per TIn type. It is null when TIn has no public Execute(IPEndPoint), and
        /// then the parameterless Execute runs instead.
        /// </summary>
        private static readonly MethodInfo _executeFrom = typeof(TIn).GetMethod("Execute", new Type[] { typeof(IPEndPoint) });

        private readonly UdpClient _udp;
        private readonly List<IPEndPoint> _points = new List<IPEndPoint>();
        private readonly List<TOut> _outPackets = new List<TOut>();
        private volatile bool _closed;

        public UDPServerHandler(ushort port)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            Thread receiveThread = new Thread(Receive);
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        public void AddPoint(IPEndPoint ep)
        {
            lock (_points)
            {
                _points.Add(ep);
            }
        }

        public void RemovePoint(IPEndPoint ep)
        {
            lock (_points)
            {
                _points.Remove(ep);
            }
        }

        public void SendPacket(TOut packet)
        {
            lock (_outPackets)
            {
                _outPackets.Add(packet);
            }
        }

        public void FlushOutPackets()
        {
            TOut[] packets;
            lock (_outPackets)
            {
                // Copying and clearing under the lock lets other threads keep queuing while this
                // batch is serialized and sent.
                packets = _outPackets.ToArray();
                _outPackets.Clear();
            }

            ByteStream stream = new ByteStream();
            foreach (TOut packet in packets)
            {
                // Example: with 1000 bytes written, a 300-byte packet would make 1300, so the 1000
                // bytes go out first and the packet starts a new datagram.
                if (stream.Length + packet.Size > MaxDatagram)
                {
                    SendToPoints(stream);
                    stream = new ByteStream();
                }
                packet.Serialize(stream);
            }
            if (stream.Length > 0)
            {
                SendToPoints(stream);
            }
        }

        /// <summary>
        /// Closes the socket, which ends the receive thread.
        /// </summary>
        public void Close()
        {
            _closed = true;
            _udp.Close();
        }

        private void SendToPoints(ByteStream stream)
        {
            byte[] datagram = stream.ToArray();
            // Sends happen under the lock, so AddPoint and RemovePoint wait until the datagram has
            // gone to every point.
            lock (_points)
            {
                foreach (IPEndPoint point in _points)
                {
                    _udp.Send(datagram, datagram.Length, point);
                }
            }
        }

        private void Receive()
        {
            while (!_closed)
            {
                IPEndPoint sender = null;
                byte[] datagram;
                try
                {
                    datagram = _udp.Receive(ref sender);
                }
                catch (SocketException)
                {
                    // A failed receive is skipped. The loop ends only when _closed is set or the
                    // socket is disposed.
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    ByteStream stream = new ByteStream(datagram, 0, datagram.Length);
                    // A new TIn is made for each packet. Reading stops when fewer than Size bytes
                    // remain, and those bytes are dropped.
                    for (TIn packet = new TIn(); stream.Remaining >= packet.Size; packet = new TIn())
                    {
                        packet.Deserialize(stream);
                        if (_executeFrom != null)
                        {
                            _executeFrom.Invoke(packet, new object[] { sender });
                        }
                        else
                        {
                            packet.Execute();
                        }
                    }
                }
                catch (Exception e)
                {
                    // A throwing packet drops the rest of its datagram, but the thread keeps
                    // receiving.
                    Debug.LogException(e);
                }
            }
        }
    }
}
