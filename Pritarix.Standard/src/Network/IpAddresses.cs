/*
 * IPv4 subnet checks over dotted-quad strings, and the local address that shares a subnet with a
 * given address (for example the PC's address on an access point's network).
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Pritarix.Standard.Network
{
    public static class IpAddresses
    {
        /// <summary>
        /// True when both IPv4 addresses fall in the same subnet under the mask (255.255.255.0 by
        /// default); false when either does not parse.
        /// </summary>
        public static bool IsAddressOnSubnet(string address, string otherAddress, string subnetMask = "255.255.255.0")
        {
            if (!IPAddress.TryParse(address, out var a) || !IPAddress.TryParse(otherAddress, out var b) ||
                !IPAddress.TryParse(subnetMask, out var m))
                return false;
            var ab = a.GetAddressBytes();
            var bb = b.GetAddressBytes();
            var mb = m.GetAddressBytes();
            if (ab.Length != 4 || bb.Length != 4 || mb.Length != 4) return false;
            for (var i = 0; i < 4; i++)
                if ((ab[i] & mb[i]) != (bb[i] & mb[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// The IPv4 address of this machine's up interface that lies on the subnet of the given
        /// address, or null.
        /// </summary>
        public static IPAddress GetLocalIP(string address, string subnetMask)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address)
                .FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork &&
                                      IsAddressOnSubnet(ip.ToString(), address, subnetMask));
        }
    }
}
