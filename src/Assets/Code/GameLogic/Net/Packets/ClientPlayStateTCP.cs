/*
 * Server-bound packet with the client's movement state: three flags, rotation and position. On the
 * Unity thread it updates the server's copy of the player's entity. Position and rotation are only
 * applied when the entity is not under rigid control. A change handler fires when the client's
 * rigid flag differs from the server's.
 */
using NORTERIX;
using System.Net.Sockets;
using UnityEngine;
using Assets.Code.GameLogic.Things;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ClientPlayStateTCP : PacketForServer
    {
        public bool IsSwimming;
        public bool IsSprinting;
        public bool Rigid { get; set; }
        public Vector3 Rotation;
        public Vector3 Position;
        public ClientPlayStateTCP() { }


        protected override int GetOpCode()
        {
            return 8;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            // Flag order is swimming, sprinting, rigid; deSerialize reads bits 0, 1 and 2 in that
            // order.
            bytestream.AddFlag(new bool[]{IsSwimming, IsSprinting, Rigid});

            // Rotation and position each use a range argument that deSerialize must repeat
            // exactly.
            bytestream.AddPosition6B(Rotation, 360 + 1);
            bytestream.AddPosition6B(Position, 255);

        }

        protected override void deSerialize(ByteStream bytestream)
        {
            var bits = bytestream.GetBitArray();
            IsSwimming = bits[0];
            IsSprinting = bits[1];
            Rigid = bits[2];

            Rotation = bytestream.GetPosition6B(360 + 1); 
            Position = bytestream.GetPosition6B(255);
        }

        public override void Execute(Client client)
        {
            // The entity is checked again inside the queued action, since it can die or disappear
            // before that frame.
            if (client.Fish == null)
                return;
            RunOnUnity.RunFrame(() =>
            {
                if (client.Fish != null && !client.Fish.Dead)
                {
                    client.Fish.IsSwimming = IsSwimming;
                    client.Fish.IsSprinting = IsSprinting;
                    client.Fish.TargetRotation = Quaternion.Euler(Rotation);

                    // Under rigid control the server keeps its own pose and only takes the flags
                    // and target rotation.
                    if (!client.Fish.RigidControll)
                    {
                        client.Fish.Position = Position;
                        client.Fish.Rotation = Rotation;
                        client.Fish.Interpolator.NextPosition = Position;
                        client.Fish.Interpolator.Rotation = Rotation;
                        client.Fish.WasUpdate = true;

                    }

                    // The handler receives the server's current RigidControll value, not the Rigid
                    // flag from the packet.
                    if (client.Fish.RigidControll != Rigid)
                        if (client.Fish.OnRigidControllChange != null)
                            client.Fish.OnRigidControllChange.Invoke(client.Fish.RigidControll);
                }
            });
        }
    }
}
