/*
 * Server-bound packet reporting that the client's entity acted on another thing. It carries the
 * action type, the velocity, and the target's id. Serialization writes a type byte, the velocity
 * packed with scale 15 and a short id, and deserialization must read them in that same order.
 * Execution runs on the Unity thread and dispatches by action type to the entity's bite or eat
 * attempt.
 */
using System;
using NORTERIX;
using System.Net.Sockets;
using UnityEngine;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ClientEventPacket:PacketForServer
    {
        ThingAction.Type type;
        public ClientEventPacket(){}
        int ID;
        public Vector3 velocity;
        public ClientEventPacket(ThingAction.Type type, int otherThingId, Vector3 velocity)
        {
            this.type = type;
            this.ID = otherThingId;
            this.velocity = velocity;
        }
        protected override int GetOpCode()
        {
            return 26;
        }
        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddByte((int)type);
            // The 15 argument must match the one in deSerialize or the velocity decodes wrongly.
            bytestream.AddPosition6B(velocity, 15);
            bytestream.AddShort(ID);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            type = (ThingAction.Type)bytestream.GetByte();
            velocity = bytestream.GetPosition6B(15);
            ID = bytestream.GetShort();
        }

        public override void Execute(Client client)
        {
            RunOnUnity.RunFrame(() =>{
                if (client.Fish != null)
                {
                    // The speed is recorded before the target is looked up, so it updates even if
                    // the id does not resolve to an ActiveThing.
                    client.Fish.Magnitude = velocity.magnitude;
                    var otherThing = Assets.Code.Maps.Map.Instance.Things[ID] as ActiveThing;
                    // Things that are not ActiveThing are skipped silently.
                    if (otherThing != null)
                    {
                        switch (type)
                        {
                            case ThingAction.Type.Bite:
                                client.Fish.AttemptToBite(otherThing, velocity);
                                break;
                            // Claw takes the same bite path as Bite.
                            case ThingAction.Type.Claw:
                                client.Fish.AttemptToBite(otherThing, velocity);
                                break;
                            case ThingAction.Type.Eat:
                                client.Fish.AttepmtToEat(otherThing, velocity);
                                break;
                            default:
                                Debug.LogError("Unknown client event packet: " + type);
                                break;
                        }
                    }
                }
            });
        }
    }
}
