/*
 * Wraps one atom as a WPF tree node: its children become directory view models, its common times
 * use the WPF type, and deleting asks the user to confirm twice in message boxes. Only the
 * constructor that takes an AtomsGroupViewModelWPF parent builds a charts view model; the other
 * two leave it null, so the timer hook must check for null before passing the tick to the base
 * class.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.MVVM;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomViewModelWPF : AtomViewModel
    {
        AtomChartsViewModelWPF _atomChartsViewModelWPF;

        public AtomViewModelWPF(Atom atom) : base(atom)
        {
            ItemName = "AtomViewModelWPF";
        }
        public AtomViewModelWPF(Atom atom, AtomsGroupViewModelWPF parent, bool lazyLoadChildren = true) : base(atom, parent, lazyLoadChildren)
        {
            ItemName = "AtomViewModelWPF";
            // The charts view model gets this node, so it can read the node's data when the timer
            // fires.
            AtomChartsViewModelWPF = new AtomChartsViewModelWPF(this);
        }
        public AtomViewModelWPF(Atom atom, AtomTreeViewItemViewModel parent, bool lazyLoadChildren = false) : base(atom, parent, lazyLoadChildren)
        {
            ItemName = "AtomViewModelWPF";
        }

        public AtomChartsViewModelWPF AtomChartsViewModelWPF
        {
            get { return _atomChartsViewModelWPF; }
            set { _atomChartsViewModelWPF = value; }
        }

        #region Override Methods

        protected override void OnUpdateTimerChildren()
        {
            // The null-conditional call is needed because two of the three constructors never set
            // this property.
            AtomChartsViewModelWPF?.OnUpdateTimerChildren();
            base.OnUpdateTimerChildren();
        }

        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            return new AtomDirectoryViewModelWPF(atomObject as AtomDirectory, this, true);
        }

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(Atom atom)
        {
            // The atom passed in is ignored; the node's own base.Atom is used.
            return new AtomsCommonTimesViewModelWPF(base.Atom);
        }

        protected override bool CanDeleteWarning()
        {
            string title = "WARNING";
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            // Both dialogs default to No. The && means the second box appears only after a Yes on
            // the first, and the method returns true only when both get Yes.
            return System.Windows.MessageBox.Show("Are you sure you want to delete all the Files and Directories in Atom?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes &&
                System.Windows.MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes;
        }

        #endregion
    }
}
