/*
 * Stand-in for the Plugin.DeviceInfo package, which no package registry here serves. Pritarix.XF's
 * MobileDeviceInfo reads the device's id, model, platform and OS version and builds an app id from them;
 * this answers for the machine the program runs on.
 */
using System;
using System.Runtime.InteropServices;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Windows,
        macOS
    }

    public interface IDeviceInfo
    {
        string GenerateAppId(bool usingPhoneId = false, string prefix = null, string suffix = null);
        string Id { get; }
        string Model { get; }
        Platform Platform { get; }
        Version VersionNumber { get; }
        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    internal class DeviceInfoImplementation : IDeviceInfo
    {
        /// <summary>
        /// prefix + (the device id, or a new Guid) + suffix.
        /// </summary>
        public string GenerateAppId(bool usingPhoneId = false, string prefix = null, string suffix = null)
        {
            var id = usingPhoneId ? Id : Guid.NewGuid().ToString();
            return (prefix ?? "") + id + (suffix ?? "");
        }

        public string Id => Environment.MachineName;

        public string Model => RuntimeInformation.OSArchitecture.ToString();

        public Platform Platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Platform.Windows
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? Platform.macOS
            : Platform.Unknown;

        public Version VersionNumber => Environment.OSVersion.Version;

        public string Version => Environment.OSVersion.VersionString;
    }
}
