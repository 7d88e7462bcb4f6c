/*
 * Converts one numeric binding value to true when it has any bit set outside a fixed mask given to
 * the constructor. As a markup extension it returns itself, so it can be used inline in XAML.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

#endregion

namespace Pritarix.DotNetFX.Converters {
    public class BitWiseAndNotEqualWithOperandConverter : MarkupExtension, IValueConverter {
        #region Constructors and Destructors

        /// <summary>
        /// The mask is fixed at construction and there is no parameterless constructor, so XAML
        /// must pass it as a positional argument.
        /// </summary>
        public BitWiseAndNotEqualWithOperandConverter(ulong operand) {
            this.Operand = operand;
        }

        #endregion

        #region Public Properties

        protected ulong Operand { get; set; }

        #endregion

        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A boxed ulong is unboxed directly. Anything else goes through Convert.ToInt64 and is
            // reinterpreted bit for bit, so -1 becomes all 64 bits set; non-numeric input makes
            // ToInt64 throw.
            ulong val = System.Convert.GetTypeCode(value) == TypeCode.UInt64 ? (ulong)value : unchecked((ulong)System.Convert.ToInt64(value, culture));
            ulong operand = this.Operand;
            // True when val has a bit the operand lacks. With operand 6 (110), value 5 (101) gives
            // 5 & 6 = 4, which is not 5, so true; value 4 gives 4, so false.
            return (val & operand) != val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
