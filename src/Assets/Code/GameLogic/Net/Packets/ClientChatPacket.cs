/*
 * Server-bound chat packet carrying a single string. On execution the server has the client's
 * entity say the message on the Unity thread, and the packet is dropped if there is no client or
 * entity.
 */
using System.Text;
using NORTERIX;
using System.Net.Sockets;
using UnityEngine;
using Assets.Code.GameLogic.Things;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class ClientChatPacket : PacketForServer
    {
        public string message;

        public ClientChatPacket() { }
        protected override int GetOpCode()
        {
            return 45;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddString(message);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            message = bytestream.GetString();
        }

        public override void Execute(Client client)
        {
            if (client != null)
            {
                // The Fish check happens inside the queued action, when it actually runs.
                RunOnUnity.RunFrame(() =>
                {
                    if (client.Fish != null)
                        client.Fish.SayMessage(message);
                });
            }
        }

    }
}
