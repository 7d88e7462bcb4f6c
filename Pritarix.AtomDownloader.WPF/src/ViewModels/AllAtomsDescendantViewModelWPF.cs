/*
 * The view model of the atoms data grid of the WPF program: each child it creates is an
 * AtomViewModelWPF, and deleting or formatting the atoms' data is confirmed by the user.
 */
using System.Windows;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.MVVM;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AllAtomsDescendantViewModelWPF : AllAtomsDescendantViewModel
    {
        public AllAtomsDescendantViewModelWPF(BaseAtomObject atomObjectType) : base(atomObjectType)
        {
            ItemName = $"AllAtomsDescendantViewModelWPF {atomObjectType}";
        }

        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            var newVM = new AtomViewModelWPF(atomObject as Atom, this, false);

            SetChildViewModelProperties(newVM);

            return newVM;
        }

        protected override bool CanDeleteWarning()
        {
            string title = "WARNING";
            if (DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            return MessageBox.Show("Are you sure you want to delete all the Files and Directories in these Atom?", title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes &&
                MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
        }
    }
}
