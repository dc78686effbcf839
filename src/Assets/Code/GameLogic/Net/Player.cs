/*
 * Runs the client's connection to a game server. Connect starts the TCP connect on a worker
 * thread, and the _timeout coroutine polls every 0.1 seconds until the connection appears. It then
 * fires OnConnect and starts the IO thread. If the connection never appears, it fires
 * OnFailedToConnect. On the IO thread, Tick reads and executes TCP and UDP packets and sends
 * pings. When the socket drops, the cleanup is handed to the main thread. PlayerPacketExecutor
 * passes each incoming packet to its own Execute method.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Code.GameLogic.Net.Packets;
using System;
using Assets.Code.Generic;
using NORTERIX;
using Assets.Code.GameLogic.UI.Dialogues;
using UnityEngine.SceneManagement;
using System.Threading;
using System.Net.Sockets;
using System.Net;

namespace Assets.Code.GameLogic.Net
{
    public class Player : Monosingleton<Player>
    {
        
        /// <summary>
        /// Assigned on the Connect worker thread and read by the _timeout coroutine, by Tick on the
        /// IO thread, and by OnDestroy.
        /// </summary>
        System.Net.Sockets.Socket tcpSocket;
        public event Action OnConnect;
        public event Action OnFailedToConnect;

        public ConnectionHandler ServerConnection;
        public UDPClientHandler<ThingUpdatePacket, ClientPlayStateUDP> UDPServerConnection;

        float _lastDebug;
        float dt;
        float updateRate = 1f;
        
        public int ServerInBytes;

        /// <summary>
        /// Indexed by opcode (0 to 255). Update fills it outside play mode with the name of each
        /// TCP packet type.
        /// </summary>
        public string[] opcodes = new string[256];
        private string _address;
        System.Random _random = new System.Random();
        private Dialogue _currentConnectionDialogue;

        public Dialogue CurrentConnectionDialogue
        {
            get { return _currentConnectionDialogue; }
            // Any previous dialogue's GameObject is destroyed before the new value is stored.
            // Assigning null also removes the current dialogue.
            set
            {
                if (_currentConnectionDialogue != null)
                {
                    Destroy(_currentConnectionDialogue.gameObject);
                }
                _currentConnectionDialogue = value;
            }
        }

        public long LOGIN_MS { get; set; }
        public long Ping { get; set; }

        public static void Connect(string address, UInt16 tcpPort)
        {
            Create();

            PacketManager._packetsWereLoaded = false;
            // The address is kept only in play mode. An editor-time call still connects but does
            // not store it.
            if (Application.isPlaying)
            {
                _instance._address = address;
            }
            try
            {
                // The socket connect runs on a worker thread so the main thread never blocks on
                // it; _timeout polls for the result, so a refused connect ends as a timeout.
                Thread t = new Thread(
                    () =>
                    {
                        try
                        {
                            _instance.tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                            _instance.tcpSocket.Connect(IPAddress.Parse(address), tcpPort);
                            _instance.ServerConnection = new ConnectionHandler(_instance.tcpSocket, new PlayerPacketExecutor());
                        }
                        catch (SocketException)
                        {
                        }
                    });
                t.Start();
                _instance.StartCoroutine(_instance._timeout(0.2f, t));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        System.Collections.IEnumerator _timeout(float time, Thread thread)
        {
            // There are 35 checks with 0.1 second waits between them, so about 3.5 seconds pass
            // before the attempt counts as failed.
            for (int i = 0; i < 35; i++)
            {
                if (ServerConnection != null && tcpSocket.Connected)
                {
                    if (this.OnConnect != null)
                    {
                        OnConnect();
                    }
                    // Handlers are cleared after they fire, so each Connect attempt needs fresh
                    // subscriptions. The same happens to OnFailedToConnect below.
                    OnConnect = null;
                    // The IO thread starts only after a connection has been confirmed.
                    ioThread = new Thread(IO);
                    ioThread.Start();
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (this.OnFailedToConnect != null)
            {
                OnFailedToConnect();
            }
            OnFailedToConnect = null;
        }

        Thread ioThread; 
        void IO()
        {
            // Ends once the Player singleton is gone. An exception from Tick does not stop the
            // loop. It is logged on the main thread, and Debug.Break pauses the editor.
            while (Player.Exists)
            {
                try
                {
                    Tick();
                }
                catch (Exception e)
                {
                    RunOnUnity.RunFrame(() =>
                    {
                        Debug.LogException(e);
                        Debug.Break();
                    });
                }
                Thread.Sleep(1);
            }
        }

        void Update()
        {

            if (!Application.isPlaying)
            {
                

                // Fills the table once, because opcodes[1] is no longer empty afterwards.
                // PacketForOpcode(1) is called before TCPpacketTypes is read.
                if (string.IsNullOrEmpty(opcodes[1]))
                {
                    PacketManager.PacketForOpcode(1);

                    foreach (var pair in PacketManager.TCPpacketTypes)
                    {
                        opcodes[pair.Key] = pair.Value.Name;
                    }
                }
                
            }
            else
            {
                // Tab activates the MultiplayerTable singleton's GameObject.
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    Generic.Monosingleton<MultiplayerTable>.Instance.gameObject.SetActive(true);
                }
            }


        }

        void Tick()
        {
           
                if (ServerConnection!=null&&ServerConnection.Socket.Connected)
                {
                    ServerConnection.ReadAndExecute();
                    if (UDPServerConnection != null)
                        UDPServerConnection.ReadAndExecute();
                    // About 30 of every 100 ticks send a ping. With the 1 ms sleep in IO, this
                    // happens many times per second.
                    if (_random.Next(100) < 30)
                        SendToServer(new Packets.PingPacketForServer());
                }
                else if (ServerConnection != null)
                {
                    // The disconnect cleanup touches Unity objects and scenes, so it is queued
                    // through RunOnUnity.RunFrame, once: the connection is dropped here.
                    ServerConnection = null;
                    RunOnUnity.RunFrame(() =>
                    {
                    CurrentConnectionDialogue = Dialogue.ShowOk("Disconnected");
                        tcpSocket.Close();
                        Destroy(gameObject);
                        SceneManager.LoadScene("MainMenu");
                    
                });
                }

        }

        public void SendToServer(PacketForServer packet)
        {
            // Each packet is flushed as soon as it is queued. A missing connection or a null
            // packet is logged, not thrown.
            if (ServerConnection != null && packet != null)
            {
                ServerConnection.SendPacket(packet);
                ServerConnection.FlushOutPackets();
            }
            else
            {
                if (ServerConnection == null)
                    Debug.LogError("Invalid connection");
                else
                    Debug.LogError("attempted to send a null packet.");
            }
        }


        /// <summary>
        /// Returns the first IPv4 address of the local host, or an empty string if the host has
        /// none.
        /// </summary>
        public static string LocalIPAddress()
        {
            IPHostEntry host;
            string localIP = string.Empty;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip.ToString();
                    break;
                }
            }
            return localIP;
        }

        /// <summary>
        /// Releases both connections when the singleton is destroyed, which also ends the IO loop.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (UDPServerConnection != null)
                UDPServerConnection.Dispose();
            if (tcpSocket != null)
                tcpSocket.Close();
        }

        public void StartConnectingUDP(ulong myClientID, ushort gameUdpPort)
        {
            // The UDP handler targets the same server address as the TCP connection, on the given
            // game port. ServerConnection must already be set.
            UDPServerConnection = new UDPClientHandler<ThingUpdatePacket, ClientPlayStateUDP>(((System.Net.IPEndPoint)ServerConnection.Socket.RemoteEndPoint).Address, gameUdpPort, myClientID);
        }

        /// <summary>
        /// If no UDP handler exists yet, the packet is silently skipped.
        /// </summary>
        public void SendToServer(ClientPlayStateUDP packet)
        {
            if (UDPServerConnection != null)
                UDPServerConnection.Send(packet);
        }
    }

    public class PlayerPacketExecutor : PacketExecutor
    {
        /// <summary>
        /// Only PacketForPlayer packets can run on the client. Any other type throws, with the
        /// type's name in the exception.
        /// </summary>
        protected override void aExecutePacket(BasePacket packet)
        {
            if (packet is Packets.PacketForPlayer)
            {
                (packet as PacketForPlayer).Execute();
            }
            else
            {
                throw new NotImplementedException(packet.GetType().Name);
            }
        }
    }
}
