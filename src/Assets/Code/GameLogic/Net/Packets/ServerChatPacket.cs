/*
 * Delivers a chat line to clients as coming from a map entity, giving the entity's ID, its display
 * name and the message text.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using UI.Settings;
    using Code.Maps;

    public class ServerChatPacket : PacketForPlayer
    {
        public int id;

        public string name;

        public string message;

        public ServerChatPacket()
        {
        }

        protected override int GetOpCode()
        {
            return 46;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddShort(id);
            bytestream.AddString(name);
            bytestream.AddString(message);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            id = bytestream.GetShort();
            name = bytestream.GetString();
            message = bytestream.GetString();
        }

        public override void Execute()
        {
            RunOnUnity.RunFrame(() =>
           {
               if (Map.Instance != null)
               {
                   // If the entry is not a LivingEntity the cast yields null and the message is
                   // dropped; unlike ThingActionPacket, no request for the entity is made.
                   LivingEntity thing = Map.Instance.Things[id] as LivingEntity;
                   if (thing != null)
                   {
                       // The sender's name overwrites the GameObject name before the message is
                       // shown.
                       thing.name = name;
                       thing.SayMessage(message);
                   }
               }
           });
        }
    }
}
