/*
 * Added: the template loader that AtomsRealTimePlotPage's InitializeComponent piece (.2) uses for
 * its list; each cell comes from the CreateAtomCell builder of the .4 piece.
 */
namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsRealTimePlotPage : AtomContentPageExtended
    {
        private sealed class AtomItemTemplateLoader
        {
            internal AtomsRealTimePlotPage root;
            internal object LoadDataTemplate() => root.CreateAtomCell();
        }
    }
}
