/*
 * Pass-through converter for debugging bindings: writes each value that goes through it to the
 * debug output and hands it on unchanged. DebugExtension returns its single Instance.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;

namespace Pritarix.DotNetFX.Converters
{
    public class DebugConverter : IValueConverter
    {
        public static readonly DebugConverter Instance = new DebugConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Debug.WriteLine("DebugConverter.Convert: {0} -> {1}", value, targetType);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Debug.WriteLine("DebugConverter.ConvertBack: {0} -> {1}", value, targetType);
            return value;
        }
    }
}
