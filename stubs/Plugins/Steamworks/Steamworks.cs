// Stands in for Steamworks.NET (namespace Steamworks): a signed-in user, in-memory stats, a game server, and no licence.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public static bool operator ==(CSteamID x, CSteamID y)
        {
            return x.m_SteamID == y.m_SteamID;
        }

        public static bool operator !=(CSteamID x, CSteamID y)
        {
            return x.m_SteamID != y.m_SteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct CGameID
    {
        private readonly ulong _gameId;

        // An app's game id is its app id (type "app", no mod).
        public CGameID(AppId_t nAppID)
        {
            _gameId = nAppID.Id;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that._gameId;
        }
    }

    public struct AppId_t
    {
        internal uint Id;
    }

    public struct SteamAPICall_t
    {
        internal ulong Handle;
    }

    public struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid;

        internal uint Handle;

        public static bool operator ==(HAuthTicket x, HAuthTicket y)
        {
            return x.Handle == y.Handle;
        }

        public static bool operator !=(HAuthTicket x, HAuthTicket y)
        {
            return x.Handle != y.Handle;
        }
    }

    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }
    public enum EServerMode { eServerModeAuthenticationAndSecure = 3 }
    public enum EBeginAuthSessionResult { k_EBeginAuthSessionResultOK = 0, k_EBeginAuthSessionResultInvalidTicket = 1 }
    public enum EUserHasLicenseForAppResult { k_EUserHasLicenseResultHasLicense = 0, k_EUserHasLicenseResultDoesNotHaveLicense = 1, k_EUserHasLicenseResultNoAuth = 2 }

    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserAchievementStored_t { public ulong m_nGameID; public string m_rgchAchievementName; public uint m_nCurProgress; public uint m_nMaxProgress; }
    public struct NumberOfCurrentPlayers_t { public byte m_bSuccess; public int m_cPlayers; }
    public struct SteamServersConnected_t { }
    public struct SteamServerConnectFailure_t { }
    public struct SteamServersDisconnected_t { }
    public struct GSPolicyResponse_t { }
    public struct ValidateAuthTicketResponse_t { public CSteamID m_SteamID; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public CSteamID m_steamIDRemote; }

    // Pending callbacks (posted and run on the main thread): SteamManager's Update runs the client queue,
    // GameServer.RunCallbacks the game-server queue.
    internal static class CallbackQueue
    {
        private static readonly List<Action> _client = new List<Action>();
        private static readonly List<Action> _server = new List<Action>();

        internal static void Post(bool gameServer, Action deliver)
        {
            (gameServer ? _server : _client).Add(deliver);
        }

        internal static void Run(bool gameServer)
        {
            List<Action> queue = gameServer ? _server : _client;
            Action[] pending = queue.ToArray();
            queue.Clear();
            foreach (Action deliver in pending)
            {
                deliver();
            }
        }

        internal static void Clear(bool gameServer)
        {
            (gameServer ? _server : _client).Clear();
        }

        // A handler whose script was destroyed is dropped, as the real registration goes with its owner.
        internal static bool IsGone(Delegate handler)
        {
            return handler.Target is UnityEngine.Object owner && owner == null;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> _registered = new List<Callback<T>>();
        private DispatchDelegate _func;
        private bool _gameServer;

        public static Callback<T> Create(DispatchDelegate func)
        {
            return Register(new Callback<T> { _func = func });
        }

        public static Callback<T> CreateGameServer(DispatchDelegate func)
        {
            return Register(new Callback<T> { _func = func, _gameServer = true });
        }

        private static Callback<T> Register(Callback<T> callback)
        {
            _registered.Add(callback);
            return callback;
        }

        // Queues param for every callback of that side registered when the queue runs.
        internal static void Post(T param, bool gameServer)
        {
            CallbackQueue.Post(gameServer, () =>
            {
                _registered.RemoveAll(c => CallbackQueue.IsGone(c._func));
                foreach (Callback<T> callback in _registered.FindAll(c => c._gameServer == gameServer))
                {
                    callback._func(param);
                }
            });
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private static readonly List<CallResult<T>> _waiting = new List<CallResult<T>>();
        private APIDispatchDelegate _func;
        private ulong _call;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T> { _func = func };
        }

        // Waits for hAPICall's result, replacing any call it waited for before.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            _call = hAPICall.Handle;
            if (!_waiting.Contains(this))
            {
                _waiting.Add(this);
            }
        }

        // Queues the result of call for the next run of client callbacks.
        internal static void Post(SteamAPICall_t call, T result)
        {
            CallbackQueue.Post(false, () =>
            {
                List<CallResult<T>> done = _waiting.FindAll(r => r._call == call.Handle);
                _waiting.RemoveAll(r => r._call == call.Handle);
                foreach (CallResult<T> callResult in done)
                {
                    if (callResult._func != null && !CallbackQueue.IsGone(callResult._func))
                    {
                        // bIOFailure is always false here, while Steam passes true when the call
                        // failed.
                        callResult._func(result, false);
                    }
                }
            });
        }
    }

    public static class GameServer
    {
        internal static bool Running;
        internal static EServerMode Mode;

        public static bool Init(uint unIP, ushort usSteamPort, ushort usGamePort, ushort usQueryPort, EServerMode eServerMode, string pchVersionString)
        {
            // Only the mode is kept and true is always returned, while Steam's Init can fail and
            // return false.
            Mode = eServerMode;
            Running = true;
            return true;
        }

        public static void RunCallbacks()
        {
            CallbackQueue.Run(true);
        }

        public static void Shutdown()
        {
            Running = false;
            CallbackQueue.Clear(true);
        }
    }

    public static class SteamGameServer
    {
        private static readonly Dictionary<ulong, string> _users = new Dictionary<ulong, string>();
        private static bool _loggedOn, _heartbeats, _passwordProtected;
        private static int _maxPlayers, _botPlayers;
        private static string _serverName, _mapName, _modDir, _product, _gameDescription;

        public static bool BSecure()
        {
            return _loggedOn && GameServer.Mode == EServerMode.eServerModeAuthenticationAndSecure;
        }

        // An anonymous game server account in the public universe, once logged on.
        public static CSteamID GetSteamID()
        {
            return _loggedOn ? new CSteamID(0x0140000000000001UL) : default(CSteamID);
        }

        public static void SetMaxPlayerCount(int cPlayersMax)
        {
            _maxPlayers = cPlayersMax;
        }

        public static void SetPasswordProtected(bool bPasswordProtected)
        {
            _passwordProtected = bPasswordProtected;
        }

        public static void SetServerName(string pszServerName)
        {
            _serverName = pszServerName;
        }

        public static void SetBotPlayerCount(int cBotplayers)
        {
            _botPlayers = cBotplayers;
        }

        public static void SetMapName(string pszMapName)
        {
            _mapName = pszMapName;
        }

        public static bool BUpdateUserData(CSteamID steamIDUser, string pchPlayerName, uint uScore)
        {
            // The score argument is ignored in this stub, while Steam keeps it with the player's
            // entry.
            _users[steamIDUser.m_SteamID] = pchPlayerName;
            return true;
        }

        public static void SetModDir(string pszModDir)
        {
            _modDir = pszModDir;
        }

        public static void SetProduct(string pszProduct)
        {
            _product = pszProduct;
        }

        public static void SetGameDescription(string pszGameDescription)
        {
            _gameDescription = pszGameDescription;
        }

        public static void LogOnAnonymous()
        {
            // Nothing happens before GameServer.Init. After it, logging on succeeds at once with
            // no network, and the connected and policy callbacks wait for the next
            // GameServer.RunCallbacks, while Steam connects to its servers and can fail.
            if (!GameServer.Running)
            {
                return;
            }
            _loggedOn = true;
            Callback<SteamServersConnected_t>.Post(new SteamServersConnected_t(), true);
            Callback<GSPolicyResponse_t>.Post(new GSPolicyResponse_t(), true);
        }

        public static void EnableHeartbeats(bool bActive)
        {
            _heartbeats = bActive;
        }

        public static void LogOff()
        {
            _loggedOn = false;
            Callback<SteamServersDisconnected_t>.Post(new SteamServersDisconnected_t(), true);
        }

        public static void SendUserDisconnect(CSteamID steamIDUser)
        {
            _users.Remove(steamIDUser.m_SteamID);
        }

        // The licence service never accepts a user here.
        public static bool SendUserConnectAndAuthenticate(uint unIPClient, byte[] pvAuthBlob, uint cubAuthBlobSize, out CSteamID pSteamIDUser)
        {
            pSteamIDUser = default(CSteamID);
            return false;
        }

        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
        {
            // Every ticket is rejected here, unlike Steam, which checks the ticket and can answer
            // OK.
            return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
        }

        public static EUserHasLicenseForAppResult UserHasLicenseForApp(CSteamID steamID, AppId_t appID)
        {
            // No user ever has the licence here, while Steam looks the licence up.
            return EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense;
        }

        // No auth session is ever begun, so there is none to end.
        public static void EndAuthSession(CSteamID steamID)
        {
        }

        // 127.0.0.1 in host order.
        public static uint GetPublicIP()
        {
            return 0x7F000001;
        }
    }

    public static class SteamGameServerNetworking
    {
        // No peer-to-peer session is ever requested here, so there is none to accept.
        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return false;
        }
    }

    public static class SteamUser
    {
        private static int _lastTicket;

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            HAuthTicket ticket = new HAuthTicket { Handle = NewTicket() };
            pcbTicket = WriteTicket(pTicket, cbMaxTicket, ticket.Handle);
            return ticket;
        }

        // No auth session is ever begun, so there is none to end.
        public static void EndAuthSession(CSteamID steamID)
        {
        }

        // An individual account in the public universe; the account number is an FNV-1a hash of the persona name.
        public static CSteamID GetSteamID()
        {
            uint account = 2166136261;
            foreach (char c in SteamFriends.GetPersonaName())
            {
                account = (account ^ c) * 16777619;
            }
            return new CSteamID(0x0110000100000000UL | account);
        }

        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
        {
            // As on the game server, every ticket is rejected here.
            return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
        }

        public static EUserHasLicenseForAppResult UserHasLicenseForApp(CSteamID steamID, AppId_t appID)
        {
            return EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense;
        }

        // Writes an auth blob for the game server and returns its length.
        public static int InitiateGameConnection(byte[] pAuthBlob, int cbMaxAuthBlob, CSteamID steamIDGameServer, uint unIPServer, ushort usPortServer, bool bSecure)
        {
            return (int)WriteTicket(pAuthBlob, cbMaxAuthBlob, NewTicket());
        }

        private static uint NewTicket()
        {
            return (uint)System.Threading.Interlocked.Increment(ref _lastTicket);
        }

        // A ticket is the user's Steam id followed by the ticket handle, cut to the buffer.
        private static uint WriteTicket(byte[] buffer, int max, uint handle)
        {
            byte[] ticket = new byte[12];
            BitConverter.GetBytes(GetSteamID().m_SteamID).CopyTo(ticket, 0);
            BitConverter.GetBytes(handle).CopyTo(ticket, 8);
            int length = Math.Min(Math.Min(max, buffer.Length), ticket.Length);
            Array.Copy(ticket, buffer, length);
            return (uint)length;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            // Here the persona name is the operating-system user name rather than the Steam
            // display name, and SteamUser.GetSteamID is derived from it.
            return Environment.UserName;
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> _achieved = new Dictionary<string, bool>();
        private static readonly List<string> _unstored = new List<string>();
        private static readonly ulong _gameId = (ulong)new CGameID(SteamUtils.GetAppID());
        private static ulong _lastCall;

        public static bool RequestCurrentStats()
        {
            // Success is always reported with the next SteamManager Update, while Steam fetches
            // the stats from its servers and can fail.
            Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t { m_nGameID = _gameId, m_eResult = EResult.k_EResultOK }, false);
            return true;
        }

        // Sends what SetAchievement marked since the last store.
        public static bool StoreStats()
        {
            foreach (string name in _unstored)
            {
                Callback<UserAchievementStored_t>.Post(new UserAchievementStored_t { m_nGameID = _gameId, m_rgchAchievementName = name }, false);
            }
            _unstored.Clear();
            Callback<UserStatsStored_t>.Post(new UserStatsStored_t { m_nGameID = _gameId, m_eResult = EResult.k_EResultOK }, false);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            bool achieved;
            // Any name is taken and true is returned here, while Steam returns false for a name
            // not defined for the app or before the stats have arrived.
            if (!_achieved.TryGetValue(pchName, out achieved) || !achieved)
            {
                _achieved[pchName] = true;
                _unstored.Add(pchName);
            }
            return true;
        }

        // Every id asked about becomes a known, not yet achieved, achievement.
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            _achieved.TryGetValue(pchName, out pbAchieved);
            _achieved[pchName] = pbAchieved;
            return true;
        }

        // No display strings are known here: the name is the id and the description is empty.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return pchKey == "name" ? pchName : string.Empty;
        }

        // The result (one player, this user) arrives with the next run of client callbacks.
        public static SteamAPICall_t GetNumberOfCurrentPlayers()
        {
            SteamAPICall_t call = new SteamAPICall_t { Handle = ++_lastCall };
            CallResult<NumberOfCurrentPlayers_t>.Post(call, new NumberOfCurrentPlayers_t { m_bSuccess = 1, m_cPlayers = 1 });
            return call;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            // The public test app id.
            return new AppId_t { Id = 480 };
        }
    }
}
