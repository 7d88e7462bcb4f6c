/*
 * Wraps one PC for WPF. It builds a charts view model for the PC and refreshes it before the base
 * updates its children. It supplies WPF view models for the PC's network-interface and
 * USB-interface groups and for its timing data. It asks twice before deleting all files and
 * directories on the PC's atoms. The base class calls these overrides.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using System.Windows;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class PCViewModelWPF : PCViewModel
    {
        private AtomChartsViewModelWPF _atomChartsViewModelWPF;
        public PCViewModelWPF(PC pc, AtomsBaseViewModelWPF parent, bool lazyLoadChildren = false) : base(pc, null, lazyLoadChildren)
        {
            ItemName = "PCViewModelWPF";
            AtomChartsViewModelWPF = new AtomChartsViewModelWPF(this);
        }

        public AtomChartsViewModelWPF AtomChartsViewModelWPF
        {
            get { return _atomChartsViewModelWPF; }
            set { _atomChartsViewModelWPF = value; }
        }

        protected override void OnUpdateTimerChildren()
        {
            // The charts update first, then the base runs its own update of children.
            AtomChartsViewModelWPF.OnUpdateTimerChildren();
            base.OnUpdateTimerChildren();
        }

        public override Standard.MVVM.TreeViewItemViewModel CreateChildNetworkInterfacesGroupViewModel(BaseAtomObject atomObject)
        {
            // Both group factories use as casts, so an object of another type reaches the group
            // constructor as null.
            return new NetworkInterfacesGroupViewModelWPF(atomObject as NetworkInterfacesGroup, this);
        }

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(NetworkInterfacesGroup networkInterfacesGroup)
        {
            return new AtomsCommonTimesViewModelWPF(networkInterfacesGroup);
        }

        public override Standard.MVVM.TreeViewItemViewModel CreateChildUsbInterfacesGroupViewModel(BaseAtomObject atomObject)
        {
            return new UsbInterfacesGroupViewModelWPF(atomObject as UsbInterfacesGroup, this);
        }

        protected override bool CanDeleteWarning()
        {
            string caption = "WARNING";

            if (Standard.MVVM.DebuggableObservableObject.FakeDelete)
                caption = "DEMO MODE (Simulated Delete)";

            // The second dialog appears only after a Yes to the first. A No, or Enter on the
            // default No button, cancels the delete. Here FakeDelete only changes the caption.
            return (MessageBox.Show("Are you sure you want to delete all the Files and Directories in all the Atom connected to this PC?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                && (MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes);
        }
    }
}
