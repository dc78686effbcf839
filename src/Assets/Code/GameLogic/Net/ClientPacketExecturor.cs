/*
 * Runs each received packet that derives from Packets.PacketForServer against the stored client,
 * and throws for any other packet type.
 */
using System;

namespace Assets.Code.GameLogic.Net
{
    public class ClientPacketExecturor : NORTERIX.PacketExecutor
    {
        Client _client;
        public ClientPacketExecturor(Client client)
        {
            _client = client;
        }
        override protected void aExecutePacket(NORTERIX.BasePacket packet)
        {
            // Any other packet fails with NotImplementedException naming its runtime type.
            if (packet is Packets.PacketForServer)
                ((Packets.PacketForServer)packet).Execute(_client);
            else
                throw new NotImplementedException(packet.GetType().Name);
        }
    }
}
