/*
 * Wraps an atoms group as a WPF tree node under a network interface node. Each child atom becomes
 * an AtomViewModelWPF, and the group gets a charts view model plus a two-step delete confirmation.
 * The charts view model is always built in the constructor, so the timer hook calls it without a
 * null check.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomsGroupViewModelWPF : AtomsGroupViewModel
    {
        AtomChartsViewModelWPF _atomChartsViewModelWPF;

        public AtomsGroupViewModelWPF(AtomsGroup atomsGroup, NetworkInterfaceViewModelWPF parent, bool lazyLoadChildren = false) : base(atomsGroup, parent, lazyLoadChildren)
        {
            // The charts view model is built before anything else reads it, because
            // OnUpdateTimerChildren uses it directly.
            AtomChartsViewModelWPF = new AtomChartsViewModelWPF(this);
            ItemName = "AtomsGroupViewModelWPF";
        }

        #region Properties
        public AtomChartsViewModelWPF AtomChartsViewModelWPF
        {
            get { return _atomChartsViewModelWPF; }
            set { _atomChartsViewModelWPF = value; }
        }

        #endregion

        #region Override Methods

        protected override void OnUpdateTimerChildren()
        {
            // This throws if the property has been set to null, since there is no null check here.
            AtomChartsViewModelWPF.OnUpdateTimerChildren();
            
            base.OnUpdateTimerChildren();
        }

        #region Tree node

        public override Standard.MVVM.TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            // The parent is typed as AtomsGroupViewModelWPF, so this picks the AtomViewModelWPF
            // constructor that also creates that child's charts view model, with lazy loading on.
            return new AtomViewModelWPF(atomObject as Atom, this, true);
        }

        #endregion

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(AtomsGroup atomsGroup)
        {
            return new AtomsCommonTimesViewModelWPF(atomsGroup);
        }

        protected override bool CanDeleteWarning()
        {
            string title = "WARNING";
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            // Dialogs default to No, and the second appears only after a Yes on the first. The
            // result is true only if both answers are Yes. FakeDelete changes only the title.
            return System.Windows.MessageBox.Show("Are you sure you want to delete all the Files and Directories in this group of Atom?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes &&
                System.Windows.MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes;
        }

        #endregion
    }
}
