using System.Threading.Tasks;

using Plugin.Permissions.Abstractions;

namespace Pritarix.XF.Models.Hardware
{
    /// <summary>
    /// Platform side of Permissions.
    /// </summary>
    public interface IPermissions
    {
        Task<bool?> IsPermissionGranted(Permission permission);
        Task<bool?> RequestPermission(Permission permission);
    }
}
