/*
 * The template loader that AtomsRealTimePlotPage's InitializeComponent piece uses for
 * its list; each cell comes from the CreateAtomCell builder of the .AtomCell piece.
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
