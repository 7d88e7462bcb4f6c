using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// What InitializeComponent (GridSplitter.InitializeComponent.xaml.cs) sets and the two template loaders (GridSplitter.cs, .HorizontalTemplate.xaml.cs) read:
    /// the named elements of the splitter and, per loader, the splitter and the chain of parents of its template.
    /// </summary>
    public partial class GridSplitter : ContentView
    {
        private GridSplitter gridSplitter;
        private ResourceDictionary gridSplitterResourceDictionnary;
        private Style gridSplitterStyle;

        private sealed partial class VerticalTemplateLoader
        {
            internal GridSplitter root;
            internal object[] parentValues;
        }

        private sealed partial class HorizontalTemplateLoader
        {
            internal GridSplitter root;
            internal object[] parentValues;
        }
    }
}
