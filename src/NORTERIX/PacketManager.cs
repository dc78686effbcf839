using System;
using System.Collections.Generic;

namespace NORTERIX
{
    /// <summary>
    /// Opcode registry of the TCP packets. The first lookup after _packetsWereLoaded is cleared
    /// registers every concrete BasePacket of the game assembly under the opcode it reports.
    /// </summary>
    public static class PacketManager
    {
        public static bool _packetsWereLoaded;
        public static Dictionary<int, Type> TCPpacketTypes = new Dictionary<int, Type>();

        private static readonly object _lock = new object();

        public static BasePacket PacketForOpcode(int opcode)
        {
            lock (_lock)
            {
                if (!_packetsWereLoaded)
                {
                    LoadPackets();
                }
                return (BasePacket)Activator.CreateInstance(TCPpacketTypes[opcode]);
            }
        }

        private static void LoadPackets()
        {
            Dictionary<int, Type> types = new Dictionary<int, Type>();
            foreach (Type type in typeof(BasePacket).Assembly.GetTypes())
            {
                if (!type.IsAbstract && type.IsSubclassOf(typeof(BasePacket)))
                {
                    types.Add(((BasePacket)Activator.CreateInstance(type)).OpCode, type);
                }
            }
            TCPpacketTypes = types;
            _packetsWereLoaded = true;
        }
    }
}
