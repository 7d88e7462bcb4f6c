namespace Pritarix.Standard.Atoms.Services {
    //Constant values are burn during the compilation
    public static class AtomNetworkConstants {
        //Default settings Broadcast Active the default value will be replace on loading in case the usres has present a different
        //value through the interface
        //this is the broadcast address of the wired ethernet adapter
        public const string USE_NETWORK_ADAPTER_WITH_SUBNET = "192.168.0.255";
        /// <summary>
        /// When true the the PC Controller will automatically discover Atom(s) when starting
        /// </summary>
        public const bool AUTO_DISCOVER_ATOMS_ON_START = true;
        /// <summary>
        /// The PC will reset the WIFI module on the Atom(s) when the PC start , otherwise the Atom will reset the module after a window of 2 minutes from the start command driven by the main processor
        /// </summary>
        public const bool RESET_ATOMS_WIFI_MODULE_ON_START = false;
        /// <summary>
        /// The PC will reset the WIFI module on the Atom(s) when the PC exist, otherwise the Atom will reset the module after a window of 2 minutes from the start command driven by the main processor
        /// </summary>
        public const bool RESET_ATOMS_WIFI_MODULE_ON_EXIST = false;
        /// <summary>
        /// The PC will be able to communicate with maximu amount Atom(s) in parallel PC Controller will scan for Atom(s) on IP 192.168.1.1 to 192.168.1.Max_Atom_Per_Group
        /// </summary>
        public const int MAX_ATOMS_PER_GROUP = 255;
        //Configurable constant
        public const int UDP_PC_PORT = 5500;
        public const int UDP_ATOM_PORT = 5501;
        public const int UDP_RESET_PC_PORT = 5502;
        public const int UDP_RESET_ATOM_PORT = 5503;

        public const int TCP_PC_PORT = 5510;
        public const int TCP_ATOM_PORT = 5511;
        //zero mean value never timeout
        public const int TCP_PACKET_RECEIVE_TIMEOUT_IN_MS = 0;
        public const int TCP_PACKET_SEND_TIMEOUT_IN_MS = 15000;
        #region TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS
        /// <summary>
        /// This timeout is use in the HandlerReceiveTimeout thread which is create when the a command is perform to communicate with an Atom , 
        /// if 10 seconds have elapse this element will create 50 generic packet to complete the reception, 
        /// this scenario appear when we are expecting a serie of file data but the file do not exist.
        /// </summary>
        #endregion
        public const int TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS = 30000;
        /// <summary>
        /// TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS = TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS + ((atomCommunicationType is FileDownloadType) ? (((FileDownloadType)atomCommunicationType).FilePacketCount * TCP_COMMAND_RESPONSE_ADDITIONAL_TIMEOUT_PER_PACKET_IN_MS) : 0)
        /// </summary>
        public const int TCP_COMMAND_RESPONSE_ADDITIONAL_TIMEOUT_PER_PACKET_IN_MS = 100;

        public const int TCP_CONNECTION_QUEUE_LENGTH = 48;
        #region BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS
        /// <summary>
        /// The 2 seconds is to be sure that all Atom(s) are discovered before trying to update there states with the TCP port
        /// if there exist 50 Atom(s) we need BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS + 50*15ms to be ready
        /// After discovery for each atom the app will updated each atom in the collection 
        /// (discovery start differ from discovery end because the user may have not communicated to scan for atoms to show)
        /// </summary>
        #endregion
        public const int BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS = 2000;
        /// <summary>
        /// The 1 second is to be sure that all Atom(s) are discovered before trying to update there states with the TCP port that not mean that a Atom will show or not in the user interface. 
        /// </summary>
        public const int UNICAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS = 1000;
        #region UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_EXISTING_ATOMS_IN_MS
        /// <summary>
        /// This delay period was define to :
        /// 1) allow the computer to transmit part of the unicast packet of data that was bloquate in the transmit queue but transmit is stop by the UdpClientThread
        /// because there is no computer connected to the atom with this IP therefore the atom stop listening for udp packet from that ip and the computer can not transmit 
        /// more packet , in case such a scenario if there is only 1 atom with IP X.X.X.X in the network , the Atom will stop listening , he will not be discovered no matter if there.
        /// There is a longer pause for the IP that do not have atom because the UDP client will stop listening for other discovery packet coming from unknown computer.
        /// 
        /// </summary>
        #endregion
        public const int UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_EXISTING_ATOMS_IN_MS = 2;
        public const int UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_UNKNOWN_ATOMS_IN_MS = 10;
        //MinMax database Values creation
        public const int MAX_MAX_ATOMS_PER_GROUP = 255;
        public const int MIN_MAX_ATOMS_PER_GROUP = 1;

        public const int MAX_TCP_PACKET_RECEIVE_TIMEOUT_IN_MS = 2147483647;
        public const int MIN_TCP_PACKET_RECEIVE_TIMEOUT_IN_MS = 0;

        public const int MAX_TCP_PACKET_SEND_TIMEOUT_IN_MS = 2147483647;
        public const int MIN_TCP_PACKET_SEND_TIMEOUT_IN_MS = 0;

        /// <summary>
        /// Range between; the default Master socket receiveTimeOut=0 will not fire TimeOutError..and thus the Read() will be infinite
        /// </summary>
        public const int MAX_TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS = 600000;
        public const int MIN_TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS = 1 * 1000;

        public const int MAX_TCP_COMMAND_RESPONSE_ADDITIONAL_TIMEOUT_PER_PACKET_IN_MS = 10000;
        public const int MIN_TCP_COMMAND_RESPONSE_ADDITIONAL_TIMEOUT_PER_PACKET_IN_MS = 0;


        public const int MAX_UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_EXISTING_ATOMS_IN_MS = 10000;
        public const int MIN_UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_EXISTING_ATOMS_IN_MS = 1;
        /// <summary>
        /// The 10 seconds is the max amount of time to test every existing atom on a subnet of 255 which is MAX_NUMBER_ATOM as constant
        /// </summary>
        public const int MAX_UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_UNKNOWN_ATOMS_IN_MS = 10000;
        public const int MIN_UNICAST_DELAY_BETWEEN_UDP_DISCOVERY_COMMAND_FOR_UNKNOWN_ATOMS_IN_MS = 1;


        public const int MAX_UNICAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS = 60000;
        public const int MIN_UNICAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS = 100;

        public const int MAX_BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS = 60000;
        public const int MIN_BROADCAST_DELAY_AFTER_UDP_DISCOVERY_COMMAND_IN_MS = 1000;
        

        public const int MAX_PORT = 65535;
        public const int MIN_PORT = 0;
    }
}
