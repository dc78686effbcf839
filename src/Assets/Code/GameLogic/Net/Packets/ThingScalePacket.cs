/*
 * Carries a change to one thing's scale. The second constructor copies the thing's ID and scale.
 * The ID is written as a short and the scale with AddFloat2B, and they are read back in the same
 * order. Execute applies the new scale on the Unity main thread through RunOnUnity.RunFrame.
 */
using System;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ThingScalePacket : PacketForPlayer
    {
        public int id;
        public float scale;
        public ActiveThing t;
        public ThingScalePacket() {

        }
        public ThingScalePacket(ActiveThing thing) {
            t = thing;
            id = thing.ID;
            scale = thing.Scale;
            
        }
        
        protected override int GetOpCode()
        {
            return 23;
        }
        protected override void enSerialize(NORTERIX.ByteStream bytestream)
        {
            bytestream.AddShort(id);
            bytestream.AddFloat2B(scale);
        }
        protected override void deSerialize(NORTERIX.ByteStream bytestream)
        {
            id = bytestream.GetShort();
            scale = bytestream.GetFloat2B();
        }

        public override void Execute()
        {
            RunOnUnity.RunFrame(() =>
            {
                if (Code.Maps.Map.Instance == null)
                {
                    throw new Exception("Map not existing");
                }
                // If the entry is not an ActiveThing, the map is asked for the thing by ID, and
                // this scale value is dropped rather than kept.
                ActiveThing th = (Code.Maps.Map.Instance.Things[id] as ActiveThing);
                if (th == null)
                {
                    Code.Maps.Map.Instance.NETRequestThing(id);
                    return;
                }
                th.Scale = scale;
            });
        }
    }
}
