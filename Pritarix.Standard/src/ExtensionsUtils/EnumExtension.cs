/*
 * Reads an enum value's storage type through Enum.GetUnderlyingType. It either converts the value
 * to that type or compares storage types, and any failure is reported as null or false.
 */
using System;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class EnumExtension
    {
        public static object GetAsUnderlyingType(this System.Enum enumValue)
        {
            try
            {
                Type enumType = enumValue.GetType();
                Type underlyingType = Enum.GetUnderlyingType(enumType);
                // For a byte-backed enum member whose value is 3, this returns a boxed byte 3.
                return Convert.ChangeType(enumValue, underlyingType);
            }
            catch (System.Exception)
            {
                // A null enumValue throws at GetType and ends up here, so the result is null.
                return null;
            }
        }

        public static bool IsSameUnderlyingType(this System.Enum enumValue, System.Enum targetEnumValue)
        {
            try
            {
                System.Type enumType = enumValue.GetType();
                System.Type underlyingType = System.Enum.GetUnderlyingType(enumType);
                System.Type targetType = targetEnumValue.GetType();
                System.Type targetUnderlyingType = System.Enum.GetUnderlyingType(targetType);
                // Only storage is compared, so two unrelated enums both backed by int give true.
                return underlyingType == targetUnderlyingType;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static bool IsSameUnderlyingType(this System.Enum enumValue, System.Type targetType)
        {
            try
            {
                System.Type enumType = enumValue.GetType();
                System.Type underlyingType = System.Enum.GetUnderlyingType(enumType);
                // targetType must be a primitive such as typeof(int); passing an enum type gives
                // false even when that enum has the same storage.
                return underlyingType == targetType;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
