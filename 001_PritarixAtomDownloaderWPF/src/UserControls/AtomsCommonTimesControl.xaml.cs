/*
 * The common-times download view: a row per atom of the AtomsCommonTimesViewModel it is given as
 * DataContext, with that view model's commands (data folder, lists, common time window, download,
 * delete, cancel).
 */
using System.Windows.Controls;

namespace Pritarix.AtomDownloader.WPF.UserControls
{
    public partial class AtomsCommonTimesControl : UserControl
    {
        public AtomsCommonTimesControl()
        {
            InitializeComponent();
        }
    }
}
