/*
 * The network settings of the PC's network interfaces: the discovery and socket options start
 * from 004's AtomNetworkSettings (AtomNetworkConstants) and live in memory, as in 005's settings;
 * the adapters to use are kept in MainConfigurationSettings, by default the one of
 * AtomNetworkConstants.USE_NETWORK_ADAPTER_WITH_SUBNET.
 */
using System.Collections.Specialized;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    public class NetworkInterfacesGroupSettings : AtomNetworkSettings, INetworkInterfacesGroupSettings
    {
        public NetworkInterfacesGroupSettings(bool upgrateSettings)
        {
            UpgradeSettings = upgrateSettings;

            if (Properties.MainConfigurationSettings.Default.SelectedNetworkAdaptersIP == null)
            {
                Properties.MainConfigurationSettings.Default.SelectedNetworkAdaptersIP = new StringCollection { AtomNetworkConstants.USE_NETWORK_ADAPTER_WITH_SUBNET };
            }
        }

        public void SetDefaultSimpleMode()
        {
        }

        public StringCollection SelectedNetworkAdaptersIP
        {
            get => Properties.MainConfigurationSettings.Default.SelectedNetworkAdaptersIP;
            set
            {
                Properties.MainConfigurationSettings.Default.SelectedNetworkAdaptersIP = value;
                SaveSettings();
            }
        }

        public bool UpgradeSettings { get; set; }

        public void LoadSettings()
        {
            Properties.MainConfigurationSettings.Default.Reload();
        }

        public void SaveSettings()
        {
            Properties.MainConfigurationSettings.Default.Save();
        }
    }
}
