using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Settings;

namespace Pritarix.Standard.Atoms.Models {
    /// <summary>
    /// The network settings of one network interface (and the defaults of the group), starting from AtomNetworkConstants.
    /// </summary>
    public class AtomNetworkSettings : IAtomNetworkSettings {
        public bool AutoDiscoverAtomsOnStart { get; set; } = AtomNetworkConstants.AUTO_DISCOVER_ATOMS_ON_START;
        public bool ResetAtomsWifiModuleOnStart { get; set; } = AtomNetworkConstants.RESET_ATOMS_WIFI_MODULE_ON_START;
        public bool ResetAtomsWifiModuleOnExit { get; set; } = AtomNetworkConstants.RESET_ATOMS_WIFI_MODULE_ON_EXIST;
        public int MaxAtomsPerGroup { get; set; } = AtomNetworkConstants.MAX_ATOMS_PER_GROUP;
        public int UdpLocalPort { get; set; } = AtomNetworkConstants.UDP_PC_PORT;
        public int UdpRemotePort { get; set; } = AtomNetworkConstants.UDP_ATOM_PORT;
        public int UdpResetLocalPort { get; set; } = AtomNetworkConstants.UDP_RESET_PC_PORT;
        public int UdpResetRemotePort { get; set; } = AtomNetworkConstants.UDP_RESET_ATOM_PORT;
        public int TcpLocalPort { get; set; } = AtomNetworkConstants.TCP_PC_PORT;
        public int TcpRemotePort { get; set; } = AtomNetworkConstants.TCP_ATOM_PORT;
        public int TcpPacketReceiveTimeoutInMs { get; set; } = AtomNetworkConstants.TCP_PACKET_RECEIVE_TIMEOUT_IN_MS;
        public int TcpPacketSendTimeoutInMs { get; set; } = AtomNetworkConstants.TCP_PACKET_SEND_TIMEOUT_IN_MS;
        public int TcpCommandResponseTimeoutInMs { get; set; } = AtomNetworkConstants.TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS;
        public int TcpCommandResponseAdditionalTimeoutPerPacketInMs { get; set; } = AtomNetworkConstants.TCP_COMMAND_RESPONSE_ADDITIONAL_TIMEOUT_PER_PACKET_IN_MS;
        public int TcpConnectionQueueLength { get; set; } = AtomNetworkConstants.TCP_CONNECTION_QUEUE_LENGTH;
        public int BroadcastDelayAfterUdpDiscoveryCommandInMs { get; set; } = AtomNetworkConstants.BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS;
        public int UnicastDelayAfterUdpDiscoveryCommandInMs { get; set; } = AtomNetworkConstants.UNICAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS;
        public int UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs { get; set; } = AtomNetworkConstants.UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_EXISTING_ATOMS_IN_MS;
        public int UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs { get; set; } = AtomNetworkConstants.UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_UNKNOWN_ATOMS_IN_MS;

        public void Copy(IAtomNetworkSettings networkSettings) {
            AutoDiscoverAtomsOnStart = networkSettings.AutoDiscoverAtomsOnStart;
            ResetAtomsWifiModuleOnStart = networkSettings.ResetAtomsWifiModuleOnStart;
            ResetAtomsWifiModuleOnExit = networkSettings.ResetAtomsWifiModuleOnExit;
            MaxAtomsPerGroup = networkSettings.MaxAtomsPerGroup;
            UdpLocalPort = networkSettings.UdpLocalPort;
            UdpRemotePort = networkSettings.UdpRemotePort;
            UdpResetLocalPort = networkSettings.UdpResetLocalPort;
            UdpResetRemotePort = networkSettings.UdpResetRemotePort;
            TcpLocalPort = networkSettings.TcpLocalPort;
            TcpRemotePort = networkSettings.TcpRemotePort;
            TcpPacketReceiveTimeoutInMs = networkSettings.TcpPacketReceiveTimeoutInMs;
            TcpPacketSendTimeoutInMs = networkSettings.TcpPacketSendTimeoutInMs;
            TcpCommandResponseTimeoutInMs = networkSettings.TcpCommandResponseTimeoutInMs;
            TcpCommandResponseAdditionalTimeoutPerPacketInMs = networkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs;
            TcpConnectionQueueLength = networkSettings.TcpConnectionQueueLength;
            BroadcastDelayAfterUdpDiscoveryCommandInMs = networkSettings.BroadcastDelayAfterUdpDiscoveryCommandInMs;
            UnicastDelayAfterUdpDiscoveryCommandInMs = networkSettings.UnicastDelayAfterUdpDiscoveryCommandInMs;
            UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs = networkSettings.UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs;
            UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs = networkSettings.UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs;
        }
    }
}
