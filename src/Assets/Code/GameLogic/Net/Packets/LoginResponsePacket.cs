/*
 * Carries the server's login answer to the client and drives the client's next steps. The wire
 * layout depends on two flags: the Steam server ID, IP and ports appear only when Official is set,
 * the scene name and client ID only when Success is set, and Message always comes last. When
 * Official is set, reading the packet also opens a Steam game connection, and Execute returns its
 * token to the server in a LoginConfirmationPacket before the scene is loaded.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Steamworks;
    using System;
    using System.Collections;
    using UnityEngine;

    public class LoginResponsePacket : PacketForPlayer
    {
        public bool Success;
        public bool Official;
        public string SceneName = string.Empty;
        public string Message = string.Empty;
        public long TIME_MS;

        public ulong ClientID;

        public ulong ServerID;
        public uint ServerIP;

        public ushort STEAM_UDP_PORT;
        public ushort GAME_UDP_PORT;

        int connection;

        byte[] token;

        public LoginResponsePacket()
        {
        }

        protected override int GetOpCode()
        {
            return 2;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            // Both booleans share one flag field; deSerialize reads them back as bits 0 and 1 in
            // this order.
            bytestream.AddFlag(Success, Official);

            if (Official)
            {
                bytestream.AddLong((long)ServerID);
                bytestream.AddInt((int)ServerIP);

                bytestream.AddShort(STEAM_UDP_PORT);
                bytestream.AddShort(GAME_UDP_PORT);
            }

            if (Success)
            {
                bytestream.AddString(SceneName);
                bytestream.AddLong((long)ClientID);
            }

            bytestream.AddString(Message);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            BitArray flag = bytestream.GetBitArray();
            Success = flag[0];
            Official = flag[1];

            if (Official)
            {
                ServerID = (ulong)bytestream.GetLong();
                ServerIP = (uint)bytestream.GetInt();

                STEAM_UDP_PORT = (ushort)bytestream.GetShort();
                GAME_UDP_PORT = (ushort)bytestream.GetShort();

                // This runs while reading, so token and connection are ready before Execute runs;
                // connection keeps InitiateGameConnection's return value and goes to the server
                // with the token.
                token = new byte[2048];
                connection = SteamUser.InitiateGameConnection(token, token.Length, new CSteamID(ServerID), ServerIP, STEAM_UDP_PORT, true);
                Debug.Log("connection: " + connection);
            }

            if (Success)
            {
                SceneName = bytestream.GetString();
                ClientID = (ulong)bytestream.GetLong();
            }

            Message = bytestream.GetString();
        }

        public override void Execute()
        {
            // Started directly, outside the frame callback, so the UDP connection is begun before
            // the dialogs close and the scene loads.
            if (Success)
                Player.Instance.StartConnectingUDP(ClientID, GAME_UDP_PORT);

            RunOnUnity.RunFrame(() =>
            {
                Dialogue.CloseAll();

                if (Success)
                {
                    if (Official)
                    {
                        Player.Instance.SendToServer(new LoginConfirmationPacket(token, connection));
                    }

                    Assets.Code.UI.LoadingScreen.Load(SceneName, () =>
                    {
                        // Sent only once the loading screen reports the scene as loaded.
                        Player.Instance.SendToServer(new LoadingFinishedPacket());
                    });
                }
                else
                {
                    Dialogue.ShowOk("Server refused your connection: " + Message);
                    // On refusal the local Player object is destroyed after the message is shown.
                    UnityEngine.Object.Destroy(Player.Instance.gameObject);
                }
            });
        }
    }
}
