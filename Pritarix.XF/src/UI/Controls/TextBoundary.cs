namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// Width and height of a measured text.
    /// </summary>
    public struct TextBoundary
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
