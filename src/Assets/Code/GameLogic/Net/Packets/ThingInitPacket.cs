/*
 * Sends a client what it needs to create an entity locally: its ID, resource path, position,
 * rotation and scale. The server builds it from an ActiveThing, and Execute on the client asks the
 * Map to instantiate the entity and then applies the scale.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Code.Maps;
    using Things.Referencing;
    using UnityEngine;

    public class ThingInitPacket : PacketForPlayer
    {
        public int id;
        public string reference;
        public Vector3 position;
        public Vector3 rotation;
        public float scale;

        public ThingInitPacket()
        {
        }

        public ThingInitPacket(ActiveThing thing)
        {
            id = thing.ID;
            var refe = thing.Refe;

            // Without a ResourceReference the constructor logs an error, calls Application.Quit
            // and returns early, leaving reference, position, rotation and scale at their
            // defaults.
            if (refe == null)
            {
                Debug.LogError("Missing ResourceReference on: " + thing.name);
                Application.Quit();
                return;
            }

            reference = refe.path;
            position = thing.Position;
            rotation = thing.Rotation;
            scale = thing.Scale;
            if (string.IsNullOrEmpty(reference))
            {
                Debug.LogError("reference is invalid: " + thing);
            }
        }

        protected override int GetOpCode()
        {
            return 21;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            bytestream.AddString(reference);

            // Position and rotation each use the 12-byte form and scale a 4-byte float;
            // deSerialize reads them in this same order.
            bytestream.AddPosition12B(position);
            bytestream.AddPosition12B(rotation);
            bytestream.AddFloat4B(scale);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            reference = bytestream.GetString();

            position = bytestream.GetPosition12B();
            rotation = bytestream.GetPosition12B();
            scale = bytestream.GetFloat4B();
        }

        public override void Execute()
        {
            // Checked before queuing, so an empty reference never reaches the Map.
            if (string.IsNullOrEmpty(reference))
            {
                return;
            }

            RunOnUnity.RunFrame(() =>
            {
                if (Map.Instance == null)
                {
                    return;
                }
                var thing = Map.Instance.NETInstanceThing(id, reference, position, rotation);

                // NETInstanceThing can return null, in which case the scale is skipped.
                if (thing != null)
                    thing.Scale = scale;
            });
        }
    }
}
