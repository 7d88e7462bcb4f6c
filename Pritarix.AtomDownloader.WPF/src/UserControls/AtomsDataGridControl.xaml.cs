/*
 * Handles the buttons of a data grid of atoms. It shows or hides a setup panel, and it asks the
 * discovery service of each atom's network interface to reset that atom's Wi-Fi. A debug button
 * toggles diagnostic flags. The reset handlers find their targets in three ways: from the clicked
 * button's DataContext for one atom, from a displayed list for several, or from the first PC's
 * network interfaces for all. They await each reset before they start the next. The flags are
 * static on DebuggableObservableObject, so every view model that reads them sees the change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Pritarix.AtomDownloader.WPF.ViewModels;
using Pritarix.Standard;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;

namespace Pritarix.AtomDownloader.WPF.UserControls
{
    /// <summary>
    /// Interaction logic for AtomsDataGridControl.xaml
    /// </summary>
    public partial class AtomsDataGridControl : UserControl
    {
        public AtomsDataGridControl()
        {
            InitializeComponent();
        }

        private void OnSettingButtonClick(object sender, RoutedEventArgs e)
        {
            // Toggles between Visible and Collapsed only, so a Hidden panel becomes Visible on the
            // first click; Collapsed also frees the panel's layout space.
            setupGrid.Visibility = setupGrid.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnDataGridLoadingRow(object sender, DataGridRowEventArgs e)
        {
        }
        private void OnDataGridLayoutUpdated(object sender, System.EventArgs e)
        {
        }

        private void OnDataGridManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
        }

        private void OnDataGridSourceUpdated(object sender, DataTransferEventArgs e)
        {
        }

        private void OnDataGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Event handlers must return void, so this method is async void and no caller observes the
        /// awaited reset.
        /// </summary>
        private async void OnResetOneAtomsWiFiButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            // A button inside a grid row inherits the row's item as DataContext; any item that is
            // not an AtomViewModelWPF ends the handler without a reset.
            AtomViewModelWPF atomViewModelWPF = (sender as Button).DataContext as AtomViewModelWPF;
            if (atomViewModelWPF == null) return;

            Atom atom = atomViewModelWPF?.Atom;
            AtomsDiscoveryService service = atom?.GetNetworkInterface()?.AtomsDiscoveryService;
            // When the atom has no IP or its interface has no discovery service, nothing is sent
            // and the user gets no message.
            if (service != null && atom != null && atom?.IP != null)
                await service?.ResetAtomWifi(atom?.IP);
        }
        private async void OnResetAllAtomsWiFiButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            // Only the first PC in PcGroup is used, so interfaces of any other PC are not reset.
            var networkInterfacesGroup = AtomsBaseViewModel.PcGroup?.GetFirstPC()?.NetworkInterfacesGroup;
            var networkInterfaces = networkInterfacesGroup?.NetworkInterfacesCollection.GetList();

            if (networkInterfaces != null)
                foreach (NetworkInterface networkInterface in networkInterfaces)
                {
                    if (networkInterface is null) continue;

                    var service = networkInterface.AtomsDiscoveryService;
                    if (service is null) continue;

                    // The parameterless overload is called once per interface, and the loop waits
                    // for each interface to finish before it moves on.
                    await service?.ResetAtomWifi();
                }
        }

        private async void OnResetDisplayedAtomsWiFiButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button)) return;

            // Here the button's DataContext is expected to be the displayed collection; OfType
            // drops items that are not atoms, and ToList takes a snapshot before the awaits.
            List<AtomViewModel> atomsViewModelList = ((sender as Button)?.DataContext as IEnumerable<TreeViewItemViewModel>)?.OfType<AtomViewModel>().ToList();
            if (atomsViewModelList == null) return;

            if (atomsViewModelList.Count <= 0) return;
            foreach (AtomViewModel atomViewModel in atomsViewModelList.GetList())
            {
                if (atomViewModel is null) continue;

                Atom atom = atomViewModel?.Atom;
                AtomsDiscoveryService service = atom?.GetNetworkInterface()?.AtomsDiscoveryService;
                if (service != null && atom != null && atom?.IP != null) 
                    await service?.ResetAtomWifi(atom?.IP);
            }
        }

        /// <summary>
        /// This method is for debug purposes only.
        /// </summary>
        private void OnDebugButtonMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Each key check runs independently, so holding LeftCtrl, LeftAlt and LeftShift
            // together toggles both DebugEnable and DemoEnable in one double-click; the keys are
            // read as they are at the moment of the event.
            if (sender is Button)
            {
                // Debug messages
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
                {
                    DebuggableObservableObject.DebugEnable = !DebuggableObservableObject.DebugEnable;
                }
                // Demo messages
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
                {
                    DebuggableObservableObject.DemoEnable = !DebuggableObservableObject.DemoEnable;
                }
                // User diagnostics messages
                if (Keyboard.IsKeyDown(Key.F1))
                {
                    DebuggableObservableObject.UserDiagnosticsEnable = !DebuggableObservableObject.UserDiagnosticsEnable;
                }
            }
        }
    }
}
