/*
 * TEMPORARY, until the host references 010 (Pritarix.XF): the shapes of 010's platform-service
 * interfaces as their callers in 005/010 use them. Delete this file when 010 is referenced.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pritarix.XF.Models.Storage
{
    public interface IFileHelper
    {
        string GetLocalDirectoryPath();
        string GetPublicExternalStoragelDirectoryPath();
        string GetPrivateSharedStoragelDirectoryPath();
        Task<string> FolderPicker();
    }
}

namespace Pritarix.XF.Models.App
{
    public interface INativeAppHelper
    {
        void CloseApp();
        bool? IsAppInstalled(string packageName);
    }
}

namespace Pritarix.XF.Models.Hardware
{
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

    public interface IPermissions
    {
        Task<bool?> IsPermissionGranted(Plugin.Permissions.Abstractions.Permission permission);
        Task<bool?> RequestPermission(Plugin.Permissions.Abstractions.Permission permission);
    }

    public interface IPlatformHardwareServices
    {
        bool IsLocationEnabled();
        Task<bool> RequestLocationSettings();
    }
}

namespace Pritarix.XF.UI.Controls
{
    public struct TextBoundary
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public interface ITextSize
    {
        TextBoundary CalculateTextSize(string text, NamedSize fontNameSize);
        TextBoundary CalculateTextSize(string text, double fontSize);
        TextBoundary CalculateTextSize(string text, Font font);
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location, Storage }
}
