using System.Threading.Tasks;

using Xamarin.Forms;

using Plugin.Permissions.Abstractions;

namespace Pritarix.XF.Models.Hardware
{
    /// <summary>
    /// Wi-Fi control through the platform's IWifiConnection; without one, Wi-Fi control is reported as not supported.
    /// </summary>
    public class WifiConnection
    {
        private static IWifiConnection _wifiConnection
            = DependencyService.Get<IWifiConnection>();

        public static bool IsWifiCodeImplementedOrSupported()
        {
            if (_wifiConnection == null)
                return false;

            return _wifiConnection.IsWifiCodeImplementedOrSupported();
        }

        public static bool? IsWifiEnable()
        {
            return _wifiConnection?.IsWifiEnable();
        }

        public static string GetConnectedWifiSSID()
        {
            return _wifiConnection?.GetConnectedWifiSSID();
        }

        public static bool IsLocationPermissionNeededForSSID()
        {
            if (_wifiConnection == null)
                return false;

            return _wifiConnection.IsLocationPermissionNeededForSSID();
        }

        public static bool IsLocationServiceNeededForSSID()
        {
            if (_wifiConnection == null)
                return false;

            return _wifiConnection.IsLocationServiceNeededForSSID();
        }

        /// <summary>
        /// True when the SSID can be read: the location permission is granted and the location service is on,
        /// wherever the platform needs them for it.
        /// </summary>
        public static async Task<bool> IsLocationServicesAndPermisionsConditionsSatisfy()
        {
            if (IsLocationPermissionNeededForSSID() && await Permissions.IsPermissionGranted(Permission.Location) != true)
                return false;

            if (IsLocationServiceNeededForSSID() && !PlatformHardwareServices.IsLocationEnabled())
                return false;

            return true;
        }

        public static async Task ConnectToOpenWifi(string ssid, string password = null)
        {
            if (_wifiConnection == null)
                return;

            await _wifiConnection.ConnectToOpenWifi(ssid, password);
        }
    }
}
