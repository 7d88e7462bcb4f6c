/*
 * Turns a bound value into a bool that is false for a blank value and true otherwise, and can be
 * used inline in XAML because it provides itself as a markup extension.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Converters
{
    public class BlankItemToVisibilityConverter : IValueConverter, IMarkupExtension
    {
        public static bool IsBlank(object value)
        {
            // Null, false, an empty string, DateTime.MinValue and a boxed zero of any listed
            // numeric type count as blank; a string " " has length 1 and is not blank, and neither
            // is double.NaN, since NaN == 0 is false.
            if (value == null ||
                ((value is bool) && ((bool)value == false)) ||
                ((value is string) && ((string)value).Length == 0) ||
                ((value is sbyte) && (sbyte)value == 0) ||
                ((value is byte) && (byte)value == 0) ||
                ((value is short) && (short)value == 0) ||
                ((value is ushort) && (ushort)value == 0) ||
                ((value is int) && (int)value == 0) ||
                ((value is uint) && (uint)value == 0) ||
                ((value is long) && (long)value == 0) ||
                ((value is ulong) && (ulong)value == 0) ||
                ((value is float) && (float)value == 0) ||
                ((value is double) && (double)value == 0) ||
                ((value is decimal) && (decimal)value == 0) ||
                ((value is DateTime) && (DateTime)value == DateTime.MinValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a bool, not a visibility enum: 0 gives false and 5 gives true, which suits an
        /// IsVisible binding.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (IsBlank(value))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing tells the binding engine to leave the source untouched, so a
            // two-way binding never writes back.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Returning the instance lets XAML use the converter as a markup extension without
        /// declaring it as a resource.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) 
        {
            return this;
        }
    }
}
