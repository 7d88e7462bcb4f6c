/*
 * Multi-value converter that answers whether every bit set in the first bound value is also set in
 * the second. Enum inputs are first reduced to their underlying integral value. Both operands must
 * then have the same runtime type, and the check runs per integral type, from ulong down to sbyte.
 * Short input, a null, a type mismatch or an unsupported type yields false rather than an
 * exception.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Pritarix.Standard.ExtensionsUtils;

#endregion

namespace Pritarix.DotNetFX.Converters {
    public class BitwiseAndEqualConverter : MarkupExtension, IMultiValueConverter {
        #region Public Methods and Operators

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Fewer than two bound values means there is nothing to compare, so the result is
            // false.
            if (values.Length < 2) {
                return false;
            }

            object val1 = values[0];
            // Enum operands are reduced to their underlying value so that flags enums compare like
            // plain integers. A throw or a null from GetAsUnderlyingType yields false.
            if (values[0] is System.Enum) {
                try {
                    val1 = ((System.Enum)values[0]).GetAsUnderlyingType();
                } catch (Exception ex) {
                    return false;
                }

                if (val1 == null) {
                    return false;
                }
            }

            object val2 = values[1];
            if (values[1] is System.Enum) {
                try {
                    val2 = ((System.Enum)values[1]).GetAsUnderlyingType();
                } catch (Exception ex) {
                    return false;
                }

                if (val2 == null) {
                    return false;
                }
            }

            try {
                // The throw only serves to reach the catch below. Mismatched types, or a null val1
                // or val2 whose GetType call throws, all end as false, so an int 4 against a long
                // 6 returns false.
                if (val1.GetType() != val2.GetType()) {
                    throw new Exception("BitwiseAndEqualConverter only support operands of same type");
                }
            } catch (Exception e) {
                return false;
            }

            if (val1 is ulong) {
                ulong val1ulong = (ulong)values[0];
                ulong val2ulong = (ulong)values[1];
                // Subset test: 4 (100) and 6 (110) give 4 & 6 = 4, equal to the first, so true; 5
                // and 6 give 4, so false. A first value of 0 is always true.
                return (val1ulong & val2ulong) == val1ulong;
            }
            if (val1 is long) {
                long val1long = (long)values[0];
                long val2long = (long)values[1];
                return (val1long & val2long) == val1long;
            }
            if (val1 is uint) {
                uint val1uint = (uint)values[0];
                uint val2uint = (uint)values[1];
                return (val1uint & val2uint) == val1uint;
            }
            if (val1 is int) {
                int val1int = (int)values[0];
                int val2int = (int)values[1];
                return (val1int & val2int) == val1int;
            }
            if (val1 is short) {
                short val1short = (short)values[0];
                short val2short = (short)values[1];
                return (val1short & val2short) == val1short;
            }
            if (val1 is ushort) {
                ushort val1ushort = (ushort)values[0];
                ushort val2ushort = (ushort)values[1];
                return (val1ushort & val2ushort) == val1ushort;
            }
            if (val1 is byte) {
                byte val1byte = (byte)values[0];
                byte val2byte = (byte)values[1];
                return (val1byte & val2byte) == val1byte;
            }
            if (val1 is sbyte) {
                sbyte val1sbyte = (sbyte)values[0];
                sbyte val2sbyte = (sbyte)values[1];
                return (val1sbyte & val2sbyte) == val1sbyte;
            }

            // Non-integral types such as double, decimal or string end here as false.
            return false;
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
