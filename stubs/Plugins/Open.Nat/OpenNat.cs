// Stands in for the Open.NAT library (UPnP router): one router on this machine that keeps the port mappings it is asked for in memory.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Open.Nat
{
    public enum Protocol
    {
        Tcp,
        Udp
    }

    public class Mapping
    {
        public Mapping(Protocol protocol, int privatePort, int publicPort, string description)
        {
            Protocol = protocol;
            PrivatePort = privatePort;
            PublicPort = publicPort;
            Description = description;
        }

        public Protocol Protocol { get; private set; }
        public int PrivatePort { get; private set; }
        public int PublicPort { get; private set; }
        public string Description { get; private set; }
    }

    public class NatDevice
    {
        private readonly List<Mapping> _mappings = new List<Mapping>();

        /// <summary>
        /// Adds the mapping, replacing one on the same public port and protocol.
        /// </summary>
        public Task CreatePortMapAsync(Mapping mapping)
        {
            lock (_mappings)
            {
                _mappings.RemoveAll(m => m.PublicPort == mapping.PublicPort && m.Protocol == mapping.Protocol);
                _mappings.Add(mapping);
            }
            return Task.CompletedTask;
        }

        public Task DeletePortMapAsync(Mapping mapping)
        {
            lock (_mappings)
            {
                _mappings.RemoveAll(m => m.PublicPort == mapping.PublicPort && m.Protocol == mapping.Protocol);
            }
            return Task.CompletedTask;
        }

        public Task<IEnumerable<Mapping>> GetAllMappingsAsync()
        {
            lock (_mappings)
            {
                return Task.FromResult<IEnumerable<Mapping>>(_mappings.ToList());
            }
        }
    }

    public class NatDiscoverer
    {
        private static readonly NatDevice _device = new NatDevice();

        /// <summary>
        /// Finds the router: always the same one, at once.
        /// </summary>
        public Task<NatDevice> DiscoverDeviceAsync()
        {
            return Task.FromResult(_device);
        }
    }
}
