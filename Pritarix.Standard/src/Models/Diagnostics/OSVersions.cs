/*
 * Describes the running operating system for diagnostics. GetOsName turns the Windows version
 * number into a product label, and GetOsPlatform picks the platform through RuntimeInformation.
 * Each description is either written to all logs through LogManager.WriteAll or appended to a
 * caller's StringBuilder, with labels padded to a common column width.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Pritarix.Standard.Models.Diagnostics
{
    public static class OSVersions
    {
        /// <summary>
        /// Method to return a translation of the windows version
        /// </summary>
        /// <returns>string</returns>
        public static string GetOsName()
        {
            // Only Major and Minor are used below; for version 6.1.7601 the key is "6.1", which
            // gives the Windows 7 label.
            System.OperatingSystem osInfo = System.Environment.OSVersion;

            // Off Windows the version numbers are not Windows releases, so the name is Unknown
            // there.
            if (!isWindows())
                return "Unknown";

            // With the operating system info we can create the os name!
            switch (osInfo.Version.Major.ToString() + "." + osInfo.Version.Minor.ToString())
            {
                case "10.0":
                    return "Windows 10/Server 2016";
                case "6.3":
                    return "Windows 8.1/Server 2012 R2";
                case "6.2":
                    return "Windows 8/Server 2012";
                case "6.1":
                    return "Windows 7/Server 2008 R2";
                case "6.0":
                    return "Windows Server 2008/Vista";
                case "5.2":
                    return "Windows Server 2003 R2/Server 2003/XP 64-Bit Edition";
                case "5.1":
                    return "Windows XP";
                case "5.0":
                    return "Windows 2000";

                // Any pair not listed, whether newer or older than the table, yields Unknown, the
                // same text as for non-Windows systems.
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Method to write the OS Name to the log.
        /// </summary>
        public static void DisplayOsNameToList(int padding = 0)
        {
            // PadRight widens the label to padding characters: "OS Name: " (9 characters) with
            // padding 20 gets 11 spaces. A padding at or below the label length leaves it as is,
            // and a negative one throws. NoLabel makes FormatToText output the bare message
            // without type tag or time.
            LogManager.WriteAll("OS Name: ".PadRight(padding) + GetOsName(), "", LogMessageType.NoLabel, LogMessageEncoding.ASCII);
        }


        /// <summary>
        /// Method to append the OS Name to a string builder.
        /// </summary>
        public static void AppendOsName(System.Text.StringBuilder stringBuilder, int padding = 0)
        {
            // Unlike AppendOsPlatform, no newline is added after this line.
            stringBuilder.Append("OS Name: ".PadRight(padding) + GetOsName());
        }

        public static bool isWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static bool isLinux()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }

        public static bool isOSX()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        }
        public static OSPlatform GetOsPlatform()
        {
            //
            // Determine OS Kind
            //
            OSPlatform os_platform = OSPlatform.Create("Other Platform");

            // Each later check overrides an earlier one, so the order decides the result when more
            // than one test passes; when none passes, the custom "Other Platform" value stays.
            os_platform = isWindows() ? OSPlatform.Windows : os_platform;
            os_platform = isOSX() ? OSPlatform.OSX : os_platform;
            os_platform = isLinux() ? OSPlatform.Linux : os_platform;

            return os_platform;
        }

        public static void DisplayOsPlatformToList(int padding = 0)
        {
            OSPlatform os_platform = GetOsPlatform();
            // Five separate unlabelled log messages are written, one per line.
            LogManager.WriteAll("OS Platform: ".PadRight(padding) + os_platform.ToString(), "", LogMessageType.NoLabel, LogMessageEncoding.ASCII);

            //
            // https://docs.microsoft.com/en-us/dotnet/api/system.runtime.interopservices.runtimeinformation?view=netstandard-2.0
            //
            LogManager.WriteAll("OS Description: ".PadRight(padding) + RuntimeInformation.OSDescription, "", LogMessageType.NoLabel, LogMessageEncoding.ASCII);
            LogManager.WriteAll("OS Architecture: ".PadRight(padding) + $"{RuntimeInformation.OSArchitecture}", "", LogMessageType.NoLabel, LogMessageEncoding.ASCII);
            LogManager.WriteAll("Processor Architecture: ".PadRight(padding) + $"{RuntimeInformation.ProcessArchitecture}", "", LogMessageType.NoLabel, LogMessageEncoding.ASCII);
            LogManager.WriteAll("Framework Description: ".PadRight(padding) + RuntimeInformation.FrameworkDescription, "", LogMessageType.NoLabel, LogMessageEncoding.ASCII);
        }


        public static void AppendOsPlatform(StringBuilder stringBuilder, int padding = 0)
        {
            OSPlatform os_platform = GetOsPlatform();

            // Each line but the last ends with a newline, so the caller decides what follows the
            // block.
            stringBuilder.Append("OS Platform: ".PadRight(padding)).Append(os_platform.ToString()).Append(Environment.NewLine);
            stringBuilder.Append("OS Description: ".PadRight(padding)).Append(RuntimeInformation.OSDescription).Append(Environment.NewLine);

            //
            // https://docs.microsoft.com/en-us/dotnet/api/system.runtime.interopservices.runtimeinformation?view=netstandard-2.0
            //
            stringBuilder.Append("OS Architecture: ".PadRight(padding)).Append($"{RuntimeInformation.OSArchitecture}").Append(Environment.NewLine);
            stringBuilder.Append("Processor Architecture: ".PadRight(padding)).Append($"{RuntimeInformation.ProcessArchitecture}").Append(Environment.NewLine);
            stringBuilder.Append("Framework Description: ".PadRight(padding)).Append(RuntimeInformation.FrameworkDescription);
        }
    }

}
