using System.Threading.Tasks;

namespace Pritarix.XF.Models.Storage
{
    /// <summary>
    /// Platform side of the app's folders.
    /// </summary>
    public interface IFileHelper
    {
        string GetLocalDirectoryPath();
        string GetPublicExternalStoragelDirectoryPath();
        string GetPrivateSharedStoragelDirectoryPath();
        Task<string> FolderPicker();
    }
}
