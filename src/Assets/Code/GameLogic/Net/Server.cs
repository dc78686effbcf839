/*
 * Hosts a multiplayer session: it registers with Steam as a game server, listens for TCP clients
 * and broadcasts thing state over UDP. Start creates the client lists, a background thread that
 * reads and sends on every client, the listening socket and the UDP broadcaster, and hooks map
 * events so that changes become packets queued on clients that have loaded the map. FixedUpdate
 * accepts connections, pumps Steam callbacks, sends thing updates, prunes dropped clients and
 * sends a player table every three seconds. Clients is shared with the IO thread, so it changes
 * only under its own lock.
 */
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.Libaries.NORTERIXUnity.Net;
using Assets.Code.Maps;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
namespace Assets.Code.GameLogic.Net
{
	public class Server : aServer
	{
		protected Callback<SteamServersConnected_t> m_CallbackSteamServersConnected     = null;
		protected Callback<SteamServerConnectFailure_t> m_CallbackSteamServersConnectFailure = null;
		protected Callback<SteamServersDisconnected_t> m_CallbackSteamServersDisconnected      = null;
		protected Callback<GSPolicyResponse_t> m_CallbackPolicyResponse = null;
		protected Callback<ValidateAuthTicketResponse_t> m_CallbackGSAuthTicketResponse = null;
		protected Callback<P2PSessionRequest_t> m_CallbackP2PSessionRequest = null;
		protected Callback<P2PSessionConnectFail_t> m_CallbackP2PSessionConnectFail = null;

		bool m_bInitialized = false;
		/// <summary>
		/// Set by the Steam connect and disconnect callbacks; while it is true, FixedUpdate
		/// republishes the server details on every tick.
		/// </summary>
		bool m_bConnectedToSteam = false;

		/// <summary>
		/// Cleared in OnDestroy, which ends the IO thread's loop.
		/// </summary>
		public static bool Active = false;
	
		private global::NORTERIX.ConnectionHandler _connectionHandler;

		/// <summary>
		/// FixedUpdate queues thing updates on it and flushes them each tick; endpoints are added
		/// as clients bind UDP and removed when they leave.
		/// </summary>
		private global::NORTERIX.UDPServerHandler<Packets.ThingUpdatePacket, ClientPlayStateUDP> _UDPBroadcaster;

		private void OnSteamServersConnected( SteamServersConnected_t pLogonSuccess )
		{
			m_bConnectedToSteam = true;
			SendUpdatedServerDetailsToSteam();
		}

		private void OnSteamServersConnectFailure( SteamServerConnectFailure_t pConnectFailure )
		{
			m_bConnectedToSteam = false;
			Debug.Log("SpaceWarServer failed to connect to Steam");
		}

		private void OnSteamServersDisconnected( SteamServersDisconnected_t pLoggedOff )
		{
			m_bConnectedToSteam = false;
			Debug.Log("SpaceWarServer got logged out of Steam");
		}
			
		private void OnPolicyResponse( GSPolicyResponse_t pPolicyResponse )
		{
			if ( SteamGameServer.BSecure() )
			{
				Debug.Log("Server is VAC Secure!");
			}
			else
			{
				Debug.Log("Server is not VAC Secure!");
			}

			Debug.Log("Game server SteamID:" + SteamGameServer.GetSteamID());
		}

		private void OnValidateAuthTicketResponse( ValidateAuthTicketResponse_t pResponse )
		{
			Debug.Log("OnValidateAuthTicketResponse Called steamID: " + pResponse.m_SteamID);
		}

		private void OnP2PSessionRequest( P2PSessionRequest_t pCallback )
		{
			Debug.Log("OnP2PSesssionRequest Called steamIDRemote: " + pCallback.m_steamIDRemote);
			// A P2P session request is accepted for any remote Steam ID.
			SteamGameServerNetworking.AcceptP2PSessionWithUser( pCallback.m_steamIDRemote );
		}

		private void OnP2PSessionConnectFail( P2PSessionConnectFail_t pCallback )
		{
			Debug.Log("OnP2PSessionConnectFail Called steamIDRemote: " + pCallback.m_steamIDRemote);
		}
	
		/// <summary>
		/// Publishes the server name, map, player cap and each connected client's name to Steam; it
		/// is called on connect and on every FixedUpdate while connected. The cap is MaxPlayers
		/// times 100 plus two, so a setting of 0.1 reports 12.
		/// </summary>
		private void SendUpdatedServerDetailsToSteam()
		{
			// Set data we send to clients - tell them about ourselves
			SteamGameServer.SetMaxPlayerCount( 2 + (int)(ServerSettings.Instance[ServerSettings.F.MaxPlayers] * 100));
			SteamGameServer.SetPasswordProtected( false );
			SteamGameServer.SetServerName( ServerSettings.Instance[ServerSettings.S.ServerName] );
			SteamGameServer.SetBotPlayerCount( 0 ); // optional, if you had bots you wanted to report
			SteamGameServer.SetMapName(ServerSettings.Instance[ServerSettings.S.Map]);
	
			// update any rule values we publish - in our case, players that are current connected
			for (int i = 0; i < Clients.Count; i++)
			{
				Client client = Clients[i];
				if (client == null)
					continue;

				// Null entries are skipped, and each remaining client is reported with a score of
				// 0.
				SteamGameServer.BUpdateUserData(client.SteamID, client.PlayerName, 0);
			}
		}


		// singleton access
		public static Server Instance { get; private set; }

		/// <summary>
		/// Unity calls Awake before Start, so Instance and Active are set before Start spawns the
		/// IO thread. If GameServer.Init fails, the method returns early, which leaves the server
		/// name, logon, heartbeats, ServerID and UPnP forwarding unset.
		/// </summary>
		protected void Awake()
		{
			Active = true;
			Instance = this;

			m_CallbackSteamServersConnected = Callback<SteamServersConnected_t>.CreateGameServer(OnSteamServersConnected);
			m_CallbackSteamServersConnectFailure = Callback<SteamServerConnectFailure_t>.CreateGameServer(OnSteamServersConnectFailure);
			m_CallbackSteamServersDisconnected = Callback<SteamServersDisconnected_t>.CreateGameServer(OnSteamServersDisconnected);
			m_CallbackPolicyResponse = Callback<GSPolicyResponse_t>.CreateGameServer(OnPolicyResponse);
			m_CallbackGSAuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.CreateGameServer( OnValidateAuthTicketResponse );
			m_CallbackP2PSessionRequest = Callback<P2PSessionRequest_t>.CreateGameServer( OnP2PSessionRequest );
			m_CallbackP2PSessionConnectFail = Callback<P2PSessionConnectFail_t>.CreateGameServer( OnP2PSessionConnectFail );

			m_bInitialized = false;
			m_bConnectedToSteam = false;

			// Initialize the SteamGameServer interface, we tell it some info about us, and we request support
			// for both Authentication (making sure users own games) and secure mode, VAC running in our game
			// and kicking users who are VAC banned
			EServerMode eMode = EServerMode.eServerModeAuthenticationAndSecure;

			// The TCP port and the UDP Steam port come from the server settings, and the version
			// string comes from GameConfig.
			m_bInitialized = GameServer.Init( 0, 8766, (ushort)ServerSettings.Instance[ServerSettings.I.TCP_PORT], (ushort)ServerSettings.Instance[ServerSettings.I.UDP_STEAM_PORT], eMode, AutoSerializedAsset<GameConfig>.Asset.Version);
			if ( m_bInitialized == false )
			{
				Debug.Log("SteamGameServer_Init call failed");
				return;
			}

			// We want to actively update the master server with our presence so players can
			// find us via the steam matchmaking/server browser interfaces
			SteamGameServer.SetServerName( ServerSettings.Instance[ServerSettings.S.ServerName] );
			SteamGameServer.SetModDir(Gameplay.Instance.GameMode.ToString());
			SteamGameServer.SetProduct(ServerSettings.Instance[ServerSettings.S.Map]);
			SteamGameServer.SetGameDescription(string.Empty);
			// for the test we just use anonymous logins
			SteamGameServer.LogOnAnonymous();
			// Register servers with Valve's master servers
			SteamGameServer.EnableHeartbeats(true);

			ServerID = SteamGameServer.GetSteamID();

			// With UPnP enabled, the TCP and UDP game ports are forwarded; OnDestroy deletes the
			// same two rules.
			if(ServerSettings.Instance[ServerSettings.B.UPnP])
			{
				NAT.ForwardPort((ushort)ServerSettings.Instance[ServerSettings.I.TCP_PORT], Open.Nat.Protocol.Tcp, "Feed and Grow: TCP");
				NAT.ForwardPort((ushort)ServerSettings.Instance[ServerSettings.I.UDP_PORT], Open.Nat.Protocol.Udp, "Feed and Grow: UDP");
			}
		}

		/// <summary>
		/// Active is cleared first so the IO thread's loop stops. The sockets close before Steam is
		/// told the server is going offline, and the UPnP rules are removed last.
		/// </summary>
		protected void OnDestroy()
		{
			Active = false;

			socket.Close();
			_UDPBroadcaster.Close();

			// Notify Steam master server we are going offline
			SteamGameServer.EnableHeartbeats( false );

			// Disconnect from the steam master server
			SteamGameServer.LogOff();

			// Release our reference to the steam API
			GameServer.Shutdown();


			if (ServerSettings.Instance[ServerSettings.B.UPnP])
			{
				NAT.DeleteForwardingRule((ushort)ServerSettings.Instance[ServerSettings.I.TCP_PORT], Open.Nat.Protocol.Tcp);
				NAT.DeleteForwardingRule((ushort)ServerSettings.Instance[ServerSettings.I.UDP_PORT], Open.Nat.Protocol.Udp);
			}
		}

		/// <summary>
		/// Maps a bound UDP endpoint to its client; it is filled by AssignUDPEndPointToClient and
		/// emptied in Remove.
		/// </summary>
		Dictionary<System.Net.IPEndPoint, Client> _clientEpDictionary = new Dictionary<System.Net.IPEndPoint, Client>(); 

		/// <summary>
		/// Holds the TCP remote address of each client, recorded on accept and used to check that a
		/// UDP binding comes from the same host.
		/// </summary>
		Dictionary<Client, IPAddress> _clientAddresses = new Dictionary<Client, IPAddress>();

		Socket socket;
		internal List<Client> Clients;
		/// <summary>
		/// Holds clients queued by Remove. FixedUpdate drops them from Clients under the lock,
		/// because the IO thread iterates Clients while holding it.
		/// </summary>
		List<Client> ClientsToRemove;

		/// <summary>
		/// Seconds until the next player table; it starts at 0, so the first FixedUpdate sends one.
		/// </summary>
		float StatTime = 0f;

		protected override void Start()
		{
			base.Start();

			// Both lists must exist before the IO thread starts, because IOClients locks and
			// iterates Clients straight away.
			Clients = new List<Client>();
			ClientsToRemove = new List<Client>();

			ioThread = new Thread(IOClients);
			ioThread.Start();
			socket = CreateServerSocket((ushort)ServerSettings.Instance[ServerSettings.I.TCP_PORT]);

			_UDPBroadcaster = new global::NORTERIX.UDPServerHandler<Packets.ThingUpdatePacket, ClientPlayStateUDP>((ushort)ServerSettings.Instance[ServerSettings.I.UDP_PORT]);

			// KingScepter objects get no init packet and no forwarding of scale, cast or eat
			// events. Every other ActiveThing added to the map is announced, and its later events
			// are relayed to clients that have loaded the map.
			Map.Instance.OnAdd += (thing =>
			{
				ActiveThing activeThing = thing as ActiveThing;
				if (activeThing != null && !(activeThing is GameLogic.Things.Crabs.KingScepter))
				{
					var packet = new Packets.ThingInitPacket(activeThing);
					foreach(Client client in Clients)
					{
						if (client.HasLoadedMap)
							client.AddPacket(packet);
					}

					activeThing.OnScale += (f =>
					{
						var scalePacket = new Packets.ThingScalePacket(activeThing);
						foreach (Client client in Clients)
						{
							if (client.HasLoadedMap)
								client.AddPacket(scalePacket);
						}
					});
					
					if (activeThing is LivingEntity)
					{
						LivingEntity livingEntity = activeThing as LivingEntity;
						livingEntity.OnCast += ((type, b) =>
						{
							Packets.ThingActionPacket pack = new ThingActionPacket(livingEntity, type, b);
							foreach (Client client in Clients)
							{
								if (client.HasLoadedMap)
									client.AddPacket(pack);
							}
						});

						livingEntity.OnEat += (eaten) =>
						{
							ThingEatPacket pack = new ThingEatPacket(livingEntity, eaten);
							foreach (Client client in Clients)
							{
								if (client.HasLoadedMap)
									client.AddPacket(pack);
							}
						};
					}
				}
			});

			// Only ActiveThings produce a destroy packet, mirroring the init packets sent on add.
			Map.Instance.OnRemove += (thing =>
			{
				if (thing is ActiveThing)
				{
					var packet = new Packets.ThingDestroyPacket(thing as ActiveThing);

					foreach (Client client in Clients)
					{
						if(client.HasLoadedMap)
							client.AddPacket(packet);
					}
				}
			});
		}

		/// <summary>
		/// Builds one row per client plus a row for the host player, named Server with a fixed ping
		/// of 1. Fish type and level show "-" and -1 when no fish is controlled, and kd is always
		/// "-/-". Unlike the map events, the table goes to every client regardless of HasLoadedMap,
		/// and it also feeds the local MultiplayerTable.
		/// </summary>
		private void SendStatPacket()
		{
			var pack = new PlayerTablePacket();

			for (int i = 0; i < Clients.Count; i++)
			{
				Client client = Clients[i];
				PlayerTablePacket.PlayerState state = new PlayerTablePacket.PlayerState();
				state.name = client.PlayerName;
				state.fish = client.Fish == null ? "-" : client.Fish.GetType().Name;
				state.level = client.Fish == null ? -1 : client.Fish.Level;
				state.coins = client.Currency;
				state.kd = "-/-";
				state.ping = (int)client.Ping;

				pack.States.Add(state);
			}

			PlayerTablePacket.PlayerState serverPlayer = new PlayerTablePacket.PlayerState();
			serverPlayer.name = "Server";
			serverPlayer.fish = PlayerController.Instance == null || PlayerController.Instance.CurrentLivingEntity == null ? "-" : PlayerController.Instance.CurrentLivingEntity.GetType().Name;
			serverPlayer.level = PlayerController.Instance == null || PlayerController.Instance.CurrentLivingEntity == null ? -1 : PlayerController.Instance.CurrentLivingEntity.Level;
			serverPlayer.coins = PlayerCurrency.Amount;
			serverPlayer.kd = "-/-";
			serverPlayer.ping = 1;
			pack.States.Add(serverPlayer);

			foreach (Client client in Clients)
			{
				client.AddPacket(pack);
			}
			
			MultiplayerTable.Instance.Packet = pack;
		}

		/// <summary>
		/// Creates a non-blocking IPv4 listener on all interfaces with a backlog of 500.
		/// FixedUpdate polls it through ConnectionManager.AcceptConnections, and because it is
		/// non-blocking, polling does not wait when no connection is pending.
		/// </summary>
		protected Socket CreateServerSocket(int port)
		{
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

			s.Blocking = false;
			IPEndPoint ep = new IPEndPoint(IPAddress.Any, port);
			s.Bind(ep);

			s.Listen(500);

			return s;
		}

		void Update()
		{
			// Tab opens the player table; nothing here hides it again.
			if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Tab))
			{
				MultiplayerTable.Instance.gameObject.SetActive(true);
			}
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();

			ConnectionManager.AcceptConnections(socket); //accepts connections
			
			//try to force Steam to flush and authenticate, not sure it does something
			if ( m_bInitialized )
			{
				GameServer.RunCallbacks();

				if ( m_bConnectedToSteam )
				{
					SendUpdatedServerDetailsToSteam();
				}
			}

			// Living entities are broadcast on every tick, other things only when WasUpdate is
			// set; ClearUpdate resets that flag once the packet is queued.
			foreach (ActiveThing thing in Map.Instance.ActiveThings)
			{
				if (thing != null)
				{
					if (thing.WasUpdate || thing is LivingEntity)
					{
						_UDPBroadcaster.SendPacket(new Packets.ThingUpdatePacket(thing));

						thing.ClearUpdate();
					}
				}
			}

			// Remove only queues the client, so calling it while enumerating Clients leaves the
			// list unchanged; the actual removal happens in the locked block below.
			foreach (Client client in Clients)
			{
				if (!client.IsConnected)
				{
					Remove(client);
				}
			}

			lock(Clients)
			{
				foreach(Client client in ClientsToRemove)
				{
					Clients.Remove(client);
				}
				ClientsToRemove.Clear();
			}

			// All thing updates queued above are sent together, once per tick.
			_UDPBroadcaster.FlushOutPackets();

			// The timer counts down by the fixed step and resets to 3 seconds, so a table goes out
			// about every three seconds.
			StatTime -= Time.fixedDeltaTime;
			if(StatTime < 0)
			{
				StatTime = 3f;
				SendStatPacket();
			}
		}

		/// <summary>
		/// Detaches a client: it queues the client for removal, tells Steam the user left, and
		/// forgets the client's TCP address and UDP endpoint. It is called from FixedUpdate for
		/// dropped connections and, on the main thread, after IO errors.
		/// </summary>
		public override void Remove(Client client)
		{
			ClientsToRemove.Add(client);

			//remove from steam
			SteamGameServer.SendUserDisconnect(client.SteamID);

			lock(_clientAddresses)
			{
				_clientAddresses.Remove(client);
			}

			// A client that never bound a UDP endpoint has nothing more to clean up.
			if(client.UDP_POINT != null)
			{
				lock(_clientEpDictionary)
				{
					_clientEpDictionary.Remove(client.UDP_POINT);
				}

				_UDPBroadcaster.RemovePoint(client.UDP_POINT);
			}
		}

		/// <summary>
		/// Wraps an accepted socket in a Client owned by this server and records its remote address
		/// for the later UDP check; adding the client to Clients is left to AddClient.
		/// </summary>
		public override aClient GetFreeServerClient(Socket newConnection)
		{
			Client client = new Client();
			client.Initialize(newConnection);
			client.Server = this;

			IPEndPoint remote = newConnection.RemoteEndPoint as IPEndPoint;
			if (remote != null)
			{
				lock(_clientAddresses)
				{
					_clientAddresses[client] = remote.Address;
				}
			}

			return client;
		}

		public override void AddClient(aClient client)
		{
			lock (Clients)
				Clients.Add((Client)client);
		}

		/// <summary>
		/// Runs the background loop: while Active, each pass holds the Clients lock, reads and then
		/// sends for every client, and sleeps 1 ms. A client that throws is not removed here;
		/// Remove and the logging are deferred to the main thread through RunOnUnity.RunFrame, and
		/// the loop moves on to the next client.
		/// </summary>
		private void IOClients()
		{
			while (Active)
			{
				lock (Clients)
				{
					for (int i = 0; i < Clients.Count; i++)
					{
						Client client = Clients[i];
						try
						{
							if (client != null)
							{
								client.Read();
								client.Send();
							}
						}
						catch (Exception e)
						{
							RunOnUnity.RunFrame(() =>
							{
								Remove(client);
								Debug.LogException(e);
							});
						}
					}
				}

				Thread.Sleep(1);
			}
		}

		private Thread ioThread;

		/// <summary>
		/// Queues a fresh settings packet on every non-null client, including clients still loading
		/// the map.
		/// </summary>
		public void SendSettings()
		{
			ServerSettingsPacket packet = new ServerSettingsPacket();

			foreach (Client client in Clients)
			{
				if (client != null)
				{
					client.AddPacket(packet);
				}
			}
		}

		public CSteamID ServerID;

		/// <summary>
		/// Returns null for an endpoint that has not been bound.
		/// </summary>
		public Client GetClientForUDPEP(IPEndPoint ep)
		{
			Client c = null;
			_clientEpDictionary.TryGetValue(ep, out c);
			return c;
		}

		/// <summary>
		/// Binds a UDP endpoint to the client with the given Steam ID. It returns false when no
		/// such client exists, the endpoint is null, no TCP address was recorded, or the UDP source
		/// IP differs from the TCP connection's IP. On success the endpoint is registered with the
		/// broadcaster and the lookup dictionary; Dictionary.Add throws if that endpoint is already
		/// present.
		/// </summary>
		public bool AssignUDPEndPointToClient(IPEndPoint ep, CSteamID clientId)
		{
			Client client = Clients.Find((c => c.SteamID == clientId));

			if(client == null || ep == null)
			{
				return false;
			}

			// the UDP end point must come from the same host as the client's TCP connection
			IPAddress tcpAddress;
			lock(_clientAddresses)
			{
				if (!_clientAddresses.TryGetValue(client, out tcpAddress))
				{
					return false;
				}
			}

			if (!tcpAddress.Equals(ep.Address))
			{
				return false;
			}

			client.UDP_POINT = ep;
			_UDPBroadcaster.AddPoint(ep);

			lock(_clientEpDictionary)
			{
				_clientEpDictionary.Add(ep, client);
			}

			return true;
		}
	}
}
