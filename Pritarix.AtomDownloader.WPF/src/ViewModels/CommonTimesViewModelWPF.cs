/*
 * Adds WPF message-box confirmations to the common-times view of an atom. There are two: one for
 * deleting everything and one for deleting only the selected entries. Each needs two Yes answers,
 * the first box defaults to No, and short-circuiting means the final warning appears only after
 * the first Yes.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class CommonTimesViewModelWPF : CommonTimesViewModel
    {
        public CommonTimesViewModelWPF(Atom atom, AtomsCommonTimesViewModel parent) : base(atom, parent)
        {
            ItemName = "CommonTimesViewModelWPF";
        }

        protected override bool CanDeleteWarning()
        {
            string title = "WARNING";
            // In demo mode only the box title changes; the questions and the two-step flow stay
            // the same.
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            return System.Windows.MessageBox.Show("Are you sure you want to delete all the Files and Directories in Atom?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes &&
                System.Windows.MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes;

        }

        /// <summary>
        /// This matches CanDeleteWarning except that the first question names only the selected
        /// files and directories.
        /// </summary>
        protected override bool CanDeleteSelectedWarning()
        {
            string title = "WARNING";
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            // If the first box gets No, the method returns false and the last warning is never
            // shown.
            return System.Windows.MessageBox.Show("Are you sure you want to delete all the selected Files and Directories in Atom?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes &&
                System.Windows.MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes;
        }
    }
}
