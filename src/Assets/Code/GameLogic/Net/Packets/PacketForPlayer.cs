/*
 * Base for packets handled on the player side; Execute takes no connection.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;

    public abstract class PacketForPlayer : BasePacket
    {
        public abstract void Execute();
    }
}
