/*
 * Adapts the shared directory view model to WPF. It supplies WPF view models for the files under a
 * directory and a WPF timing view model, and asks the user through message boxes before a
 * directory is deleted. The base class calls the factory overrides and the delete check; this
 * class only decides what gets built and what the user is asked.
 */
using Pritarix.AtomDownloader.WPF.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using System.Windows;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomDirectoryViewModelWPF : AtomDirectoryViewModel
    {
        public AtomDirectoryViewModelWPF(AtomDirectory atomDirectory, AtomViewModelWPF parent, bool lazyLoadChildren = true) : base(atomDirectory, parent, lazyLoadChildren)
        {
            ItemName = "AtomDirectoryViewModelWPF";
        }

        protected override void OnUpdateTimerChildren()
        {
            base.OnUpdateTimerChildren();
        }

        /// <summary>
        /// If atomObject is not an AtomFile, the as cast hands null to the file view model
        /// constructor.
        /// </summary>
        public override Standard.MVVM.TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            return new AtomFileViewModelWPF(atomObject as AtomFile, this, true);
        }

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(Atom atom)
        {
            return new AtomsCommonTimesViewModelWPF(atom);
        }

        protected override bool CanDeleteWarning()
        {
            string caption = "WARNING";

            if (Standard.MVVM.DebuggableObservableObject.FakeDelete)
                caption = "DEMO MODE (Simulated Delete)";

            // After a first Yes, the method returns true at once when AllFilesDownloaded is true.
            // When it is false or null, a second, final warning must also be answered Yes.
            if (MessageBox.Show("Are you sure you want to delete this Directory and all its content?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                if (AtomDirectory.AllFilesDownloaded == true)
                    return true;

                return (MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes);
            }

            return false;
        }
    }
}
