/*
 * Tells a client to remove an entity by ID; the ID goes as a short and is handed to the map's
 * NETDestroyThing.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Code.Maps;
    using System;

    public class ThingDestroyPacket : PacketForPlayer
    {
        public int id;

        public ThingDestroyPacket()
        {
        }

        public ThingDestroyPacket(ActiveThing thing)
        {
            id = thing.ID;
        }

        protected override int GetOpCode()
        {
            return 22;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
        }

        public override void Execute()
        {
            RunOnUnity.RunFrame(() =>
           {
               if (Map.Instance == null)
               {
                   // Unlike the other handlers, a missing Map throws inside the frame callback
                   // instead of returning quietly.
                   throw new Exception("Map not existing");
               }

               Map.Instance.NETDestroyThing(id);
           });
        }
    }
}
