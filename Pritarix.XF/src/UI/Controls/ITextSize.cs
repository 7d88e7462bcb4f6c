using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// Platform side of TextSize: measures a text drawn in a font.
    /// </summary>
    public interface ITextSize
    {
        TextBoundary CalculateTextSize(string text, NamedSize fontNameSize);
        TextBoundary CalculateTextSize(string text, double fontSize);
        TextBoundary CalculateTextSize(string text, Font font);
    }
}
