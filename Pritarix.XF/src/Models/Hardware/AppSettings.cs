/*
 * Passes a show-and-wait request to the platform IAppSettings implementation, resolved once via
 * DependencyService, and returns its boolean result.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using Pritarix.Interface;

namespace Pritarix.XF.Models.Hardware
{
    public class AppSettings
    {
        private static IAppSettings _appSettings
            = DependencyService.Get<IAppSettings>();

        public static async Task<bool> ShowAndWaitForResult()
        {
            return await _appSettings.ShowAndWaitForResult();
        }
    }
}
