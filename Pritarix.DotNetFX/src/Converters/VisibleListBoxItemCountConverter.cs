/*
 * Counts the entries of a bound ItemCollection whose Visibility is Visible and can be used inline
 * as a markup extension; Hidden and Collapsed entries are not counted.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Pritarix.DotNetFX.Converters
{
    public class VisibleListBoxItemCountConverter: MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every item must itself be a ListBoxItem; a collection of data objects makes Cast
            // throw InvalidCastException.
            return ((ItemCollection)value).Cast<ListBoxItem>().Count(x => x.Visibility == System.Windows.Visibility.Visible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
