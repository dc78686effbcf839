/*
 * Tells the client which entity it now controls; Execute attaches a PlayerController to it and
 * moves the main camera to its position.
 */
namespace Assets.Code.GameLogic.Net.Packets
{
    using NORTERIX;
    using Code.Maps;
    using UnityEngine;

    public class SpawnResultPacket : PacketForPlayer
    {
        public int id;


        public SpawnResultPacket()
        {
        }

        protected override int GetOpCode()
        {
            return 6;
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
               if (Map.Instance != null)
               {
                   if (Map.Instance.Things[id] != null)
                   {
                       var ctr = Map.Instance.Things[id].gameObject.AddComponent<PlayerController>();
                       Camera.main.transform.position = ctr.transform.position;
                   }
                   else
                   {
                       // The entity isn't known locally yet, so it is requested from the server
                       // and Execute is queued again, repeating with a new request each time until
                       // the entity appears; with no Map the attempt ends without a retry.
                       Map.Instance.NETRequestThing(id);
                       RunOnUnity.RunFrame(Execute);
                   }
               }
           });
        }
    }
}
