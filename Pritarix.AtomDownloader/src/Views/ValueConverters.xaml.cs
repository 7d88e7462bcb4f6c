/*
 * Picks each row's background from the bound item's position in the ListView passed as the
 * converter parameter, so shading follows list order.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.Views
{
    public class AtomSourceIndexConverter : IValueConverter
    {
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            var color = Color.Transparent;

            if(value == null || parameter == null)
            {
                return Color.White;
            }

            var listView = (ListView)parameter;
            var items = listView.ItemsSource.Cast<object>().ToList();
            // IndexOf matches by Equals, so duplicate items all take the first match's shading; an
            // item not found gives -1, and -1 % 2 is -1, so it stays transparent.
            var index = items.IndexOf(value);

            if (index % 2 == 0)
            {
                color = Color.FromHex("#55FFFFFF");
            }

            return color;
        }

        public object ConvertBack(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            return null;
        }
    }
}
