/*
 * Formats byte counts and transfer rates for display in binary steps of 1024. GetBestUnitFormat
 * picks the largest unit that keeps the value at or above one, and FormatFilesSize prints that
 * value with more decimals for larger units. The other methods convert to a fixed unit or name
 * one. Numbers always use en-US formatting, with comma grouping and a point as the decimal mark.
 */
using System.Globalization;

namespace Pritarix.Standard.Models.Diagnostics
{
    public static class UnitFormat
    {
        public static double GetBestUnitFormat(double bytes, out ByteUnit unit)
        {
            double displaySize = bytes;

            unit = ByteUnit.Bytes;

            // The bounds are 1024 to the powers one to four, the same factors the branches divide
            // by. For example, 1,572,864 bytes is at least 1,048,576 and below 1,073,741,824, so
            // it becomes 1.5 MB. Negative input stays in Bytes.
            if (bytes < 1024)
            {
                displaySize = bytes;
                unit = ByteUnit.Bytes;
            }
            else if (bytes < 1048576)
            {
                displaySize = bytes / 1024; ;
                unit = ByteUnit.KBytes;
            }
            else if (bytes < 1073741824)
            {
                displaySize = bytes / 1024 / 1024;
                unit = ByteUnit.MBytes;
            }
            else if (bytes < 1099511627776)
            {
                displaySize = bytes / 1024 / 1024 / 1024;
                unit = ByteUnit.GBytes;
            }
            else
            {
                // Everything from 1024^4 up is expressed in TB, however large.
                displaySize = bytes / 1024 / 1024 / 1024 / 1024;
                unit = ByteUnit.TBytes;
            }

            return displaySize;
        }


        public static string FormatFilesSize(double sizeInBytes, out ByteUnit unit)
        {
            double displaySize = GetBestUnitFormat(sizeInBytes, out unit);

            var displayString = "";
            // Decimals grow with the unit, from N0 for bytes up to N5 for TB: 1536 bytes prints
            // "1.5 KB", and 3,000,000 bytes is 2.861 MB, which prints "2.86 MB".
            switch (unit)
            {
                case ByteUnit.Bytes:
                    return displayString = displaySize.ToString("N0", new CultureInfo("en-US")) + " Bytes";

                case ByteUnit.KBytes:
                    return displayString = displaySize.ToString("N1", new CultureInfo("en-US")) + " KB";

                case ByteUnit.MBytes:
                    return displayString = displaySize.ToString("N2", new CultureInfo("en-US")) + " MB";

                case ByteUnit.GBytes:
                    return displayString = displaySize.ToString("N4", new CultureInfo("en-US")) + " GB";

                case ByteUnit.TBytes:
                    return displayString = displaySize.ToString("N5", new CultureInfo("en-US")) + " TB";

                // Not reached for the five known units, since GetBestUnitFormat always sets one of
                // them; an unknown value yields an empty string.
                default:
                    return displayString;
            }
        }

        /// <summary>
        /// Returns only the unit suffix, or an empty string for an unlisted unit.
        /// </summary>
        public static string UnitToString(ByteUnit format)
        {
            switch (format)
            {
                case ByteUnit.Bytes:
                    return "Bytes";
                case ByteUnit.KBytes:
                    return "KB";
                case ByteUnit.MBytes:
                    return "MB";
                case ByteUnit.GBytes:
                    return "GB";
                case ByteUnit.TBytes:
                    return "TB";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Converts to a unit the caller picks, not the best fit, so 512 bytes in KB gives 0.5; an
        /// unlisted unit returns the input unchanged.
        /// </summary>
        public static double ConvertBytesToUnit(double bytes, ByteUnit format)
        {
            double displaySize = bytes;

            switch (format)
            {
                case ByteUnit.Bytes:
                    displaySize = bytes;
                    break;

                case ByteUnit.KBytes:
                    displaySize = bytes / 1024;
                    break;

                case ByteUnit.MBytes:
                    displaySize = bytes / 1024 / 1024;
                    break;

                case ByteUnit.GBytes:
                    displaySize = bytes / 1024 / 1024 / 1024;
                    break;

                case ByteUnit.TBytes:
                    displaySize = bytes / 1024 / 1024 / 1024 / 1024;
                    break;
            }

            return displaySize;
        }

        /// <summary>
        /// Uses the same thresholds as GetBestUnitFormat but always three decimals above the byte
        /// range, so 2048 bytes per second prints "2.000 KB/s" and 500 prints "500 Bytes/s".
        /// </summary>
        public static string FormatNetworkSpeed(double bytesPerSecond)
        {
            string displaySize = "";

            if (bytesPerSecond < 1024)
            {
                displaySize = bytesPerSecond.ToString("N0", new CultureInfo("en-US")) + " Bytes/s";
            }
            else if (bytesPerSecond < 1048576)
            {
                displaySize = (bytesPerSecond / 1024).ToString("N3", new CultureInfo("en-US")) + " KB/s";
            }
            else if (bytesPerSecond < 1073741824)
            {
                displaySize = (bytesPerSecond / 1024 / 1024).ToString("N3", new CultureInfo("en-US")) + " MB/s";
            }
            else if (bytesPerSecond < 1099511627776)
            {
                displaySize = (bytesPerSecond / 1024 / 1024 / 1024).ToString("N3", new CultureInfo("en-US")) + " GB/s";
            }
            else
            {
                displaySize = (bytesPerSecond / 1024 / 1024 / 1024 / 1024).ToString("N3", new CultureInfo("en-US")) + " TB/s";
            }

            return displaySize;
        }
    }

}
