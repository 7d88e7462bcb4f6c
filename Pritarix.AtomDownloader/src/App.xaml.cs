/*
 * Sets up the application once, at construction. It records the assembly used for version info,
 * builds the settings, applies the user's language, sets debug, demo and diagnostics flags,
 * prepares logging, and then shows the startup page. Static properties hold state shared across
 * the app. VoiceFeedback, DownloadOnShake and AutoConnectWifi read and write straight through to
 * Settings, so Settings must be assigned before they are used. OnSleep closes the app through a
 * native helper, but only when TerminateApp has been set.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Settings;
using Pritarix.AtomDownloader.Views;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.XF.Models.App;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.Models.Storage;
using Pritarix.XF.UI.Controls;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using AppSettings = Pritarix.AtomDownloader.Settings.AppSettings;

namespace Pritarix.AtomDownloader
{
    public partial class App : Application
    {
        /// <summary>
        /// On UWP the constructor reads this as the version source instead of the calling assembly,
        /// so it must be assigned before App is created or version info gets a null assembly.
        /// </summary>
        public static Assembly NativeAssembly;
        public static string UserSettingsFullPath { get; set; }
        public static string UserSettingsDirectory { get; set; }
        public static string UserLogDirectory { get; set; }
        public static string DebugLogDirectory { get; set; }
        public static bool TerminateApp { get; set; } = false;
        public static AppSettings Settings { get; set; }
        /// <summary>
        /// These three properties forward to Settings, so touching them while Settings is null
        /// throws a NullReferenceException.
        /// </summary>
        public static bool VoiceFeedback { get { return Settings.WindowsSettings.VoiceFeedback; } set { Settings.WindowsSettings.VoiceFeedback = value; } }
        public static bool DownloadOnShake { get { return Settings.DownloadSettings.DownloadOnShake; } set { Settings.DownloadSettings.DownloadOnShake = value; } }
        public static bool AutoConnectWifi { get { return Settings.DownloadSettings.AutoConnectWifi; } set { Settings.DownloadSettings.AutoConnectWifi = value; } }


        public App()
        {
            // The experimental Shapes, Brush and SwipeView features are switched on here, before
            // any page is built.
            Device.SetFlags(new string[] { "Shapes_Experimental", "Brush_Experimental", "SwipeView_Experimental" });

            Assembly assemblyOfDownloader = null;

            try
            {
                // In UWP version, the GetExecutingAssembly is returning null :-( and GetCallingAssembly has been
                // assigned on the UWP MainPage, but in is not getting to this point.
                if (Device.RuntimePlatform != Device.UWP)
                {
                    // GetCallingAssembly gives the assembly that called this constructor; if it
                    // throws, the catch leaves assemblyOfDownloader null.
                    assemblyOfDownloader = Assembly.GetCallingAssembly();
                }
                else
                {
                    assemblyOfDownloader = NativeAssembly; // assigned on UWP main page.
                }
            }
            catch (Exception) { }

            // Just one time, not a static property on the library, because we want to accept that applications using the
            // downloader could have their own version of the library.
            AssemblyVersionInfo.MainExecutableAssembly = new AssemblyVersionInfo(assemblyOfDownloader);

            /*
             * This is a workaround when having the application on ver 1.y.0.0, where the version "y" is pair,
             * so, if the version is pair, only use the "y" for the calculation of whether the version is 
             * alpha, beta, ...
            */
            AssemblyVersionInfo.MainExecutableAssembly.UseEvenMinorVersionForBeta = true;

            // Settings is created before the culture change and Init, because both read from it.
            Settings = new AppSettings();
            AtomDownloaderAndLibrariesCultures.ChangeCulture(Settings.WindowsSettings.UserCultureName);

            AllAtomsDescendantViewModel.RealTimeMonitorSettings = Settings.RealTimeMonitorSettings;
            // Init contains no await, so it finishes before InitializeComponent runs.
            Init();

            try
            {
                // A failure here is swallowed, so SetMainPage still runs even if the XAML
                // resources did not load.
                InitializeComponent();
            }
            catch (Exception) { }

            SetMainPage();
        }

        private async void Init()
        {
            DebuggableObservableObject.DebugEnable = Settings.SpecialSettings.DebugEnable;
            DebuggableObservableObject.DemoEnable = Settings.SpecialSettings.DemoEnable;
            DebuggableObservableObject.UserDiagnosticsEnable = Settings.SpecialSettings.UserDiagnosticsEnable;

            #region Disable Download on shake at startup
            // Shake-to-download is forced off on every launch, whatever value was saved.
            DownloadOnShake = false;
            #endregion

            #region Log manager
            UserSettingsDirectory = DependencyService.Get<IFileHelper>().GetLocalDirectoryPath();
            // Both paths start as the local directory, so the settings path is a directory until a
            // file name is chosen.
            UserSettingsFullPath = UserSettingsDirectory; // new Json name decided by the user at the file dialog.

            LogManager.CreateLogManagerInstance();

            if (DebuggableObservableObject.DebugEnable)
            {
                // The log list is created only when debugging is enabled in the saved special
                // settings.
                LogManager.CreateAndConfigureLogList();
            }
            #endregion

            // Auto-connect is cleared on every platform except Android and iOS, and also on those
            // two when Wi-Fi support is missing; because of short-circuiting, the support check
            // runs only on Android and iOS.
            if ((Device.RuntimePlatform != Device.Android && Device.RuntimePlatform != Device.iOS) || !WifiConnection.IsWifiCodeImplementedOrSupported())
            {
                AutoConnectWifi = false;
            }
        }

        public void SetMainPage()
        {
            // The startup page sits inside a navigation page, so it can push further pages.
            MainPage = new ExtendedNavigationPage(new StartupPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // TerminateApp defaults to false; when it is true and no INativeAppHelper is
            // registered, sleep does nothing.
            if (TerminateApp)
            {
                INativeAppHelper nativeAppHelper = null;
                nativeAppHelper = DependencyService.Get<INativeAppHelper>();
                if (nativeAppHelper != null)
                {
                    nativeAppHelper.CloseApp();
                }
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        private static void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
        }
    }
}
