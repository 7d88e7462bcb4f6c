/*
 * Handles the user actions on a page for Atoms: joining the Atom's open Wi-Fi network, applying
 * sample rate and gain choices, and sending erase, power-off and beep commands to one Atom or to
 * all of them. Joining Wi-Fi first works through location service and permission prompts, in an
 * order that differs between iOS and other platforms, and then connects to AtomSSID. The
 * _connectingToWiFi flag and the hidden connect button bracket that work, with UpdateStatus called
 * at each change. Bulk erase and power-off ask for confirmation, then walk the children of
 * AllAtomsDescendantViewModel and send one command per AtomViewModel that holds an Atom.
 * Single-Atom erase and beep take their target from the BindingContext of the swiped item or
 * tapped view.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pritarix.XF.Models.Hardware;
using Pritarix.Standard.Atoms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions.Abstractions;
using Device = Xamarin.Forms.Device;
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Resources;
using Pritarix.XF.UI.Controls;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.ExtensionsUtils;

namespace Pritarix.AtomDownloader.Views
{
    /// <summary>
    /// Page for managing Atoms
    /// </summary>
    public partial class AtomsCommandPage : AtomContentPageExtended
    {
        // Connect Wifi
        private async void OnWifiConnect(object sender, EventArgs e)
        {
            // When the Wi-Fi code reports no support, the handler returns before the flag or
            // button is touched, so the page stays unchanged.
            if (!WifiConnection.IsWifiCodeImplementedOrSupported())
            {
                return;
            }

            // The flag and the hidden button stay set for the whole prompt-and-connect sequence.
            // Both try blocks below catch their exceptions, so the reset at the end always runs
            // once this point is reached.
            _connectingToWiFi = true;
            wifiConnectButton.IsVisible = false;
            UpdateStatus();

            // Any exception from the location prompts is swallowed, so the connection attempt
            // below still runs even if permission handling throws.
            try
            {
                // On iOS the location service settings are requested before the permission. On
                // other platforms the permission comes first, and the settings request depends on
                // its result.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    bool locationProviderNeeded = WifiConnection.IsLocationServiceNeededForSSID();
                    if (locationProviderNeeded)
                    {   // This is needeed to authorize Location services (if needed)
                        // The permission check runs only when the settings request returns true;
                        // any other result skips it.
                        if (await PlatformHardwareServices.RequestLocationSettings() == true)
                        {
                            if (WifiConnection.IsLocationPermissionNeededForSSID() == true)
                            {
                                // This is needed to authorize Location Permission
                                // to get the SSID
                                await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                            }
                        }
                    }
                    else
                    {
                        // When no location service is needed, the permission check still runs if
                        // reading the SSID requires it.
                        if (WifiConnection.IsLocationPermissionNeededForSSID() == true)
                        {
                            // This is needed to authorize Location Permission
                            // to get the SSID
                            await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                        }
                    }
                }
                else
                {
                    // This starts as true so that, when no permission is needed, the settings
                    // request below still runs. For example, if CheckPermission returns false
                    // because access was refused, the value becomes false and location settings
                    // are never requested.
                    bool? needPermissionLocationAccess = true;
                    if (WifiConnection.IsLocationPermissionNeededForSSID() == true)
                    {
                        // This is needed to authorize Location Permission
                        // to get the SSID
                        needPermissionLocationAccess = await Pritarix.XF.Models.Hardware.Permissions.CheckPermission(Permission.Location, AtomDownloaderCultures.Localize(AppResources.PermissionNegativeAnswerCancel));
                    }

                    if (needPermissionLocationAccess == true)
                    {
                        bool locationProviderNeeded = WifiConnection.IsLocationServiceNeededForSSID();
                        if (locationProviderNeeded)
                        {
                            // This is needeed to authorize Location services (if needed)
                            await PlatformHardwareServices.RequestLocationSettings();
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                // A failure to join is shown as an alert with AtomSSID in the title and the
                // exception message in the body. Execution then falls through to restore the
                // button and status.
                await WifiConnection.ConnectToOpenWifi(AtomSSID);
            }
            catch (Exception exception)
            {
                await DisplayAlert(string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailTitle), AtomSSID), 
                    string.Format(AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailErrorQuestion), exception.Message), 
                    AtomDownloaderCultures.Localize(AppResources.ConnectionWifiFailAnswer));
            }

            _connectingToWiFi = false;
            wifiConnectButton.IsVisible = true;
            UpdateStatus();
        }

        private void OnSerialNumberStackLayoutSizeChanged(object sender, EventArgs e)
        {
        }

        private void OnFilesNumberLabelSizeChanged(object sender, EventArgs e)
        {
        }

        private async void SampleRatePickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Only on UWP does a selection change take effect at once: the item is stored in the
            // view model, SetSampleRate is called, and the picker is unfocused. A null
            // SelectedItem is ignored.
            if ((Device.RuntimePlatform == "UWP") && (sampleRatePicker.SelectedItem != null))
            {
                // The cast requires the picker items to be SampleRate objects; an item of another
                // type throws InvalidCastException.
                SampleRatesViewModel.SelectedSampleRate = (SampleRate)sampleRatePicker.SelectedItem;
                SetSampleRate();
                sampleRatePicker.Unfocus();
            }
        }

        private async void GainPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if ((Device.RuntimePlatform == "UWP") && (gainPicker.SelectedItem != null))
            {
                // This follows the same UWP-only path as the sample rate picker, with Gain items
                // and SetGain.
                GainsViewModel.SelectedGain = (Gain)gainPicker.SelectedItem;
                SetGain();
                gainPicker.Unfocus();
            }
        }
        
        /// <summary>
        /// In case the options are not modified, display the former selected value.
        /// </summary>
        private void OnSampleRatePickerUnfocused(object sender, FocusEventArgs e)
        {
            // This runs on every unfocus, so the view model's value overrides the picker's own
            // selection. On UWP the change handler stores the choice before unfocusing, so a new
            // pick survives this reset.
            sampleRatePicker.SelectedItem = SampleRatesViewModel.SelectedSampleRate;
        }

        /// <summary>
        /// In case the options are not modified, display the former selected value.
        /// </summary>
        private void OnGainPickerUnfocused(object sender, FocusEventArgs e)
        {
            // As with the sample rate picker, the gain held by GainsViewModel replaces whatever
            // the picker shows.
            gainPicker.SelectedItem = GainsViewModel.SelectedGain;
        }

        // Delete All Atoms Seismic Data Files
        private async void OnDeleteAllAtomsSeismicDataFilesButtonClicked(object sender, EventArgs e)
        {
            // Nothing is erased unless the Yes/No alert and the action sheet both confirm.
            if (await OnDeleteWarning() == true)
            {
                ObservableCollection<TreeViewItemViewModel> children = AllAtomsDescendantViewModel.Children;
                bool success = true;
                // The loop iterates GetList() of the children. Entries that are not AtomViewModel,
                // or whose Atom is null, are skipped. Each QuickFormat is awaited, so Atoms are
                // erased one after another, and a false result for one Atom does not stop the
                // rest.
                foreach (TreeViewItemViewModel childAvm in children.GetList())
                {
                    if (childAvm is AtomViewModel avm)
                    {
                        if (avm.Atom != null)
                        {
                            if ((await AtomsCommand.QuickFormat(avm.Atom, BaseAtomObject.SelectionType.None)) == false)
                            {
                                success = false;
                            }
                        }
                    }
                }
            }
        }

        private async Task<bool> OnDeleteWarning()
        {
            if (await DisplayAlert(AtomDownloaderCultures.Localize(AppResources.DeleteEverySeismicDataFiles), AtomDownloaderCultures.Localize(AppResources.AreYouSureToDeleteSeismicDataFiles), 
                AtomDownloaderCultures.Localize(AppResources.Yes), AtomDownloaderCultures.Localize(AppResources.No)) == true)
            {
                string noAnswer = AtomDownloaderCultures.Localize(AppResources.NoCancel);
                string pressHereToDestroyData = AtomDownloaderCultures.Localize(AppResources.PressHereToDestroyData);
                // The destroy option is the fourth of six entries, and the other five all carry
                // the same cancel text. Only that one position confirms.
                string[] questions = new string[]
                {noAnswer, noAnswer, noAnswer, pressHereToDestroyData, noAnswer, noAnswer};

                // The sheet has a Cancel button and no destruction button (null). Dismissing it,
                // or picking any of the five cancel entries, returns text that differs from
                // pressHereToDestroyData, so the method returns false.
                string confirm = await DisplayActionSheet(AtomDownloaderCultures.Localize(AppResources.ComfirmYouSureToDeleteSeismicDataFilesTitle),
                AtomDownloaderCultures.Localize(AppResources.Cancel), null, questions);

                if (confirm == pressHereToDestroyData)
                {
                    return true;
                }
            }
            return false;
        }

        // Direct full Atom shut down
        private async void OnPowerDownAllAtomsButtonClicked(object sender, EventArgs e)
        {
            // Power-off needs only the single Yes/No alert, while bulk erase adds the action sheet
            // as well.
            if (await OnPowerDownAllWarning() == true)
            {
                ObservableCollection<TreeViewItemViewModel> children = AllAtomsDescendantViewModel.Children;
                bool success = true;
                // This is the same walk as the bulk erase: each Atom's PowerOff is awaited in
                // turn, and a false result does not stop the loop.
                foreach (TreeViewItemViewModel childAvm in children.GetList())
                {
                    if (childAvm is AtomViewModel avm)
                    {
                        if (avm.Atom != null)
                        {
                            if ((await AtomsCommand.PowerOff(avm.Atom, BaseAtomObject.SelectionType.None)) == false)
                            {
                                success = false;
                            }
                        }
                    }
                }
            }
        }

        private async Task<bool> OnPowerDownAllWarning()
        {
            // The method returns exactly the alert's answer: true for Yes, false for No.
            if (await DisplayAlert(AtomDownloaderCultures.Localize(AppResources.PowerOffEveryAtoms), AtomDownloaderCultures.Localize(AppResources.AreYouSureToPowerOffEveryAtoms),
             AtomDownloaderCultures.Localize(AppResources.Yes), AtomDownloaderCultures.Localize(AppResources.No)) == true)
            {
                return true;
            }
            return false;
        }

        // Delete a Single Atom Seismic Data Files
        private async void OnDeleteOneAtomSeismicDataFilesSwiped(object sender, EventArgs e)
        {
            // The swipe and button handlers differ only in the sender type, a SwipeItem for swipes
            // and any View for taps. Both pass the sender's BindingContext, the item bound to the
            // row. A sender of any other type does nothing.
            SwipeItem swipeItem = sender as SwipeItem;
            if (swipeItem != null)
            {
                object context = swipeItem.BindingContext;
                await DeleteOneAtomSeismicDataFiles(context);
            }
        }
        private async void OnDeleteOneAtomSeismicDataFilesButtonClicked(object sender, EventArgs e)
        {
            // Any View is accepted here, so the button works wherever it sits in the row template,
            // as long as it inherits the row's BindingContext.
            View swipeItem = sender as View;
            if (swipeItem != null)
            {
                object context = swipeItem.BindingContext;
                await DeleteOneAtomSeismicDataFiles(context);
            }
        }

        // Do a quick beep on the Atom
        private async void OnBeepOneAtomSwiped(object sender, EventArgs e)
        {
            // Beep follows the same sender-to-BindingContext path as the single-Atom erase.
            SwipeItem swipeItem = sender as SwipeItem;
            if (swipeItem != null)
            {
                object context = swipeItem.BindingContext;
                await BeepOneAtom(context);
            }
        }

        private async void OnBeepOneAtomButtonClicked(object sender, EventArgs e)
        {
            // As in the erase button handler, any tapped View whose BindingContext is the row item
            // can trigger the beep.
            View swipeItem = sender as View;
            if (swipeItem != null)
            {
                object context = swipeItem.BindingContext;
                await BeepOneAtom(context);
            }
        }
    }

}
