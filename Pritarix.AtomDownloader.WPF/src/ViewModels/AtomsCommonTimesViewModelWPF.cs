/*
 * The common-times view model of the WPF program: its rows are CommonTimesViewModelWPF, the data
 * folder is chosen through the main window's SelectDataFolderCommand, deletions are confirmed
 * by the user in two message boxes, and time ranges are imported from a file the user picks.
 */
using System.Windows;
using Microsoft.Win32;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomsCommonTimesViewModelWPF : AtomsCommonTimesViewModel
    {
        public AtomsCommonTimesViewModelWPF() : base()
        {
        }

        public AtomsCommonTimesViewModelWPF(NetworkInterfacesGroup networkInterfacesGroup) : base(networkInterfacesGroup)
        {
        }

        public AtomsCommonTimesViewModelWPF(UsbInterfacesGroup usbInterfacesGroup) : base(usbInterfacesGroup)
        {
        }

        public AtomsCommonTimesViewModelWPF(NetworkInterface networkInterface) : base(networkInterface)
        {
        }

        public AtomsCommonTimesViewModelWPF(AtomsGroup atomsGroup) : base(atomsGroup)
        {
        }

        public AtomsCommonTimesViewModelWPF(Atom atom) : base(atom)
        {
        }

        public override CommonTimesViewModel CreateCommonTimesViewModel(Atom atom)
        {
            return new CommonTimesViewModelWPF(atom, this);
        }

        protected override void ExecuteSelectDataFolder(object window)
        {
            (Application.Current?.MainWindow?.DataContext as MainViewModelWPF)?.SelectDataFolderCommand.Execute(window);
        }

        protected override void ExecuteImportTimeRangesAsync()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Time ranges (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*"
            };
            if (openFileDialog.ShowDialog() != true) return;

            ImportAndSetTimeRanges(openFileDialog.FileName, out int totalTimeRangeImported, out int totalErrors);
            MessageBox.Show(string.Format(Properties.Resources.ImportPeriodsDialogBoxMessage, totalTimeRangeImported, totalErrors));
        }

        protected override bool CanDeleteWarning()
        {
            string title = "WARNING";
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            return MessageBox.Show("Are you sure you want to delete all the Files and Directories in these Atom?", title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes &&
                MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        protected override bool CanDeleteSelectedWarning()
        {
            string title = "WARNING";
            if (Standard.MVVM.DebuggableObservableObject.FakeDelete) title = "DEMO MODE (Simulated Delete)";

            return MessageBox.Show("Are you sure you want to delete all the selected Files and Directories in these Atom?", title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes &&
                MessageBox.Show("This process is irreversible. You will not be able to recover or undelete data files\nThis is the last warning.\n\n Are you sure?", title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
        }
    }
}
