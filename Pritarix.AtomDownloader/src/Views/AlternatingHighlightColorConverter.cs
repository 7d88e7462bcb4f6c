/*
 * Chooses a row background for list cells bound to atom view models, using the ListView passed as
 * the converter parameter for both its selection and its item order. Null input and the selected
 * row get white, rows at even positions in ItemsSource get yellow, and all other rows stay
 * transparent.
 */
using System;
using System.Globalization;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Linq;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.Views
{
    public class AlternatingHighlightColorConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color highlightColor = Color.Transparent;
            if (value == null || parameter == null)
            {
                return Color.White;
            }
            if (value is AtomViewModel)
            {
                AtomViewModel viewModel = (value as AtomViewModel);
                ListView listView = (parameter as ListView);
                if (listView?.SelectedItem == viewModel)
                {
                    return Color.White;
                }
                // The position comes from copying ItemsSource into a list and searching it by
                // equality, so rows 0 and 2 turn yellow and row 1 stays transparent. An item not
                // found gives -1, and -1 % 2 is -1, so that row also stays transparent.
                int rowIndex = listView.ItemsSource.Cast<object>().ToList().IndexOf(value);

                if (rowIndex % 2 == 0)
                {
                    highlightColor = Color.Yellow;
                }
            }
            return highlightColor;
        }

        // Not implemented

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
