/*
 * Inverts a nullable bool for a binding and can be used inline as a markup extension; Convert
 * turns null into false, while ConvertBack keeps null as null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Pritarix.DotNetFX.Converters
{

    [ValueConversion(typeof(bool?), typeof(bool))]
    public class InverseNullableBooleanConverter : MarkupExtension, IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only a bool or bool? target is accepted; any other target type throws before the value is
            // read.
            if (targetType != typeof(bool?) && targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a nullable boolean");

            bool? val = (bool?)value;
            // Returns true only for a false source, so false gives true while true and null both
            // give false; a non-bool, non-null value makes the cast throw.
            return (val.HasValue && !val.Value);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var val = value as bool?;
            return val == null ? (bool?)null : !val.GetValueOrDefault();
        }

        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
