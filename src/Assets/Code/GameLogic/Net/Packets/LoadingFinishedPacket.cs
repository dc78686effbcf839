using NORTERIX;
using System.Net.Sockets;
using Assets.Code.Maps;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class LoadingFinishedPacket : PacketForServer
    {
        public LoadingFinishedPacket() { }

        protected override int GetOpCode()
        {
            return 3;
        }

        protected override void enSerialize(ByteStream bytestream) { }

        protected override void deSerialize(ByteStream bytestream) { }

        public override void Execute(Client client)
        {
            RunOnUnity.RunFrame(() =>
            {
                foreach (var i in Map.Instance.ActiveThings)
                {
                    if (i != null && !(i is GameLogic.Things.Crabs.KingScepter))
                    {
                        ThingInitPacket c = new ThingInitPacket(i);
                        client.AddPacket(c);
                    }
                }
                client.HasLoadedMap = true;
            });
        }
    }
}
