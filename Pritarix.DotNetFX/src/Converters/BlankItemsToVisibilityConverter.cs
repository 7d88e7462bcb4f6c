/*
 * Collapses the target when any bound value is blank by BlankItemToVisibilityConverter.IsBlank, so
 * every value must be filled for the result to be Visible.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

#endregion

namespace Pritarix.DotNetFX.Converters {
    public class BlankItemsToVisibilityConverter : MarkupExtension, IMultiValueConverter {
        #region Public Methods and Operators

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // The first blank value ends the loop. An empty values array has no blank entry and
            // gives Visible.
            foreach (object value in values) {
                if (BlankItemToVisibilityConverter.IsBlank(value)) {
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
