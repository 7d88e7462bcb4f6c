/*
 * Maps a single value to Collapsed when it is blank and to Visible otherwise. The blank test lives
 * in the public static IsBlank, which BlankItemsToVisibilityConverter also calls for each of its
 * values.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

#endregion

namespace Pritarix.DotNetFX.Converters {
    public class BlankItemToVisibilityConverter : MarkupExtension, IValueConverter {
        #region Public Methods and Operators

        public static bool IsBlank(object value) {
            // Blank means null, false, an empty string, zero of any built-in numeric type, or
            // DateTime.MinValue. A string of spaces, "0", a char, double.NaN or an empty
            // collection is not blank, while -0.0 is blank because it equals 0.0.
            if (value == null || (value is bool && !((bool)value)) || (value is string && ((string)value).Length == 0)
                || (value is sbyte && (sbyte)value == 0) || (value is byte && (byte)value == 0)
                || (value is short && (short)value == 0) || (value is ushort && (ushort)value == 0)
                || (value is int && (int)value == 0) || (value is uint && (uint)value == 0U)
                || (value is long && (long)value == 0L) || (value is ulong && (ulong)value == 0UL)
                || (value is float && (float)value == 0f) || (value is double && (double)value == 0.0)
                || (value is decimal && (decimal)value == decimal.Zero)
                || (value is DateTime && (DateTime)value == DateTime.MinValue)) {
                return true;
            }

            return false;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return IsBlank(value) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // A Visibility cannot be turned back into a source value, so the source is left as it
            // is.
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
