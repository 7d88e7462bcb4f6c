namespace Pritarix.XF.Models.App
{
    /// <summary>
    /// Platform side of the app itself (the Android head implements it in NativeAppHelper).
    /// </summary>
    public interface INativeAppHelper
    {
        void CloseApp();
        bool? IsAppInstalled(string packageName);
    }
}
