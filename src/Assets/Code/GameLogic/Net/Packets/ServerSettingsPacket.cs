/*
 * Copies two server switches and the game mode from the server to a client. The work happens
 * during deserialization, which writes straight into the client's ServerSettings and Gameplay
 * singletons, so Execute has nothing left to do.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using Libaries.Generic;
    using NORTERIX;
    using System.Collections;
    using UI.Server;
    using UI.Settings;
    using UnityEngine;

    public class ServerSettingsPacket : PacketForPlayer
    {
        public ServerSettingsPacket()
        {
        }

        protected override int GetOpCode()
        {
            return 100;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddFlag(ServerSettings.Instance[ServerSettings.B.AllowPlayingHerbivore], ServerSettings.Instance[ServerSettings.B.AllowMisc]);

            // The mode travels as its enum name and is parsed back through EnumHelper, so both
            // sides need matching Gameplay.Mode names.
            bytestream.AddString(Gameplay.Instance.GameMode.ToString());
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            BitArray flag = bytestream.GetBitArray();
            ServerSettings.Instance[ServerSettings.B.AllowPlayingHerbivore] = flag[0];
            ServerSettings.Instance[ServerSettings.B.AllowMisc] = flag[1];

            Gameplay.Instance.GameMode = EnumHelper.FromString<Gameplay.Mode>(bytestream.GetString());
        }

        public override void Execute()
        {
        }
    }
}
