/*
 * Shows the list of detected units and a status banner that says whether the phone is on the
 * units' Wi-Fi access point, and lets the user try to connect to it. The constructor builds the
 * view model, fills the list, writes the title and starts a one-shot timer; each tick re-checks
 * the iOS adapter state off the UI path, hands UpdateStatus to Invoker, and then re-arms itself
 * unless the page is busy. Unit add and remove events rewrite the title count. Going back sets the
 * page busy so the timer stops re-arming, disposes the timer and waits for it, then unsubscribes
 * the static events and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Pritarix.AtomDownloader.Internal;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.XF.Models.Hardware;
using Pritarix.AtomDownloader.Resources;
using Pritarix.AtomDownloader.ViewModels;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Permissions = Pritarix.XF.Models.Hardware.Permissions;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtomsRealTimePlotPage : AtomContentPageExtended
    {
        #region Private properties and methods

        /// <summary>
        /// Created with a period of -1, so it fires only once per arm; OnUpdateStatusTimer calls
        /// Change after each pass to schedule the next tick.
        /// </summary>
        protected Timer UpdateStatusTimer { get; set; }

        /// <summary>
        /// Backing field for TapCommand, filled on first access and then reused.
        /// </summary>
        private ICommand _tapCommand;

        /// <summary>
        /// True while OnWifiConnect is running; UpdateStatus then shows only the "trying to
        /// connect" text and leaves colours and the button alone.
        /// </summary>
        private bool _connectingToWiFi;

        /// <summary>
        /// Set true by the constructor and cleared on the first OnAppearing.
        /// </summary>
        private bool _newAtomPage;

        /// <summary>
        /// Re-entry guard for the timer callback; cleared only inside the delegate handed to
        /// Invoker, so a new tick cannot start until that delegate has run.
        /// </summary>
        private bool _timerCallBackStartedExecution;

        /// <summary>
        /// Last Wi-Fi state AdapterAddressChanged saw on iOS; an unknown reading counts as off, so
        /// the next "on" reading is treated as a fresh switch-on.
        /// </summary>
        private bool _previousWifiOn;

        /// <summary>
        /// Keeps AdapterAddressChanged from calling the network group's AdapterAddressChanged again
        /// while a call is still in progress.
        /// </summary>
        private bool _adapterAddressChanging;

        #endregion private properties and methods

        #region Constructor

        /// <param name="additionalAtomsGroups">Establesh only for test</param>
        public AtomsRealTimePlotPage(MainViewModelXF mainViewModelXF, int additionalAtomsGroups = 0)
        {
            UIReady = false;//Because reentering to this page from other page

            // Marks the page as new until OnAppearing first runs.
            _newAtomPage = true;

            MainViewModelXF = mainViewModelXF;

            // The group comes from the first PC entry; a null PcGroup or null first entry passes
            // null here.
            AllAtomsDescendantViewModel =
                new AllAtomsDescendantViewModelXF(
                    MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup)
                {
                    UpdateIntervalInMS = 1000,
                    UpdateChildrenIntervalInMS = 1000
                };

            // Needs AllAtomsDescendantViewModel to exist already, since the title is built from
            // its child count.
            SetViewTitle();

            BindingContext = AllAtomsDescendantViewModel;

            AllAtomsDescendantViewModel.IsBusy = false;
            IsBusy = false;

            // In demo mode the test-only group count from the parameter is applied; otherwise it
            // stays unused.
            if (Standard.MVVM.DebuggableObservableObject.DemoEnable)
            {
                AllAtomsDescendantViewModel.AdditionalAtomsGroups = additionalAtomsGroups;
                AllAtomsDescendantViewModel.UpdateChildrenIntervalInMS = 1000;
            }

            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // The alert is shown without await, so the constructor carries on to the list
                // binding below.
                DisplayAlert("Error", ex.Message, "OK");
            }

            // The list shows the view model's Children collection itself, so later changes to it
            // reach the list.
            atomsListView.ItemsSource = AllAtomsDescendantViewModel.Children;

            if (EnableBackButtonOverride)
                CustomBackButtonAction = new Action(async () => { await Navigation.PopAsync(); });

            // These events are static, so they keep this page alive until Dispose removes both
            // handlers.
            Standard.Atoms.Models.AtomsGroup.AtomAdded += OnAtomAdded;
            Standard.Atoms.Models.AtomsGroup.AtomRemoved += OnAtomRemoved;

            // Fills the banner at once, so it is not blank until the first timer tick, which comes
            // UpdateStatusIntervalInMS (2000 ms by default) later.
            UpdateStatus();

            UpdateStatusTimer = new Timer(OnUpdateStatusTimer,
                 this, UpdateStatusIntervalInMS, -1);

            // UIReady is static, so it holds one value shared by every instance of this page.
            UIReady = true;
        }

        /// <summary>
        /// Runs on a timer thread. It does the iOS adapter check first, then passes the UI work to
        /// Invoker, so a failure in either part is logged or ignored and never stops the cycle.
        /// </summary>
        protected void OnUpdateStatusTimer(object state)
        {
            if (_timerCallBackStartedExecution)
                return;

            _timerCallBackStartedExecution = true;

            try { AdapterAddressChanged(); }
            catch (Exception ex) { Trace.WriteLine("AdapterAddressChanged() exception: " + ex.Message); }

            Invoker.Invoke(async () =>
            {
                try { await UpdateStatusCore(); }
                catch { }

                // Setting IsBusy on back navigation is what ends the cycle: once busy, the timer
                // is not re-armed.
                if (!IsBusy)
                    UpdateStatusTimer.Change(UpdateStatusIntervalInMS, -1);

                _timerCallBackStartedExecution = false;
            }, true);
        }

        /// <summary>
        /// Only iOS does anything here. It asks the network group to refresh adapter addresses when
        /// Wi-Fi has just turned on, or when it is on but no adapter is connected; otherwise it
        /// only tracks the on/off state.
        /// </summary>
        private void AdapterAddressChanged()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (WifiConnection.IsWifiCodeImplementedOrSupported())
                {
                    bool? wifiOn = WifiConnection.IsWifiEnable();

                    if (!wifiOn.HasValue)
                    {
                        _previousWifiOn = false;
                        Debug.WriteLine("Could not check if WiFi is Enabled");

                        return;
                    }
                    else if (wifiOn == true)
                    {
                        // This is true only when the group exists and IsAnyAdaptersConnected
                        // returns true.
                        bool networkInterfacesGroupNull = MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.IsAnyAdaptersConnected() == true;

                        // Example: ticks read off, then on, then on with an adapter connected; the
                        // first "on" tick calls the refresh because the previous state was off,
                        // and the next one skips it because both conditions are false.
                        if (!_previousWifiOn || !networkInterfacesGroupNull)
                        {
                            _previousWifiOn = true;

                            if (!_adapterAddressChanging)
                            {
                                _adapterAddressChanging = true;

                                string message = "Wifi is now enabled or no Adapter connected. Calling AdapterAddressChanged";

                                Debug.WriteLine(message);

                                LogManager.WriteAll(message);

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
                            return;
                        }
                    }
                    else
                    {
                        // Logs only the change from on to off, not every tick while Wi-Fi stays
                        // off.
                        if (_previousWifiOn)
                            Debug.WriteLine("Wifi Not Enable");

                        _previousWifiOn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the banner text, colours and the connect button from the current SSID, Wi-Fi state
        /// and location conditions. A matching SSID returns early with the success colours; every
        /// other path falls through to the error colours and shows the connect button. On platforms
        /// other than Android and iOS, or where Wi-Fi code is unsupported, the banner is hidden.
        /// </summary>
        public async void UpdateStatus()
        {
            await UpdateStatusCore();
        }

        private async System.Threading.Tasks.Task UpdateStatusCore()
        {
            var list = AllAtomsDescendantViewModel.Children;

            // Only writes each unit's serial number to the trace; it changes nothing.
            foreach (var item in list.GetList())
            {
                if (!(item is AtomViewModel atomTreeViewItemViewModel))
                    continue;

                Trace.WriteLine("Atom " + atomTreeViewItemViewModel.SerialNumber);

                var atom = atomTreeViewItemViewModel?.Atom;
            }

            if ((Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS) &&
                WifiConnection.IsWifiCodeImplementedOrSupported())
            {
                if (_connectingToWiFi)
                {
                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.TryingToConnect), AtomSSID);
                }
                else
                {
                    // CurrentSSID is refreshed only here, so it keeps its old value while a
                    // connection is in progress.
                    CurrentSSID = WifiConnection.GetConnectedWifiSSID();

                    object color;
                    Color connectionErrorBackgroundColor, connectionErrorTextColor, connectionErrorBorderColor;
                    bool isLocationServicesAndPermisionsConditionsSatisfy = await WifiConnection.IsLocationServicesAndPermisionsConditionsSatisfy();

                    // An unknown SSID can mean Wi-Fi is off or that location is blocked, so this
                    // branch works out which one and says so.
                    if (CurrentSSID == "<unknown ssid>" || CurrentSSID == "Unknown SSID")
                    {
                        if (WifiConnection.IsWifiEnable() == false)
                        {
                            if (Device.RuntimePlatform == Device.iOS)
                                statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                            else
                                statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOffTurnOnWiFi), AtomSSID);
                        }
                        else
                        {
                            if (isLocationServicesAndPermisionsConditionsSatisfy)
                                statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
                            else
                            {
                                // iOS checks location services before permission and Android
                                // checks permission first, so each platform reports the first
                                // missing condition in its own order; if both are met, the plain
                                // "not connected" text is shown.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    bool locationEnabled = PlatformHardwareServices.IsLocationEnabled();
                                    bool locationPermissionGranted = await Permissions.IsPermissionGranted(Permission.Location) == true;

                                    if (locationEnabled)
                                        statusLabel.Text = locationPermissionGranted == true
                                            ? AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint)
                                            : AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                                    else
                                        statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationServiceNotEnable);
                                }
                                else
                                {
                                    bool locationPermissionGranted = await Permissions.IsPermissionGranted(Permission.Location) == true;

                                    if (locationPermissionGranted)
                                        statusLabel.Text = PlatformHardwareServices.IsLocationEnabled()
                                            ? AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint)
                                            : AtomDownloaderCultures.Localize(AppResources.LocationServiceNotEnable);
                                    else
                                        statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                                }

                            }
                        }
                    }
                    else
                    {
                        // Android may return the SSID wrapped in double quotes: with AtomSSID
                        // "atom0000" a reading of "\"atom0000\"" matches here, as does a bare
                        // "atom0000" on any platform.
                        if ((Device.RuntimePlatform == Device.Android && CurrentSSID == "\"" + AtomSSID + "\"") ||
                            CurrentSSID == (AtomSSID ?? ""))
                        {
                            statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectedToSSID), AtomSSID);

                            // Each colour comes from the page resources if the key exists, or else
                            // from the fixed fallback named here.
                            Resources.TryGetValue("WifiStatusNoErrorBackgroundColor", out color);
                            connectionErrorBackgroundColor = color != null ? (Color)color : Color.Lime;

                            Resources.TryGetValue("WifiStatusNoErrorTextColor", out color);
                            connectionErrorTextColor = color != null ? (Color)color : Color.Black;

                            Resources.TryGetValue("WifiStatusNoErrorBorderColor", out color);
                            connectionErrorBorderColor = color != null ? (Color)color : Color.Green;

                            statusLabel.BackgroundColor = connectionErrorBackgroundColor;
                            statusLabel.TextColor = connectionErrorTextColor;

                            statusFrame.BorderColor = connectionErrorBorderColor;
                            statusFrame.BackgroundColor = connectionErrorBorderColor;

                            wifiConnectButton.IsVisible = false;

                            // Returning here keeps the error colours and button below from
                            // overwriting the success state.
                            return;
                        }
                        else
                        {
                            bool? wifiEnabled = WifiConnection.IsWifiEnable();

                            if (wifiEnabled == true)
                            {
                                // An empty SSID or "0x" is treated as being on no network, so the
                                // message leaves out the current SSID.
                                if (string.IsNullOrEmpty(CurrentSSID) || CurrentSSID == "0x")
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.NotConnectedToAnyAccessPoint), AtomSSID, AtomSSID);
                                else
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPointWithSSID), AtomSSID, CurrentSSID, AtomSSID);
                            }
                            else if (wifiEnabled == false)
                            {
                                if (Device.RuntimePlatform == Device.iOS)
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                                else
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOffTurnOnWiFi), AtomSSID);
                            }
                            else
                            {
                                // When Wi-Fi state cannot be read, the user is told that location
                                // permission is not granted.
                                statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                            }
                        }
                    }

                    // Reached by every path except a matching SSID, including the unknown-SSID
                    // cases above.
                    Resources.TryGetValue("WifiStatusErrorBackgroundColor", out color);
                    connectionErrorBackgroundColor = color != null ? (Color)color : Color.FromHex("FFFF857D");

                    Resources.TryGetValue("WifiStatusErrorTextColor", out color);
                    connectionErrorTextColor = color != null ? (Color)color : Color.Black;

                    Resources.TryGetValue("WifiStatusErrorBorderColor", out color);
                    connectionErrorBorderColor = color != null ? (Color)color : Color.Red;

                    statusLabel.BackgroundColor = connectionErrorBackgroundColor;
                    statusLabel.TextColor = connectionErrorTextColor;

                    statusFrame.BorderColor = connectionErrorBorderColor;
                    statusFrame.BackgroundColor = connectionErrorBorderColor;

                    // Shown again on each error pass, including right after a failed connect
                    // attempt.
                    wifiConnectButton.IsVisible = true;
                }
            }
            else
            {
                statusFrame.IsVisible = false;
            }
        }

        #endregion Constructor

        #region public properties and methods

        /// <summary>
        /// Set false at the start of the constructor and true at its end.
        /// </summary>
        public static bool UIReady;

        /// <summary>
        /// Delay in milliseconds before the first tick and between ticks; the time UpdateStatus
        /// takes to run is added to it, because the timer is re-armed only after that.
        /// </summary>
        public int UpdateStatusIntervalInMS { get; set; } = 2000;

        /// <summary>
        /// SSID last read from the platform; the Android reading may include quotes.
        /// </summary>
        public string CurrentSSID { get; set; }

        /// <summary>
        /// The SSID this page compares against and connects to.
        /// </summary>
        public string AtomSSID { get; set; } = "atom0000";

        public ICommand TapCommand => _tapCommand ?? (_tapCommand = new Command(p => { }));

        public AllAtomsDescendantViewModelXF AllAtomsDescendantViewModel { get; set; }

        public Standard.Atoms.Services.AtomsAutoDownload AtomsAutoDownload { get; set; }

        #endregion public properties and methods

        #region Private methods

        /// <summary>
        /// Counts the current children, stores the count, and formats the localized title with it;
        /// for example, three children write 3 into the title's placeholder.
        /// </summary>
        private void SetViewTitle()
        {
            int totalAtoms = AllAtomsDescendantViewModel.Children.Count();

            AllAtomsDescendantViewModel.TotalAtoms = totalAtoms;

            string viewTitle = string.Format(AtomDownloaderCultures.Localize(AppResources.TotalAtomsDetected), totalAtoms);
            AllAtomsDescendantViewModel.ViewTitle = viewTitle;
        }

        /// <summary>
        /// Recounts from the collection rather than adding one, so the title stays correct
        /// whichever unit caused the event.
        /// </summary>
        private void OnAtomAdded(object sender, Standard.Atoms.Models.Atom e)
        {
            SetViewTitle();
        }

        private void OnAtomRemoved(object sender, Standard.Atoms.Models.Atom e)
        {
            SetViewTitle();
        }

        #endregion Private methods

        #region EventHandler

        /// <summary>
        /// Sets the busy flags first so a tick that is already running will not re-arm the timer;
        /// then it waits for the timer to stop, disposes the page and pops it.
        /// </summary>
        private void OnBackButtonClicked()
        {
            ToolbarItems.Clear();

            Trace.WriteLine("OnBackButtonClicked called");

            IsBusy = true;
            AllAtomsDescendantViewModel.IsBusy = true;

            Action actionToExecute = new Action(async () =>
            {
                if (UpdateStatusTimer != null)
                {
                    try
                    {
                        Trace.WriteLine("Cleaning Status Timer");
                        // Timer.Dispose(WaitHandle) signals this handle once every pending
                        // callback has finished, so awaiting it keeps a running tick from touching
                        // the page after Dispose.
                        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                        UpdateStatusTimer.Dispose(autoResetEvent);
                        // If the cleanup throws, it is ignored and navigation still goes ahead.
                        // After a timeout the timer may still signal the handle: it stays undisposed.
                        if (await autoResetEvent.WaitOneAsync(5000))
                            autoResetEvent.Dispose();
                        UpdateStatusTimer = null;
                        Trace.WriteLine("Status Timer cleaned");
                    }
                    catch (Exception)
                    {
                    }
                }

                // Dispose and PopAsync are run through the main thread, because the wait above may
                // resume elsewhere.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Trace.WriteLine("Disposing AtomsRealTimePlotPage and AllAtomsDescendantViewModel");
                    Dispose();
                    Trace.WriteLine("Returning to Setup Page now with PopAsync");
                    var lastPage = await Navigation.PopAsync();
                    if (lastPage is AtomsRealTimePlotPage)
                        lastPage = null;
                });
            });

            actionToExecute.Invoke();
        }

        /// <summary>
        /// Disposes the view model and removes the static event handlers added in the constructor;
        /// it does not touch the timer, which OnBackButtonClicked handles.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLine("AtomsRealTimePlotPage Dispose called");

            AllAtomsDescendantViewModel.Dispose();

            Standard.Atoms.Models.AtomsGroup.AtomAdded -= OnAtomAdded;
            Standard.Atoms.Models.AtomsGroup.AtomRemoved -= OnAtomRemoved;
        }

        /// <summary>
        /// Returning true stops the default back navigation; OnBackButtonClicked pops the page
        /// itself once cleanup is done.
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

            if (_newAtomPage == true)
            {
                _newAtomPage = false;
            }
        }

        protected override void OnDisappearing()
        {
            Trace.WriteLine("OnDisappearing");
        }

        /// <summary>
        /// Only traces the new access state and whether Wi-Fi is among the active profiles; it
        /// changes nothing on the page.
        /// </summary>
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            NetworkAccess networkAccess = e.NetworkAccess;

            Trace.WriteLine("networkAccess= " + networkAccess.ToString());

            IEnumerable<ConnectionProfile> profiles = e.ConnectionProfiles;

            Trace.WriteLine("networkAccess= " + profiles.ToString());

            if (profiles.Contains(ConnectionProfile.WiFi))
                Trace.WriteLine("Active Wi-Fi connection.");
            else
                Trace.WriteLine("No Active Wi-Fi connection.");
        }

        /// <summary>
        /// Shows the "trying to connect" text and hides the button, asks for any location settings
        /// or permission the SSID read needs, and then tries to join the open network named by
        /// AtomSSID. After it finishes, the flag and button are reset and the banner is refreshed.
        /// </summary>
        private async void OnWifiConnect(object sender, EventArgs e)
        {
            if (!WifiConnection.IsWifiCodeImplementedOrSupported())
                return;

            _connectingToWiFi = true;
            wifiConnectButton.IsVisible = false;
            // With _connectingToWiFi set, this call and any timer ticks only show the "trying"
            // text, so the button stays hidden until the attempt ends.
            UpdateStatus();
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the permission prompt shown after the location settings request runs
                    // only if that request returned true.
                    if (WifiConnection.IsLocationServiceNeededForSSID() == true)
                    {
                        if ((await PlatformHardwareServices.RequestLocationSettings()) == true &&
                            WifiConnection.IsLocationPermissionNeededForSSID() == true)
                        {
                            await Permissions.CheckPermission(Permission.Location,
                                AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                        }
                    }
                    else if (WifiConnection.IsLocationPermissionNeededForSSID() == true)
                    {
                        await Permissions.CheckPermission(Permission.Location,
                            AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }
                }
                else
                {
                    // Starts as true so that, when no permission is needed, the location settings
                    // request below can still run.
                    bool? locationPermissionGranted = true;

                    if (WifiConnection.IsLocationPermissionNeededForSSID() == true)
                    {
                        locationPermissionGranted = await Permissions.CheckPermission
                            (Permission.Location, AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }

                    if (locationPermissionGranted == true && WifiConnection.IsLocationServiceNeededForSSID() == true)
                        await PlatformHardwareServices.RequestLocationSettings();
                }

            }
            catch { }

            // Any failure in the permission steps was ignored above, so the connection is always
            // attempted; a failure here is shown in an alert with its message.
            try
            {
                await WifiConnection.ConnectToOpenWifi(AtomSSID);
            }
            catch (Exception ex)
            {
                await DisplayAlert(string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailTitle), AtomSSID),
                    string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailErrorQuestion), ex.Message),
                    AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailAnswer));
            }

            // Resets state before UpdateStatus, which then hides the button again if the phone is
            // now on AtomSSID.
            _connectingToWiFi = false;
            wifiConnectButton.IsVisible = true;
            UpdateStatus();
        }

        #endregion EventHandler
    }
}
