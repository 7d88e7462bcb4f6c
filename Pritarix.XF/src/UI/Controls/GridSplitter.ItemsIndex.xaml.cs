/*
 * Fixes the item indexes each splitter orientation uses; horizontally the splitter is index 0
 * before the three states, vertically it is index 3 after them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Controls
{
    public partial class GridSplitter : ContentView
    {
        private enum HorizontalSplitterItemsIndex
        {
            Splitter = 0,
            Minimized = 1,
            Maximized = 2,
            PreviousFullMaximized = 3
        }

        private enum VerticalSplitterItemsIndex
        {
            Minimized = 0,
            Maximized = 1,
            PreviousFullMaximized = 2,
            Splitter = 3
        }
    }
}
