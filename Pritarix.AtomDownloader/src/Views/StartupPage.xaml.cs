/*
 * Runs the app's startup sequence. The constructor fills the static title and version that the
 * XAML labels bind to, wires the shared UI-thread invoker and hides the navigation bar. When the
 * page appears, CheckPermissions settles storage access and, where the Wi-Fi helper needs it,
 * location access, then hands off to NavigateToMainSetupPage. That method tries to join the open
 * network named by AtomSSID, sets up log folders and files through InitWithPermissions, waits
 * three seconds and pushes MainSetupPage. Static flags such as AskPermissionOnceOnly persist
 * across page instances, and every exit request goes through OnCloseApplication, which asks before
 * closing.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Pritarix.XF.Models.App;
using Pritarix.XF.Models.Storage;

using Pritarix.XF.UI.Controls;
using Pritarix.XF.Models.Hardware;
using Plugin.Permissions.Abstractions;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.ViewModels;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartupPage : ContentPageExtended
    {
        #region Attributes
        /// <summary>
        /// Set by CloseApplication before it asks the native helper to close. OnCloseApplication
        /// checks it, so a back press during shutdown shows no second exit prompt.
        /// </summary>
        public bool ApplicationClosing { get; private set; } = false;
        #endregion

        #region Permission Properties
        /// <summary>
        /// Static, so it outlives this page: CheckPermissions clears it on its first run, and every
        /// later call skips straight to navigation.
        /// </summary>
        public static bool AskPermissionOnceOnly { get; set; } = true;
        /// <summary>
        /// Set only when the location check returns true. It stays false if location was never
        /// asked for, was declined, or the check returned null.
        /// </summary>
        public static bool LocationPermissionEnable { get; set; } = false;
        /// <summary>
        /// Only CheckPermissions sets this, and only to true when storage access is granted;
        /// nothing in this page resets it.
        /// </summary>
        public static bool StoragePermissionEnable { get; set; } = false;

        /// <summary>
        /// Base folder for the log directories, set per platform by InitWithPermissions. It is
        /// empty until then, and null if the directory helper failed.
        /// </summary>
        public static string AtomPublicBaseDirectory { get; private set; } = "";
        /// <summary>
        /// Filled only on iOS, and only when at least one installed-app check does not return
        /// false.
        /// </summary>
        public static string AtomPrivateSharedDirectory { get; private set; } = "";
        #endregion

        #region Properties
        /// <summary>
        /// Resolved in Init from the dependency service. Both directory helpers call it without a
        /// null check; their catch blocks turn a missing service into a null result.
        /// </summary>
        public static IFileHelper FileHelper { get; set; } = null;

        /// <summary>
        /// Static because the XAML reads it with x:Static, so the constructor must fill it before
        /// InitializeComponent runs.
        /// </summary>
        public static string ApplicationName { get; set; } = null;
        public static string ApplicationVersion { get; set; } = null;

        /// <summary>
        /// Gate for the single Wi-Fi attempt. Init copies App.AutoConnectWifi into it, the
        /// constructor uses it to show or hide the connecting row, and NavigateToMainSetupPage
        /// clears it after the attempt.
        /// </summary>
        public bool AskWifiOnceOnly { get; set; } = true;
        /// <summary>
        /// Network name passed to ConnectToOpenWifi. It is also formatted into the connecting label
        /// through the TryingToConnect string format, and into the title of the failure alert.
        /// </summary>
        public string AtomSSID { get; set; } = "atom0000";
        #endregion

        #region Constructors
        public StartupPage()
        {
            // Init runs first so that AskWifiOnceOnly already reflects App.AutoConnectWifi when
            // the connecting row's visibility is chosen below.
            Init();

            // Must be set before Initializing Components
            ApplicationName    = AssemblyVersionInfo.MainExecutableAssembly?.ProductTitle;
            // The null-conditional leaves both values null when no main assembly info is
            // available, and the bound labels then show no text.
            ApplicationVersion = AssemblyVersionInfo.MainExecutableAssembly?.DisplayedVersion;

            // A XAML load failure is shown in an alert, and construction carries on.
            try
            { 
                InitializeComponent();
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }

            // Shows the connecting label and spinner only while an automatic connection attempt is
            // still due.
            if (AskWifiOnceOnly && wifiConnectStackLayout != null)
                wifiConnectStackLayout.IsVisible = true;
            else if (wifiConnectStackLayout != null)
                wifiConnectStackLayout.IsVisible = false;
            
            // Hide title bar (Useless on Mobiles)
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            // The XAML sets EnableBackButtonOverride to True, so this branch runs, and the
            // navigation back action leads to the same exit prompt as the hardware back button.
            if (EnableBackButtonOverride)
            {
                CallDefaultBackButtonHandler = true;
                CustomBackButtonAction = async () =>
                {
                    // Starts the exit prompt without waiting for it; OnCloseApplication handles
                    // the user's answer itself.
                    OnCloseApplication();
                };
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Binds the page to process-wide services: the file helper used by the directory helpers,
        /// and the shared Invoker hooks that other code uses to show alerts and run work on the UI
        /// thread.
        /// </summary>
        protected void Init()
        {
            FileHelper = DependencyService.Get<IFileHelper>(DependencyFetchTarget.GlobalInstance);

            Pritarix.Standard.Helpers.Invoker.DisplayAlert      = new Pritarix.Standard.Helpers.DisplayAlertMessage(DisplayAlert);
            // The thread running the constructor is recorded as the UI thread. IsOnUIThread
            // compares against this id, so the comparison only holds if Init runs on the main
            // thread.
            Pritarix.Standard.Helpers.Invoker.UIThreadId        = System.Environment.CurrentManagedThreadId;
            Pritarix.Standard.Helpers.Invoker.ActionInvoker     = Device.BeginInvokeOnMainThread;
            Pritarix.Standard.Helpers.Invoker.IsOnUIThread      = () => { return (System.Environment.CurrentManagedThreadId == Pritarix.Standard.Helpers.Invoker.UIThreadId); };

            if (App.AutoConnectWifi)
                AskWifiOnceOnly = true;
            else
                AskWifiOnceOnly = false;
        }

        #region Private Methods
        /// <summary>
        /// Joins the public external-storage root with directory and creates that folder. It
        /// returns the root unchanged when directory is null or empty, and null when the root is
        /// unavailable or any step throws. Example: root "/storage/x" with "a/b" returns
        /// "/storage/x/a/b" after creating it.
        /// </summary>
        public string CreateAtomDownloaderPublicDirectory(string directory)
        {
            try
            { 
                string commonApplicationData = FileHelper.GetPublicExternalStoragelDirectoryPath();

                if (string.IsNullOrEmpty(commonApplicationData))
                    return null;

                else if (string.IsNullOrEmpty(directory))
                    return commonApplicationData;

                else
                {
                    string applicationDataDirectory = System.IO.Path.Combine(commonApplicationData, directory);

                    // CreateDirectory does nothing when the folder already exists, so repeated
                    // startups return the same path without error.
                    System.IO.Directory.CreateDirectory(applicationDataDirectory);

                    return applicationDataDirectory;

                }
            }
            catch(Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Gives true or false only on iOS, and only when the native helper is registered and
        /// answers. Every other platform, a missing helper or an exception yields null, which
        /// InitWithPermissions counts as not false.
        /// </summary>
        public bool? IsSeisimagerInstalled()
        {
            bool? ret = null;

            try
            {
                INativeAppHelper helper = null;
                string           schemeUri = null;

                helper = DependencyService.Get<INativeAppHelper>(DependencyFetchTarget.GlobalInstance);

                if (helper != null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                        schemeUri = "seisimager://";

                    else
                        return null;

                    ret = helper.IsAppInstalled(schemeUri);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Same pattern as IsSeisimagerInstalled with its own URL scheme, and the same null rules.
        /// </summary>
        public bool? IsXFTestInstalled()
        {
            bool? ret = null;

            try
            {
                INativeAppHelper helper = null;
                string           schemeUri = null;

                helper = DependencyService.Get<INativeAppHelper>(DependencyFetchTarget.GlobalInstance);

                if (helper != null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                        schemeUri = "xftest://";

                    else
                        return null;

                    ret = helper.IsAppInstalled(schemeUri);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Same contract as CreateAtomDownloaderPublicDirectory, but rooted at the private shared
        /// storage path from the file helper.
        /// </summary>
        public string CreateAtomDownloaderPrivateSharedDirectory(string directory)
        {
            try
            {
                string commonApplicationData = FileHelper.GetPrivateSharedStoragelDirectoryPath();

                if (string.IsNullOrEmpty(commonApplicationData))
                    return null;

                else if (string.IsNullOrEmpty(directory))
                    return commonApplicationData;

                else
                {
                    string applicationDataDirectory = System.IO.Path.Combine(commonApplicationData, directory);

                    System.IO.Directory.CreateDirectory(applicationDataDirectory);

                    return applicationDataDirectory;

                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Prompts at most once per process. A granted storage answer moves on to the location
        /// steps. An explicit false shows an exit alert, sets App.TerminateApp and closes. A null
        /// answer shows an access notice and still continues. Every path except the exit path ends
        /// in NavigateToMainSetupPage.
        /// </summary>
        async Task CheckPermissions()
        {
            if (AskPermissionOnceOnly)
            {
                AskPermissionOnceOnly = false;

                // Non-iOS path: location permission is asked only when the Wi-Fi helper says
                // reading the SSID needs it. There is no location-settings prompt here, because
                // NavigateToMainSetupPage makes that request on non-iOS platforms.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    // The result has three outcomes: true continues below, false goes to the exit
                    // branch, and null falls to the final else.
                    bool? storageEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Storage, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerExit));

                    if ((storageEnable.HasValue) && storageEnable.Value)
                    {
                        StoragePermissionEnable = (bool)storageEnable;

                        if (WifiConnection.IsLocationPermissionNeededForSSID())
                        {
                            bool? locationEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerCancel));

                            if ((locationEnable.HasValue) && locationEnable.Value)
                                LocationPermissionEnable = (bool)locationEnable;
                        }

                        await NavigateToMainSetupPage();
                    }
                    else if ((storageEnable.HasValue) && !storageEnable.Value)
                    {
                        // Explicit refusal: the alert is awaited so the user sees it before the
                        // app is asked to close, and navigation is never reached on this path.
                        await DisplayAlert(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationTitle),
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionNotEnable), 
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationPositiveAnswer));

                        // Set before CloseApplication, so the flag is already true when the close
                        // begins.
                        App.TerminateApp = true;

                        CloseApplication();
                    }
                    else
                    {
                        // Reached when the storage check returns null. After the notice, the
                        // location steps and navigation still run.
                        await DisplayAlert(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionAccessTitle),
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionAccessQuestion), 
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionAccessAnswer));

                        if (WifiConnection.IsLocationPermissionNeededForSSID())
                        {
                            bool? locationEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerCancel));

                            if ((locationEnable.HasValue) && locationEnable.Value)
                                LocationPermissionEnable = (bool)locationEnable;
                        }

                        await NavigateToMainSetupPage();
                    }
                }
                else
                {
                    // iOS path: when the Wi-Fi helper needs location services,
                    // RequestLocationSettings runs first, and the permission is asked only if that
                    // returns true. When only the permission is needed, it is asked directly.
                    bool? storageEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Storage, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerExit));

                    if ((storageEnable.HasValue) && storageEnable.Value)
                    {
                        StoragePermissionEnable = (bool)storageEnable;

                        if (WifiConnection.IsLocationServiceNeededForSSID())
                        {
                            // A false result skips the permission request, so
                            // LocationPermissionEnable stays false.
                            bool locationSettingsEnable = await PlatformHardwareServices.RequestLocationSettings();

                            if (locationSettingsEnable && WifiConnection.IsLocationPermissionNeededForSSID())
                            {
                                bool? locationEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerCancel));

                                if ((locationEnable.HasValue) && locationEnable.Value)
                                    LocationPermissionEnable = (bool)locationEnable;
                            }

                        }
                        else if (WifiConnection.IsLocationPermissionNeededForSSID())
                        {
                            bool? locationEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerCancel));

                            if ((locationEnable.HasValue) && locationEnable.Value)
                                LocationPermissionEnable = (bool)locationEnable;
                        }

                        await NavigateToMainSetupPage();
                    }
                    else if ((storageEnable.HasValue) && !storageEnable.Value)
                    {
                        await DisplayAlert(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationTitle),
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionNotEnable), 
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationPositiveAnswer));

                        App.TerminateApp = true;

                        CloseApplication();
                    }
                    else
                    {
                        await DisplayAlert(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionAccessTitle),
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionAccessQuestion),     
                                               AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.StoragePermissionAccessAnswer));

                        // Same location sequence as in the granted branch, run after the access
                        // notice.
                        if (WifiConnection.IsLocationServiceNeededForSSID())
                        {
                            bool locationSettingsEnable = await PlatformHardwareServices.RequestLocationSettings();

                            if (locationSettingsEnable && WifiConnection.IsLocationPermissionNeededForSSID())
                            {
                                bool? locationEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerCancel));

                                if ((locationEnable.HasValue) && locationEnable.Value)
                                    LocationPermissionEnable = (bool)locationEnable;
                            }

                        }
                        else if (WifiConnection.IsLocationPermissionNeededForSSID())
                        {
                            bool? locationEnable = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.PermissionNegativeAnswerCancel));

                            if ((locationEnable.HasValue) && locationEnable.Value)
                                LocationPermissionEnable = (bool)locationEnable;
                        }

                        await NavigateToMainSetupPage();
                    }
                }
            }
            else 
                await NavigateToMainSetupPage();
        }

        /// <summary>
        /// Chooses a base folder per platform and derives UserLogs and DebugLogs under it. It then
        /// creates the text log (plus the XML log when debugging is on) and writes the start
        /// message and the diagnostics block. It runs after permissions are settled because the
        /// directory helpers write to storage. Every exception is swallowed, so a failure can leave
        /// logging partly or wholly unset without stopping startup.
        /// </summary>
        private void InitWithPermissions()
        {
            try
            {
                // Init Log File storage and Log Directories
                if (Device.RuntimePlatform == Device.UWP)
                {
                    // UWP keeps its logs under the user settings directory rather than the file
                    // helper's storage paths.
                    AtomPublicBaseDirectory       = App.UserSettingsDirectory;

                    App.UserLogDirectory          = System.IO.Path.Combine(App.UserSettingsDirectory, "UserLogs");
                    App.DebugLogDirectory         = System.IO.Path.Combine(App.UserSettingsDirectory, "DebugLogs");
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    // Android nests a subfolder under public storage. If the helper returns null,
                    // Path.Combine throws on the null base and the catch below ends this setup.
                    AtomPublicBaseDirectory       = CreateAtomDownloaderPublicDirectory("Pritarix/Atom");

                    App.UserLogDirectory          = System.IO.Path.Combine(AtomPublicBaseDirectory, "UserLogs");
                    App.DebugLogDirectory         = System.IO.Path.Combine(AtomPublicBaseDirectory, "DebugLogs");
                }
                else if (Device.RuntimePlatform == Device.iOS)
                { 
                    // An empty directory argument makes the helper return the storage root itself,
                    // with no folder created.
                    AtomPublicBaseDirectory       = CreateAtomDownloaderPublicDirectory("");

                    App.UserLogDirectory          = System.IO.Path.Combine(AtomPublicBaseDirectory, "UserLogs");
                    App.DebugLogDirectory         = System.IO.Path.Combine(AtomPublicBaseDirectory, "DebugLogs");

                    bool? seisimagerInstalled = IsSeisimagerInstalled();
                    bool? xftestInstalled     = IsXFTestInstalled();


                    // Because the test is != false, an unknown (null) result counts as installed.
                    // The shared directory is therefore created unless both checks answer false.
                    if ((seisimagerInstalled != false) || (xftestInstalled != false))
                        // Shared all files with Seisimager/Seisiweb
                        AtomPrivateSharedDirectory = CreateAtomDownloaderPrivateSharedDirectory("");
                }
                else
                {
                    // Other platforms use the storage root, as iOS does, but without the shared
                    // directory.
                    AtomPublicBaseDirectory       = CreateAtomDownloaderPublicDirectory("");

                    App.UserLogDirectory          = System.IO.Path.Combine(AtomPublicBaseDirectory, "UserLogs");
                    App.DebugLogDirectory         = System.IO.Path.Combine(AtomPublicBaseDirectory, "DebugLogs");
                }

                // The text log takes information, warning and error messages. XOR takes the
                // ShortDataInsteadOfFullData bit out of the All attribute mask.
                LogManager.CreateAndConfigureTextLogFile(directory:              App.UserLogDirectory,
                                                         baseFileName:            "AtomDownloader",
                                                         extension:           "log",
                                                         maxNumberOfFilesToKeep:               50,
                                                         messageType:       LogMessageType.Information | LogMessageType.Warning | LogMessageType.Error,
                                                         messageAttributes:  LogMessageAttributes.All ^ LogMessageAttributes.ShortDataInsteadOfFullData,

                                                         maxFileSizeInMb:  Int32.MaxValue,
                                                         prefix:         (""),
                                                         suffix:           (""),
                                                         separator:  "_");

                // The XML debug log exists only when DebuggableObservableObject.DebugEnable is
                // set. It takes every message type with all attributes.
                if (Pritarix.Standard.MVVM.DebuggableObservableObject.DebugEnable)
                    LogManager.CreateAndConfigureXmlLogFile(directory:                App.DebugLogDirectory,
                                                            baseFileName:              "AtomDownloader",
                                                            extension:             "xml",
                                                            maxNumberOfFilesToKeep:                 20,
                                                            messageType:         LogMessageType.All,
                                                            messageAttributes:    LogMessageAttributes.All,
                                                            maxFileSizeInMb:    Int32.MaxValue,
                                                            prefix:           (""),
                                                            suffix:             (""),
                                                            separator:    "_");

                LogManager.WriteAll("Application Started", "", LogMessageType.Information);

                // Runs after the log files exist, so the diagnostics reach them and the log paths
                // it prints are already known.
                DisplayDiagnosticsInfoToList();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes at most one Wi-Fi attempt per page instance, then always runs InitWithPermissions,
        /// pauses and pushes the main setup page. It is awaited from every non-exit branch of
        /// CheckPermissions.
        /// </summary>
        private async Task NavigateToMainSetupPage()
        {
            if (AskWifiOnceOnly)
            {
                AskWifiOnceOnly = false;

                try 
                { 
                    // On non-iOS platforms the location-settings request happens here, because the
                    // iOS path already made it inside CheckPermissions. Errors are ignored so the
                    // Wi-Fi attempt still runs.
                    if (Device.RuntimePlatform != Device.iOS)
                    {
                        // This is needed by Android, but not for iOS

                        if (WifiConnection.IsLocationServiceNeededForSSID())
                            await PlatformHardwareServices.RequestLocationSettings();
                    }
                }
                catch
                {
                }

                // A connection failure is shown with the SSID in the title and the exception
                // message in the body. Startup then continues either way.
                try
                {
                    // if ssid AtomSSID exists, then try to connect to device with no pwd
                    await WifiConnection.ConnectToOpenWifi(AtomSSID);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(String.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ConnectionWifiFailTitle), AtomSSID),
                                           String.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ConnectionWifiFailErrorQuestion), ex.Message), 
                                           AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ConnectionWifiFailAnswer));
                }
            }
            else
            { 
                // When no attempt is due, the connecting row is hidden. The null check covers the
                // case where the XAML did not load.
                if (wifiConnectStackLayout != null)
                    wifiConnectStackLayout.IsVisible = false;
            }

            InitWithPermissions();

            // Keeps the startup screen up for three seconds before navigating, however long setup
            // took.
            await Task.Delay(3000);

            // The main page's view model is built from App.Settings here, after logging has been
            // configured.
            MainSetupPage mainSetupPage = new MainSetupPage(new MainViewModelXF(App.Settings));

            await Navigation.PushAsync(mainSetupPage);
        }

        /// <summary>
        /// Marks the page as closing, then asks the native helper to close the app. When no helper
        /// is registered, only the flag changes and the app stays open.
        /// </summary>
        protected void CloseApplication()
        {
            ApplicationClosing = true;

            INativeAppHelper helper = null;
            helper = DependencyService.Get<INativeAppHelper>(DependencyFetchTarget.GlobalInstance);

            if (helper != null)
            {
                helper.CloseApp();
            }
        }

        /// <summary>
        /// Builds one multi-line block of app, OS and device facts, with each label padded to 25
        /// characters, and writes it as a single information entry. Example: "App Name: " is 10
        /// characters, so PadRight adds 15 spaces and the value starts at column 25.
        /// </summary>
        static void DisplayDiagnosticsInfoToList()
        {
            StringBuilder sbDiag = new StringBuilder();

            int firstColumnSize = 25;

            sbDiag.Append("Application and OS Informations:").Append(Environment.NewLine);
            sbDiag.Append("------------------------------------------------------------------------------------------------------").Append(Environment.NewLine);
            AssemblyVersionInfo.MainExecutableAssembly.AppendAssemblyInfo(sbDiag, firstColumnSize);
            sbDiag.Append(Environment.NewLine);
            sbDiag.Append("App Name: ".PadRight(firstColumnSize) + AppInfo.Name).Append(Environment.NewLine);
            sbDiag.Append("Package Name: ".PadRight(firstColumnSize) + AppInfo.PackageName).Append(Environment.NewLine);
            sbDiag.Append("App Version".PadRight(firstColumnSize) + AppInfo.VersionString).Append(Environment.NewLine);
            sbDiag.Append("App Build: ".PadRight(firstColumnSize) + AppInfo.BuildString).Append(Environment.NewLine);
            OSVersions.AppendOsName(sbDiag, firstColumnSize);
            sbDiag.Append(Environment.NewLine);
            OSVersions.AppendOsPlatform(sbDiag, firstColumnSize);
            sbDiag.Append(Environment.NewLine);
            sbDiag.Append("Device Model: ".PadRight(firstColumnSize) + DeviceInfo.Model).Append(Environment.NewLine);
            sbDiag.Append("Device Manufacturer: ".PadRight(firstColumnSize) + DeviceInfo.Manufacturer).Append(Environment.NewLine);
            sbDiag.Append("Device Name: ".PadRight(firstColumnSize) + DeviceInfo.Name).Append(Environment.NewLine);
            sbDiag.Append("Device Platform: ".PadRight(firstColumnSize) + DeviceInfo.Platform.ToString()).Append(Environment.NewLine);
            sbDiag.Append("Device OS Version: ".PadRight(firstColumnSize) + DeviceInfo.VersionString).Append(Environment.NewLine);
            sbDiag.Append("Device Idiom: ".PadRight(firstColumnSize) + DeviceInfo.Idiom.ToString()).Append(Environment.NewLine);
            sbDiag.Append("Device Type: ".PadRight(firstColumnSize) + DeviceInfo.DeviceType.ToString()).Append(Environment.NewLine);
            // The log path lines are added only when LogManager reports a non-empty path, so a log
            // file that was not created adds no line.
            sbDiag.Append("User settings Full Path: ".PadRight(firstColumnSize)).Append(App.UserSettingsFullPath);
            if (!String.IsNullOrEmpty(LogManager.TextLogFileFullPathName))
            {
                sbDiag.Append(Environment.NewLine);
                sbDiag.Append("Log file Full Path: ".PadRight(firstColumnSize)).Append(LogManager.TextLogFileFullPathName);
            }
            if (!String.IsNullOrEmpty(LogManager.XmlLogFileFullPathName))
            {
                sbDiag.Append(Environment.NewLine);
                sbDiag.Append("Xml Log file Full Path: ".PadRight(firstColumnSize)).Append(LogManager.XmlLogFileFullPathName);
            }
            sbDiag.Append(Environment.NewLine);
            sbDiag.Append("------------------------------------------------------------------------------------------------------");

            LogManager.WriteAll(sbDiag.ToString(), "", LogMessageType.Information);
        }
        #endregion
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Starts the permission sequence every time the page appears. AskPermissionOnceOnly limits
        /// the prompts, but NavigateToMainSetupPage, including InitWithPermissions and the push,
        /// runs again on each appearance.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await CheckPermissions();
        }

        /// <summary>
        /// Prompts only while the page is not already closing. A yes answer calls CloseApplication;
        /// a no leaves the page in place.
        /// </summary>
        private async void OnCloseApplication()
        {
            if (!ApplicationClosing)
            {
                bool answer = await DisplayAlert(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationTitle),
                                                 AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationQuestion), 
                                                 AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationPositiveAnswer),
                                                 AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationNegativeAnswer));
                if (answer)
                {
                    CloseApplication();
                }
            }
        }

        /// <summary>
        /// Returning true tells Xamarin.Forms the press is handled, so the page is not popped and
        /// the exit prompt decides instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnCloseApplication();

            return true;
        }
        #endregion
    }
}
