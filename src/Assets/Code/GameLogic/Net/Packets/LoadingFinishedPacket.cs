/*
 * Server-bound packet with no body, sent once the client has loaded the map. In response the
 * server sends an init packet for every active thing and then marks the client as loaded.
 */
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
                foreach (var thing in Map.Instance.ActiveThings)
                {
                    // Null entries and KingScepter instances get no init packet.
                    if (thing != null && !(thing is GameLogic.Things.Crabs.KingScepter))
                    {
                        client.AddPacket(new ThingInitPacket(thing));
                    }
                }
                // The flag is set only after all init packets are queued.
                client.HasLoadedMap = true;
            });
        }
    }
}
