/*
 * The server's echo of a ping, carrying the client's own send time back so the client can measure
 * the round trip.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using System;

    public class PingPacketForPlayer : PacketForPlayer
    {
        private long time;

        public PingPacketForPlayer()
        {
        }

        public PingPacketForPlayer(PingPacketForServer p)
        {
            time = p.time;
        }

        protected override int GetOpCode()
        {
            return 10;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddLong(time);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            time = bytestream.GetLong();
        }

        public override void Execute()
        {
            // Both stamps come from this client's UTC clock; a gap of 450,000 ticks at 10,000
            // ticks per millisecond gives a ping of 45.
            Player.Instance.Ping = (DateTime.UtcNow.Ticks - time) / TimeSpan.TicksPerMillisecond;
        }
    }
}
