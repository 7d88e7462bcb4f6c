/*
 * Builds the page that lists detected Atom devices, asks each connected one to start live data
 * streaming, and shows in a status frame whether the phone's Wi-Fi is joined to the Atom access
 * point. The constructor sets the view model as binding context and subscribes to the static
 * AtomsGroup add/remove events. It then runs UpdateStatus once, arms a one-shot status timer and
 * creates the real-time data folder, storing its path on PC. UpdateStatus calls
 * StartRealTimeMonitor for every child, and that method checks and sends each command under the
 * atom's CommandLock. Dispose must be called to remove the event subscriptions, and the SkiaSharp
 * helpers draw channel traces and minute markers onto a canvas.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SkiaSharp;
using Pritarix.XF.Resources;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using Pritarix.Standard;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Atoms.Services;
using static Pritarix.Standard.Atoms.Services.AtomSocket;
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.ViewModels;

namespace Pritarix.AtomDownloader.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
	{
		/// <summary>
		/// Static, so all instances share it: cleared when construction starts and set only when
		/// the constructor has finished, so while it is false the page's controls, timer and data
		/// folder may not exist yet.
		/// </summary>
		public static bool UIReady;
		/// <summary>
		/// Read only once, when the constructor creates UpdateStatusTimer, so setting it after
		/// construction does not move that first firing.
		/// </summary>
		public int UpdateStatusIntervalInMS { get; set; } = 2000;
        /// <summary>
        /// Refreshed by UpdateStatus on each pass that is not in the connecting state, then
        /// compared against AtomSSID and against the placeholder strings the platform returns when
        /// it will not report an SSID.
        /// </summary>
        public string CurrentSSID { get; set; }

#region Fields and Properties
        private ICommand _tapCommand;

        /// <summary>
        /// While true, UpdateStatus skips the SSID and location checks, shows only the
        /// trying-to-connect message and leaves the frame colors as they were.
        /// </summary>
        private bool _connectingToWiFi;
        private bool _newAtomPage;

        private bool _timerCallBackStartedExecution;

        private double StepperLabelWidth { get; set; }
        private double StepperLabelHeight { get; set; }

        /// <summary>
        /// Wi-Fi state seen on the previous AdapterAddressChanged pass; a change from false to true
        /// is what triggers an adapter refresh.
        /// </summary>
        private bool _previousWifiOn;
        /// <summary>
        /// Guard so a second AdapterAddressChanged call that arrives while
        /// NetworkInterfacesGroup.AdapterAddressChanged is still running does not start another
        /// refresh.
        /// </summary>
        private bool _adapterAddressChanging;

		/// <summary>
		/// SSID of the device access point the phone should join; it is inserted into most status
		/// messages and matched against CurrentSSID.
		/// </summary>
		public string AtomSSID { get; set; } = "atom0000";

		/// <summary>
		/// Created on first read and cached in _tapCommand, so every binding gets the same Command
		/// instance; running it only writes a debug trace.
		/// </summary>
		public ICommand TapCommand
        {
            get
            {
                return _tapCommand ?? (_tapCommand = new Command ((p) =>
                {
					Debug.WriteLine("<<<<<<<<<<<<<<<<<<<< Tap showing list <<<<<<<<<<<<<<<<<<<<<<<<<<<");
                }));
            }
        }

        /// <summary>
        /// Bindable properties, so XAML bindings and styles can set these serial-number layout
        /// values; the defaults (empty margin, 220 by 20) apply until something sets them.
        /// </summary>
        public static readonly BindableProperty SerialNumberMarginProperty = BindableProperty.Create(
            propertyName: nameof(SerialNumberMargin),
            returnType: typeof(Thickness),
            declaringType: typeof(AtomsRealTimeDataPlotPage),
            defaultValue: new Thickness());
        public Thickness SerialNumberMargin
        {
            get { return (Thickness)GetValue(SerialNumberMarginProperty); }
            set { SetValue(SerialNumberMarginProperty, value); }
        }

        public static readonly BindableProperty SerialNumberFrameWidthProperty = BindableProperty.Create(
            propertyName: nameof(SerialNumberFrameWidth),
            returnType: typeof(double),
            declaringType: typeof(AtomsRealTimeDataPlotPage),
            defaultValue: 220.0);
        public double SerialNumberFrameWidth
        {
            get { return (double)GetValue(SerialNumberFrameWidthProperty); }
            set { SetValue(SerialNumberFrameWidthProperty, value); }
        }

        public static readonly BindableProperty SerialNumberFrameHeightProperty = BindableProperty.Create(
            propertyName: nameof(SerialNumberFrameHeight),
            returnType: typeof(double),
            declaringType: typeof(AtomsRealTimeDataPlotPage),
            defaultValue: 20.0);
        public double SerialNumberFrameHeight
        {
            get { return (double)GetValue(SerialNumberFrameHeightProperty); }
            set { SetValue(SerialNumberFrameHeightProperty, value); }
        }

        /// <summary>
        /// Bindable internet flag and status text, with defaults false and null until they are set.
        /// </summary>
        public static readonly BindableProperty IsInternetAvailableProperty = BindableProperty.Create(
            propertyName: nameof(IsInternetAvailable),
            returnType: typeof(bool),
            declaringType: typeof(AtomsRealTimeDataPlotPage),
            defaultValue: false);
        public bool IsInternetAvailable
        {
            get { return (bool)GetValue(IsInternetAvailableProperty); }
            set { SetValue(IsInternetAvailableProperty, value); }
        }

        public static readonly BindableProperty InternetStatusProperty = BindableProperty.Create(
            propertyName: nameof(InternetStatus),
            returnType: typeof(string),
            declaringType: typeof(AtomsRealTimeDataPlotPage),
            defaultValue: null);
        public string InternetStatus
        {
            get { return (string)GetValue(InternetStatusProperty); }
            set { SetValue(InternetStatusProperty, value); }
        }

#endregion Fields and Properties
        /// <summary>
        /// Kept in a property so the Timer stays referenced, because a System.Threading.Timer that
        /// is no longer referenced can be garbage-collected and stop firing.
        /// </summary>
        protected Timer UpdateStatusTimer { get; set; }

        public AllAtomsDescendantViewModelXF AllAtomsDescendantViewModel { get; set; }
        public AtomsAutoDownload AtomsAutoDownload { get; set; }

		/// <summary>
		/// The order matters: the view model and binding context come first, then the XAML
		/// controls, then the event subscriptions, the first status pass and the timer, and UIReady
		/// is set last. additionalAtomsGroups takes effect only when demo mode is on.
		/// </summary>
		public AtomsRealTimeDataPlotPage(MainViewModelXF mainViewModelXF, int additionalAtomsGroups = 0)
        {
            UIReady = false;
            _newAtomPage = true;

            MainViewModelXF = mainViewModelXF;

            // Takes the network interfaces of the first PC; the ?. operators pass null through
            // when PcGroup or that first entry is null, but PcCollection must contain at least one
            // element.
            AllAtomsDescendantViewModel = new AllAtomsDescendantViewModelXF(MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup);
            AllAtomsDescendantViewModel.UpdateIntervalInMS = 300;
            AllAtomsDescendantViewModel.UpdateChildrenIntervalInMS = 1000;
            // Computes TotalAtoms and the localized title from the children present at
            // construction.
            SetViewTitle();
            BindingContext = AllAtomsDescendantViewModel;
            AllAtomsDescendantViewModel.IsBusy = false;
            IsBusy = false;

            if (DebuggableObservableObject.DemoEnable)
            {
                AllAtomsDescendantViewModel.AdditionalAtomsGroups = additionalAtomsGroups;
                AllAtomsDescendantViewModel.UpdateChildrenIntervalInMS = 1000;
            }

            // A XAML load failure is reported with an alert rather than thrown; the alert task is
            // not awaited, so construction carries straight on.
            try
            {
                InitializeComponent();
                // The three DataTemplates of the XAML are empty: their content comes from the
                // builders of the .HelpTemplate, .PlotSettingsView and .AtomItemView pieces.
                helpExpander.SecondaryViewTemplate = new DataTemplate(new HelpTemplateLoader().LoadDataTemplate);
                parametersExpander.SecondaryViewTemplate = new DataTemplate(CreatePlotSettingsView);
                atomsListView.ItemTemplate = new DataTemplate(CreateAtomItemView);
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            };

            // The list is fed directly from the view model's Children collection, not through a
            // XAML binding.
            atomsListView.ItemsSource = AllAtomsDescendantViewModel.Children;
            parametersExpander.IsExpanded = IsParametersExpanderExpanded;

            // The custom back action is installed only when the base page has back-button
            // overriding enabled.
            if (this.EnableBackButtonOverride)
			{
                this.CustomBackButtonAction = () => OnBackButtonClicked();
            }

            // These are static events, so the handlers keep this page reachable until Dispose
            // removes them.
            AtomsGroup.AtomAdded += OnAtomAdded;
            AtomsGroup.AtomRemoved += OnAtomRemoved;

            // UpdateStatus is async void: it runs synchronously up to its first await, and the
            // rest, including any exception it throws, runs outside the constructor.
            UpdateInternetStatus();
            UpdateStatus();

            // A period of Timeout.Infinite makes this a one-shot timer that fires once,
            // UpdateStatusIntervalInMS (2000 ms by default) after creation, with the page passed
            // as the callback state.
            UpdateStatusTimer = new Timer(OnUpdateStatusTimer, this, UpdateStatusIntervalInMS, Timeout.Infinite);

            // Null means the folder could not be created or, on iOS, that no private shared
            // directory is configured; PC then holds null as its data directory.
            var realTimeAtomDataPath = CreateRealTimeAtomDataDirectory();
            if (realTimeAtomDataPath == null)
            {
                PC.AtomRealTimeDataDirectoryInPC = null;
            }
            else
            {
                PC.AtomRealTimeDataDirectoryInPC = realTimeAtomDataPath;
            }

            UIReady = true;
        }
        /// <summary>
        /// On iOS the folder goes under StartupPage.AtomPrivateSharedDirectory, and the method
        /// returns null when that is blank; elsewhere it goes under AtomPublicBaseDirectory. For a
        /// base folder B the result is B/AtomRealTimeData with the platform separator.
        /// Directory.CreateDirectory does nothing when the folder already exists, so repeated page
        /// creation reuses it, and any exception is turned into a null result.
        /// </summary>
        public string CreateRealTimeAtomDataDirectory()
        {
            try
            {
                string path;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (string.IsNullOrWhiteSpace(StartupPage.AtomPrivateSharedDirectory))
                    {
                        return null;
                    }
                    path = System.IO.Path.Combine(StartupPage.AtomPrivateSharedDirectory, "AtomRealTimeData");
                }
                else
                {
                    path = System.IO.Path.Combine(StartupPage.AtomPublicBaseDirectory, "AtomRealTimeData");
                }
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }
		private void AdapterAddressChanged()
        {
			// Runs only on iOS when the Wi-Fi helper is supported; on every other platform the
			// call does nothing.
			if ((Device.RuntimePlatform == Device.iOS) && Pritarix.XF.Models.Hardware.WifiConnection.IsWifiCodeImplementedOrSupported())
			{
				var wifiOn = Pritarix.XF.Models.Hardware.WifiConnection.IsWifiEnable();
				// Null means the Wi-Fi state could not be read; resetting the previous state means
				// the next readable true counts as Wi-Fi newly switched on.
				if (wifiOn == null)
				{
					_previousWifiOn = false;
					Trace.WriteLine("Could not check if WiFi is Enabled");
					return;
				}
				if (wifiOn == true)
				{
					// The == true comparison turns a null anywhere in the chain into false, so
					// missing PC information counts as no adapter connected.
					var anyAdaptersConnected = Pritarix.Standard.Atoms.ViewModels.MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.IsAnyAdaptersConnected() == true;
					// A refresh happens on a false-to-true edge or whenever no adapter is
					// connected. Example: previous false, now true gives a refresh; previous true
					// with an adapter connected only keeps the flag at true.
					if (!_previousWifiOn || !anyAdaptersConnected)
					{
						_previousWifiOn = true;
						if (!_adapterAddressChanging)
						{
							_adapterAddressChanging = true;

							var message = "Wifi is now enabled or no Adapter connected. Calling AdapterAddressChanged";
							Trace.WriteLine(message);
							Standard.Models.Diagnostics.LogManager.WriteAll(message);

							try
							{
								Pritarix.Standard.Atoms.ViewModels.MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.AdapterAddressChanged();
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
                    // The log line is written only on a true-to-false edge, so repeated passes
                    // with Wi-Fi off stay quiet.
                    if (_previousWifiOn)
                    {
                        Trace.WriteLine("Wifi Not Enable");
                    }
                    _previousWifiOn = false;
                }
            }
        }
		public void UpdateInternetStatus()
        {
        }
        public async void UpdateStatus()
        {
            await UpdateStatusCore();
        }

        private async Task UpdateStatusCore()
        {
            // Asks every AtomViewModel child to start monitoring; the checks in
            // StartRealTimeMonitor skip atoms that are already streaming, disconnected or busy, so
            // repeated passes do not send duplicate commands.
            var children = AllAtomsDescendantViewModel.Children;
            foreach (var child in children.GetList())
            {
                var atomViewModel = child as AtomViewModel;
                if (atomViewModel != null)
                {
                    var atom = atomViewModel?.Atom;
                    if (atom != null)
                    {
                        StartRealTimeMonitor(atom);
                    }
                }
            }

            // The status frame is used only on Android and iOS, and only when the Wi-Fi helper is
            // supported; otherwise it is hidden.
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                if (Pritarix.XF.Models.Hardware.WifiConnection.IsWifiCodeImplementedOrSupported())
                {
                    if (_connectingToWiFi)
                    {
                        statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.TryingToConnect), AtomSSID);
                    }
                    else
                    {
                        CurrentSSID = Pritarix.XF.Models.Hardware.WifiConnection.GetConnectedWifiSSID();
                        object o;

                        // Awaited up front, but its result is used only when the SSID comes back
                        // as a platform placeholder.
                        var locationCondition = await Pritarix.XF.Models.Hardware.WifiConnection.IsLocationServicesAndPermisionsConditionsSatisfy();

                        // These placeholder strings are what the platform returns instead of the
                        // real SSID, so the message then explains why the SSID is hidden: Wi-Fi
                        // off, missing location permission or location service off.
                        if ((CurrentSSID == "<unknown ssid>") || (CurrentSSID == "Unknown SSID"))
                        {
                            // The == false comparison means an unreadable (null) Wi-Fi state is
                            // not treated as off, so it falls through to the location checks.
                            if (Pritarix.XF.Models.Hardware.WifiConnection.IsWifiEnable() == false)
                            {
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                                }
                                else
                                {
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.WifiOffTurnOnWiFi), AtomSSID);
                                }
                            }
                            else
                            {
                                if (locationCondition)
                                {
                                    statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.NotConnectedToAccessPoint);
                                }
                                else
                                {
                                    // iOS checks the location service first and the permission
                                    // second, while Android checks the permission first, so when
                                    // both are missing iOS reports the service and Android reports
                                    // the permission.
                                    if (Device.RuntimePlatform == Device.iOS)
                                    {
                                        var locationEnabled = Pritarix.XF.Models.Hardware.PlatformHardwareServices.IsLocationEnabled();
                                        // Only a true result counts as granted; null is treated
                                        // like a refusal.
                                        var hasLocationPermission = await Pritarix.XF.Models.Hardware.Permissions.IsPermissionGranted(Plugin.Permissions.Abstractions.Permission.Location);

                                        if (locationEnabled)
                                        {
                                            if (hasLocationPermission == true)
                                            {
                                                statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.NotConnectedToAccessPoint);
                                            }
                                            else
                                            {
                                                statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.LocationPermissionNotEnable);
                                            }
                                        }
                                        else
                                        {
                                            statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.LocationServiceNotEnable);
                                        }
                                    }
                                    else
                                    {

                                        var hasLocationPermission = await Pritarix.XF.Models.Hardware.Permissions.IsPermissionGranted(Plugin.Permissions.Abstractions.Permission.Location);
                                        if (hasLocationPermission == true)
                                        {
                                            if (Pritarix.XF.Models.Hardware.PlatformHardwareServices.IsLocationEnabled() == true)
                                            {
                                                statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.NotConnectedToAccessPoint);
                                            }
                                            else
                                            {

                                                statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.LocationServiceNotEnable);
                                            }
                                        }
                                        else
                                        {
                                            statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.LocationPermissionNotEnable);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Android reports the SSID wrapped in double quotes, so AtomSSID
                            // "atom0000" matches a reported value of "atom0000" in quotes; the
                            // plain comparison covers iOS and Android readings without quotes.
                            if (((Device.RuntimePlatform == Device.Android) && (CurrentSSID == "\"" + AtomSSID + "\"")) ||
                                (CurrentSSID == (AtomSSID ?? "")))
                            {
                                statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ConnectedToSSID), AtomSSID);
                                // Success colors come from page resources when they are defined,
                                // with fixed fallbacks; the early return below skips the error
                                // styling at the end of the method.
                                Resources.TryGetValue("WifiStatusNoErrorBackgroundColor", out o);
                                var backgroundColor = o != null ? (Color)o : Color.Lime;
                                Resources.TryGetValue("WifiStatusNoErrorTextColor", out o);
                                var textColor = o != null ? (Color)o : Color.Black;
                                Resources.TryGetValue("WifiStatusNoErrorBorderColor", out o);
                                var borderColor = o != null ? (Color)o : Color.Green;
                                statusLabel.BackgroundColor = backgroundColor;
                                statusLabel.TextColor = textColor;
                                statusFrame.BorderColor = borderColor;
                                statusFrame.BackgroundColor = borderColor;
                                wifiConnectButton.IsVisible = false;

                                return;
                            }

                            // Three-state result: true gives a not-connected message, false gives
                            // a Wi-Fi-off message, and null gives the location permission message.
                            var wifiEnable = Pritarix.XF.Models.Hardware.WifiConnection.IsWifiEnable();
                            if (wifiEnable == true)
                            {
                                // An empty SSID or "0x" is treated as no network at all. The
                                // format arguments fill {0}, {1} and {2}: AtomSSID twice in this
                                // case, and AtomSSID, CurrentSSID, AtomSSID in the other.
                                if (string.IsNullOrEmpty(CurrentSSID) || (CurrentSSID == "0x"))
                                {
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.NotConnectedToAnyAccessPoint), AtomSSID, AtomSSID);
                                }
                                else
                                {
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.NotConnectedToAccessPointWithSSID), AtomSSID, CurrentSSID, AtomSSID);
                                }
                            }
                            else if (wifiEnable == false)
                            {
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                                }
                                else
                                {
                                    statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.WifiOffTurnOnWiFi), AtomSSID);
                                }
                            }
                            else
                            {
                                statusLabel.Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.LocationPermissionNotEnable);
                            }
                        }
                        // Every path that did not match the device SSID ends here: error colors
                        // from resources with fixed fallbacks, and the connect button shown so the
                        // user can join the access point.
                        Resources.TryGetValue("WifiStatusErrorBackgroundColor", out o);
                        var backgroundColor1 = o != null ? (Color)o : Color.FromHex("FFFF857D");
                        Resources.TryGetValue("WifiStatusErrorTextColor", out o);
                        var textColor1 = o != null ? (Color)o : Color.Black;
                        Resources.TryGetValue("WifiStatusErrorBorderColor", out o);
                        var borderColor1 = o != null ? (Color)o : Color.Red;
                        statusLabel.BackgroundColor = backgroundColor1;
                        statusLabel.TextColor = textColor1;
                        statusFrame.BorderColor = borderColor1;
                        statusFrame.BackgroundColor = borderColor1;
                        wifiConnectButton.IsVisible = true;
                    }
                }
                else
                {
                    statusFrame.IsVisible = false;
                }
            }
            else
            {
                statusFrame.IsVisible = false;
            }
        }
        /// <summary>
        /// Count() enumerates Children through LINQ. Example: three children give TotalAtoms 3 and
        /// a localized title formatted with 3.
        /// </summary>
        private void SetViewTitle()
        {
            var count = AllAtomsDescendantViewModel.Children.Count();
            AllAtomsDescendantViewModel.TotalAtoms = count;
            var viewTitle = string.Format(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.TotalAtomsDetected), count);
            AllAtomsDescendantViewModel.ViewTitle = viewTitle;
        }
        /// <summary>
        /// Removes the static event handlers on every platform, but disposes the view model only on
        /// platforms other than iOS.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLine("AtomsRealTimeDataPlotPage Dispose called");

            if (Device.RuntimePlatform != Device.iOS)
			{
                AllAtomsDescendantViewModel.Dispose();
            }
            AtomsGroup.AtomAdded -= OnAtomAdded;
            AtomsGroup.AtomRemoved -= OnAtomRemoved;
        }
        /// <summary>
        /// Uses only the X of each point and draws a vertical line the full given height at that X,
        /// all in one path and one draw call. Example: X values 10 and 70 with height 200 give
        /// lines from (10,0) to (10,200) and from (70,0) to (70,200); an empty list draws nothing.
        /// </summary>
        private void DrawOneMinuteMarker(SKCanvas canvas, List<Point> dataPoints, int height, SKPaint paint)
        {
            using (var path = new SKPath())
            {
                for (var i = 0; i < dataPoints.Count; i++)
                {
                    path.MoveTo((float)dataPoints[i].X, 0);
                    path.LineTo((float)dataPoints[i].X, height);
                }
                canvas.DrawPath(path, paint);
            }
        }
        /// <summary>
        /// Joins the points in list order into a single polyline: the first point starts the path
        /// and each later point adds a segment. Example: three points give two segments; a single
        /// point gives no visible line.
        /// </summary>
        private void DrawOneChannel(SKCanvas canvas, List<Point> dataPoints, SKPaint paint)
        {
            // Create one channel.
            using (var path = new SKPath())
            {
                for (var i = 0; i < dataPoints.Count; i++)
                {
                    var point = new SKPoint((float)dataPoints[i].X, (float)dataPoints[i].Y);
                    if (i == 0)
                    {
                        path.MoveTo(point);
                    }
                    else
                    {
                        path.LineTo(point);
                    }
                }
                canvas.DrawPath(path, paint);
            }
        }
        /// <summary>
        /// All checks and sending the command happen under the atom's CommandLock, so two callers
        /// cannot both send a start. The task is created inside the lock but awaited outside it,
        /// because C# does not allow await inside a lock block.
        /// </summary>
        private async void StartRealTimeMonitor(Atom atom)
        {
            if (atom == null)
            {
                return;
            }

            Task<bool> okTask = null;

            lock (atom.CommandLock)
            {
                // A disconnected atom has its last command reset to None before any of the early
                // returns below.
                if (!atom.IsConnected)
                {
                    atom.LastAtomCommandSent = AtomCommand.None;
                }

                // Already streaming, so no second start command is sent.
                if (atom.RealTimeMonitorEnable)
                {
                    return;
                }

                if (atom.TotalConnectedAtoms == 0)
                {
                    return;
                }

                if (atom.IsCommandInProgress)
                {
                    return;
                }

                if (atom.IsCommandScheduled)
                {
                    return;
                }

                System.Diagnostics.Trace.WriteLine("Atom " + atom.SerialNumber + " with IP " + atom?.IP + " locked and StartRealTimeMonitor command being sent");
                Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll("Atom " + atom.SerialNumber + " with IP " + atom?.IP + " locked and StartRealTimeMonitor command being sent");

                okTask = Pritarix.Standard.Atoms.Services.AtomsCommand.StartRealTimeMonitor(atom);
            }

            if (okTask != null)
            {
                // After the await the task has finished, so Result does not block.
                // LastAtomCommandSent is updated only on success, while the log line is written
                // either way.
                await okTask;
                if (okTask.Result)
                {
                    atom.LastAtomCommandSent = AtomCommand.StartRealTimeMonitor;
                }
                Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll("Atom " + atom.SerialNumber + " with IP " + atom.IP + " StartRealTimeMonitor command sent");
            }
        }
        /// <summary>
        /// Works like StartRealTimeMonitor, but has no RealTimeMonitorEnable check, so a stop is
        /// sent whenever the atom is connected and idle.
        /// </summary>
        private async void StopRealTimeMonitor(Atom atom)
        {
            if (atom == null)
            {
                return;
            }

            Task<bool> okTask = null;

            lock (atom.CommandLock)
            {
                if (!atom.IsConnected)
                {
                    atom.LastAtomCommandSent = AtomCommand.None;
                }

                if (atom.TotalConnectedAtoms == 0)
                {
                    return;
                }

                if (atom.IsCommandInProgress)
                {
                    return;
                }

                if (atom.IsCommandScheduled)
                {
                    return;
                }

                Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll("Atom " + atom.SerialNumber + " with IP " + atom?.IP + " locked and StopRealTimeMonitor command being sent");

                okTask = Pritarix.Standard.Atoms.Services.AtomsCommand.StopRealTimeMonitor(atom);
            }

            if (okTask != null)
            {
                await okTask;
                if (okTask.Result)
                {
                    atom.LastAtomCommandSent = AtomCommand.StopRealTimeMonitor;
                }
                Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll("Atom " + atom.SerialNumber + " with IP " + atom.IP + " StopRealTimeMonitor command sent");
            }
        }
        public ICommand DisplayParametersCommand { get; set; }
        /// <summary>
        /// Each call inserts another toolbar item at the front of the secondary menu and replaces
        /// DisplayParametersCommand with a new Command.
        /// </summary>
        public void AddDisplayParametersToolbarWithCommand()
        {
            DisplayParametersCommand = new Command(async () => await OnDisplayParametersCommand());
            ToolbarItems.Insert(0, new ToolbarItem
            {
                Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.DisplayParameters),
                Command = DisplayParametersCommand,
                Order = ToolbarItemOrder.Secondary
            });
        }
        /// <summary>
        /// Shows and expands the parameters expander, then forces the list header to lay out again
        /// so it takes the expander's new height; the awaited completed task only satisfies the
        /// async signature.
        /// </summary>
        protected async Task OnDisplayParametersCommand()
        {
            if (parametersExpander != null)
            {
                parametersExpander.IsVisible = true;
                parametersExpander.IsExpanded = true;
                listViewHeaderStackLayout.ForceLayout();
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Last allocated size, so OnSizeAllocated, which can be called repeatedly with the same
        /// size, acts only when the size actually changes.
        /// </summary>
        private double width = 0;
        private double height = 0;
        protected override async void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if ((this.width != width) || (this.height != height))
            {
                this.width = width;
                this.height = height;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // A one-millisecond delay with ConfigureAwait(true) resumes on the UI thread
                    // after the current allocation call has returned, and the help expander and
                    // header sizes are then recomputed.
                    await Task.Delay(1).ConfigureAwait(true);

                    helpExpander?.ForceUpdateSize();
                    listViewHeaderStackLayout?.ForceLayout();
                }
            }
        }

		/// <summary>
		/// OnBackButtonClicked handles the hardware back press whether or not
		/// EnableBackButtonOverride is set, because true is always returned and the default back
		/// navigation never runs.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
            OnBackButtonClicked();
            //To override the Back button press, return true. To let the normal Back button press work, return false
            return true;
        }
    }
}
