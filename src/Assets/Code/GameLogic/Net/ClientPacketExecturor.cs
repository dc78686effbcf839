using System;

namespace Assets.Code.GameLogic.Net
{
    public class ClientPacketExecturor : NORTERIX.PacketExecutor
    {
        Client c;
        public ClientPacketExecturor(Client cl)
        {
            c = cl;
        }
        override protected void aExecutePacket(NORTERIX.BasePacket packet)
        {
            // Only PacketForServer packets run, given this client; any other kind throws with its
            // type name.
            if (packet is Packets.PacketForServer)
                ((Packets.PacketForServer)packet).Execute(c);
            else
                throw new NotImplementedException("" + packet.GetType().Name);
        }
    }
}
