/*
 * A client's request for one entity's data by ID; the server answers with a ThingInitPacket sent
 * at once.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Code.Maps;

    public class ThingRequestPacket : PacketForServer
    {
        public int ID;

        public ThingRequestPacket()
        {
        }

        protected override int GetOpCode()
        {
            return 35;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(ID);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            // Written with AddShort but read unsigned, so the server sees IDs in 0–65535.
            ID = bytestream.GetUnsignedShort();
        }

        public override void Execute(Client client)
        {
            // Ignored unless the client is connected and has loaded the map; an unknown ID, an
            // inactive server or a missing Map also get no reply.
            if (client.IsConnected && client.HasLoadedMap)
            {
                RunOnUnity.RunFrame(() =>
                {
                    if (!Server.Active || Map.Instance == null)
                    {
                        return;
                    }
                    var t = Map.Instance.Things[ID] as ActiveThing;
                    if (t != null)
                    {
                        client.AddPacket(new ThingInitPacket(t));
                        client.Send();
                    }
                });
            }
        }
    }
}
