/*
 * Keeps a page of wireless recorders up to date on a one-shot timer and pushes acquisition
 * settings to all of them. OnUpdateStatusTimer fires off the UI thread, calls
 * AdapterAddressChanged, then hands UpdateStatus and SortAtoms to the UI thread and re-arms itself
 * only afterwards, so ticks never overlap. UpdateStatus scans every atom to build the gain and
 * sample-rate status text, then builds a Wi-Fi message and colors from the current SSID, the Wi-Fi
 * state and location service and permission. SetGain and SetSampleRate send the selected value to
 * each atom in turn, and while they run the UpdatingGain and UpdatingSampleRate flags stop
 * UpdateStatus from rewriting their labels. Back navigation stops the timer, waits for it,
 * disposes the page and pops it.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Resources;
using Pritarix.Standard;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using Pritarix.XF;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.UI;
using Pritarix.XF.UI.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pritarix.AtomDownloader.Views
{
  public partial class AtomsCommandPage : AtomContentPageExtended
  {
    /// <summary>
    /// Runs on the UI thread from each timer tick. Per-atom flags are combined across all atoms, so
    /// a single atom with a pending or mismatched value is enough to change the shared label.
    /// </summary>
    public async void UpdateStatus()
    {
      await UpdateStatusCore();
    }

    private async Task UpdateStatusCore()
    {
      // The set flags mean at least one atom, not awaiting an update, holds a value other than the
      // selected one. The updating flags mean at least one atom has PendingUpdate set. When both
      // are set, the updating text wins below.
      bool setGain = false, setSampleRate = false, updatingGain = false, updatingSampleRate = false;

      foreach (var device in AllAtomsDescendantViewModel.Children.GetList())
      {
        if (device is AtomViewModel atomViewModel && atomViewModel?.Atom is Atom atom)
        {
          // A pending atom is never compared with the selection. For example, with two atoms, one
          // pending and one mismatched, both updatingGain and setGain end up true, and the label
          // shows the updating text.
          if (atomViewModel.Atom.Gain.PendingUpdate == true)
          {
            updatingGain = true;
          }
          else if (atom.Gain.GainsChoice != GainsViewModel.SelectedGain.GainsChoice)
          {
            setGain = true;
          }

          if (atomViewModel.Atom.SampleRate.PendingUpdate == true)
          {
            updatingSampleRate = true;
          }
          else if (atom.SampleRate.SampleRatesChoice != SampleRatesViewModel.SelectedSampleRate.SampleRatesChoice)
          {
            setSampleRate = true;
          }

          GetAtomDirectories(atom);
        }
      }

      // UpdatingGain stays true while SetGain's loop runs. Skipping this block keeps the scan from
      // overwriting the text SetGain wrote in the middle of a push.
      if (!UpdatingGain)
      {
        if (updatingGain)
        {
          GainsViewModel.GainStatus = AtomDownloaderCultures.Localize(AppResources.UpdatingGain);
          // The label is null until the acquisition expander has expanded once. The expander is
          // resized only when visibility actually flips, so repeated ticks with the same state
          // cause no relayout.
          if (gainStatusLabel != null && gainStatusLabel.IsVisible == false)
          {
            gainStatusLabel.IsVisible = true;
            acquisitionParametersExpander?.ForceUpdateSize();
          }
        }
        else
        {
          if (setGain)
          {
            GainsViewModel.GainStatus = AtomDownloaderCultures.Localize(AppResources.GainsNotSet);
            if (gainStatusLabel != null && gainStatusLabel.IsVisible == false)
            {
              gainStatusLabel.IsVisible = true;
              acquisitionParametersExpander?.ForceUpdateSize();
            }
          }
          else
          {
            GainsViewModel.GainStatus = "";
            if (gainStatusLabel != null && gainStatusLabel.IsVisible == true)
            {
              gainStatusLabel.IsVisible = false;
              acquisitionParametersExpander?.ForceUpdateSize();
            }
          }
        }
      }

      // Same precedence as gain: updating, then not set, then cleared. It is skipped while
      // SetSampleRate is still sending.
      if (!UpdatingSampleRate)
      {
        if (updatingSampleRate)
        {
          SampleRatesViewModel.SampleRateStatus = AtomDownloaderCultures.Localize(AppResources.UpdatingSampleRate);
          if (sampleRateStatusLabel != null && sampleRateStatusLabel.IsVisible == false)
          {
            sampleRateStatusLabel.IsVisible = true;
            acquisitionParametersExpander?.ForceUpdateSize();
          }
        }
        else
        {
          if (setSampleRate)
          {
            SampleRatesViewModel.SampleRateStatus = AtomDownloaderCultures.Localize(AppResources.SampleRateNotSet);
            if (sampleRateStatusLabel != null && sampleRateStatusLabel.IsVisible == false)
            {
              sampleRateStatusLabel.IsVisible = true;
              acquisitionParametersExpander?.ForceUpdateSize();
            }
          }
          else
          {
            SampleRatesViewModel.SampleRateStatus = "";
            if (sampleRateStatusLabel != null && sampleRateStatusLabel.IsVisible == true)
            {
              sampleRateStatusLabel.IsVisible = false;
              acquisitionParametersExpander?.ForceUpdateSize();
            }
          }
        }
      }

      // Wi-Fi status is produced only on Android and iOS with supported Wi-Fi code. Every other
      // case falls through to hide the status frame.
      if ((Device.RuntimePlatform == "Android") || (Device.RuntimePlatform == "iOS"))
      {
        if (WifiConnection.IsWifiCodeImplementedOrSupported())
        {
          // While a connection attempt is running, only the text changes. The colors and the
          // connect button keep whatever the previous tick set.
          if (_connectingToWiFi)
          {
            statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.TryingToConnect), AtomSSID);
          }
          else
          {
            CurrentSSID = WifiConnection.GetConnectedWifiSSID();

            var locationServiceAndPermissionsConditionsSatisfy = await WifiConnection.IsLocationServicesAndPermisionsConditionsSatisfy();

            // The platform reports these sentinel SSIDs when it hides the network name. The
            // branches then tell apart Wi-Fi off, location conditions met (truly not connected),
            // and which location requirement is missing.
            if ((CurrentSSID == "<unknown ssid>") || // Android 
                (CurrentSSID == "Unknown SSID")) // iOS as well
            {
              if (WifiConnection.IsWifiEnable() == false)
              {
                if (Device.RuntimePlatform == "iOS")
                {
                  statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                }
                else
                {
                  statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOffTurnOnWiFi), AtomSSID);
                }
              }
              else if (locationServiceAndPermissionsConditionsSatisfy)
              {
                statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
              }
              else
              {
                // iOS checks the location service before the permission, while Android below
                // checks the permission first. So with both missing, iOS reports the service and
                // Android reports the permission.
                if (Device.RuntimePlatform == "iOS")
                {
                  //https://www.hackingwithswift.com/questions/205/how-to-check-if-application-has-permission-to-use-wifi
                  var locationServiceIsEnabled = PlatformHardwareServices.IsLocationEnabled();
                  var locationPermissionIsEnabled = await Pritarix.XF.Models.Hardware.Permissions.IsPermissionGranted(Plugin.Permissions.Abstractions.Permission.Location);

                  if (locationServiceIsEnabled)
                  {
                    if (locationPermissionIsEnabled == true)
                    {
                      statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
                    }
                    else
                    {
                      statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                    }
                  }
                  else
                  {
                    statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationServiceNotEnable);
                  }
                }
                else
                {
                  var locationPermissionIsEnabled = await Pritarix.XF.Models.Hardware.Permissions.IsPermissionGranted(Plugin.Permissions.Abstractions.Permission.Location);

                  if (locationPermissionIsEnabled == true)
                  {
                    if (PlatformHardwareServices.IsLocationEnabled() == true)
                    {
                      statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPoint);
                    }
                    else
                    {
                      statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationServiceNotEnable);
                    }
                  }
                  else
                  {
                    statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
                  }
                }
              }
            }
            else
            {
              // && binds tighter than ||. The first clause matches Android's quoted form, where
              // AtomSSID "A1" arrives as "\"A1\"". The second clause matches the bare name on any
              // platform, with a null AtomSSID compared as "".
              if ((Device.RuntimePlatform == "Android") && (CurrentSSID == "\"" + AtomSSID + "\"")
                  || (CurrentSSID == (AtomSSID ?? "")))
              {
                statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectedToSSID), AtomSSID);
                // Theme resources are optional; a missing key falls back to lime, black and green.
                // The early return skips the error colors below and hides the connect button.
                this.Resources.TryGetValue("WifiStatusNoErrorBackgroundColor", out var backgroundColor);
                var backColor = backgroundColor != null ? (Color)backgroundColor : Color.Lime;
                this.Resources.TryGetValue("WifiStatusNoErrorTextColor", out var textColor);
                var texColor = textColor != null ? (Color)textColor : Color.Black;
                this.Resources.TryGetValue("WifiStatusNoErrorBorderColor", out var borderColor);
                var borColor = borderColor != null ? (Color)borderColor : Color.Green;
                statusLabel.BackgroundColor = backColor;
                statusLabel.TextColor = texColor;
                statusFrame.BorderColor = borColor;
                statusFrame.BackgroundColor = borColor;
                wifiConnectButton.IsVisible = false;
                return;
              }

              var wifiEnabled = WifiConnection.IsWifiEnable();
              if (wifiEnabled == true)
              {
                // A null, empty or "0x" SSID is reported as no network at all. The format receives
                // AtomSSID for both of its placeholders.
                if (CurrentSSID == null || string.IsNullOrEmpty(CurrentSSID) || CurrentSSID == "0x")
                {
                  statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.NotConnectedToAnyAccessPoint),
                    AtomSSID, AtomSSID);
                }
                else
                {
                  statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.NotConnectedToAccessPointWithSSID),
                    AtomSSID, CurrentSSID, AtomSSID);
                }
              }
              else if (wifiEnabled == false)
              {
                if (Device.RuntimePlatform == "iOS")
                {
                  statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOrConnectionOffTurnOnWiFiOrConnection), AtomSSID);
                }
                else
                {
                  statusLabel.Text = string.Format(AtomDownloaderCultures.Localize(AppResources.WifiOffTurnOnWiFi), AtomSSID);
                }
              }
              else
              {
                statusLabel.Text = AtomDownloaderCultures.Localize(AppResources.LocationPermissionNotEnable);
              }
            }
            // Every not-connected outcome ends here with the error palette, using pink-red, black
            // and red fallbacks, and shows the connect button.
            this.Resources.TryGetValue("WifiStatusErrorBackgroundColor", out var backgroundColor1);
            var backColor1 = backgroundColor1 != null ? (Color)backgroundColor1 : Color.FromHex("FFFF857D");
            this.Resources.TryGetValue("WifiStatusErrorTextColor", out var textColor1);
            var texColor1 = textColor1 != null ? (Color)textColor1 : Color.Black;
            this.Resources.TryGetValue("WifiStatusErrorBorderColor", out var borderColor1);
            var borColor1 = borderColor1 != null ? (Color)borderColor1 : Color.Red;
            statusLabel.BackgroundColor = backColor1;
            statusLabel.TextColor = texColor1;
            statusFrame.BorderColor = borColor1;
            statusFrame.BackgroundColor = borColor1;
            wifiConnectButton.IsVisible = true;
          }
          // Returning keeps the status frame visible. Only unsupported platforms reach the line
          // that hides it.
          return;
        }
      }
      statusFrame.IsVisible = false;
    }



    void SetViewTitle()
    {
      // Counts every child entry, not only AtomViewModel instances. Both the count and the
      // formatted title are stored on the view model.
      var numberOfAtoms = AllAtomsDescendantViewModel.Children.Count();
      AllAtomsDescendantViewModel.TotalAtoms = numberOfAtoms;

      var viewTitle = string.Format(AtomDownloaderCultures.Localize(AppResources.TotalAtomsDetected), numberOfAtoms);
      AllAtomsDescendantViewModel.ViewTitle = viewTitle;
    }


    protected void SortAtoms()
    {
    }


    /// <summary>
    /// Calls before OnAppearing clears _newAtomPage do nothing, so a selection made while the page
    /// is still being built sends no commands.
    /// </summary>
    async void SetSampleRate()
    {
      if (_newAtomPage == true)
      {
        return;
      }

      if (_sampleRateFirstTime == true)
      {
        _sampleRateFirstTime = false;
      }

      Trace.WriteLine(SampleRatesViewModel.SelectedSampleRate);

      var sampleRate = SampleRatesViewModel.SelectedSampleRate.SampleRatesChoice;

      // An Unknown choice is ignored, and the status text stays unchanged.
      if (sampleRate == Pritarix.Standard.Atoms.Models.SampleRatesChoice.UNDEFINED)
      {
        return;
      }

      if (sampleRateStatusLabel != null)
      {
        sampleRateStatusLabel.IsVisible = true;
        acquisitionParametersExpander?.ForceUpdateSize();
      }

      // The failure flag is reset once per push. Any single failed atom sets it, and later
      // successes do not clear it.
      SampleRateCommandFailed = false;
      UpdatingSampleRate = true;
      SampleRatesViewModel.SampleRateStatus = AtomDownloaderCultures.Localize(AppResources.UpdatingSampleRate);

      var devices = AllAtomsDescendantViewModel.Children.GetList();
      // Commands are awaited one atom at a time. With three atoms, the third is not sent until the
      // first two have answered. PendingUpdate is set before each send so UpdateStatus counts that
      // atom as updating.
      foreach (var device in devices)
      {
        if (device is AtomViewModel atomViewModel && atomViewModel?.Atom is Atom atom)
        {
          atomViewModel.Atom.SampleRate.PendingUpdate = true;
          var result = await AtomsCommand.SetSampleRate(atomViewModel.Atom, sampleRate);
          if (!result)
          {
            SampleRateCommandFailed = true;
          }
        }
      }
      // Clearing the flag lets the next tick rebuild the label from the atoms' own pending flags.
      UpdatingSampleRate = false;
    }


    /// <summary>
    /// Same flow as SetSampleRate, applied to the selected gain and the atoms' Gain state.
    /// </summary>
    async void SetGain()
    {
      if (_newAtomPage == true)
      {
        return;
      }

      if (_gainFirstTime == true)
      {
        _gainFirstTime = false;
      }

      Trace.WriteLine(GainsViewModel.SelectedGain);

      var gains = GainsViewModel.SelectedGain.GainsChoice;

      if (gains == Pritarix.Standard.Atoms.Models.GainsChoice.UNDEFINED)
      {
        return;
      }

      if (gainStatusLabel != null)
      {
        gainStatusLabel.IsVisible = true;
        acquisitionParametersExpander?.ForceUpdateSize();
      }

      GainCommandFailed = false;
      UpdatingGain = true;
      GainsViewModel.GainStatus = AtomDownloaderCultures.Localize(AppResources.UpdatingGain);

      var devices = AllAtomsDescendantViewModel.Children.GetList();
      foreach (var device in devices)
      {
        if (device is AtomViewModel atomViewModel && atomViewModel?.Atom is Atom atom)
        {
          atomViewModel.Atom.Gain.PendingUpdate = true;
          var result = await AtomsCommand.SetGain(atomViewModel.Atom, gains);
          if (!result)
          {
            GainCommandFailed = true;
          }
        }
      }
      UpdatingGain = false;
    }

    /// <summary>
    /// Only an AtomViewModel binding context is handled. Nothing is sent unless the user accepts
    /// the delete warning, and QuickFormat is then sent to that single atom.
    /// </summary>
    async Task DeleteOneAtomSeismicDataFiles(object bindingContext)
    {
      if (bindingContext is AtomViewModel atomViewModel)
      {
        var isOk = await OnDeleteWarning();
        if (isOk)
        {
          if (atomViewModel.Atom is Atom atom)
          {
            var success = await AtomsCommand.QuickFormat(atomViewModel.Atom);
          }
        }
      }
    }

    /// <summary>
    /// Sends a beep to the one atom bound to the tapped item. Any other binding context is ignored.
    /// </summary>
    async Task BeepOneAtom(object bindingContext)
    {
      if (bindingContext is AtomViewModel atomViewModel && atomViewModel?.Atom is Atom atom)
      {
        var success = await AtomsCommand.Beep(atomViewModel.Atom);
      }
    }


    #region Overriden Events


    /// <summary>
    /// Clearing _newAtomPage here unlocks SetGain and SetSampleRate. The handlers subscribed here
    /// are removed in OnDisappearing, so each appearance holds exactly one subscription.
    /// </summary>
    protected override void OnAppearing()
    {
      base.OnAppearing();
      Trace.WriteLine("OnAppearing");

      if (_newAtomPage)
      {
        _newAtomPage = false;
      }

      acquisitionParametersExpander.StatusChanged += OnAcquisitionParametersExpanderStatusChanged;
      helpExpander.StatusChanged += OnHelpExpanderStatusChanged;

      TextBoundary sizeOfContent;

      if (Device.RuntimePlatform == Device.UWP)
      {
        // A fixed sample string is measured, at Micro size on UWP and Small elsewhere, to size the
        // serial-number frame.
        sizeOfContent = TextSize.CalculateTextSize("M100750", NamedSize.Micro);
      }
      else
      {
        sizeOfContent = TextSize.CalculateTextSize("M100750", NamedSize.Small);
      }

      // Each margin is -0.75 of the text height. For a 60x16 measurement the margins are -12 on
      // both sides, and the frame gets width 16 and height 60.
      var so = -sizeOfContent.Height + sizeOfContent.Height / 4.0;
      var se = -sizeOfContent.Height + sizeOfContent.Height / 4.0;
      SerialNumberMargin = new Thickness(so, 0, se, 0);
      SerialNumberFrameWidth = sizeOfContent.Height;
      SerialNumberFrameHeight = sizeOfContent.Width;
    }


    protected override void OnDisappearing()
    {
      Trace.WriteLine("OnDisappearing");
      helpExpander.StatusChanged -= OnHelpExpanderStatusChanged;
      acquisitionParametersExpander.StatusChanged -= OnAcquisitionParametersExpanderStatusChanged;
    }


    /// <summary>
    /// Returning true cancels the default back navigation. OnBackButtonClicked pops the page itself
    /// after cleanup.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
      OnBackButtonClicked();

      return true;
    }


    #endregion

    #region ContentPageExtended Overrides


    /// <summary>
    /// Showing and expanding the help view changes the header height, so the header stack is laid
    /// out again at once.
    /// </summary>
    protected override async Task OnHelpCommand()
    {
      if (helpExpander == null)
      {
        return;
      }

      helpExpander.IsVisible = true;
      helpExpander.IsExpanded = true;

      listViewHeaderStackLayout.ForceLayout();

      await Task.CompletedTask;
    }


    /// <summary>
    /// This override is called repeatedly. The cached width and height limit the work to real size
    /// changes.
    /// </summary>
    protected override async void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);

      if ((this.width != width) || (this.height != height))
      {
        this.width = width;
        this.height = height;

        if (Device.RuntimePlatform == "iOS")
        {
          // On iOS the one-millisecond delay moves the resize and relayout past the current layout
          // call.
          await Task.Delay(1);
          helpExpander?.ForceUpdateSize();
          listViewHeaderStackLayout?.ForceLayout();
        }
      }
    }

    #endregion


    #region Override Events


    /// <summary>
    /// Timer callback, off the UI thread. The flag drops a tick that arrives while the previous one
    /// is still queued or running.
    /// </summary>
    protected void OnUpdateStatusTimer(object state)
    {
      if (_timerCallBackStartedExecution)
      {
        return;
      }

      _timerCallBackStartedExecution = true;

      try
      {
        AdapterAddressChanged();
      }
      catch (Exception exception)
      {
        Trace.WriteLine("AdapterAddressChanged() exception: " + exception.Message);
      }

      // The timer is re-armed with period -1, so it fires once per Change. Re-arming happens only
      // after the UI work, and never once IsBusy is set by back navigation, which ends the loop.
      // Errors from UpdateStatus and SortAtoms are swallowed so the flag is always cleared.
      Invoker.Invoke(async () =>
      {
        try
        {
          await UpdateStatusCore();
          SortAtoms();
        }
        catch { }

        if (IsBusy == false)
        {
          UpdateStatusTimer.Change(UpdateStatusIntervalInMS, -1);
        }
        _timerCallBackStartedExecution = false;
      }, true);
    }

    /// <summary>
    /// Atom additions and removals only refresh the count and title.
    /// </summary>
    void OnAtomAdded(object sender, Atom e)
    {
      SetViewTitle();
    }

    void OnAtomRemoved(object sender, Atom e)
    {
      SetViewTitle();
    }


    private bool _backNavigationStarted;

    /// <summary>
    /// Setting IsBusy on the page and the view model stops the next tick from re-arming the timer.
    /// The lambda runs synchronously up to its first await, so this method returns while cleanup
    /// continues.
    /// </summary>
    void OnBackButtonClicked()
    {
      if (_backNavigationStarted)
      {
        return;
      }
      _backNavigationStarted = true;

      ToolbarItems.Clear();

      Trace.WriteLine("OnBackButtonClicked called");

      IsBusy = true;
      AllAtomsDescendantViewModel.IsBusy = true;

      Action executeTaskBeforeClosingAction = async () =>
      {
        if (UpdateStatusTimer != null)
        {
          try
          {
            Trace.WriteLine("Cleaning Status Timer");
            // The handle is signaled once outstanding callbacks have finished. The wait gives up
            // after 5 * 1000 ms, and any error during timer cleanup is ignored so the page still
            // closes.
            var waitHandle = new AutoResetEvent(false);
            UpdateStatusTimer.Dispose(waitHandle);

            if (await waitHandle.WaitOneAsync(5 * 1000))
              waitHandle.Dispose();

            UpdateStatusTimer = null;
            Trace.WriteLine("Status Timer cleaned");
          }
          catch (Exception)
          {
          }
        }

        // Disposal and PopAsync are marshalled to the main thread because they touch the page and
        // its navigation stack.
        Device.BeginInvokeOnMainThread(async () =>
        {
          Trace.WriteLine("Disposing AtomsCommandPage and AllAtomsDescendantViewModel");

          Dispose();

          Trace.WriteLine("Returning to Setup Page now with PopAsync");

          Page lastPage;
          Page page = lastPage = await Navigation.PopAsync();
          if (page is AtomsCommandPage)
          {
            page = null;
          }
        });

      };
      executeTaskBeforeClosingAction.Invoke();
    }

    /// <summary>
    /// Collapsing fully hides the help view again, undoing OnHelpCommand. Both start and end of
    /// expansion relayout the header so it follows the animation.
    /// </summary>
    void OnHelpExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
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
      }
    }


    /// <summary>
    /// The status labels live in the expander's templated secondary view and are looked up only
    /// after an expansion ends. Until then they stay null, and UpdateStatus, SetGain and
    /// SetSampleRate skip them.
    /// </summary>
    void OnAcquisitionParametersExpanderStatusChanged(object sender, ExpanderStatusChangedEventArgs e)
    {
      switch (e.Status)
      {
        case ExpanderStatus.Expanded:
          sampleRateStatusLabel = VisualTreeHelper.GetTemplateChild<Label>(acquisitionParametersExpander.SecondaryView, "sampleRateStatusLabel");
          gainStatusLabel = VisualTreeHelper.GetTemplateChild<Label>(acquisitionParametersExpander.SecondaryView, "gainStatusLabel");
          break;
      }
    }


    /// <summary>
    /// Only writes trace output about network access and whether Wi-Fi is among the active
    /// profiles. The page's status is not changed here.
    /// </summary>
    void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
      var access = e.NetworkAccess;
      Trace.WriteLine("networkAccess= " + access.ToString());
      var profiles = e.ConnectionProfiles;
      Trace.WriteLine("networkAccess= " + profiles.ToString());
      if (profiles.Contains(ConnectionProfile.WiFi))
      {
        Trace.WriteLine("Active Wi-Fi connection.");
      }
      else
      {
        Trace.WriteLine("No Active Wi-Fi connection.");
      }
    }

    #endregion

  }
}
