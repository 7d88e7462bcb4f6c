using System.Threading.Tasks;

namespace Pritarix.XF.Models.Hardware
{
    /// <summary>
    /// Platform side of WifiConnection (the Android head implements it in WifiConnectionAndroid).
    /// </summary>
    public interface IWifiConnection
    {
        bool? IsWifiEnable();
        bool? EnableWifi(bool enable);
        bool IsLocationPermissionNeededForSSID();
        bool IsLocationServiceNeededForSSID();
        bool? Disconnect();
        bool? Reconnect();
        Task ConnectToOpenWifi(string ssid, string password = null);
        bool CanGetLocation();
        string GetConnectedWifiSSID();
        bool IsWifiCodeImplementedOrSupported();
    }
}
