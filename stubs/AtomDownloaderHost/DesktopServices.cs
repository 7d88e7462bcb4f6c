/*
 * The platform services that 011 (Pritarix.XF.Droid.Helper.Init) registers on Android, in their
 * plainest desktop form: files in one local folder, text measured on a character grid, the
 * process culture as the locale, CloseApp ending the host and permissions granted. 011's Wi-Fi,
 * platform-hardware, keyboard, battery, input-device and app-settings services are left out:
 * without them 010's models answer "not supported", and the app's callers go on without them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

using Plugin.Permissions.Abstractions;

using Pritarix.Standard.Models.Cultures;
using Pritarix.XF.Models.App;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.Models.Storage;
using Pritarix.XF.UI.Controls;

namespace Pritarix.AtomDownloaderHost
{
    /// <summary>
    /// One local folder holds everything: settings in it, logs under it (UserLogs, DebugLogs),
    /// downloads under AtomData; Shared stands for the private shared storage.
    /// </summary>
    public class DesktopFileHelper : IFileHelper
    {
        public static string Folder { get; set; }

        public string GetLocalDirectoryPath() => Folder;

        public string GetPublicExternalStoragelDirectoryPath() => Folder;

        public string GetPrivateSharedStoragelDirectoryPath() => Directory.CreateDirectory(Path.Combine(Folder, "Shared")).FullName;

        public Task<string> FolderPicker() => Task.FromResult(Directory.CreateDirectory(Path.Combine(Folder, "AtomData")).FullName);
    }

    /// <summary>Text on a grid: a character is 0.6 of the font size wide, a line 1.2 of it high.</summary>
    public class DesktopTextSize : ITextSize
    {
        public TextBoundary CalculateTextSize(string text, NamedSize fontNameSize) => CalculateTextSize(text, Device.GetNamedSize(fontNameSize, typeof(Label)));

        public TextBoundary CalculateTextSize(string text, double fontSize) => new TextBoundary { Width = 0.6 * fontSize * (text ?? "").Length, Height = 1.2 * fontSize };

        public TextBoundary CalculateTextSize(string text, Font font) => CalculateTextSize(text, font.FontSize > 0 ? font.FontSize : Device.GetNamedSize(NamedSize.Default, typeof(Label)));
    }

    /// <summary>The locale is the process's current UI culture.</summary>
    public class DesktopLocale : ILocale
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ci;
        }
    }

    /// <summary>CloseApp ends the host; no other app can be looked up on the desktop.</summary>
    public class DesktopNativeAppHelper : INativeAppHelper
    {
        public static Action Close { get; set; }

        public void CloseApp() => Close?.Invoke();

        public bool? IsAppInstalled(string packageName) => null;
    }

    /// <summary>A desktop program asks for no permission: each one is granted.</summary>
    public class DesktopPermissions : IPermissions
    {
        public Task<bool?> IsPermissionGranted(Permission permission) => Task.FromResult<bool?>(true);

        public Task<bool?> RequestPermission(Permission permission) => Task.FromResult<bool?>(true);
    }
}
