/*
 * Picks black or white as a readable foreground for a bound colour from its weighted brightness; a
 * value that is not a Color makes the cast throw.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pritarix.XF.UI.Converters
{
    public class ColorContrastConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertToVisibleColor((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertToVisibleColor((Color)value);
        }

        private Color ConvertToVisibleColor(Color color)
        {
            // Channels run 0 to 1, so the sum does too; mid grey at 0.5 per channel gives exactly
            // 0.5, which is not above the threshold, so it yields white.
            double backgroundValue = (0.3 * color.R + 0.59 * color.G + 0.11 * color.B);
            if (backgroundValue > 0.5)
            {
                return Color.Black;
            }
            else
            {
                return Color.White;
            }
        }
    }
}
