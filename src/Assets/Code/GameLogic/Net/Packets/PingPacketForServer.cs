/*
 * Client-to-server ping that reports the client's last measured ping and stamps the current UTC
 * ticks; the server stores the reported value on the Client and echoes the stamp straight back.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using System;

    public class PingPacketForServer : PacketForServer
    {
        public long lastPing;
        public long time;

        public PingPacketForServer()
        {
        }

        protected override int GetOpCode()
        {
            return 11;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddLong(Player.Instance.Ping);
            bytestream.AddLong(DateTime.UtcNow.Ticks);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            lastPing = bytestream.GetLong();
            time = bytestream.GetLong();
        }

        public override void Execute(Client c)
        {
            c.Ping = lastPing;

            c.AddPacket(new PingPacketForPlayer(this));
            // Sent immediately, so the echo's delay adds little to the measured round trip.
            c.Send();
        }
    }
}
