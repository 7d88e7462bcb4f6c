using System.Threading.Tasks;

namespace Pritarix.Interface
{
    /// <summary>
    /// Platform side of AppSettings: opens the app's settings screen and tells whether the user confirmed.
    /// </summary>
    public interface IAppSettings
    {
        Task<bool> ShowAndWaitForResult();
    }
}
