/*
 * Carries a player's login to the server and decides there whether to admit them. The sender sets
 * Username, Version and ID, and enSerialize asks Steam for an auth session ticket at send time;
 * deSerialize reads the same fields back in the same order. Execute checks the ticket and the app
 * license through SteamGameServer, then a player-count limit, and finally queues either the
 * settings plus a successful LoginResponsePacket, or a refusal that is sent at once before the
 * client is removed.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Open.Nat;
    using Steamworks;
    using System;
    using System.Collections.Generic;
    using UI.Dialogues;
    using UI.Server;
    using UI.Settings;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class LoginPacket : PacketForServer
    {
        public string Username { get; set; }

        public string Version { get; set; }

        public ulong ID { get; set; }

        public LoginPacket()
        {
        }

        protected override int GetOpCode()
        {
            return 1;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddString(Username);
            bytestream.AddString(Version);

            bytestream.AddLong((long)ID);
            // The ticket is requested while serializing, so each send asks Steam for a new one;
            // m_pcbTicket receives its real length, which may be less than 512.
            SteamUser.GetAuthSessionTicket(m_Ticket, 512, out m_pcbTicket);

            bytestream.AddInt((int)m_pcbTicket);

            // All 512 buffer bytes are written whatever the real ticket length, so deSerialize can
            // read a fixed count; the length field tells the server how many of them are valid.
            for (int i = 0; i < m_Ticket.Length; i++)
                bytestream.AddByte(m_Ticket[i]);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            Username = bytestream.GetString();
            Version = bytestream.GetString();

            ID = (ulong)bytestream.GetLong();
            m_pcbTicket = (uint)bytestream.GetInt();
            for (int i = 0; i < m_Ticket.Length; i++)
                m_Ticket[i] = (byte)bytestream.GetByte();
        }

        uint m_pcbTicket;
        private byte[] m_Ticket = new byte[512];

        public override void Execute(Client client)
        {
            bool success = false;
            string Error = "no-error";
            client.PlayerName = Username;
            client.Version = Version;
            client.SteamID = new CSteamID(ID);
            Debug.Log("Client[" + client.IP + "] with username: " + Username + " has connected. ID is: " + ID);

            // A zero length means no ticket was obtained, so Steam is not asked at all.
            if (m_pcbTicket != 0)
            {
                EBeginAuthSessionResult pResult = SteamGameServer.BeginAuthSession(m_Ticket, (int)m_pcbTicket, client.SteamID);

                if (pResult == EBeginAuthSessionResult.k_EBeginAuthSessionResultOK)
                {
                    EUserHasLicenseForAppResult Result = SteamGameServer.UserHasLicenseForApp(client.SteamID, Steamworks.SteamUtils.GetAppID());
                    Error = Result.ToString();

                    if (Result == EUserHasLicenseForAppResult.k_EUserHasLicenseResultHasLicense)
                    {
                        success = true;
                    }
                }

                // The auth session is ended right after the license check, whether the check
                // passed or not.
                SteamGameServer.EndAuthSession(client.SteamID);
            }
            else
            {
                Error = "Invalid authorization ticket.";
            }

            // Worked example: a MaxPlayers setting of 2 gives 2 * 98 + 2 = 198, and login is
            // refused only when more than 198 clients are already listed.
            var maxPlayers = ServerSettings.Instance[ServerSettings.F.MaxPlayers] * 98;
            maxPlayers = maxPlayers + 2;

            if (Server.Instance.Clients.Count > maxPlayers)
            {
                Error = "Server full";
                success = false;
            }

            RunOnUnity.RunFrame(() =>
            {
                if (success)
                {
                    client.AddPacket(new ServerSettingsPacket());
                    var resp = new LoginResponsePacket();
                    resp.Message = ServerSettings.Instance[ServerSettings.S.WelcomeMessage];
                    resp.Success = true;
                    resp.Official = true;

                    resp.SceneName = SceneManager.GetActiveScene().name;
                    resp.ClientID = ID;

                    if (resp.Official)
                    {
                        resp.ServerIP = SteamGameServer.GetPublicIP();
                        resp.STEAM_UDP_PORT = (ushort)ServerSettings.Instance[ServerSettings.I.UDP_STEAM_PORT];
                        resp.GAME_UDP_PORT = (ushort)ServerSettings.Instance[ServerSettings.I.UDP_PORT];

                        resp.ServerID = SteamGameServer.GetSteamID().m_SteamID;
                    }

                    // On success nothing is sent here; both packets wait in the client's queue.
                    client.AddPacket(resp);
                }
                else
                {
                    client.AddPacket(new LoginResponsePacket { Message = Error, Success = false });
                    // Sent before Remove so the refusal goes out while the client is still
                    // registered.
                    client.Send();
                    Server.Instance.Remove(client);
                }


            });
        }
    }
}
