/*
 * A file node of the atom tree in the WPF program: its common-times view model is the WPF one, and
 * deleting the file is confirmed by the user.
 */
using System.Windows;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomFileViewModelWPF : AtomFileViewModel
    {
        public AtomFileViewModelWPF(AtomFile atomFile, AtomDirectoryViewModelWPF parent, bool lazyLoadChildren = true) : base(atomFile, parent, lazyLoadChildren)
        {
            ItemName = "AtomFileViewModelWPF";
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

            return MessageBox.Show("Are you sure you want to delete this File?", caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
        }
    }
}
