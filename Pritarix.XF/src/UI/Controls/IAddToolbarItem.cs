using System;
using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// A page whose toolbar items are drawn by the platform as a menu: it tells when items were added and how
    /// the menu looks.
    /// </summary>
    public interface IAddToolbarItem
    {
        event EventHandler ToolbarItemAdded;

        Color CellBackgroundColor { get; }
        Color CellTextColor { get; }
        Color CellSelectedBackgroundColor { get; }
        Color CellSelectedTextColor { get; }
        Color MenuBackgroundColor { get; }
        float RowHeight { get; }
        Color ShadowColor { get; }
        float ShadowOpacity { get; }
        float ShadowRadius { get; }
        float ShadowOffsetDimension { get; }
        float TableWidth { get; }
    }
}
