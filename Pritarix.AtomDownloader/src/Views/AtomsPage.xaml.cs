/*
 * Drives a page that lists detected devices from a view model used as its binding context, keeps
 * the title's device count current through add and remove events, and shows a Wi-Fi status banner
 * with a connect button. A one-shot timer, re-armed after each pass, redraws the banner about
 * every two seconds. On iOS the same timer also asks for adapter addresses again when Wi-Fi comes
 * back on. When the page is built with an end time and a minute count, it owns an auto-download
 * that starts on first appearance. Leaving through either back path asks before cancelling an
 * unfinished download, then stops the timer, disposes the page and pops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.AtomDownloader.Views;
using Pritarix.Standard;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;
using Plugin.Settings.Abstractions;
using Plugin.Permissions.Abstractions;
using Pritarix.XF.Models.Storage;
using Pritarix.XF.Models.Hardware;
using Pritarix.AtomDownloader.Internal;
using Xamarin.Essentials;
using Pritarix.AtomDownloader.Resources;
using Permissions = Pritarix.XF.Models.Hardware.Permissions;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtomsPage : AtomContentPageExtended
    {
        public AllAtomsDescendantViewModel AllAtomsDescendantViewModel { get; set; }
        public AtomsAutoDownload AtomsAutoDownload { get; set; }
        /// <summary>
        /// Delay before each status pass. The timer is one-shot and is re-armed with this value
        /// only at the end of the previous pass, so passes are spaced by at least this much.
        /// </summary>
        public int UpdateStatusIntervalInMS { get; set; } = 2000;
        protected Timer UpdateStatusTimer { get; set; }
        public string CurrentSSID { get; set; }
        /// <summary>
        /// The SSID the banner checks against and the connect button joins. On Android it is also
        /// matched when it arrives wrapped in double quotes.
        /// </summary>
        public string AtomSSID { get; set; } = "atom0000";
        /// <summary>
        /// Last Wi-Fi state seen on iOS, kept so a change from off to on can be detected. A reading
        /// that cannot be taken counts as off.
        /// </summary>
        bool _previousWifiOn;
        /// <summary>
        /// Keeps a second adapter-address refresh from starting while one is still running.
        /// </summary>
        bool _adapterAddressChanging;
        /// <summary>
        /// Set while OnWifiConnect runs. During that time UpdateStatus shows only the
        /// trying-to-connect text and leaves the colors and button as they are.
        /// </summary>
        bool _connectingToWiFi;
        /// <summary>
        /// True until the first OnAppearing, so the auto-download is started at most once per page.
        /// </summary>
        bool _newAtomPage;
        /// <summary>
        /// Guards the timer callback against overlapping passes. It is cleared only at the end of
        /// the delegate passed to Invoker.Invoke.
        /// </summary>
        bool _timerCallBackStartedExecution;
        double _columnZeroSize;
        List<ColumnDefinition> _columnsZero;
        double _columnOneSize;
        List<ColumnDefinition> _columnsOne;

        /// <summary>
        /// An auto-download is created only when an end time is given and totalMinutes is zero or
        /// more. The default of -1 leaves AtomsAutoDownload null, and the back button then leaves
        /// without asking.
        /// </summary>
        public AtomsPage(MainViewModelXF mainViewModelXF, DateTime? endTime = null, double totalMinutes = -1, int additionalAtomsGroups = 0)
        {
            _newAtomPage = true;

            if (endTime != null && totalMinutes >= 0)
            {
                AtomsAutoDownload = new AtomsAutoDownload(MainViewModel.PcGroup, endTime.Value, totalMinutes);
            }

            MainViewModelXF = mainViewModelXF;


            // Both refresh intervals are set to 1000 ms. The view model's Children collection
            // backs the list and is also what SetViewTitle counts.
            AllAtomsDescendantViewModel = new AllAtomsDescendantViewModel(MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup)
            {
                UpdateIntervalInMS = 1000,
                UpdateChildrenIntervalInMS = 1000
            };
            SetViewTitle();

            BindingContext = AllAtomsDescendantViewModel;
            AllAtomsDescendantViewModel.IsBusy = false;
            IsBusy = false;

            if (DebuggableObservableObject.DemoEnable)
            {
                // Debug code added to duplicate Atoms
                AllAtomsDescendantViewModel.AdditionalAtomsGroups = additionalAtomsGroups;
                AllAtomsDescendantViewModel.UpdateChildrenIntervalInMS = 1000;
            }
            // If the XAML fails to build, the error is shown in an alert instead of being thrown,
            // and construction goes on.
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }

            atomsListView.ItemsSource = AllAtomsDescendantViewModel.Children;

            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = () =>
                {
                    OnBackButtonClicked();
                };
            }

            // These handlers are removed again in Dispose. Until then, every device added or
            // removed rewrites the title count.
            AtomsGroup.AtomAdded += OnAtomAdded;
            AtomsGroup.AtomRemoved += OnAtomRemoved;
            BaseAtomObject.CurrentDownloadCompleted += OnCurrentDownloadCompleted;

            // Filling the banner now makes it correct before the timer's first pass, which comes
            // 2000 ms later. The period of -1 makes the timer fire once and then wait for an
            // explicit Change.
            UpdateStatus();
            UpdateStatusTimer = new Timer(OnUpdateStatusTimer, this, UpdateStatusIntervalInMS, -1);
        }
        protected void OnUpdateStatusTimer(object state)
        {
            // Skips this tick if the previous pass has not finished its UI work.
            if (_timerCallBackStartedExecution)
                return;

            _timerCallBackStartedExecution = true;
            try
            {
                // Adapter detection runs before the UI work. Its failures are only traced, so the
                // status refresh still happens.
                AdapterAddressChanged();
            }
            catch (Exception e)
            {
                Trace.WriteLine("AdapterAddressChanged() exception: " + e.Message);
            }

            // The status text, the sort, re-arming the timer and clearing the guard all happen
            // inside this one delegate. The next tick is therefore scheduled only from within this
            // pass.
            Invoker.Invoke(async () =>
            {
                try
                {
                    await UpdateStatusCore();
                    SortAtoms();
                }
                catch
                {
                    // ignored
                }

                // Once CancelDownloadAndReturnToPreviousPage sets IsBusy, the timer is no longer
                // re-armed. That lets it be disposed without a fresh pass starting.
                if (IsBusy == false)
                    UpdateStatusTimer.Change(UpdateStatusIntervalInMS, -1);
                _timerCallBackStartedExecution = false;
            }, true);
        }

        void AdapterAddressChanged()
        {
            // Runs on iOS only. A refresh is requested whenever Wi-Fi is on and either it was off
            // on the previous pass or no adapter reports a connection. For example, the sequence
            // off, on, on (adapter connected) calls the refresh once, while on with no adapter
            // connected calls it on every pass.
            if (Device.RuntimePlatform == Device.iOS
                && WifiConnection.IsWifiCodeImplementedOrSupported())
            {
                var isWifiEnable = WifiConnection.IsWifiEnable();
                // An unreadable Wi-Fi state is treated as off, so the next readable "on" triggers
                // a refresh.
                if (!isWifiEnable.HasValue)
                {
                    _previousWifiOn = false;
                    Trace.WriteLine("Could not check if WiFi is Enabled");
                }
                else if (isWifiEnable.Value == true)
                {
                    var isAnyAdaptersConnected = MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.IsAnyAdaptersConnected() == true;

                    if (_previousWifiOn == false
                        || isAnyAdaptersConnected == false)
                    {
                        _previousWifiOn = true;

                        if (_adapterAddressChanging == false)
                        {
                            _adapterAddressChanging = true;

                            var message = "Wifi is now enabled or no Adapter connected. Calling AdapterAddressChanged";
                            Trace.WriteLine(message);
                            LogManager.WriteAll(message, messageType: LogMessageType.Verbose);

                            try
                            {
                                MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.AdapterAddressChanged();
                            }
                            finally
                            {
                                _adapterAddressChanging = false;
                            }
                        }
                    }
                    else
                    {
                        _previousWifiOn = true;
                    }
                }
                else
                {
                    // The trace is written only on the change from on to off, not on every pass
                    // while Wi-Fi stays off.
                    if (_previousWifiOn == true)
                        Trace.WriteLine("Wifi Not Enable");
                    _previousWifiOn = false;
                }
            }
        }

        /// <summary>
        /// Chooses one status message and one set of colors for the banner. A matching SSID shows
        /// success colors and hides the connect button. Every other outcome falls through to the
        /// error colors and shows the button. Outside Android and iOS, or when Wi-Fi code is
        /// unsupported, the banner is hidden.
        /// </summary>
        public async void UpdateStatus()
        {
            await UpdateStatusCore();
        }

        private async System.Threading.Tasks.Task UpdateStatusCore()
        {
            // For Android or iOS only for now
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                if (WifiConnection.IsWifiCodeImplementedOrSupported())
                {
                    // During a connection attempt only the text changes. Colors and the button
                    // keep their previous state.
                    if (_connectingToWiFi)
                    {
                        statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.TryingToConnect), AtomSSID);
                        return;
                    }
                    CurrentSSID = WifiConnection.GetConnectedWifiSSID();

                    object val;
                    // This is awaited on every pass, even when the SSID turns out to be readable,
                    // because only the unknown-SSID branch uses the result.
                    var isLocationServicesAndPermisionsConditionsSatisfy = await WifiConnection.IsLocationServicesAndPermisionsConditionsSatisfy();
                    // An unknown SSID is explained by the first failing condition in this order:
                    // Wi-Fi off; otherwise all location conditions met, meaning simply not
                    // connected; otherwise a platform-specific check of the location service and
                    // permission.
                    if (CurrentSSID == "<unknown ssid>" || CurrentSSID == "Unknown SSID")
                    {
                        if (WifiConnection.IsWifiEnable() == false)
                        {
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                            }
                            else
                            {
                                statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.WifiOffTurnOnWiFi), AtomSSID);
                            }
                        }
                        else if (isLocationServicesAndPermisionsConditionsSatisfy == true)
                        {
                            statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            // On iOS the location service is checked before the permission, so a
                            // device with both off shows the service message.
                            var isLocationEnabled = PlatformHardwareServices.IsLocationEnabled();
                            var isPermissionGranted = await Permissions.IsPermissionGranted(Permission.Location);
                            if (isLocationEnabled == true)
                            {
                                if (isPermissionGranted == true)
                                {
                                    statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
                                }
                                else
                                {
                                    statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                                }
                            }
                            else
                            {
                                statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.LocationServiceNotEnable);
                            }
                        }
                        else //Device.Android
                        {
                            // On Android the order is reversed: a missing permission is reported
                            // ahead of a disabled location service.
                            if (await Permissions.IsPermissionGranted(Permission.Location) == true)
                            {
                                if (PlatformHardwareServices.IsLocationEnabled() == true)
                                {
                                    statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
                                }
                                else
                                {
                                    statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.LocationServiceNotEnable);
                                }
                            }
                            else
                            {
                                statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                            }
                        }
                    }
                    else if (Device.RuntimePlatform == Device.Android && CurrentSSID == "\"" + AtomSSID + "\""
                        || CurrentSSID == (AtomSSID ?? ""))
                    {
                        // Because && binds tighter than ||, the quoted form is accepted only on
                        // Android, while the bare name is accepted on every platform. For example,
                        // with AtomSSID atom0000, Android matches both the quoted and the unquoted
                        // reading.
                        statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.ConnectedToSSID), AtomSSID);

                        // Each color comes from the page resources when its key exists, otherwise
                        // from the fallback given here. The frame uses the border color for both
                        // its border and its background.
                        Resources.TryGetValue("WifiStatusNoErrorBackgroundColor", out val);
                        Color statusLabelBackgroundColor = val != null ? (Color)val : Color.Lime;

                        Resources.TryGetValue("WifiStatusNoErrorTextColor", out val);
                        Color statusLabelTextColor = val != null ? (Color)val : Color.Black;

                        Resources.TryGetValue("WifiStatusNoErrorBorderColor", out val);
                        Color statusFrameBorderColor = val != null ? (Color)val : Color.Green;

                        statusLabel.BackgroundColor = statusLabelBackgroundColor;
                        statusLabel.TextColor = statusLabelTextColor;
                        statusFrame.BorderColor = statusFrameBorderColor;
                        statusFrame.BackgroundColor = statusFrameBorderColor;
                        wifiConnectButton.IsVisible = false;
                        // Returning here skips the error styling below, which every other outcome
                        // reaches.
                        return;
                    }
                    else
                    {
                        // A Wi-Fi state that cannot be read goes to the last branch and is
                        // reported with the location-permission message.
                        var isWifiEnable = WifiConnection.IsWifiEnable();
                        if (isWifiEnable == true)
                        {
                            // An empty SSID or the value 0x counts as no network at all. Otherwise
                            // the message names both the expected SSID and the current one.
                            if (string.IsNullOrEmpty(CurrentSSID) || CurrentSSID == "0x")
                            {
                                statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.NotConnectedToAnyAccessPoint), AtomSSID, AtomSSID);
                            }
                            else
                            {
                                statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPointWithSSID), AtomSSID, CurrentSSID, AtomSSID);
                            }
                        }
                        else if (isWifiEnable == false)
                        {
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                            }
                            else
                            {
                                statusLabel.Text = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.WifiOffTurnOnWiFi), AtomSSID);
                            }
                        }
                        else
                        {
                            statusLabel.Text = AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                        }
                    }
                    // Every non-connected outcome, including each unknown-SSID message, ends here
                    // and gets the error colors and the visible connect button.
                    Resources.TryGetValue("WifiStatusErrorBackgroundColor", out val);
                    Color statusLabelErrorBackgroundColor = val != null ? (Color)val : Color.FromHex("FFFF857D");

                    Resources.TryGetValue("WifiStatusErrorTextColor", out val);
                    Color statusLabelErrorTextColor = val != null ? (Color)val : Color.Black;

                    Resources.TryGetValue("WifiStatusErrorBorderColor", out val);
                    Color statusFrameErrorBorderColor = val != null ? (Color)val : Color.Red;

                    statusLabel.BackgroundColor = statusLabelErrorBackgroundColor;
                    statusLabel.TextColor = statusLabelErrorTextColor;
                    statusFrame.BorderColor = statusFrameErrorBorderColor;
                    statusFrame.BackgroundColor = statusFrameErrorBorderColor;
                    wifiConnectButton.IsVisible = true;
                }
                else
                {
                    // Without Wi-Fi support the whole banner is hidden rather than left with stale
                    // text.
                    statusFrame.IsVisible = false;
                }
            }
            else
            {
                statusFrame.IsVisible = false;
            }
        }

        void SetViewTitle()
        {
            // The count is read from Children at the moment of each add or remove event, so the
            // title matches what the list holds.
            string title = string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.TotalAtomsDetected), AllAtomsDescendantViewModel.Children.Count());
            AllAtomsDescendantViewModel.ViewTitle = title;
        }
        private void OnAtomAdded(object sender, Atom e)
        {
            SetViewTitle();
        }
        private void OnAtomRemoved(object sender, Atom e)
        {
            SetViewTitle();
        }
        protected void SortAtoms()
        {
        }

        void OnCurrentDownloadCompleted(object sender, BaseAtomObject e)
        {
            if (e is Atom atom && atom.FilesDataCommandCompleted)
            {
                var completed = atom.IsFileDataLastCommandSent;
            }
        }

        /// <summary>
        /// Returns true only if every AtomViewModel reports exactly 100 percent. Other item types
        /// are skipped, and an empty list counts as complete.
        /// </summary>
        public bool IsDownloadCompleted()
        {
            var atomTreeViewItems = AllAtomsDescendantViewModel.Children;
            foreach (var item in atomTreeViewItems.GetList())
            {
                if (item is AtomViewModel atomViewModel && atomViewModel.PercentCompleted != 100.0d)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// With no auto-download, or a finished one, the page leaves at once. Otherwise the user is
        /// asked, but only while no cancel is under way; once CancelDownload is true, a further
        /// back press does nothing.
        /// </summary>
        async void OnBackButtonClicked()
        {
            if (AtomsAutoDownload == null 
                || IsDownloadCompleted())
            {
                CancelDownloadAndReturnToPreviousPage();
            }
            else if (AtomsAutoDownload.CancelDownload == false)
            {
                bool answer = await DisplayAlert(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.CancelDownloadTitle), AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.CancelDownloadQuestion), AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.CancelDownloadPositiveAnswer), AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.CancelDownloadNegativeAnswer));
                if (answer)
                {
                    CancelDownloadAndReturnToPreviousPage();
                }
            }
        }
        /// <summary>
        /// The teardown order matters. The busy flag stops the timer from re-arming, the timer is
        /// disposed and its callbacks awaited, and only then is the page disposed and popped on the
        /// main thread. With an auto-download, these steps run only through the callback handed to
        /// CancelDownloadAndExecuteAction.
        /// </summary>
        public void CancelDownloadAndReturnToPreviousPage()
        {
            ToolbarItems.Clear();

            Trace.WriteLine("CancelDownloadAndReturnToPreviousPage called");
            IsBusy = true;
            AllAtomsDescendantViewModel.IsBusy = true;

            Action cleanAndReturnToPreviousPage = async () =>
            {
                // Status Timer must be cleaned up before re-entering AtomPage
                if (UpdateStatusTimer != null)
                {
                    try
                    {
                        Trace.WriteLine("Cleaning Status Timer");
                        // Timer.Dispose with a wait handle signals that handle once any queued
                        // callback has finished. The await is given 5000 as its limit, and any
                        // exception is swallowed, so teardown always goes on to the pop.
                        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                        UpdateStatusTimer.Dispose(autoResetEvent);
                        if (await autoResetEvent.WaitOneAsync(5000))
                            autoResetEvent.Dispose();
                        UpdateStatusTimer = null;
                        Trace.WriteLine("Status Timer cleaned");
                    }
                    catch (Exception)
                    {

                    }
                }

                // Disposal and PopAsync are queued on the main thread after the timer is gone, so
                // no status pass can touch the disposed view model.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Trace.WriteLine("Disposing Atom Page and AllAtomsDescendantViewModel");
                    Dispose();
                    Trace.WriteLine("Returning to Setup Page now with PopAsync");
                    var previousPage = await Navigation.PopAsync();
                    if (previousPage is AtomsPage)
                    {
                        // Check if we are popping AtomDownloader.Views.AtomsPage
                        previousPage = null;
                    }
                });
            };

            // Without an auto-download there is nothing to cancel, so cleanup runs immediately.
            if (AtomsAutoDownload == null)
            {
                cleanAndReturnToPreviousPage();
            }
            else
            {
                AtomsAutoDownload.CancelDownloadAndExecuteAction(() =>
                {
                    cleanAndReturnToPreviousPage();
                });
            }
        }

        /// <summary>
        /// Releases the view model and removes the three handlers added in the constructor, so
        /// later device events stop updating this page. The timer is not touched here;
        /// CancelDownloadAndReturnToPreviousPage stops it first.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLine("Atom Page Dispose called");
            AllAtomsDescendantViewModel.Dispose();
            AtomsGroup.AtomAdded -= OnAtomAdded;
            AtomsGroup.AtomRemoved -= OnAtomRemoved;
            BaseAtomObject.CurrentDownloadCompleted -= OnCurrentDownloadCompleted;
        }
        /// <summary>
        /// Returning true consumes the hardware back press. The page is popped only through
        /// CancelDownloadAndReturnToPreviousPage.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnBackButtonClicked();
            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Trace.WriteLine("OnAppearing");
            // The flag is cleared on the first call, so any later appearance never starts a second
            // download.
            if (_newAtomPage)
            {
                _newAtomPage = false;
                // To ensure the application user gets redirected quickly to the Atoms Page to view how Atoms are been detected
                AtomsAutoDownload?.StartDownload();
            }
        }
        protected override void OnDisappearing()
        {
            Trace.WriteLine("OnDisappearing");
        }

        public async void SelectFolderButtonClick(object sender, EventArgs e)
        {
            // Stores whatever the platform folder picker returns as the PC mirror root directory.
            PC.MirrorRootDirectoryInPC = await DependencyService.Get<IFileHelper>().FolderPicker();
        }
        void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only traces the network access and whether Wi-Fi is among the active connection
            // profiles; nothing on the page changes.
            var networkAccess = e.NetworkAccess;
            Trace.WriteLine("networkAccess= " + networkAccess);
            var profiles = e.ConnectionProfiles;
            Trace.WriteLine("networkAccess= " + profiles);

            if (profiles.Contains(ConnectionProfile.WiFi))
            {
                Trace.WriteLine("Active Wi-Fi connection.");
            }
            else
            {
                Trace.WriteLine("No Active Wi-Fi connection.");
            }
        }

        /// <summary>
        /// Sets _connectingToWiFi and hides the button, so the banner shows only the
        /// trying-to-connect text. It then requests what the platform needs to read the SSID, tries
        /// to join AtomSSID, and finally restores the banner.
        /// </summary>
        async void OnWifiConnect(object sender, EventArgs e)
        {
            if (!WifiConnection.IsWifiCodeImplementedOrSupported())
                return;

            _connectingToWiFi = true;
            wifiConnectButton.IsVisible = false;
            UpdateStatus();
            try
            {
                // On iOS the location service is requested first, and the permission is checked
                // only if that request returns true. When the service is not needed, only the
                // permission is checked.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (WifiConnection.IsLocationServiceNeededForSSID())
                    {
                        var result = await PlatformHardwareServices.RequestLocationSettings();
                        if(result && WifiConnection.IsLocationPermissionNeededForSSID())
                            await Permissions.CheckPermission(Permission.Location, AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }
                    else if (WifiConnection.IsLocationPermissionNeededForSSID())
                    {
                        await Permissions.CheckPermission(Permission.Location, AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }
                }
                else
                {
                    // On Android the permission starts as granted, so the settings request still
                    // happens when no permission is needed. When one is needed, settings are
                    // requested only after the permission check returns true.
                    bool? permissionResult = true;
                    if (WifiConnection.IsLocationPermissionNeededForSSID())
                        permissionResult = await Permissions.CheckPermission(Permission.Location, AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    if (permissionResult == true && WifiConnection.IsLocationServiceNeededForSSID())
                        await PlatformHardwareServices.RequestLocationSettings();
                }
            }
            catch { } // Some devices and ROMs return Java.Lang.NullPointerexception instead

            try
            {
                // The connection is attempted even if the permission steps threw. A failure is
                // reported in an alert that carries the exception message.
                await WifiConnection.ConnectToOpenWifi(AtomSSID);
            }
            catch (Exception exception)
            {
                await DisplayAlert(string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailTitle), AtomSSID), string.Format(AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailErrorQuestion), exception.Message), AtomDownloader.Internal.AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailAnswer));
            }
            // The flag and the button are restored after both success and failure, before the
            // banner is redrawn.
            _connectingToWiFi = false;
            wifiConnectButton.IsVisible = true;
            UpdateStatus();
        }

        public override void RefreshToolbarOptions()
        {
            // Rebuilds the toolbar with the log and about items.
            // CancelDownloadAndReturnToPreviousPage clears this same collection when the page is
            // left.
            ToolbarItems.Clear();
            AddLogInfoToolbarItemWithCommand();
            AddAboutToolbarItemWithCommand();
            OnToolbarItemAdded();
        }

        void OnSerialNumberStackLayoutSizeChanged(object sender, EventArgs e)
        {
        }

        void OnFilesNumberLabelSizeChanged(object sender, EventArgs e)
        {
        }
    }
}
