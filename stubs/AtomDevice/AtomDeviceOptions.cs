/*
 * Settings of the stand-in Atom device (see AtomDeviceSimulator): a plain stand-in for the Atom
 * field recorder, which these machines do not have. Defaults match the Atom's own ports.
 */
using System;

namespace AtomDevice
{
    public class AtomDeviceOptions
    {
        /// <summary>Number of devices; device i answers from FirstAddress + i with serial FirstSerial + i.</summary>
        public int Count { get; set; } = 1;
        public string FirstAddress { get; set; } = "127.0.0.2";
        public int FirstSerial { get; set; } = 100001;

        /// <summary>Where the PC's discovery broadcasts arrive (x.x.x.255 of the PC's adapter).</summary>
        public string BroadcastAddress { get; set; } = "127.0.0.255";
        public int DiscoveryPort { get; set; } = 5501;
        public int WifiResetPort { get; set; } = 5503;
        /// <summary>TCP port the PC listens on; the device connects to it after answering a discovery.</summary>
        public int PcTcpPort { get; set; } = 5510;

        /// <summary>Folder of yyMMddHH directories of .atm files. Each device serves a copy of
        /// DataFolder/serial when that exists, else of DataFolder. Null: a few small files are made.</summary>
        public string DataFolder { get; set; }
        public int GeneratedDirectories { get; set; } = 3;
        public int GeneratedFilesPerDirectory { get; set; } = 2;
        public DateTime GeneratedStart { get; set; } = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>Channels streamed by the real-time monitor: 1 or 3.</summary>
        public int Components { get; set; } = 1;

        /// <summary>Receives one line per event; null keeps the device quiet.</summary>
        public Action<string> Log { get; set; }
    }
}
