/*
 * A multi-binding converter, usable inline as a markup extension, that shows an element when any
 * bound value is true and otherwise hides or collapses it according to FalseToVisibility.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Pritarix.DotNetFX.Converters
{
    public enum FalseToVisibility
    {
        Hidden,
        Collapsed
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityMultiConverter : MarkupExtension, IMultiValueConverter
    {
        #region Constructors
        public BoolToVisibilityMultiConverter()
        {
            // Collapsed is the default, so a parameterless use frees the element's layout space
            // when no flag is true.
            FalseToVisibility = FalseToVisibility.Collapsed;
        }

        public BoolToVisibilityMultiConverter(FalseToVisibility falseToVisibility) { this.FalseToVisibility = falseToVisibility; }
        #endregion

        #region Properties
        public FalseToVisibility FalseToVisibility { get; set; }
        #endregion

        #region Convert Methods
        /// <summary>
        /// Checks to see if any of the booleans in the values are true.
        /// </summary>
        public object Convert(object[] values, Type targetType,
            object parameter, CultureInfo culture)
        {
            // OfType drops nulls and non-bool values such as an unset binding, so they count as
            // false; {false, null, true} gives Visible, while an empty array takes the false
            // branch.
            return values.OfType<bool>().Any(b => b) ?
                Visibility.Visible :
                (FalseToVisibility == FalseToVisibility.Collapsed ?
                    Visibility.Collapsed :
                    Visibility.Hidden) ;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion
    }
}
