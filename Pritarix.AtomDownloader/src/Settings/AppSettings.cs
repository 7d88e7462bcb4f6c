/*
 * Builds the app-wide settings object by creating each settings group once. The upgrade flag is
 * passed to every group and then cleared; LoadSettings and SaveSettings return at once, because
 * each group handles its own storage.
 */
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Settings;
using Plugin.Settings;
using System.Net.NetworkInformation;

namespace Pritarix.AtomDownloader.Settings
{
    public class AppSettings : IPcGroupSettings
    {
        public AppSettings()
        {
            // Every group is built while _upgradeSettings still holds its field default of false,
            // so each constructor receives false.
            this.WindowsSettings = new WindowsSettings(UpgradeSettings);
            CommonPcSettings = new PcSettings(UpgradeSettings);
            CommonNetworkInterfacesGroupSettings = new NetworkInterfacesGroupSettings(UpgradeSettings);
            this.SpecialSettings = new SpecialSettings(UpgradeSettings);
            this.DownloadSettings = new DownloadSettings(UpgradeSettings);
            this.RealTimeMonitorSettings = new RealTimeMonitorSettings(UpgradeSettings);
            // This goes through the property setter, so SaveSettings also runs, and it returns
            // immediately.
            UpgradeSettings = false;
        }
        public bool UpgradeSettings
        {
            get => _upgradeSettings;
            set
            {
                _upgradeSettings = value;
                SaveSettings();
            }
        }

        public ISpecialSettings SpecialSettings { get; }
        public WindowsSettings WindowsSettings { get; }
        public IPcSettings CommonPcSettings { get; }
        public INetworkInterfacesGroupSettings CommonNetworkInterfacesGroupSettings { get; }
        public DownloadSettings DownloadSettings { get; }
        public IRealTimeMonitorSettings RealTimeMonitorSettings { get; }
        public void LoadSettings()
        {
            return;
        }

        public void SaveSettings()
        {
            return;
        }
        private bool _upgradeSettings;
    }
}
