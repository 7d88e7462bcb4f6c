/*
 * The common-times download view: a row per atom of the AtomsCommonTimesViewModel it is given as
 * DataContext, with that view model's commands (data folder, period, lists, common time window,
 * import, download, delete, cancel), the row's commands in a column and the view model's commands
 * for all rows in a context menu; buttons, columns and menu are shown as the view model's Show*
 * switches say. Its texts come from Properties/Resources through ResourceService.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pritarix.AtomDownloader.WPF.UserControls
{
    public partial class AtomsCommonTimesControl : UserControl
    {
        public AtomsCommonTimesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A choice of a menu item's list (a sample rate, a gain) runs the command held in the menu item's Tag with that choice.
        /// </summary>
        private void OnChoiceMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != sender && e.OriginalSource is MenuItem choice)
                ((sender as MenuItem)?.Tag as ICommand)?.Execute(choice.DataContext);
        }
    }
}
