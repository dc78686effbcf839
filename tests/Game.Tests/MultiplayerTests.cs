/*
 * Runs the multiplayer networking end to end inside one test process, over real loopback sockets.
 * StartServer builds the map and adds a Server on fresh ports, Join attaches a client, and
 * GiveFish gives that client a fish, so the three must run in that order. Peer objects stand in
 * for the remote side and store what they receive. Await pumps the connection inside StepUntil, so
 * game frames keep running while the test waits. In the last test a Peer plays the server while
 * the game's own Player connects to it, so both directions are covered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Assets.Code;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Dialogues.ServerSelect;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using NORTERIX;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The dedicated server and a client in one process, on 127.0.0.1 with free ports. With the Steam
    /// stand-in every login is refused; what lies behind that check is reached by the test's own steps.
    /// </summary>
    public class MultiplayerTests : GameTest
    {
        /// <summary>
        /// The reference a ThingInitPacket carries for a goldfish; the round-trip test compares it
        /// with the packet's reference field.
        /// </summary>
        const string FishPath = "NPCS/Goldfish";
        /// <summary>
        /// Sent in the SpawnRequestPacket and expected back as the reference of the ThingInitPacket
        /// that the second client receives.
        /// </summary>
        const string SpawnPath = "NPCS/Zibra";

        /// <summary>
        /// Set by StartServer and read later by the UPnP and UDP tests to address the running
        /// server.
        /// </summary>
        int _tcpPort;
        int _udpPort;

        /// <summary> The test's end of a TCP connection: what arrives is kept, not executed. </summary>
        sealed class Peer : PacketExecutor
        {
            /// <summary>
            /// Every access locks on the list itself, because aExecutePacket adds to it while Await
            /// searches and removes.
            /// </summary>
            readonly List<BasePacket> _received = new List<BasePacket>();
            public ConnectionHandler Connection;

            /// <summary>
            /// Packets are stored for Await to find, so no game state on the test's side reacts to
            /// them.
            /// </summary>
            protected override void aExecutePacket(BasePacket packet)
            {
                lock (_received)
                {
                    _received.Add(packet);
                }
            }

            public void Send(BasePacket packet)
            {
                // The flush follows at once so the packet leaves now; the other side's StepUntil
                // waits depend on it arriving without a later flush.
                Connection.SendPacket(packet);
                Connection.FlushOutPackets();
            }

            /// <summary> Reads until a packet of type T that matches has arrived, and takes it. </summary>
            public T Await<T>(Func<T, bool> match = null) where T : BasePacket
            {
                // FirstOrDefault scans in arrival order, so the oldest match is taken; with no
                // match argument, any packet of type T qualifies.
                Func<T> find = () =>
                {
                    lock (_received)
                    {
                        return _received.OfType<T>().FirstOrDefault(p => match == null || match(p));
                    }
                };
                StepUntil(() =>
                {
                    // Each step reads pending data, and that data reaches _received through
                    // aExecutePacket.
                    Connection.ReadAndExecute();
                    return find() != null;
                });
                T found = find();
                lock (_received)
                {
                    // Because the taken packet is removed, a second Await for the same type gets
                    // the next one; the scepter test's loop relies on this and takes one
                    // ThingInitPacket per id.
                    _received.Remove(found);
                }
                return found;
            }
        }

        Server StartServer()
        {
            // Fresh ports are written into ServerSettings before the Server component exists, so
            // the server starts on them and the tests can reach it at _tcpPort and _udpPort.
            _tcpPort = FreePort(SocketType.Stream, ProtocolType.Tcp);
            _udpPort = FreePort(SocketType.Dgram, ProtocolType.Udp);
            ServerSettings.Instance[ServerSettings.I.TCP_PORT] = _tcpPort;
            ServerSettings.Instance[ServerSettings.I.UDP_PORT] = _udpPort;
            // no bots: the creatures on the map are the test's own
            ServerSettings.Instance[ServerSettings.B.AllowBots] = false;
            // The map named in the settings must build before Map.Instance is used to host the
            // Server.
            Assert.True(Scenes.Build(ServerSettings.Instance[ServerSettings.S.Map]));
            Server server = Map.Instance.gameObject.AddComponent<Server>();
            // One Step lets the new component run its start-up before any client is attached.
            Step();
            return server;
        }

        /// <summary>
        /// Behind the check: the client is made and added as ConnectionManager does, named as LoginPacket
        /// names it, and has loaded the map (LoadingFinishedPacket), as after an accepted login;
        /// whileLoading runs on the main thread as the packet goes.
        /// </summary>
        (Client, Peer) Join(Server server, string name, ulong id, Action<Client> whileLoading = null)
        {
            // near stays with the test's Peer and far is handed to the server as the client's
            // socket.
            var (near, far) = SocketPair();
            var client = (Client)server.GetFreeServerClient(far);
            server.AddClient(client);
            client.PlayerName = name;
            client.SteamID = new CSteamID(id);
            var peer = new Peer();
            peer.Connection = new ConnectionHandler(near, peer);
            // Nothing is stepped between this send and whileLoading. Main-thread work in the
            // callback therefore runs before the server marks the client loaded, and HasLoadedMap
            // is only awaited afterwards.
            peer.Send(new LoadingFinishedPacket());
            whileLoading?.Invoke(client);
            StepUntil(() => client.HasLoadedMap);
            return (client, peer);
        }

        /// <summary> Behind the check: the client plays a fish, set up as SpawnRequestPacket sets it up. </summary>
        static LivingEntity GiveFish(Client client)
        {
            LivingEntity fish = Creature("Goldfish", new Vector3(100f, -40f, 100f));
            // These flags mark the fish as driven by packets. Play-state packets set NextPosition
            // on the added interpolator, which is where the tests look for the new position.
            fish.IsContolledExternaly = true;
            fish.IsNetworkPlayer = true;
            fish.Interpolator = fish.gameObject.AddComponent<NetworkInterpolator>();
            client.Fish = fish;
            return fish;
        }

        [Fact]
        public void WithUPnPTheServerForwardsItsPortsWhileItRuns()
        {
            // UPnP is switched on before StartServer so the server maps its ports as it starts.
            ServerSettings.Instance[ServerSettings.B.UPnP] = true;
            Server server = StartServer();
            Open.Nat.NatDevice router = new Open.Nat.NatDiscoverer().DiscoverDeviceAsync().Result;
            // Only this run's two ports are kept, formatted as Protocol:port and sorted as
            // strings. With ports 5000 and 5001 this gives "Tcp:5000,Udp:5001", whatever order the
            // router lists them in.
            Func<string> mapped = () => string.Join(",", router.GetAllMappingsAsync().Result
                .Where(m => m.PublicPort == _tcpPort || m.PublicPort == _udpPort).Select(m => m.Protocol + ":" + m.PublicPort).OrderBy(x => x));
            Assert.Equal("Tcp:" + _tcpPort + ",Udp:" + _udpPort, mapped());

            // After the component is destroyed and one frame runs, neither mapping may remain, so
            // the join yields an empty string.
            UnityEngine.Object.Destroy(server);
            Step();
            Assert.Equal(string.Empty, mapped());
        }

        /// <summary> Opens the server list, clicks Join before a row is picked, then selects its row and clicks Join. </summary>
        void JoinFromTheServerList()
        {
            Dialogue.ShowServerList();
            Step();
            var list = UnityEngine.Object.FindObjectOfType<ServerList>();
            // Single also asserts that the list holds exactly one Join button.
            tk2dUIItem join = list.GetComponentsInChildren<tk2dUIItem>().Single(i => i.SendMessageOnClickMethodName == "Join");
            Click(join);
            Step();
            // With no row selected, the click must not start connecting.
            Assert.DoesNotContain("[Label] Connecting...", ConsoleText);
            // GetComponentInChildren selects the first row; the tests run one server, so that is
            // the local one.
            Click(list.GetComponentInChildren<ServerSelectItem>());
            Click(join);
        }

        [Fact]
        public void JoiningFromTheServerListLogsInAndShowsTheRefusal()
        {
            StartServer();
            // The Player's socket goes into Open once it connects, as the other tests do with the
            // sockets they open.
            Player.Instance.OnConnect += () => Open.Add(Player.Instance.ServerConnection.Socket);
            JoinFromTheServerList();
            Assert.Contains("[Label] Connecting...", ConsoleText);
            // The server logs the persona name and Steam ID read from SteamFriends and SteamUser.
            // Only after that is the refusal awaited.
            StepUntil(() => ConsoleText.Contains("Client[127.0.0.1] with username: " + SteamFriends.GetPersonaName() + " has connected. ID is: " + SteamUser.GetSteamID().m_SteamID));
            StepUntil(() => ConsoleText.Contains("[Label] Server refused your connection: no-error"));
        }

        [Fact]
        public void AFailedConnectIsShownAndThePlayerIsDropped()
        {
            // The client is pointed at a free port with no server on it, so the connect fails.
            ServerSettings.Instance[ServerSettings.I.TCP_PORT] = FreePort(SocketType.Stream, ProtocolType.Tcp);
            JoinFromTheServerList();
            StepUntil(() => ConsoleText.Contains("[Label] Could not connect to 127.0.0.1"));
            // One more Step after the message lets the Player be torn down before Player.Exists is
            // checked.
            Step();
            Assert.False(Player.Exists);
            // Single proves the failure is reported once, not once per retry or per frame.
            Assert.Single(ConsoleText.Split('\n'), line => line.Contains("Could not connect"));
            AssertCleanLog();
        }

        [Fact]
        public void AClientThatFinishesLoadingGetsEveryThingButTheEvilKingsScepter()
        {
            Server server = StartServer();
            // The king crab brings a KingScepter into ActiveThings. The ids snapshot leaves out
            // the scepter and null slots, and those are the ids the client must receive.
            LivingEntity king = Creature("EvilKingCrab", new Vector3(50f, -49f, 50f));
            Step();
            Assert.Contains(Map.Instance.ActiveThings, t => t is KingScepter);
            int[] ids = Map.Instance.ActiveThings.Where(t => t != null && !(t is KingScepter)).Select(t => t.ID).ToArray();
            Assert.Contains(king.ID, ids);

            // creatures spawn and die on the main thread while the client finishes loading: the map
            // is sent on the next frame, not meanwhile
            var (_, peer) = Join(server, "Tester", 3, client =>
            {
                // For 300 ms goldfish are created and removed on the main thread, 1 ms apart.
                // Their ids are not in the snapshot, so none of them needs to arrive.
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < 300)
                {
                    Creature("Goldfish", Spot).Remove();
                    System.Threading.Thread.Sleep(1);
                }
                // Still false here, which shows the server had not handled the loading packet
                // during the callback.
                Assert.False(client.HasLoadedMap);
            });
            foreach (int id in ids)
            {
                peer.Await<ThingInitPacket>(p => p.id == id);
            }
            AssertCleanLog();
        }

        [Fact]
        public void ClientPacketsRoundTripAndTakeEffectOnTheServer()
        {
            Server server = StartServer();
            // With StartingPoints at 1, the confirmation below is expected to give 30 coins, both
            // in the CurrencyChange packet and on the server's Client.
            ServerSettings.Instance[ServerSettings.F.StartingPoints] = 1f;
            var (client, peer) = Join(server, "Tester", 3);
            LivingEntity fish = GiveFish(client);
            // The scale change must reach the peer as its own ThingScalePacket, after the init
            // packet.
            fish.Scale = 2f;
            Assert.Equal(FishPath, peer.Await<ThingInitPacket>(p => p.id == fish.ID).reference);
            peer.Await<ThingScalePacket>(p => p.id == fish.ID && p.scale == 2f);

            // Steam refuses the confirmation; the starting points are given all the same
            peer.Send(new LoginConfirmationPacket(new byte[] { 1, 2, 3 }, 7));
            Assert.Equal(30, peer.Await<CurrencyChange>().NewValue);
            Assert.Equal(30, client.Currency);
            Assert.False(client.ConfirmedBySteam);
            // Set by hand after the refused confirmation, so the rest of the test runs as it would
            // for a confirmed client.
            client.ConfirmedBySteam = true;

            peer.Send(new ClientPlayStateTCP { IsSwimming = true, Rotation = new Vector3(0f, 90f, 0f), Position = new Vector3(120f, -30f, 80f) });
            // NextPosition is checked rather than the transform, because the interpolator only
            // moves toward it over later frames.
            StepUntil(() => fish.IsSwimming && Vector3.Distance(fish.Interpolator.NextPosition, new Vector3(120f, -30f, 80f)) < 0.01f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), fish.TargetRotation) < 0.1f);

            peer.Send(new CastPacket(ThingAction.Type.Bite, true));
            ThingActionPacket action = peer.Await<ThingActionPacket>();
            Assert.Equal((fish.ID, ThingAction.Type.Bite, true), (action.id, action.type, action.start));
            Assert.NotNull(fish.Action);

            LivingEntity prey = Creature("Goldfish", fish.transform.position);
            int preyId = prey.ID;
            // A Step lets the new prey register in the map before the eat event names its id.
            Step();
            peer.Send(new ClientEventPacket(ThingAction.Type.Eat, preyId, new Vector3(0f, 0f, 3f)));
            ThingEatPacket eat = peer.Await<ThingEatPacket>();
            Assert.Equal((fish.ID, preyId), (eat.eaterID, eat.eatenID));
            // The event's vector (0, 0, 3) has length 3; Magnitude is compared to one decimal
            // place.
            Assert.Equal(3f, fish.Magnitude, 1);
            peer.Await<ThingDestroyPacket>(p => p.id == preyId);
            // The prey's slot in Things no longer holds the eaten object.
            Assert.NotSame(prey, Map.Instance.Things[preyId]);

            peer.Send(new ThingRequestPacket { ID = fish.ID });
            peer.Await<ThingInitPacket>(p => p.id == fish.ID);

            peer.Send(new ClientChatPacket { message = "hello" });
            ServerChatPacket chat = peer.Await<ServerChatPacket>();
            Assert.Equal((fish.ID, "hello"), (chat.id, chat.message));

            // the ping carries the Player's last ping, which the server keeps, and is answered
            Player.Instance.Ping = 42;
            peer.Send(new PingPacketForServer());
            peer.Await<PingPacketForPlayer>();
            Assert.Equal(42, client.Ping);
        }

        [Fact]
        public void SpawnRequestSpawnsChargesAndAnnouncesTheFish()
        {
            Server server = StartServer();
            var (client, peer) = Join(server, "Spawner", 4);
            // The second client only watches; it must learn of the spawned fish through the
            // broadcasts.
            var (_, watcher) = Join(server, "Watcher", 5);
            // Coins are set before the request so the spawn's charge can be checked as 25 minus
            // the Zibra's Cost.
            client.Currency = 25;

            peer.Send(new SpawnRequestPacket(SpawnPath));
            int id = peer.Await<SpawnResultPacket>().id;
            var fish = (LivingEntity)Map.Instance.Things[id];
            Assert.Same(fish, client.Fish);
            Assert.Equal("Spawner", fish.name);
            Assert.True(fish.IsNetworkPlayer);
            Assert.Equal(25 - Fish("Zibra").Cost, client.Currency);
            peer.Await<CurrencyChange>(p => p.NewValue == client.Currency);

            ThingInitPacket init = watcher.Await<ThingInitPacket>(p => p.id == id);
            Assert.Equal(SpawnPath, init.reference);
            // the next scoreboard, every 3 s, lists the spawned fish and the coins left
            watcher.Await<PlayerTablePacket>(p => p.States.Any(s => s.name == "Spawner" && s.fish == "Zibra" && s.coins == client.Currency));
        }

        [Fact]
        public void UdpBindsOnlyFromTheClientsTcpAddressAndMovesItsFish()
        {
            Server server = StartServer();
            var (client, _) = Join(server, "Tester", 6);
            LivingEntity fish = GiveFish(client);
            var login = new ByteStream();
            new ClientPlayStateUDP { Authentication = true, ClientSteamID = client.SteamID }.Serialize(login);
            var other = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
            Open.Add(other);
            other.Send(login.ToArray(), login.Length, new IPEndPoint(IPAddress.Loopback, _udpPort));

            // the client's own handler logs in from 127.0.0.1; datagrams are handled in order
            var udp = new UDPClientHandler<ThingUpdatePacket, ClientPlayStateUDP>(IPAddress.Loopback, (ushort)_udpPort, 6);
            try
            {
                StepUntil(() => client.UDP_POINT != null);
                Assert.Equal(IPAddress.Loopback, client.UDP_POINT.Address);
                // The datagram from the other address must not have bound any client.
                Assert.Null(server.GetClientForUDPEP((IPEndPoint)other.Client.LocalEndPoint));

                udp.Send(new ClientPlayStateUDP { IsSwimming = true, Position = new Vector3(60f, -20f, 60f) });
                StepUntil(() => fish.IsSwimming && Vector3.Distance(fish.Interpolator.NextPosition, new Vector3(60f, -20f, 60f)) < 0.01f);
            }
            finally
            {
                // The handler is disposed even when a wait fails.
                udp.Dispose();
            }
        }

        [Fact]
        public void ServerPacketsRoundTripAndTakeEffectOnTheClient()
        {
            // Port 0 lets the OS choose; Poll waits up to 5,000,000 microseconds (5 s) for the
            // Player's connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Player.Connect("127.0.0.1", (ushort)((IPEndPoint)listener.LocalEndpoint).Port);
            Assert.True(listener.Server.Poll(5000000, SelectMode.SelectRead));
            Socket accepted = listener.AcceptSocket();
            // Only one connection is needed, so the listener stops after accepting it.
            listener.Stop();
            Open.Add(accepted);
            var server = new Peer(); // the test plays the server
            server.Connection = new ConnectionHandler(accepted, server);
            StepUntil(() => Player.Instance.ServerConnection != null);
            Open.Add(Player.Instance.ServerConnection.Socket);
            Assert.True(Scenes.Build("River map"));
            Step();

            // settings are serialized when sent: the receiver writes back the sent values
            ServerSettings.Instance[ServerSettings.B.AllowMisc] = false;
            Gameplay.Instance.GameMode = Gameplay.Mode.Golden_rush;
            server.Connection.SendPacket(new ServerSettingsPacket());
            // The values are flipped between SendPacket and FlushOutPackets. The wait below
            // succeeds only if the queued bytes hold the first values.
            ServerSettings.Instance[ServerSettings.B.AllowMisc] = true;
            Gameplay.Instance.GameMode = Gameplay.Mode.Deathmatch;
            server.Connection.FlushOutPackets();
            StepUntil(() => !ServerSettings.Instance[ServerSettings.B.AllowMisc] && Gameplay.Instance.GameMode == Gameplay.Mode.Golden_rush);

            server.Send(new ThingInitPacket { id = 7, reference = FishPath, position = new Vector3(50f, -20f, 50f), rotation = new Vector3(0f, 90f, 0f), scale = 1.5f });
            // The second fish sits one unit from the first at scale 0.3, to serve as prey later.
            server.Send(new ThingInitPacket { id = 8, reference = FishPath, position = new Vector3(50f, -20f, 51f), scale = 0.3f });
            StepUntil(() => Map.Instance.Things[7] != null && Map.Instance.Things[8] != null);
            var fish = (LivingEntity)Map.Instance.Things[7];
            var prey = (LivingEntity)Map.Instance.Things[8];
            Assert.Equal(new Vector3(50f, -20f, 50f), fish.transform.position);
            Assert.Equal(1.5f, fish.Scale);

            server.Send(new ThingScalePacket { id = 7, scale = 2f });
            StepUntil(() => fish.Scale == 2f);

            // UDP: the client's handler logs in to the server's game port, which answers with updates
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            Open.Add(udp);
            udp.Client.ReceiveTimeout = 5000;
            // The Player's UDP handler logs in to this socket. Receive blocks up to the 5 s
            // ReceiveTimeout, and `from` captures the handler's endpoint so updates can be sent
            // back to it.
            Player.Instance.StartConnectingUDP(9, (ushort)((IPEndPoint)udp.Client.LocalEndPoint).Port);
            IPEndPoint from = null;
            udp.Receive(ref from);
            var update = new ByteStream();
            new ThingUpdatePacket { id = 7, position = new Vector3(60f, -10f, 40f), rotation = new Vector3(0f, 180f, 0f), IsSwimming = true }.Serialize(update);
            udp.Send(update.ToArray(), update.Length, from);
            StepUntil(() => fish.IsSwimming && Vector3.Distance(fish.Interpolator.NextPosition, new Vector3(60f, -10f, 40f)) < 0.02f);

            // a death in an update is taken on the main thread
            int deathThread = 0;
            // The handler records the managed thread that ran it, so the assert can compare that
            // thread with the test's own.
            prey.OnDeath += () => deathThread = Environment.CurrentManagedThreadId;
            update = new ByteStream();
            new ThingUpdatePacket { id = 8, position = prey.transform.position, IsDead = true }.Serialize(update);
            udp.Send(update.ToArray(), update.Length, from);
            StepUntil(() => deathThread != 0);
            Assert.Equal(Environment.CurrentManagedThreadId, deathThread);

            server.Send(new ThingActionPacket { id = 7, type = ThingAction.Type.Bite, start = true });
            StepUntil(() => fish.Action != null);

            server.Send(new ServerChatPacket { id = 7, name = "Bob", message = "hi" });
            StepUntil(() => fish.name == "Bob");

            server.Send(new ThingEatPacket { eaterID = 7, eatenID = 8 });
            // Eating shrinks the prey below 0.1 scale; the destroy packet then clears the slot.
            // prey == null uses Unity's equality for destroyed objects.
            StepUntil(() => prey.transform.localScale.x < 0.1f);
            server.Send(new ThingDestroyPacket { id = 8 });
            StepUntil(() => Map.Instance.Things[8] == null && prey == null);

            server.Send(new SpawnResultPacket { id = 7 });
            // A SpawnResultPacket naming id 7 makes that fish the entity the local player
            // controls.
            StepUntil(() => PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == fish);

            server.Send(new MyStatePacket { entityId = 7, RigidControll = true, Velocity = new Vector3(1f, 2f, 3f) });
            StepUntil(() => fish.RigidControll && Vector3.Distance(fish.rigidbody.velocity, new Vector3(1f, 2f, 3f)) < 0.01f);

            float experience = fish.Experience;
            server.Send(new EventPacket { _event = EventPacket.Event.TakeExperience, value = 0.5f });
            // Compared exactly, so the event must add precisely 0.5.
            StepUntil(() => fish.Experience == experience + 0.5f);

            server.Send(new CurrencyChange { NewValue = 77 });
            StepUntil(() => PlayerCurrency.Amount == 77);

            var table = new PlayerTablePacket();
            table.States.Add(new PlayerTablePacket.PlayerState { name = "Bob", fish = "Goldfish", kd = "-/-", level = 2, coins = 5, ping = 9 });
            server.Send(table);
            StepUntil(() => MultiplayerTable.Instance.Packet != null);
            PlayerTablePacket.PlayerState row = MultiplayerTable.Instance.Packet.States[0];
            Assert.Equal(("Bob", "Goldfish", 2, 5, 9), (row.name, row.fish, row.level, row.coins, row.ping));

            // The ping's time is 5000 ms in the past, which is 5000 × 10,000 = 50,000,000 ticks,
            // so the measured ping must be at least 5000.
            server.Send(new PingPacketForPlayer(new PingPacketForServer { time = DateTime.UtcNow.Ticks - 5000 * TimeSpan.TicksPerMillisecond }));
            StepUntil(() => Player.Instance.Ping >= 5000);

            // the server drops the connection: the player is told once and dropped
            accepted.Close();
            // A short sleep lets the close reach the client's socket before frames are stepped.
            System.Threading.Thread.Sleep(50);
            StepUntil(() => !Player.Exists);
            // Single proves the player is told about the disconnect once.
            Assert.Single(ConsoleText.Split('\n'), line => line.Contains("Disconnected"));
        }
    }
}
