/*
 * Two-way converter between a flags value and a bool. Convert reports whether the bound value
 * shares any bit with the operand, and ConvertBack sets or clears the operand's bits in that
 * value. The operand comes from the constructor argument, or from the converter parameter when
 * that argument is null or the int 0. Convert stores the bound value in _targetValue and
 * ConvertBack edits that stored value, so ConvertBack depends on an earlier Convert call on the
 * same instance. Enums are compared through their underlying integral value and rebuilt with
 * Enum.Parse on the way back.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using Pritarix.Standard.ExtensionsUtils;

#endregion

namespace Pritarix.DotNetFX.Converters {
    public class BitwiseAndEqualWithOperandConverter : MarkupExtension, IValueConverter {
        #region Fields

        /// <summary>
        /// Holds the last value seen by Convert and is overwritten by ConvertBack. ConvertBack's
        /// bit edits start from it, and it stays null until Convert has run with a non-null value.
        /// </summary>
        private object _targetValue;

        #endregion

        #region Constructors and Destructors

        public BitwiseAndEqualWithOperandConverter(object operand) {
            this.Operand = operand;
        }
        /// <summary>
        /// This form leaves Operand null, so the ConverterParameter must carry the mask.
        /// </summary>
        public BitwiseAndEqualWithOperandConverter() {
        }

        #endregion

        #region Public Properties

        protected object Operand { get; set; }

        #endregion

        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null source has no bits to test, so false is returned and _targetValue keeps its
            // previous value.
            if (value == null) {
                return false;
            }

            this._targetValue = value;

            object operand;
            // An Operand equal to the boxed int 0 counts as unset, since a zero mask could never
            // match. Equals also compares the type, so a long 0 does not count as unset.
            if (this.Operand != null && !this.Operand.Equals(0)) {
                operand = this.Operand;
            } else {
                if (parameter == null) {
                    return false;
                }
                operand = parameter;
            }

            object targetVal = _targetValue;
            if (_targetValue is System.Enum) {
                try {
                    targetVal = ((System.Enum)_targetValue).GetAsUnderlyingType();
                } catch (Exception ex) {
                    return false;
                }

                if (targetVal == null) {
                    return false;
                }
            }

            object operendVal = operand;
            if (operand is System.Enum) {
                try {
                    operendVal = ((System.Enum)operand).GetAsUnderlyingType();
                } catch (Exception ex) {
                    return false;
                }

                if (operendVal == null) {
                    return false;
                }
            }


            try {
                // Operand and value must share a runtime type after enum reduction. Unlike the
                // multi-value converters, a mismatch is rethrown to the binding instead of
                // returning false.
                if (targetVal.GetType() != operendVal.GetType()) {
                    throw new Exception("BitwiseAndEqualWithOperandConverter only support operands of same type");
                }
            } catch (Exception e) {
                throw;
            }


            if (targetVal is ulong) {
                ulong opulong = (ulong)operand;
                ulong valueulong = (ulong)this._targetValue;
                // True when any bit is shared, not only when all are. Value 5 (101) with operand 4
                // (100) gives 4, so true; with operand 2 (010) it gives 0, so false.
                return (opulong & valueulong) != 0;
            }
            if (targetVal is long) {
                long oplong = (long)operand;
                long valuelong = (long)this._targetValue;
                return (oplong & valuelong) != 0;
            }
            if (targetVal is uint) {
                uint opuint = (uint)operand;
                uint valueuint = (uint)this._targetValue;
                return (opuint & valueuint) != 0;
            }
            if (targetVal is int) {
                int opint = (int)operand;
                int valueint = (int)this._targetValue;
                return (opint & valueint) != 0;
            }
            if (targetVal is short) {
                short opshort = (short)operand;
                short valueshort = (short)this._targetValue;
                return (opshort & valueshort) != 0;
            }
            if (targetVal is ushort) {
                ushort opushort = (ushort)operand;
                ushort valueushort = (ushort)this._targetValue;
                return (opushort & valueushort) != 0;
            }
            if (targetVal is byte) {
                byte opbyte = (byte)operand;
                byte valuebyte = (byte)this._targetValue;
                return (opbyte & valuebyte) != 0;
            }
            if (targetVal is sbyte) {
                sbyte opsbyte = (sbyte)operand;
                sbyte valuesbyte = (sbyte)this._targetValue;
                return (opsbyte & valuesbyte) != 0;
            }

            // Non-integral types such as double reach this throw, which propagates to the caller.
            throw new Exception("BitwiseAndEqualWithOperandConverter  does not support this value Type");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            object result;
            try {
                // Without a target type, or before any Convert has stored a value, there is
                // nothing to edit, so the source is left untouched with Binding.DoNothing.
                if (targetType == null || this._targetValue == null) {
                    return Binding.DoNothing;
                }
                object operand = null;
                // Uses the same operand choice as Convert, so both directions apply one mask.
                if (this.Operand != null && !this.Operand.Equals(0)) {
                    operand = this.Operand;
                } else {
                    if (parameter == null) {
                        return Binding.DoNothing;
                    }
                    operand = parameter;
                }

                if (operand == null) {
                    return Binding.DoNothing;
                }

                bool isEnum = false;
                object targetVal = _targetValue;
                if (_targetValue is System.Enum) {
                    try {
                        targetVal = ((System.Enum)_targetValue).GetAsUnderlyingType();
                    } catch (Exception ex) {
                        return Binding.DoNothing;
                    }

                    if (targetVal == null) {
                        return Binding.DoNothing;
                    }

                    isEnum = true;
                }

                // Only a boxed true sets the bits; false, null or any non-bool value clears them.
                bool isChecked = value is bool && (bool)value;
                if (targetVal is ulong) {
                    // Checked ORs the mask in, and unchecked ANDs with its complement. Value 5
                    // (101) with mask 4 gives 5 when checked and 1 when unchecked. The result
                    // replaces _targetValue, so the next ConvertBack builds on it.
                    this._targetValue = isChecked ? (ulong)this._targetValue | (ulong)operand : (ulong)this._targetValue & ~(ulong)operand;
                } else if (targetVal is long) {
                    this._targetValue = isChecked ? (long)this._targetValue | (long)operand : (long)this._targetValue & ~(long)operand;
                } else if (targetVal is uint) {
                    this._targetValue = isChecked ? (uint)this._targetValue | (uint)operand : (uint)this._targetValue & ~(uint)operand;
                } else if (targetVal is int) {
                    this._targetValue = isChecked ? (int)this._targetValue | (int)operand : (int)this._targetValue & ~(int)operand;
                } else if (targetVal is short) {
                    this._targetValue = isChecked ? (short)this._targetValue | (short)operand : (short)this._targetValue & ~(short)operand;
                } else if (targetVal is ushort) {
                    this._targetValue = isChecked ? (ushort)this._targetValue | (ushort)operand : (ushort)this._targetValue & ~(ushort)operand;
                } else if (targetVal is byte) {
                    this._targetValue = isChecked ? (byte)this._targetValue | (byte)operand : (byte)this._targetValue & ~(byte)operand;
                } else if (targetVal is sbyte) {
                    this._targetValue = isChecked ? (sbyte)this._targetValue | (sbyte)operand : (sbyte)this._targetValue & ~(sbyte)operand;
                } else {
                    return Binding.DoNothing;
                }

                if (isEnum) {
                    // An enum result is rebuilt from the decimal string of the new value, such as
                    // "1", which Enum.Parse accepts as a numeric value of targetType.
                    result = Enum.Parse(targetType, this._targetValue.ToString());
                }
                else {
                    result = this._targetValue;
                }

            } catch (Exception ex) {
                // Any cast or parse failure leaves the source unchanged through DoNothing instead
                // of throwing.
                result = Binding.DoNothing;
            }
            return result;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
