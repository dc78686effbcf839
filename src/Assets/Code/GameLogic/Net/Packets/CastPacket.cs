/*
 * Server-bound packet telling the server that the player's entity starts or stops a cast action.
 * It carries the action type and a start flag, and executes on the Unity thread against the
 * client's Fish.
 */
using System;
using System.Linq;
using NORTERIX;
using System.Net.Sockets;
using Assets.Code.GameLogic.Things.Actions;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class CastPacket:PacketForServer
    {
        public ThingAction.Type type;
        public bool start;
        public CastPacket(){}
        public CastPacket(ThingAction.Type type, bool start)
        {
            this.type = type;
            this.start = start;
        }
        protected override int GetOpCode()
        {
            return 25;
        }
        protected override void enSerialize(ByteStream bytestream)
        {
            // Type is written as one byte, so ThingAction.Type values must fit in a byte.
            bytestream.AddByte((int)type);
            bytestream.AddByte(start ? 1 : 0);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            type = (ThingAction.Type)bytestream.GetByte();
            // Any byte other than 1 reads as false.
            start = bytestream.GetByte() == 1;
        }

        public override void Execute(Client c)
        {
            RunOnUnity.RunFrame(() =>
            {
                // Ignored when the client has no entity yet.
                if (c.Fish != null)
                    c.Fish.Cast(type, start);
            });
        }
    }
}
