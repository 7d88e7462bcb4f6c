namespace Pritarix.XF.UI.Controls
{
    public enum GridSplitterState
    {
        Normal,
        Minimized,
        Maximized,
        FullMaximized
    }
}
