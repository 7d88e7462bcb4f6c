/*
 * The About box: product title, version, build date and copyright of the main window's view
 * model (MainAppViewModel), shown as a modal dialog over the given window.
 */
using System.Windows;

namespace Pritarix.AtomDownloader.WPF.Views
{
    public partial class AboutDialogBox : Window
    {
        public AboutDialogBox()
        {
            InitializeComponent();
        }

        public static void DisplayDialogBox(Window owner)
        {
            AboutDialogBox dialogBox = new AboutDialogBox
            {
                Owner = owner,
                DataContext = owner?.DataContext
            };
            dialogBox.okButton.Content = Properties.Resources.OkButton;
            dialogBox.ShowDialog();
        }
    }
}
