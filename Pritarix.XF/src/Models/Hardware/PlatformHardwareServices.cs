using System.Threading.Tasks;

using Xamarin.Forms;

namespace Pritarix.XF.Models.Hardware
{
    public class PlatformHardwareServices
    {
        private static IPlatformHardwareServices _platformHardwareServices
            = DependencyService.Get<IPlatformHardwareServices>();

        public static bool IsLocationEnabled()
        {
            if (_platformHardwareServices == null)
                return false;

            return _platformHardwareServices.IsLocationEnabled();
        }

        /// <summary>
        /// Asks the user to turn the location service on; true when it is on afterwards.
        /// </summary>
        public static async Task<bool> RequestLocationSettings()
        {
            if (_platformHardwareServices == null)
                return false;

            return await _platformHardwareServices.RequestLocationSettings();
        }
    }
}
