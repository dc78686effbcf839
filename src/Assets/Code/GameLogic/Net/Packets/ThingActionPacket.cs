/*
 * Tells clients that an entity started or stopped an action of a given type; Execute passes both
 * to that entity's Cast.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Code.Maps;
    using Things.Actions;
    using System;

    public class ThingActionPacket : PacketForPlayer
    {
        public int id;

        public ThingAction.Type type;

        public bool start;

        /// <summary>
        /// Set only by the constructor on the sending side and not serialized, so it stays null on
        /// a received packet.
        /// </summary>
        public ActiveThing t;

        public ThingActionPacket()
        {
        }

        public ThingActionPacket(LivingEntity thing, ThingAction.Type type, bool start)
        {
            t = thing;
            id = thing.ID;
            this.type = type;
            this.start = start;
        }

        protected override int GetOpCode()
        {
            return 24;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            // The action type takes one byte on the wire; start goes as 1 or 0, and on reading
            // only 1 counts as true.
            bytestream.AddByte((int)type);
            bytestream.AddByte((start ? 1 : 0));
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            type = (ThingAction.Type)bytestream.GetByte();
            start = bytestream.GetByte() == 1;
        }

        public override void Execute()
        {
            RunOnUnity.RunFrame(() =>
           {
               if (Map.Instance == null)
               {
                   return;
               }

               LivingEntity livingEntity = Map.Instance.Things[id] as LivingEntity;
               if (livingEntity == null)
               {
                   // An unknown entity is requested from the server, but this action itself is
                   // dropped, not retried.
                   Map.Instance.NETRequestThing(id);
                   return;
               }

               livingEntity.Cast(type, start);
           });
        }
    }
}
