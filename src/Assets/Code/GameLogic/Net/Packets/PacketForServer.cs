/*
 * Base for packets handled by the server; Execute gets the sending Client.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;

    public abstract class PacketForServer : BasePacket
    {
        public abstract void Execute(Client client);
    }
}
