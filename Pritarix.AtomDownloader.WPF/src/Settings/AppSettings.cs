/*
 * Wraps the application's stored configuration (MainConfigurationSettings.Default) behind
 * IAppSettings and builds the grouped settings objects for PC, network interfaces, special modes,
 * the main window, atom times, the atoms grid and windows. Each top-level setter writes to the
 * store and saves at once. The constructor hands the stored UpgradeSettings flag to every group
 * before clearing it.
 */
using System;
using Pritarix.AtomDownloader.WPF.Properties;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    public class AppSettings : IAppSettings
    {
        public AppSettings()
        {
            // Every group receives the flag as stored from the previous run, so each must be
            // constructed before the reset below.
            CommonPcSettings = new PcSettings(UpgradeSettings);
            CommonNetworkInterfacesGroupSettings = new NetworkInterfacesGroupSettings(UpgradeSettings);

            SpecialSettings = new SpecialSettings(UpgradeSettings);

            MainWindowSettings = new MainWindowSettings(UpgradeSettings);
            AtomsCommonTimesSettings = new AtomsCommonTimesSettings(UpgradeSettings);

            AtomsDataGridSettings = new AtomsDataGridSettings(UpgradeSettings);

            WindowsSettings = new WindowsSettings(UpgradeSettings);

            // Cleared only after all seven groups have read the flag; the setter saves
            // immediately, so later starts see false unless something sets the flag again.
            UpgradeSettings = false;
        }

        public bool UpgradeSettings
        {
            get => MainConfigurationSettings.Default.UpgradeSettings;
            // All three setters here write straight to MainConfigurationSettings.Default and call
            // SaveSettings, so each assignment is persisted at once rather than batched.
            set
            {
                MainConfigurationSettings.Default.UpgradeSettings = value;
                SaveSettings();
            }
        }

        public string Version
        {
            get => MainConfigurationSettings.Default.Version;
            set
            {
                MainConfigurationSettings.Default.Version = value;
                SaveSettings();
            }
        }

        public string LastSaveDateTimeUtc
        {
            get => MainConfigurationSettings.Default.LastSaveDateTimeUtc;
            set
            {
                MainConfigurationSettings.Default.LastSaveDateTimeUtc = value;
                SaveSettings();
            }
        }

        public MainWindowSettings MainWindowSettings { get; }

        public WindowsSettings WindowsSettings { get; }

        public ISpecialSettings SpecialSettings { get;  }

        public IPcSettings CommonPcSettings { get; }
        public INetworkInterfacesGroupSettings CommonNetworkInterfacesGroupSettings { get; }

        public IAtomsCommonTimesSettings AtomsCommonTimesSettings { get; }

        public IAtomsDataGridSettings AtomsDataGridSettings { get; }

        public void LoadSettings()
        {
        }

        /// <summary>
        /// Persists the whole MainConfigurationSettings.Default store, including values the
        /// sub-settings objects changed.
        /// </summary>
        public void SaveSettings()
        {
            MainConfigurationSettings.Default.Save();
        }
    }
}
