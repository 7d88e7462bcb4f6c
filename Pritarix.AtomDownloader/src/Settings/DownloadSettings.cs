/*
 * Exposes two on/off download preferences. Each getter and setter goes straight to the
 * Plugin.Settings store, so values persist on the device and a missing key reads as false.
 */
using Pritarix.Standard.Settings;
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Pritarix.AtomDownloader.Settings
{
    /// <summary>
    /// DownloadViewModel related settings.
    /// </summary>
    public class DownloadSettings : IBaseSettings
    {
        private const string _downloadOnShakeKey = "DownloadOnShakeKey";
        private static readonly bool _downloadOnShakeDefault = false;

        private const string _autoConnectWifiKey = "AutoConnectWifiKey";
        private static readonly bool _autoConnectWifiDefault = false;

        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// The constructor argument is not read; LoadSettings returns at once because values are
        /// fetched from the store on every access.
        /// </summary>
        public DownloadSettings(bool upgrateSettings)
        {
            LoadSettings();
        }

        public bool DownloadOnShake
        {
            // Reads the stored value each time, so a change written elsewhere through the same key
            // is seen on the next read.
            get => AppSettings.GetValueOrDefault(_downloadOnShakeKey, _downloadOnShakeDefault);
            set => AppSettings.AddOrUpdateValue(_downloadOnShakeKey, value);
        }

        public bool AutoConnectWifi
        {
            get => AppSettings.GetValueOrDefault(_autoConnectWifiKey, _autoConnectWifiDefault);
            set => AppSettings.AddOrUpdateValue(_autoConnectWifiKey, value);
        }

        public bool UpgradeSettings { get; set; }

        public void LoadSettings()
        {
            return;
        }

        public void SaveSettings()
        {
            return;
        }
    }

}
