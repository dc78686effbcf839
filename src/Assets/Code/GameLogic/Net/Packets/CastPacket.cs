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
        public ThingAction.Type a;
        public bool start;
        public CastPacket(){}
        public CastPacket(ThingAction.Type a, bool start)
        {
            this.a = a;
            this.start = start;
        }
        protected override int GetOpCode()
        {
            return 25;
        }
        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddByte((int)a);
            bytestream.AddByte(start ? 1 : 0);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            a = (ThingAction.Type)bytestream.GetByte();
            start = bytestream.GetByte() == 1;
        }

        public override void Execute(Client c)
        {
            RunOnUnity.RunFrame(() =>
            {
                if (c.Fish != null)
                    c.Fish.Cast(a, start);
            });
        }
    }
}
