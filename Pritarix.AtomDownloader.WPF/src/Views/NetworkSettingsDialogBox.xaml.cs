/*
 * Modal dialog editing a copy of the atoms' network settings (NetworkSettingsViewModel); OK closes
 * it with DialogResult true, so the caller takes the edited settings, Cancel leaves them.
 */
using System.Windows;
using Pritarix.AtomDownloader.WPF.ViewModels;

namespace Pritarix.AtomDownloader.WPF.Views
{
    public partial class NetworkSettingsDialogBox : Window
    {
        public NetworkSettingsDialogBox(NetworkSettingsViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
