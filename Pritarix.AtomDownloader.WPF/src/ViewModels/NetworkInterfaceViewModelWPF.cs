/*
 * Gives the shared network interface view model a WPF form. It owns a charts view model built from
 * itself and refreshes it on each update of children. It creates WPF atom-group children and
 * timing view models, and asks twice before deleting everything on the interface. The base class
 * drives the factory methods, the update and the delete check.
 */
using Pritarix.AtomDownloader.WPF.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using System.Windows;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class NetworkInterfaceViewModelWPF : NetworkInterfaceViewModel
    {
        private AtomChartsViewModelWPF _atomChartsViewModelWPF;

        public NetworkInterfaceViewModelWPF(NetworkInterface networkInterface, NetworkInterfacesGroupViewModelWPF parent, bool lazyLoadChildren = false) : base(networkInterface, parent, lazyLoadChildren)
        {
            ItemName = "NetworkInterfaceViewModelWPF";
            // The charts view model is created in the constructor, so it already exists when an
            // update pass reaches OnUpdateTimerChildren.
            AtomChartsViewModelWPF = new AtomChartsViewModelWPF(this);
        }

        public AtomChartsViewModelWPF AtomChartsViewModelWPF
        {
            get { return _atomChartsViewModelWPF; }
            set { _atomChartsViewModelWPF = value; }
        }

        protected override void OnUpdateTimerChildren()
        {
            // The charts are refreshed before the base updates the child view models.
            AtomChartsViewModelWPF.OnUpdateTimerChildren();
            base.OnUpdateTimerChildren();
        }

        public override Standard.MVVM.TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            // An object that is not an AtomsGroup reaches the constructor as null through the as
            // cast.
            return new AtomsGroupViewModelWPF(atomObject as AtomsGroup, this);
        }

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(NetworkInterface networkInterface)
        {
            return new AtomsCommonTimesViewModelWPF(networkInterface);
        }

        protected override bool CanDeleteWarning()
        {
            string caption = "WARNING";

            if (Standard.MVVM.DebuggableObservableObject.FakeDelete)
                caption = "DEMO MODE (Simulated Delete)";

            // The && short-circuits, so the final warning appears only after a Yes to the first.
            // Both dialogs default to No, and the caption changes when FakeDelete is set.
            return (MessageBox.Show("Are you sure you want to delete all the Files and Directories in all the Atom connected to this Network Interface?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                && (MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes);
        }
    }
}
