/*
 * Turns a bool into one of two strings and back. The pair comes from the ConverterParameter split
 * on Separator, such as "Yes;No"; without a usable parameter the strings are "True" and "False".
 */
#region Using Directives

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

#endregion

namespace Pritarix.DotNetFX.Converters {
    public class BoolToStringConverter : MarkupExtension, IValueConverter {
        #region Fields

        /// <summary>
        /// Default separator; set Separator when one of the chosen strings itself contains a
        /// semicolon.
        /// </summary>
        private char _separator = ';';

        #endregion

        #region Public Properties

        public char Separator {
            get {
                return this._separator;
            }

            set {
                this._separator = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string trueString = "True";
            string falseString = "False";
            if (parameter != null) {
                // The parameter must be a string. A split that does not give exactly two parts, as
                // with "A;B;C" or "Yes", keeps the defaults.
                var values = ((string)parameter).Split(this.Separator);
                if (values != null && values.Count() == 2) {
                    trueString = values[0];
                    falseString = values[1];
                }
            }

            // The value must be a boxed bool; the cast throws on null or on any other type.
            return (bool)value ? trueString : falseString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            string trueString = "True";
            if (parameter != null) {
                var values = ((string)parameter).Split(this.Separator);
                if (values != null && values.Count() == 2) {
                    trueString = values[0];
                    var falseString = values[1];
                }
            }
            // Only an exact, case-sensitive match with the true string gives true. The false
            // string, null or any other text gives false.
            return (string)value == trueString ? true : false;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
