/*
 * Declares the network settings for the atom controller: discovery and Wi-Fi reset switches, UDP
 * and TCP local and remote port pairs, TCP timeouts, the connection queue length, and discovery
 * delays. Timeouts and delays are plain ints whose names give milliseconds, and the interface
 * enforces no range. Copy takes another instance of the same interface.
 */
namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller in the service.
    /// </summary>
    public interface IAtomNetworkSettings {
        #region properties

        bool AutoDiscoverAtomsOnStart { get; set; }
        bool ResetAtomsWifiModuleOnStart { get; set; }
        bool ResetAtomsWifiModuleOnExit { get; set; }
        int MaxAtomsPerGroup { get; set; }
        int UdpLocalPort { get; set; }
        int UdpRemotePort { get; set; }
        int UdpResetLocalPort { get; set; }
        int UdpResetRemotePort { get; set; }
        int TcpLocalPort { get; set; }
        int TcpRemotePort { get; set; }
        int TcpPacketReceiveTimeoutInMs { get; set; }
        int TcpPacketSendTimeoutInMs { get; set; }
        int TcpCommandResponseTimeoutInMs { get; set; }
        int TcpCommandResponseAdditionalTimeoutPerPacketInMs { get; set; }
        int TcpConnectionQueueLength { get; set; }
        int BroadcastDelayAfterUdpDiscoveryCommandInMs { get; set; }
        int UnicastDelayAfterUdpDiscoveryCommandInMs { get; set; }
        int UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs { get; set; }
        int UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs { get; set; }

        void Copy(IAtomNetworkSettings networkSettings);

        #endregion properties
    }
}
