/*
 * Looks up a device's hardware address from its IP address. GetMacAddress asks Windows directly
 * through SendARP in iphlpapi.dll and returns six raw bytes or null. GetMacAddressString formats
 * those bytes as colon-separated hex, and the two async methods only run the synchronous ones on a
 * thread-pool thread. GetMacAddressAlternate takes a separate route: it runs the arp command and
 * cuts the address out of the text it prints. Failures are logged as warnings through LogManager
 * and reported as null or an empty string.
 */
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Pritarix.Standard.Network
{
    /// <summary>
    /// Static class to obtain Mac addresss
    /// </summary>
    public static class MacAddresses
    {
        /// <summary>
        /// Estraire l'adresse MAC d'une carte réseau distante
        /// </summary>
        /// <param name="destIP">
        /// Adresse IP de la machine distante
        /// (sous forme d'entier)
        /// </param>
        /// <param name="srcIP">
        /// Adresse IP de la carte qu'on veut utiliser
        /// pour envoyer la requête SendArp
        /// (sous forme d'entier)
        /// </param>
        /// <param name="macAddress">
        /// Tampon qui reçoit l'adresse Mac de la carte distante
        /// </param>
        /// <param name="macAddressLength">
        /// Taille du tampon de l'adresse Mac
        /// </param>
        /// <returns>
        /// Renvoie 0 si la requête a correctement aboutie ;
        /// dans ce cas, l'adresse MAC de la machine distante
        /// peut être lue dans l'argument macAddress
        /// </returns>
        [System.Runtime.InteropServices.DllImport("iphlpapi.dll", EntryPoint = "SendARP", ExactSpelling = true)]
        public static extern int SendARP(
           uint destIP, uint srcIP, byte[] macAddress, ref uint macAddressLength);

        /// <summary>
        /// Returns the MAC address of an ip remote device, as trame-ordered bytes
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetMacAddress(IPAddress address)
        {
            // SendARP exists only in the Windows library, so on any other system the method
            // returns null without trying.
            if (!Models.Diagnostics.OSVersions.isWindows())
            {
                return null;
            }
            // Six bytes hold an Ethernet address. The length is passed by reference because
            // SendARP reports through it how many bytes it wrote.
            var macAddr = new byte[6];
            var macAddrLen = (uint)macAddr.Length;
            // The address is not null-checked and this line sits outside the try, so a null
            // address throws here; GetMacAddressString catches that and returns an empty string.
            var addressBytes = address.GetAddressBytes();
            var ip3 = (uint)addressBytes[3] << 24;
            var ip2 = (uint)addressBytes[2] << 16;
            var ip1 = (uint)addressBytes[1] << 8;
            var ip0 = (uint)addressBytes[0];
            var destIP = ip3 + ip2 + ip1 + ip0;
            try
            {
                // A source of 0 leaves the choice of interface to the system. Any non-zero return
                // code counts as failure and falls through to return null.
                if (SendARP(destIP, 0, macAddr, ref macAddrLen) == 0)
                {
                    return macAddr;
                }
            }
            catch (Exception ex)
            {
                string msg = "Exception when getting the Mac Address " + ex.Message + " ";
                // Reached for example when iphlpapi.dll or its SendARP entry cannot be loaded; the
                // failure is logged as a warning and null is returned.
                LogManager.WriteAll(msg, ex.StackTrace, LogMessageType.Warning);
            }
            return null;
        }

        /// <summary>
        /// Returns the MAC address of an ip remote device, as a colon separated string read from the arp command
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static string GetMacAddressAlternate(IPAddress address)
        {

            var sip = address.ToString();
            var macAddress = String.Empty;
            Process pProcess = new Process();
            pProcess.StartInfo.FileName = "arp";
            // Runs arp -a filtered to this address and reads its whole standard output, without a
            // shell or a window.
            pProcess.StartInfo.Arguments = "-a " + sip;
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.Start();
            var strOutput = pProcess.StandardOutput.ReadToEnd();
            pProcess.WaitForExit();
            pProcess.Dispose();
            var substrings = strOutput.Split('-');
            if (substrings.Length > 8)
            {
                // Takes the last two characters of piece 3 and the first two of piece 8, then
                // joins all six pairs with colons, giving for example "aa:bb:cc:dd:ee:ff".
                macAddress = substrings[3].Substring(Math.Max(0, substrings[3].Length - 2))
                        + ":" + substrings[4] + ":" + substrings[5]
                        + ":" + substrings[6] + ":" + substrings[7] + ":"
                        + substrings[8].Substring(0, 2);
                return macAddress;
            }
            // Returned when the output has too few dashes, for example when arp lists no entry for
            // the address, as for the local machine's own IP.
            return "OWN Machine";
        }

        /// <summary>
        /// Returns the MAC address of an ip remote device, as trame-ordered bytes
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static async Task<byte[]> GetMacAddressAsync(IPAddress address)
        {
            // Moves the blocking SendARP call off the caller's thread. An exception from
            // GetMacAddress, such as the one for a null address, surfaces when the task is
            // awaited.
            return await Task.Run(() => GetMacAddress(address));
        }

        /// <summary>
        /// Get Mac Address as string separated with 
        /// </summary>
        /// 
        /// returns an empty string when address is invalid or cannot be retrieved
        /// 
        /// <param name="address">IP Address</param>
        /// <returns></returns>
        public static string GetMacAddressString(IPAddress address)
        {
            // Stays empty when GetMacAddress returns null or throws.
            string result = "";
            try
            {
                byte[] macAddress;

                macAddress = GetMacAddress(address);
                // Each byte becomes two uppercase hex digits, so six bytes give a 17-character
                // string such as "00:1A:2B:3C:4D:5E", the length IsValidMacAddress checks for.
                if (macAddress != null)
                    result = string.Join(":", macAddress.Select(c => c.ToString("X2")).ToArray());
            }
            catch (Exception ex)
            {
                string msg = "Exception when getting the Mac Address string " + ex.Message + " ";
                LogManager.WriteAll(msg, ex.StackTrace, LogMessageType.Warning);
            }
            return result;
        }

        /// <summary>
        /// Get Mac Address as string separated with 
        /// </summary>
        /// 
        /// returns an empty string when address is invalid or cannot be retrieved
        /// 
        /// <param name="address">IP Address</param>
        /// <returns></returns>
        public static async Task<string> GetMacAddressStringAsync(IPAddress address)
        {
            // Same thread-pool offload; because GetMacAddressString catches its exceptions, this
            // task ends with a string rather than a fault.
            return await Task.Run(() => GetMacAddressString(address));
        }

        /// <summary>
        /// Check if a a string is a valid Mac Address string
        /// </summary>
        /// <param name="macAddress">string containing the Mac address</param>
        /// <returns></returns>
        public static bool IsValidMacAddress(ref string macAddress)
        {
            // Only null and length are checked. 17 is six two-character pairs plus five
            // separators, so any 17-character string passes; the ref argument is never changed.
            return ((macAddress != null) && (macAddress.Length == 17));
        }
    }
}
