/*
 * Holds the network and discovery options as plain fields with built-in defaults. Every setter
 * assigns the field and then calls SaveSettings, which returns at once, so these values live only
 * as long as the object and are not written to device preferences. Copy pulls every numeric and
 * flag option from another network settings object through the same setters.
 */
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Settings;

using System.Collections.Specialized;

namespace Pritarix.AtomDownloader.Settings
{
    public class NetworkInterfacesGroupSettings : INetworkInterfacesGroupSettings
    {
        /// <summary>
        /// The collection starts empty and receives one default entry from the constructor.
        /// </summary>
        private StringCollection _selectedNetworkAdaptersIP = new StringCollection();
        private bool _autoDiscoverAtomsOnStart = true;
        private bool _resetAtomsWifiModuleOnStart = false;
        private bool _resetAtomsWifiModuleOnExit = false;
        private int _udpLocalPort = AtomNetworkConstants.UDP_PC_PORT;
        private int _udpRemotePort = AtomNetworkConstants.UDP_ATOM_PORT;
        private int _udpResetLocalPort = AtomNetworkConstants.UDP_RESET_PC_PORT;
        private int _udpResetRemotePort = AtomNetworkConstants.UDP_RESET_ATOM_PORT;
        private int _tcpLocalPort = AtomNetworkConstants.TCP_PC_PORT;
        private int _tcpRemotePort = AtomNetworkConstants.TCP_ATOM_PORT;
        /// <summary>
        /// Has no initializer, so the receive timeout starts at 0 ms while the other timeouts have
        /// non-zero defaults.
        /// </summary>
        private int _tcpPacketReceiveTimeoutInMs;
        private int _tcpPacketSendTimeoutInMs = AtomNetworkConstants.TCP_PACKET_SEND_TIMEOUT_IN_MS;
        private int _tcpCommandResponseTimeoutInMs = AtomNetworkConstants.TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS;
        private int _tcpCommandResponseAdditionnalTimeoutPerPacketInMs = AtomNetworkConstants.TCP_COMMAND_RESPONSE_ADDITIONAL_TIMEOUT_PER_PACKET_IN_MS;
        private int _tcpConnectionQueueLength = AtomNetworkConstants.TCP_CONNECTION_QUEUE_LENGTH;
        private int _broadcastDelayAfterUdpDiscoveryCommandInMs = AtomNetworkConstants.BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS;
        private int _unicastDelayAfterUdpDiscoveryCommandInMs = AtomNetworkConstants.UNICAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS;
        private int _unicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs = AtomNetworkConstants.UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_EXISTING_ATOMS_IN_MS;
        private int _unicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs = AtomNetworkConstants.UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_UNKNOWN_ATOMS_IN_MS;
        private int _maxAtomsPerGroup = AtomNetworkConstants.MAX_ATOMS_PER_GROUP;

        public NetworkInterfacesGroupSettings(bool upgrateSettings)
        {
            // Adds to the instance created by the field initializer, so a second
            // NetworkInterfacesGroupSettings gets its own collection with its own single entry.
            SelectedNetworkAdaptersIP.Add("192.168.0.255");
            LoadSettings();
        }

        /// <summary>
        /// The body is empty, so calling it leaves every option unchanged.
        /// </summary>
        public void SetDefaultSimpleMode()
        {
        }

        /// <summary>
        /// The setter replaces the whole collection reference, and a null value is accepted as is;
        /// later reads then return null.
        /// </summary>
        public StringCollection SelectedNetworkAdaptersIP
        {
            get => _selectedNetworkAdaptersIP;
            set
            {
                _selectedNetworkAdaptersIP = value;
                SaveSettings();
            }

        }
        /// <summary>
        /// This setter pattern, assigning the field and then calling SaveSettings, repeats for
        /// every option below, so the save call runs once per assignment.
        /// </summary>
        public bool AutoDiscoverAtomsOnStart
        {
            get => _autoDiscoverAtomsOnStart;
            set
            {
                _autoDiscoverAtomsOnStart = value;
                SaveSettings();
            }
        }
        public bool ResetAtomsWifiModuleOnStart
        {
            get => _resetAtomsWifiModuleOnStart;
            set
            {
                _resetAtomsWifiModuleOnStart = value;
                SaveSettings();
            }
        }
        public bool ResetAtomsWifiModuleOnExit
        {
            get => _resetAtomsWifiModuleOnExit;
            set
            {
                _resetAtomsWifiModuleOnExit = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The default allows 255 recorders in one group; the setter accepts any int without a
        /// range check.
        /// </summary>
        public int MaxAtomsPerGroup
        {
            get => _maxAtomsPerGroup;
            set
            {
                _maxAtomsPerGroup = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The six port properties have distinct defaults (5500 to 5503 and 5510 to 5511), and the
        /// setters accept any int, including values outside the valid port range, without a check.
        /// </summary>
        public int UdpLocalPort
        {
            get => _udpLocalPort;
            set
            {
                _udpLocalPort = value;
                SaveSettings();
            }
        }
        public int UdpRemotePort
        {
            get => _udpRemotePort;
            set
            {
                _udpRemotePort = value;
                SaveSettings();
            }
        }
        public int UdpResetLocalPort
        {
            get => _udpResetLocalPort;
            set
            {
                _udpResetLocalPort = value;
                SaveSettings();
            }
        }
        public int UdpResetRemotePort
        {
            get => _udpResetRemotePort;
            set
            {
                _udpResetRemotePort = value;
                SaveSettings();
            }
        }
        public int TcpLocalPort
        {
            get => _tcpLocalPort;
            set
            {
                _tcpLocalPort = value;
                SaveSettings();
            }
        }
        public int TcpRemotePort
        {
            get => _tcpRemotePort;
            set
            {
                _tcpRemotePort = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The setters do not enforce that timeouts are positive, so 0 or a negative value is
        /// stored as given.
        /// </summary>
        public int TcpPacketReceiveTimeoutInMs
        {
            get => _tcpPacketReceiveTimeoutInMs;
            set
            {
                _tcpPacketReceiveTimeoutInMs = value;
                SaveSettings();
            }
        }
        public int TcpPacketSendTimeoutInMs
        {
            get => _tcpPacketSendTimeoutInMs;
            set
            {
                _tcpPacketSendTimeoutInMs = value;
                SaveSettings();
            }
        }
        public int TcpCommandResponseTimeoutInMs
        {
            get => _tcpCommandResponseTimeoutInMs;
            set
            {
                _tcpCommandResponseTimeoutInMs = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The property name spells "Additional" while its backing field spells "Additionnal"; both
        /// refer to the same value.
        /// </summary>
        public int TcpCommandResponseAdditionalTimeoutPerPacketInMs
        {
            get => _tcpCommandResponseAdditionnalTimeoutPerPacketInMs;
            set
            {
                _tcpCommandResponseAdditionnalTimeoutPerPacketInMs = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The default queue length is 48 entries.
        /// </summary>
        public int TcpConnectionQueueLength
        {
            get => _tcpConnectionQueueLength;
            set
            {
                _tcpConnectionQueueLength = value;
                SaveSettings();
            }
        }
        public int BroadcastDelayAfterUdpDiscoveryCommandInMs
        {
            get => _broadcastDelayAfterUdpDiscoveryCommandInMs;
            set
            {
                _broadcastDelayAfterUdpDiscoveryCommandInMs = value;
                SaveSettings();
            }
        }
        public int UnicastDelayAfterUdpDiscoveryCommandInMs
        {
            get => _unicastDelayAfterUdpDiscoveryCommandInMs;
            set
            {
                _unicastDelayAfterUdpDiscoveryCommandInMs = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The two unicast delays differ by default: 2 ms for known recorders and 10 ms for unknown
        /// ones.
        /// </summary>
        public int UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs
        {
            get => _unicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs;
            set
            {
                _unicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs = value;
                SaveSettings();
            }
        }
        public int UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs
        {
            get => _unicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs;
            set
            {
                _unicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs = value;
                SaveSettings();
            }
        }

        public bool UpgradeSettings { get; set; }

        /// <summary>
        /// Returns immediately; the field initializers and the constructor are the only source of
        /// values.
        /// </summary>
        public void LoadSettings()
        {
            return;
        }

        #region IAtomNetworkSettings Methods

        /// <summary>
        /// SelectedNetworkAdaptersIP is not part of the copy, so the local adapter list is kept. A
        /// null argument throws NullReferenceException at the first assignment, before any field
        /// has changed. Each assignment goes through its setter, so SaveSettings runs once per
        /// option and once more at the end.
        /// </summary>
        public void Copy(IAtomNetworkSettings networkSettings)
        {
            this.AutoDiscoverAtomsOnStart = networkSettings.AutoDiscoverAtomsOnStart;
            this.ResetAtomsWifiModuleOnStart = networkSettings.ResetAtomsWifiModuleOnStart;
            this.ResetAtomsWifiModuleOnExit = networkSettings.ResetAtomsWifiModuleOnExit;
            this.MaxAtomsPerGroup = networkSettings.MaxAtomsPerGroup;
            this.UdpLocalPort = networkSettings.UdpLocalPort;
            this.UdpRemotePort = networkSettings.UdpRemotePort;
            this.UdpResetLocalPort = networkSettings.UdpResetLocalPort;
            this.UdpResetRemotePort = networkSettings.UdpResetRemotePort;
            this.TcpLocalPort = networkSettings.TcpLocalPort;
            this.TcpRemotePort = networkSettings.TcpRemotePort;
            this.TcpPacketReceiveTimeoutInMs = networkSettings.TcpPacketReceiveTimeoutInMs;
            this.TcpPacketSendTimeoutInMs = networkSettings.TcpPacketSendTimeoutInMs;
            this.TcpCommandResponseTimeoutInMs = networkSettings.TcpCommandResponseTimeoutInMs;
            this.TcpCommandResponseAdditionalTimeoutPerPacketInMs = networkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs;
            this.TcpConnectionQueueLength = networkSettings.TcpConnectionQueueLength;
            this.BroadcastDelayAfterUdpDiscoveryCommandInMs = networkSettings.BroadcastDelayAfterUdpDiscoveryCommandInMs;
            this.UnicastDelayAfterUdpDiscoveryCommandInMs = networkSettings.UnicastDelayAfterUdpDiscoveryCommandInMs;
            this.UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs = networkSettings.UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs;
            this.UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs = networkSettings.UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs;
            this.SaveSettings();
        }
        #endregion

        public void SaveSettings()
        {
            return;
        }
    }

}
