/*
 * Parses a dotted IPv4 string into a host-order 32-bit integer.
 */
using System.Net;
namespace NORTERIX
{
	public class SteamUtils
	{
		public static uint GetUIntIP32(string ip)
		{
			return (uint)IPAddress.NetworkToHostOrder((int)IPAddress.Parse(ip).Address);
		}
	}
}
