/*
 * Measures a string's bounds through the platform ITextSize implementation, resolved once via
 * DependencyService; the three overloads differ only in whether the font is a NamedSize, a numeric
 * size or a Font.
 */
using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    public class TextSize
    {
        private static ITextSize _textSize
            = DependencyService.Get<ITextSize>();

        public static TextBoundary CalculateTextSize(string text, NamedSize fontNameSize)
        {
            return _textSize.CalculateTextSize(text, fontNameSize);
        }
        public static TextBoundary CalculateTextSize(string text, double fontSize)
        {
            return _textSize.CalculateTextSize(text, fontSize);
        }
        public static TextBoundary CalculateTextSize(string text, Font font)
        {
            return _textSize.CalculateTextSize(text, font);
        }
    }
}
