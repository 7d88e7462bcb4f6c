using System.Threading.Tasks;

namespace Pritarix.XF.Models.Hardware
{
    /// <summary>
    /// Platform side of PlatformHardwareServices (the Android head registers PlatformHardwareServicesAndroid).
    /// </summary>
    public interface IPlatformHardwareServices
    {
        bool IsLocationEnabled();
        Task<bool> RequestLocationSettings();
    }
}
