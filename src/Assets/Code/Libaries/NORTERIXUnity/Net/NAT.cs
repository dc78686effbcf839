/*
 * Adds and removes port mappings on a UPnP router through Open.Nat. Each public call hands an
 * action to OnDevice, which first discovers a device and then runs the action. Because OnDevice is
 * async void, the caller gets control back at the first await and never learns the outcome; every
 * exception is caught and logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Open.Nat;
using UnityEngine;

namespace Assets.Code.Libaries.NORTERIXUnity.Net
{
    /// <summary>
    /// Port forwarding on the UPnP router. The router is searched for and asked without blocking
    /// the caller; a failure is logged.
    /// </summary>
    public static class NAT
    {
        public static void ForwardPort(ushort port, Protocol protocol, string description)
        {
            // The mapping uses the same number for the public and the private port.
            OnDevice(device => device.CreatePortMapAsync(new Mapping(protocol, port, port, description)));
        }

        public static void DeleteForwardingRule(ushort port, Protocol protocol)
        {
            OnDevice(async device =>
            {
                // ToList collects the matches before anything is deleted, so the deletions do not
                // run while the query is still being enumerated.
                foreach (Mapping mapping in (await device.GetAllMappingsAsync()).Where(m => m.PublicPort == port && m.Protocol == protocol).ToList())
                {
                    await device.DeletePortMapAsync(mapping);
                }
            });
        }

        private static async void OnDevice(Func<NatDevice, Task> action)
        {
            try
            {
                // Discovery and the action are both awaited inside the try block, so a failure in
                // either is logged rather than thrown.
                await action(await new NatDiscoverer().DiscoverDeviceAsync());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
