/*
 * Wraps the network-interfaces group as a WPF tree node under a PC node. Each child becomes a
 * NetworkInterfaceViewModelWPF, and the group gets its own charts view model. On each timer tick
 * the charts are updated first and then the base class handles the children.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class NetworkInterfacesGroupViewModelWPF : NetworkInterfacesGroupViewModel
    {
        AtomChartsViewModelWPF _atomChartsViewModelWPF;

        public NetworkInterfacesGroupViewModelWPF(NetworkInterfacesGroup networkInterfacesGroup, PCViewModelWPF parent, bool lazyLoadChildren = false) : base(networkInterfacesGroup, parent, lazyLoadChildren)
        {
            ItemName = "NetworkInterfacesGroupViewModelWPF";
            // The charts view model is always set here, which lets OnUpdateTimerChildren call it
            // without a null check.
            AtomChartsViewModelWPF = new AtomChartsViewModelWPF(this);
        }

        public AtomChartsViewModelWPF AtomChartsViewModelWPF
        {
            get { return _atomChartsViewModelWPF; }
            set { _atomChartsViewModelWPF = value; }
        }

        #region Override Methods

        protected override void OnUpdateTimerChildren()
        {
            AtomChartsViewModelWPF.OnUpdateTimerChildren();

            base.OnUpdateTimerChildren();
        }

        public override Standard.MVVM.TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            // Child interfaces are created with lazyLoadChildren false, unlike the atoms-group
            // level, where it is true.
            return new NetworkInterfaceViewModelWPF(atomObject as NetworkInterface, this, false);
        }

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(NetworkInterfacesGroup networkInterfacesGroup)
        {
            // The group passed in is used directly, while AtomViewModelWPF uses its own base.Atom
            // instead.
            return new AtomsCommonTimesViewModelWPF(networkInterfacesGroup);
        }

        protected override bool CanDeleteWarning()
        {
            string title = "WARNING";
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            // Dialogs default to No and short-circuit, so returning true needs two Yes answers.
            // The question covers every atom under every interface.
            return System.Windows.MessageBox.Show("Are you sure you want to delete all the Files and Directories in all the Atom connected to a Network Interface?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes &&
                System.Windows.MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes;
        }

        #endregion
    }
}
