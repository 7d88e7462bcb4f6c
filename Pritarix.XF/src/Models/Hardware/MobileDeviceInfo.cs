/*
 * Captures device and OS identity from the DeviceInfo plugin and Xamarin.Forms once, at
 * construction, as read-only values shaped for JSON. The enum values are ignored by the serializer
 * and written instead through int properties named Platform and DeviceType.
 */
using Pritarix.Standard.Azure.Models;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using System;
using Xamarin.Forms;

namespace Pritarix.XF.Models.Hardware
{
    public class MobileDeviceInfo : AzureObservableObject
    {
        public MobileDeviceInfo()
        {
            // The app id comes from the plugin, called with the true flag, a fixed app name and an
            // empty version string.
            AppId = CrossDeviceInfo.Current.GenerateAppId(
                                  true,
                                  "MagLand",       // AppName
                                  "");           // AppVersion
            DeviceId = CrossDeviceInfo.Current.Id;
            Model = CrossDeviceInfo.Current.Model;
            Platform = CrossDeviceInfo.Current.Platform;
            OSVersionNumber = CrossDeviceInfo.Current.VersionNumber;
            OSVersion = CrossDeviceInfo.Current.Version;
            Idiom = Device.Idiom;
        }

        [JsonProperty("AppId")]
        public string AppId { get; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; }

        [JsonProperty("Model")]
        public string Model { get; }

        [JsonProperty("Platform")]
        public int DevicePlatform { get { return (int)Platform; } }

        [JsonProperty("OSVersion")]
        public string OSVersion { get; }

        [JsonProperty("DeviceType")]
        public int DeviceType { get { return (int)Idiom; } }


        [JsonIgnore]
        public Platform Platform { get; }

        [JsonIgnore]
        public Version OSVersionNumber { get; }

        [JsonIgnore]
        public TargetIdiom Idiom { get; }
    }
}
