namespace Pritarix.XF.UI.Controls
{
    public enum ExpanderStatus
    {
        Collapsing,
        Collapsed,
        Expanding,
        Expanded
    }
}
