/*
 * Tells the owning client the server-side physics state of its current entity: whether it is under
 * rigid control, whether it is stunned, and its velocity. Execute applies it only when the ID
 * matches the local PlayerController's current entity.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using System.Collections;
    using UnityEngine;

    public class MyStatePacket : PacketForPlayer
    {
        public int entityId;

        public bool RigidControll;
        public bool Stunned;

        public Vector3 Velocity;

        public MyStatePacket()
        {
        }

        protected override int GetOpCode()
        {
            return 40;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(entityId);

            // Velocity is packed into six bytes with a parameter of 50, and GetPosition6B on the
            // reading side passes the same 50.
            bytestream.AddPosition6B(Velocity, 50);

            bytestream.AddBitArray(new BitArray(new bool[]
            {
                RigidControll,
                Stunned
            }));
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            entityId = bytestream.GetShort();

            Velocity = bytestream.GetPosition6B(50);

            var bits = bytestream.GetBitArray();
            RigidControll = bits[0];
            Stunned = bits[1];
        }

        public override void Execute()
        {
            RunOnUnity.RunFrame(() =>
            {
                if (PlayerController.Instance != null)
                {
                    var entity = PlayerController.Instance.CurrentLivingEntity;
                    if (entity != null && entity.ID == entityId)
                    {
                        entity.RigidControll = RigidControll;
                        // A dead entity still records the control flag, but its interpolator and
                        // velocity are left alone.
                        if (!entity.Dead)
                        {
                            entity.Interpolator.enabled = RigidControll;

                            // The velocity is set through RunFixed rather than in this frame
                            // callback, keeping the rigidbody change on the fixed-step path.
                            RunOnUnity.RunFixed(() =>
                            {
                                entity.rigidbody.velocity = Velocity;
                            });
                        }
                    }
                }
            });
        }
    }
}
