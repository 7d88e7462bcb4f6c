using System.Threading.Tasks;

using Xamarin.Forms;

using Plugin.Permissions.Abstractions;
using Pritarix.XF.Resources;

namespace Pritarix.XF.Models.Hardware
{
    /// <summary>
    /// Permission checks through the platform's IPermissions; without one, the answer is unknown (null).
    /// </summary>
    public class Permissions
    {
        private static IPermissions _permissions
            = DependencyService.Get<IPermissions>();

        public static async Task<bool?> IsPermissionGranted(Permission permission)
        {
            if (_permissions == null)
                return null;

            return await _permissions.IsPermissionGranted(permission);
        }

        /// <summary>
        /// True when the permission is granted, asking for it if needed. Before asking, the user is told why;
        /// the negative answer (given by the caller) declines and gives false.
        /// </summary>
        public static async Task<bool?> CheckPermission(Permission permission, string negativeAnswer)
        {
            if (_permissions == null)
                return null;

            if (await _permissions.IsPermissionGranted(permission) == true)
                return true;

            var page = Application.Current?.MainPage;
            if (page != null && !await page.DisplayAlert(LibResources.PermissionTile, LibResources.PermissionQuestion, LibResources.OK, negativeAnswer))
                return false;

            return await _permissions.RequestPermission(permission);
        }
    }
}
