/*
 * Displays live plots for a set of devices and keeps a connection status up to date. Expander
 * handlers are attached in OnAppearing and removed in OnDisappearing. OnCanvasViewPaintSurface
 * draws each device's channels from data points held on that device's view model. A one-shot timer
 * callback refreshes adapter and internet status and re-arms itself. OnWifiConnect asks for
 * location access before it joins the device's open network. OnBackButtonClicked stops monitoring,
 * sets IsBusy so painting and re-arming stop, waits for the timer to be disposed, and then
 * disposes and pops the page on the main thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Resources;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using Pritarix.XF;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.UI.Controls;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConnectionProfile = Xamarin.Essentials.ConnectionProfile;
using NetworkAccess = Xamarin.Essentials.NetworkAccess;
using Permissions = Pritarix.XF.Models.Hardware.Permissions;
using Task = System.Threading.Tasks.Task;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
    {
        #region methods

        /// <summary>
        /// Runs on every appearance, not just the first, so the handler subscriptions and the
        /// margin are set up again each time the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Trace.WriteLine("OnAppearing");

            if (_newAtomPage)
            {
                _newAtomPage = false;
            }

            // Each subscription is matched by a removal in OnDisappearing. Without that, every
            // return to the page would add another handler and each status change would be handled
            // several times.
            parametersExpander.StatusChanged += OnParametersExpanderStatusChanged;
            helpExpander.StatusChanged += OnHelpExpanderStatusChanged;

            TextBoundary tb;
            // UWP measures the sample text at Micro size and other platforms at Small, so the
            // margin follows the font size each platform uses.
            if (Device.RuntimePlatform == "UWP")
            {
                tb = TextSize.CalculateTextSize("M100750", NamedSize.Micro);
            }
            else
            {
                tb = TextSize.CalculateTextSize("M100750", NamedSize.Small);
            }
            // Each side is -height + height/4, which is three quarters of the text height as a
            // negative value. For example, a measured height of 16 gives -16 + 4 = -12 on both the
            // left and right.
            var dLeft = -tb.Height + tb.Height / 4;
            var dRight = -tb.Height + tb.Height / 4;
            SerialNumberMargin = new Thickness(dLeft, 0, dRight, 0);
        }

        /// <summary>
        /// Removes exactly the two handlers that OnAppearing added, keeping the subscriptions
        /// balanced across repeated show/hide cycles.
        /// </summary>
        protected override void OnDisappearing()
        {
            Trace.WriteLine("OnDisappearing");

            parametersExpander.StatusChanged -= OnParametersExpanderStatusChanged;
            helpExpander.StatusChanged -= OnHelpExpanderStatusChanged;
        }

        /// <summary>
        /// Reveals and expands the help expander, which the Retracted handler hides again.
        /// ForceLayout makes the header re-measure with the new content. The awaited completed task
        /// only gives the override an asynchronous form.
        /// </summary>
        protected override async Task OnHelpCommand()
        {
            if (helpExpander == null)
                return;

            helpExpander.IsVisible = true;
            helpExpander.IsExpanded = true;

            listViewHeaderStackLayout.ForceLayout();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Clearing first lets the method be called repeatedly without duplicating items. The order
        /// of the Add calls sets the toolbar order, and OnToolbarItemAdded runs only once all items
        /// exist.
        /// </summary>
        public override void RefreshToolbarOptions()
        {
            ToolbarItems.Clear();

            AddDisplayParametersToolbarWithCommand();
            AddHelpToolbarItemWithCommand();
            AddLogInfoToolbarItemWithCommand();
            AddAboutToolbarItemWithCommand();

            OnToolbarItemAdded();
        }

        /// <summary>
        /// Pushes the entry text to the view model only when it is all digits, parses as an int,
        /// and lies in 0..MaxAmountOfDataToDisplayInSeconds. Anything else restores the previous
        /// text. Empty or whitespace text is left in the entry, and the view model keeps its last
        /// value. For example, with a maximum of 600, "120" is stored, while "650", "12a" and "-5"
        /// are all reverted.
        /// </summary>
        private void OnTimeScaleInSecondTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is ExtendedEntry entry)
            {
                var o = entry.BindingContext;
                if (o is AllAtomsDescendantViewModelXF vm)
                {
                    if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                    {
                        // The digit check rejects signs, spaces and separators before parsing.
                        // Text that passes it can still fail TryParse, such as "99999999999",
                        // which overflows int, and then falls through to the revert below.
                        var b = e.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                        if (b)
                        {
                            if (int.TryParse(e.NewTextValue, out var i))
                            {
                                if (i >= 0 && i <= vm.MaxAmountOfDataToDisplayInSeconds)
                                {
                                    entry.Text = e.NewTextValue;
                                    vm.AmountOfDataToDisplayInSecondsBinding = i;
                                    return;
                                }
                                else
                                {
                                    // Assigning the old text raises TextChanged again with that
                                    // text, which passes back through these same checks.
                                    entry.Text = e.OldTextValue;
                                    return;
                                }
                            }

                            entry.Text = e.OldTextValue;
                            return;
                        }

                        entry.Text = e.OldTextValue;
                    }
                }
            }
        }

        /// <summary>
        /// Retracting hides the help expander completely, so only OnHelpCommand brings it back.
        /// Statuses other than the three listed return early and skip the final header layout.
        /// </summary>
        private void OnHelpExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case ExpanderStatus.Collapsed:
                    helpExpander.IsExpanded = false;
                    helpExpander.IsVisible = false;
                    break;
                case ExpanderStatus.Expanded:
                    listViewHeaderStackLayout.ForceLayout();
                    break;
                case ExpanderStatus.Expanding:
                    listViewHeaderStackLayout.ForceLayout();
                    break;
                default:
                    return;
            }

            listViewHeaderStackLayout.ForceLayout();
        }

        /// <summary>
        /// Unlike the help handler, there is no default case and no trailing layout. Only the
        /// Expanded state also forces the expander to recompute its own size before the header
        /// relays out.
        /// </summary>
        private void OnParametersExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case ExpanderStatus.Collapsed:
                    parametersExpander.IsExpanded = false;
                    parametersExpander.IsVisible = false;
                    break;
                case ExpanderStatus.Expanded:
                    parametersExpander.ForceUpdateSize();
                    listViewHeaderStackLayout.ForceLayout();
                    break;
                case ExpanderStatus.Expanding:
                    listViewHeaderStackLayout.ForceLayout();
                    break;
            }
        }

        /// <summary>
        /// Only traces the network access value, the connection profiles, and whether Wi-Fi is
        /// among them. No page state changes here.
        /// </summary>
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            var networkAccess = e.NetworkAccess;
            Trace.WriteLine("networkAccess= " + networkAccess);
            var connectionProfiles = e.ConnectionProfiles;
            Trace.WriteLine("networkAccess= " + connectionProfiles);
            var hasWifi = connectionProfiles.Contains(ConnectionProfile.WiFi);

            if (hasWifi)
            {
                Trace.WriteLine("Active Wi-Fi connection.");
            }
            else
            {
                Trace.WriteLine("No Active Wi-Fi connection.");
            }
        }

        /// <summary>
        /// Does nothing at all when Wi-Fi connection is unsupported. Otherwise it hides the button
        /// while the awaits run, so a second tap cannot start a parallel attempt. Status is
        /// refreshed before and after, with _connectingToWiFi set in between.
        /// </summary>
        private async void OnWifiConnect(object sender, EventArgs e)
        {
            if (!WifiConnection.IsWifiCodeImplementedOrSupported())
                return;

            _connectingToWiFi = true;
            wifiConnectButton.IsVisible = false;
            UpdateInternetStatus();
            UpdateStatus();

            try
            {
                // On iOS, location services are requested first, and the permission is checked
                // only if that request returned true, or directly when only the permission is
                // needed. Other platforms reverse the order.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (WifiConnection.IsLocationServiceNeededForSSID())
                    {
                        var b = await PlatformHardwareServices.RequestLocationSettings();
                        if (b)
                        {
                            if (WifiConnection.IsLocationPermissionNeededForSSID())
                            {
                                await Permissions.CheckPermission(Permission.Location,
                                    AtomDownloaderCultures.Localize(AppResources
                                        .PermissionNegativeAnswerCancel));
                            }
                        }
                    }
                    else if (WifiConnection.IsLocationPermissionNeededForSSID())
                    {
                        await Permissions.CheckPermission(Permission.Location,
                            AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }
                }
                else
                {
                    // Starts as true so the location-service request still runs when no permission
                    // check is needed. A false or null result from CheckPermission skips that
                    // request.
                    bool? b = true;
                    if (WifiConnection.IsLocationPermissionNeededForSSID())
                    {
                        b = await Permissions.CheckPermission(Permission.Location,
                            AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }

                    if (b == true && WifiConnection.IsLocationServiceNeededForSSID())
                    {
                        await PlatformHardwareServices.RequestLocationSettings();
                    }
                }
            }
            catch
            {
            }

            // The connection is attempted even if the permission steps above threw or were
            // declined, because their exceptions are swallowed. A failure here is reported with
            // the SSID and the exception message instead of propagating.
            try
            {
                await WifiConnection.ConnectToOpenWifi(AtomSSID);
            }
            catch (Exception ex)
            {
                await DisplayAlert(
                    string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailTitle),
                        AtomSSID),
                    string.Format(
                        AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailErrorQuestion),
                        ex.Message),
                    AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailAnswer));
            }

            // Reached after both success and a caught failure, so the button always reappears and
            // the status is refreshed again.
            _connectingToWiFi = false;
            wifiConnectButton.IsVisible = true;
            UpdateInternetStatus();
            UpdateStatus();
        }

        /// <summary>
        /// Skips painting while the view model is busy, which OnBackButtonClicked sets during
        /// teardown, and for hidden canvases. The canvas size is stored on the view model, and data
        /// points are recomputed only when it differs from the Old values. For example, a resize
        /// from 400x200 to 800x200 triggers GetDataPoints, while a repaint at the same size reuses
        /// the existing points.
        /// </summary>
        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            if (AllAtomsDescendantViewModel.IsBusy == true)
                return;

            if (sender is SKCanvasView canvasView)
            {
                if (!canvasView.IsVisible)
                    return;

                var o = canvasView.BindingContext;
                Atom atom = null;
                if (o is AtomViewModelXF viewModel)
                {
                    var imageInfo = e.Info;
                    viewModel.PixelWidth = imageInfo.Width;
                    viewModel.PixelHeight = imageInfo.Height;
                    viewModel.SKCanvasView = canvasView;

                    if (viewModel.PixelWidth != viewModel.OldPixelWidth ||
                        viewModel.PixelHeight != viewModel.OldPixelHeight)
                    {
                        viewModel.GetDataPoints();
                    }

                    var surface = e.Surface;
                    var canvas = surface.Canvas;
                    canvas.Clear();

                    var pt = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = Color.Blue.ToSKColor(),
                        StrokeWidth = (float)viewModel.StrokeWidth
                    };
                    var ps = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = Color.Black.ToSKColor(),
                        StrokeWidth = (float)viewModel.StrokeWidth
                    };
                    var pg = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = Color.FromRgb(0, 150, 100).ToSKColor(),
                        StrokeWidth = (float)viewModel.StrokeWidth
                    };
                    var pr = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = Color.Red.ToSKColor(),
                        StrokeWidth = (float)viewModel.StrokeWidth
                    };

                    if (viewModel.Atom != null)
                    {
                        atom = viewModel.Atom;
                    }

                    var s = new Stopwatch();
                    s.Start();
                    // Draw order sets the stacking: Y in black, then X in blue, then Z in green on
                    // top. A single-component device draws only Z. The red minute markers go last,
                    // over every channel, and receive the full canvas height.
                    if (viewModel.NumberOfComponents == 1)
                    {
                        DrawOneChannel(canvas, viewModel.DataPointsChannelZ, pg);
                    }
                    else
                    {
                        DrawOneChannel(canvas, viewModel.DataPointsChannelY, ps);
                        DrawOneChannel(canvas, viewModel.DataPointsChannelX, pt);
                        DrawOneChannel(canvas, viewModel.DataPointsChannelZ, pg);
                    }

                    DrawOneMinuteMarker(canvas, viewModel.DataPointsFirstMinuteSamples, imageInfo.Height, pr);
                    s.Stop();
                    var t = s.Elapsed;

                    pt.Dispose();
                    ps.Dispose();
                    pg.Dispose();
                    pr.Dispose();
                }
            }
        }

        /// <summary>
        /// A flag guards against overlapping runs: a callback that fires before the previous one
        /// has finished returns immediately. Adapter errors are only traced, so the status updates
        /// still happen.
        /// </summary>
        protected void OnUpdateStatusTimer(object state)
        {
            if (_timerCallBackStartedExecution)
                return;

            _timerCallBackStartedExecution = true;

            try
            {
                AdapterAddressChanged();
            }
            catch (Exception e)
            {
                Trace.WriteLine("AdapterAddressChanged() exception: " + e.Message);
            }

            UpdateInternetStatus();

            // The flag is cleared only inside this delegate, after the UI update. Change with a
            // period of -1 arms a single further run, so the next tick is scheduled only after
            // this one completes. Once IsBusy is set on leaving the page, the timer is no longer
            // re-armed.
            Invoker.Invoke(async () =>
            {
                try
                {
                    await UpdateStatusCore();
                }
                catch
                {
                }

                if (IsBusy == false) //Don't start again UpdateStatusTimer if you are quitting the AtomsRealTimeDataPlotPage page (IsBusy == true)
                    UpdateStatusTimer.Change(UpdateStatusIntervalInMS, -1);

                _timerCallBackStartedExecution = false;
            }, true);
        }

        /// <summary>
        /// The title is recomputed whenever a device is added or removed.
        /// </summary>
        private void OnAtomAdded(object sender, Atom e)
        {
            SetViewTitle();
        }
        private void OnAtomRemoved(object sender, Atom e)
        {
            SetViewTitle();
        }

        /// <summary>
        /// Monitoring is stopped for every device before anything is torn down. IsBusy on the page
        /// stops the timer from re-arming, and IsBusy on the view model stops canvas painting.
        /// </summary>
        private void OnBackButtonClicked()
        {
            var l = AllAtomsDescendantViewModel.Children;
            var list = l.GetList();
            foreach (var child in list)
            {
                if (child is AtomViewModel atomViewModel)
                {
                    Trace.WriteLine("Atom " + atomViewModel.SerialNumber);
                    var atom = atomViewModel?.Atom;
                    if (atom != null)
                    {
                        StopRealTimeMonitor(atom);
                    }
                }
            }

            ToolbarItems.Clear();
            Trace.WriteLine("OnBackButtonClicked called");
            IsBusy = true;
            AllAtomsDescendantViewModel.IsBusy = true;

            // Timer.Dispose(WaitHandle) signals the event once pending callbacks have finished,
            // and it is awaited with a 5000 ms argument. The field is set to null only after that
            // wait, so a callback still running does not find it null when it calls Change. The
            // page is then disposed and popped on the main thread. Failures in either stage are
            // swallowed so navigation does not throw.
            Action action = async () =>
            {
                if (UpdateStatusTimer != null)
                {
                    try
                    {
                        Trace.WriteLine("Cleaning Status Timer");
                        var waitEvent = new AutoResetEvent(false);
                        UpdateStatusTimer.Dispose(waitEvent);
                        if (await waitEvent.WaitOneAsync(5000))
                            waitEvent.Dispose();

                        UpdateStatusTimer = null;
                        Trace.WriteLine("Status Timer cleaned");
                    }
                    catch (Exception)
                    {
                    }
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        Trace.WriteLine("Disposing AtomsRealTimeDataPlotPage and AllAtomsDescendantViewModel");
                        Dispose();
                        Trace.WriteLine("Returning to Setup Page now with PopAsync");
                        var p = await Navigation.PopAsync();
                        if (p is AtomsRealTimeDataPlotPage)
                        {
                            p = null;
                        }
                    }
                    catch (Exception)
                    {
                    }
                });

                return;
            };
            action();
        }
        #endregion
    }
}
