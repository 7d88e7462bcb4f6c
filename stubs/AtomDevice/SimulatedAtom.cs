/*
 * One stand-in Atom field recorder (the real device is not on these machines). It answers the PC's
 * UDP discovery from its own loopback address, then connects to the PC's TCP port and carries out
 * the PC's commands on its own state and data folder, one at a time, replying only where the
 * protocol asks for a reply. Protocol: as Pritarix.Standard.Atoms (AtomsDiscoveryService, AtomSocket,
 * AtomFieldsParser) sends and reads it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AtomDevice
{
    public class SimulatedAtom : IDisposable
    {
        private const string CommandHeader = "Atom v1.00 Cmd:";
        private const string OkHeader = "Atom v1.01  OK:";
        private const string ErrorHeader = "Atom v1.01 ERR: ";
        private const string FileErrorHeader = "Atom A    v1.01 FS ERROR: ";
        private const int PacketSize = 1460;
        private const int DirectoriesPerPacket = 175;
        private const int FileEntrySize = 17;
        private const int FrameSize = 544;
        private const int FrameHeaderSize = 16;
        private static readonly Encoding Latin1 = Encoding.Latin1;
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly int[] SamplePeriodsInMicroSeconds = { 4000, 2000, 1000, 500, 250, 10000 };

        private readonly AtomDeviceOptions _options;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly object _sendLock = new object();
        private readonly object _stateLock = new object();
        private UdpClient _discoveryClient;
        private UdpClient _wifiResetClient;
        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private bool _connecting;
        private bool _streaming;

        public SimulatedAtom(AtomDeviceOptions options, int index)
        {
            _options = options;
            byte[] address = IPAddress.Parse(options.FirstAddress).GetAddressBytes();
            address[3] += (byte)index;
            Address = new IPAddress(address);
            SerialNumber = (options.FirstSerial + index).ToString("000000", CultureInfo.InvariantCulture);
            BatteryMilliVolts = 3950 - 50 * index;
            BatteryMilliAmps = 250 + 10 * index;
            ChargePercent = 87 - index;
            DataFolder = Path.Combine(Path.GetTempPath(), "AtomDevice", SerialNumber + "-" + Guid.NewGuid().ToString("N"));
            FillDataFolder();
        }

        public IPAddress Address { get; }
        public string SerialNumber { get; }
        /// <summary>The folder this device serves and changes (a copy, or generated files).</summary>
        public string DataFolder { get; }
        public int BatteryMilliVolts { get; }
        public int BatteryMilliAmps { get; }
        public int ChargePercent { get; }
        public string MCFirmwareVersion { get; } = "01.07";
        public string TCFirmwareVersion { get; } = "02.03";
        public string SGFirmwareVersion { get; } = "03.01";
        /// <summary>Sample-rate code as reported at discovery byte 125: 0=4 ms, 1=2, 2=1, 3=0.5, 4=0.25, 5=10 ms.</summary>
        public int SampleRateCode { get; private set; }
        /// <summary>Gain code as reported at discovery byte 126: gain = 6 dB x code.</summary>
        public int GainCode { get; private set; }
        public bool Recording { get; private set; }
        public bool RealTimeMonitor { get; private set; }
        public bool PoweredOff { get; private set; }
        public int BeepCount { get; private set; }
        public int WifiResetCount { get; private set; }
        public int FileDataRequestCount { get; private set; }
        public bool IsConnected => _stream != null;

        /// <summary>The streamed signal: a 2 Hz sine per channel (1, 2, 3 mV peak, 120 degrees apart), in microvolts.</summary>
        public static int SignalInMicroVolts(long timeInMicroSeconds, int channel)
        {
            double seconds = (timeInMicroSeconds % 1000000000L) / 1e6;
            return (int)Math.Round(1000.0 * (channel + 1) * Math.Sin(2 * Math.PI * 2 * seconds + channel * 2 * Math.PI / 3));
        }

        public void Start()
        {
            _discoveryClient = new UdpClient(new IPEndPoint(Address, _options.DiscoveryPort));
            _wifiResetClient = new UdpClient(new IPEndPoint(Address, _options.WifiResetPort));
            _ = ReceiveDatagrams(_discoveryClient, r => OnDiscovery(r.Buffer, r.RemoteEndPoint), _cancel.Token);
            _ = ReceiveDatagrams(_wifiResetClient, r => OnWifiReset(r.Buffer), _cancel.Token);
            Log($"listening on {Address}:{_options.DiscoveryPort}, data folder {DataFolder}");
        }

        internal static async Task ReceiveDatagrams(UdpClient client, Action<UdpReceiveResult> handler, CancellationToken cancel)
        {
            try
            {
                while (!cancel.IsCancellationRequested)
                {
                    handler(await client.ReceiveAsync(cancel));
                }
            }
            catch (Exception) when (cancel.IsCancellationRequested)
            {
            }
        }

        #region UDP
        public void OnDiscovery(byte[] datagram, IPEndPoint pc)
        {
            if (PoweredOff || !Latin1.GetString(datagram).Contains("Atom box discovery"))
            {
                return;
            }

            byte[] reply = DiscoveryReply();
            _discoveryClient.Send(reply, reply.Length, pc);

            lock (_stateLock)
            {
                if (_stream != null || _connecting)
                {
                    return;
                }
                _connecting = true;
            }
            _ = ConnectAsync(pc.Address);
        }

        public void OnWifiReset(byte[] datagram)
        {
            if (PoweredOff || !Latin1.GetString(datagram).StartsWith("RESET WIFI", StringComparison.Ordinal))
            {
                return;
            }

            Disconnect();
            WifiResetCount++;
            Log("Wi-Fi module reset: TCP connection dropped");
        }

        /// <summary>Discovery reply, 133 Latin-1 bytes, at the offsets 004's AtomFieldsParser reads.</summary>
        private byte[] DiscoveryReply()
        {
            char[] reply = new string(' ', 133).ToCharArray();
            Put(reply, 0, "Atom A    v1.01 SERIAL:");
            Put(reply, 23, SerialNumber);
            Put(reply, 64, "BATTERY:");
            Put(reply, 72, BatteryMilliVolts.ToString("0000", CultureInfo.InvariantCulture));
            Put(reply, 77, BatteryMilliAmps.ToString("00000", CultureInfo.InvariantCulture));
            Put(reply, 83, ChargePercent.ToString("0000", CultureInfo.InvariantCulture));
            Put(reply, 88, "FIRMWARE:");
            Put(reply, 98, MCFirmwareVersion);
            Put(reply, 104, TCFirmwareVersion);
            Put(reply, 110, SGFirmwareVersion);
            Put(reply, 116, "SETTINGS:");
            reply[125] = (char)('0' + SampleRateCode);
            reply[126] = (char)('0' + GainCode);
            Put(reply, 127, "\0\0\0\0\0\0");
            return Latin1.GetBytes(reply);
        }

        private static void Put(char[] target, int offset, string text)
        {
            text.CopyTo(0, target, offset, text.Length);
        }
        #endregion

        #region TCP
        private async Task ConnectAsync(IPAddress pcAddress)
        {
            TcpClient client = null;
            try
            {
                // The PC takes a connection only from an IP it has discovered, so give it time to
                // handle the discovery reply first.
                await Task.Delay(300, _cancel.Token);
                client = new TcpClient(new IPEndPoint(Address, 0));
                await client.ConnectAsync(pcAddress, _options.PcTcpPort, _cancel.Token);
                lock (_stateLock)
                {
                    _tcpClient = client;
                    _stream = client.GetStream();
                    _connecting = false;
                }
                Log($"connected to {pcAddress}:{_options.PcTcpPort}");
                _ = ReceiveCommands(_stream);
                StartStreamingIfOn();
            }
            catch (Exception ex)
            {
                client?.Dispose();
                lock (_stateLock)
                {
                    _connecting = false;
                }
                if (!_cancel.IsCancellationRequested)
                {
                    Log("could not connect: " + ex.Message);
                }
            }
        }

        private void Disconnect()
        {
            lock (_stateLock)
            {
                _stream = null;
                _tcpClient?.Dispose();
                _tcpClient = null;
            }
        }

        private async Task ReceiveCommands(NetworkStream stream)
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[PacketSize];
            try
            {
                while (true)
                {
                    int length = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token);
                    if (length <= 0)
                    {
                        break;
                    }

                    pending.AddRange(buffer.Take(length));
                    string command;
                    while ((command = TakeCommand(pending)) != null)
                    {
                        Execute(command);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (_stream == stream)
            {
                Log("TCP connection closed");
                Disconnect();
            }
        }

        /// <summary>
        /// Takes one NUL-terminated "Atom v1.00 Cmd:..." command off the front of the received bytes;
        /// the sample rate / gain command "0100" + control byte + "0" has a fixed length, since its
        /// control byte may be any value.
        /// </summary>
        private static string TakeCommand(List<byte> pending)
        {
            string text = Latin1.GetString(pending.ToArray());
            int start = text.IndexOf(CommandHeader, StringComparison.Ordinal);
            if (start < 0)
            {
                pending.RemoveRange(0, Math.Max(0, pending.Count - CommandHeader.Length));
                return null;
            }

            int codeStart = start + CommandHeader.Length;
            int end;
            if (text.Length >= codeStart + 4 && text.Substring(codeStart, 4) == "0100")
            {
                if (text.Length < codeStart + 7)
                {
                    return null;
                }
                end = codeStart + 6;
            }
            else
            {
                end = text.IndexOf('\0', codeStart);
                if (end < 0)
                {
                    return null;
                }
            }

            pending.RemoveRange(0, end + 1);
            return text.Substring(codeStart, end - codeStart);
        }

        private void Execute(string command)
        {
            if (PoweredOff)
            {
                return;
            }

            Log("command " + command.TrimEnd());
            string argument = command.Length > 6 ? command.Substring(6).Trim() : "";
            if (command.StartsWith("002", StringComparison.Ordinal))
            {
                if (command.Length <= 5 || command.Substring(5).Trim().Length == 0)
                {
                    Send(DirectoryListPage(int.Parse(command.Substring(3, 2), CultureInfo.InvariantCulture)));
                }
                else
                {
                    Send(FileList(argument));
                }
                return;
            }

            if (command.StartsWith("0100", StringComparison.Ordinal) && command.Length >= 5)
            {
                int control = command[4];
                if ((control >> 4) != 0x0F)
                {
                    SampleRateCode = control >> 4;
                }
                if ((control & 0x0F) != 0x0F)
                {
                    GainCode = control & 0x0F;
                }
                return;
            }

            switch (command.Length >= 6 ? command.Substring(0, 6) : command)
            {
                case "001000":
                    FileDataRequestCount++;
                    Send(FileData(argument));
                    break;
                case "004000":
                    Send(Delete(argument, false, command));
                    break;
                case "005000":
                    Send(Delete(argument, true, command));
                    break;
                case "026000":
                    foreach (string directory in Directory.GetDirectories(DataFolder))
                    {
                        Directory.Delete(directory, true);
                    }
                    Send(Latin1.GetBytes(OkHeader + command));
                    break;
                case "025000":
                    PoweredOff = true;
                    Log("powered off");
                    Disconnect();
                    break;
                case "027000":
                    Recording = false;
                    break;
                case "028000":
                    Recording = true;
                    StartStreamingIfOn();
                    break;
                case "029000":
                    BeepCount++;
                    break;
                case "030000":
                    RealTimeMonitor = true;
                    StartStreamingIfOn();
                    break;
                case "031000":
                    RealTimeMonitor = false;
                    break;
                default:
                    Send(Latin1.GetBytes(ErrorHeader + "unknown command " + command));
                    break;
            }
        }

        private void Send(byte[] data)
        {
            try
            {
                lock (_sendLock)
                {
                    _stream?.Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
                Disconnect();
            }
        }
        #endregion

        #region Data folder
        private void FillDataFolder()
        {
            Directory.CreateDirectory(DataFolder);
            if (_options.DataFolder != null)
            {
                string source = Path.Combine(_options.DataFolder, SerialNumber);
                CopyFolder(Directory.Exists(source) ? source : _options.DataFolder, DataFolder);
                return;
            }

            for (int d = 0; d < _options.GeneratedDirectories; d++)
            {
                DateTime hour = _options.GeneratedStart.AddHours(d);
                string directory = Path.Combine(DataFolder, hour.ToString("yyMMddHH", CultureInfo.InvariantCulture));
                Directory.CreateDirectory(directory);
                for (int f = 0; f < _options.GeneratedFilesPerDirectory; f++)
                {
                    int minute = (f * 10) % 60;
                    string name = $"{SerialNumber.Substring(SerialNumber.Length - 3)}{f:000}{minute:00}";
                    string path = Path.Combine(directory, name + ".atm");
                    byte[] data = new byte[512 + 256 * ((d + f) % 4)];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = (byte)((i * 7 + d * 13 + f * 29 + _options.FirstSerial) % 251);
                    }
                    Latin1.GetBytes("Atom " + SerialNumber + " " + name).CopyTo(data, 0);
                    File.WriteAllBytes(path, data);
                    File.SetLastWriteTimeUtc(path, hour.AddMinutes(minute));
                }
            }
        }

        private static void CopyFolder(string source, string target)
        {
            foreach (string directory in Directory.GetDirectories(source))
            {
                string copy = Path.Combine(target, Path.GetFileName(directory));
                Directory.CreateDirectory(copy);
                foreach (string file in Directory.GetFiles(directory))
                {
                    string copyFile = Path.Combine(copy, Path.GetFileName(file));
                    File.Copy(file, copyFile);
                    File.SetLastWriteTimeUtc(copyFile, File.GetLastWriteTimeUtc(file));
                }
            }
        }

        private string[] DirectoryNames()
        {
            return Directory.GetDirectories(DataFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Null when the path leaves the data folder.</summary>
        private string PathInDataFolder(string relativePath)
        {
            string root = Path.GetFullPath(DataFolder) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(DataFolder, relativePath));
            return path.StartsWith(root, StringComparison.Ordinal) ? path : null;
        }

        /// <summary>
        /// Page of the directory list: OK header, 15-17 names in this page, 19-22 total, 24-29 serial,
        /// 8-byte yyMMddHH names from 32, at most 175 a page, zeros up to 1460 bytes.
        /// </summary>
        private byte[] DirectoryListPage(int page)
        {
            string[] names = DirectoryNames();
            string[] pageNames = names.Skip(page * DirectoriesPerPacket).Take(DirectoriesPerPacket).ToArray();
            byte[] reply = ListHeader(pageNames.Length, names.Length);
            for (int i = 0; i < pageNames.Length; i++)
            {
                PutName(reply, 32 + 8 * i, pageNames[i]);
            }
            return reply;
        }

        /// <summary>
        /// File list of one directory: header as for directories, then 17-byte entries from 32:
        /// 0-7 name, 8-12 month, day, year - 2000, hour, minute, 13-16 size (uint32, little-endian).
        /// </summary>
        private byte[] FileList(string directoryName)
        {
            string directory = PathInDataFolder(directoryName);
            if (directory == null || !Directory.Exists(directory))
            {
                return Latin1.GetBytes(ErrorHeader + "no directory " + directoryName);
            }

            bool nameIsTime = DateTime.TryParseExact(directoryName, "yyMMddHH", CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime directoryTime);
            string[] files = Directory.GetFiles(directory).OrderBy(n => n, StringComparer.Ordinal)
                .Take((PacketSize - 32) / FileEntrySize).ToArray();
            byte[] reply = ListHeader(files.Length, files.Length);
            for (int i = 0; i < files.Length; i++)
            {
                int offset = 32 + FileEntrySize * i;
                DateTime written = File.GetLastWriteTimeUtc(files[i]);
                DateTime time = nameIsTime ? directoryTime : written;
                PutName(reply, offset, Path.GetFileNameWithoutExtension(files[i]));
                reply[offset + 8] = (byte)time.Month;
                reply[offset + 9] = (byte)time.Day;
                reply[offset + 10] = (byte)(time.Year - 2000);
                reply[offset + 11] = (byte)time.Hour;
                reply[offset + 12] = (byte)written.Minute;
                BitConverter.GetBytes((uint)new FileInfo(files[i]).Length).CopyTo(reply, offset + 13);
            }
            return reply;
        }

        private byte[] ListHeader(int countInPacket, int total)
        {
            byte[] reply = new byte[PacketSize];
            Latin1.GetBytes(OkHeader + countInPacket.ToString("000", CultureInfo.InvariantCulture) + " " +
                total.ToString("0000", CultureInfo.InvariantCulture) + " " + SerialNumber + "  ").CopyTo(reply, 0);
            return reply;
        }

        private static void PutName(byte[] reply, int offset, string name)
        {
            byte[] bytes = Latin1.GetBytes(name);
            Array.Copy(bytes, 0, reply, offset, Math.Min(8, bytes.Length));
        }

        /// <summary>The raw file (it begins with "Atom"), or the file-system error.</summary>
        private byte[] FileData(string relativePath)
        {
            string path = PathInDataFolder(relativePath);
            if (path == null || !File.Exists(path))
            {
                return Latin1.GetBytes(FileErrorHeader + "no file " + relativePath);
            }
            return File.ReadAllBytes(path);
        }

        /// <summary>Deletes a file or a directory with its files; the reply echoes the command, 47 bytes at least.</summary>
        private byte[] Delete(string relativePath, bool isDirectory, string command)
        {
            string path = PathInDataFolder(relativePath);
            string reply;
            if (path != null && isDirectory && Directory.Exists(path))
            {
                Directory.Delete(path, true);
                reply = OkHeader + command;
            }
            else if (path != null && !isDirectory && File.Exists(path))
            {
                File.Delete(path);
                reply = OkHeader + command;
            }
            else
            {
                reply = ErrorHeader + "no " + relativePath;
            }
            return Latin1.GetBytes(reply.PadRight(47, '\0'));
        }
        #endregion

        #region Real-time monitor
        private void StartStreamingIfOn()
        {
            lock (_stateLock)
            {
                if (_streaming || !RealTimeMonitor || !Recording || _stream == null)
                {
                    return;
                }
                _streaming = true;
            }
            _ = Stream();
        }

        /// <summary>
        /// Streams 544-byte frames while monitoring and recording are on: 0-1 sample count, 2-3
        /// components, 4-7 sample period in microseconds, 8-15 first sample time in microseconds
        /// since 1970 UTC, then int32 samples in microvolts, all big-endian. A frame is sent once
        /// its last sample is due.
        /// </summary>
        private async Task Stream()
        {
            int components = _options.Components == 3 ? 3 : 1;
            int samplesPerFrame = (FrameSize - FrameHeaderSize) / (4 * components);
            long time = (DateTime.UtcNow - UnixEpoch).Ticks / 10;
            Log("real-time monitor streaming");
            try
            {
                while (RealTimeMonitor && Recording && _stream != null && !_cancel.IsCancellationRequested)
                {
                    int period = SamplePeriodsInMicroSeconds[Math.Min(SampleRateCode, SamplePeriodsInMicroSeconds.Length - 1)];
                    long due = time + (long)samplesPerFrame * period;
                    long wait = due - (DateTime.UtcNow - UnixEpoch).Ticks / 10;
                    if (wait > 0)
                    {
                        await Task.Delay(TimeSpan.FromTicks(wait * 10), _cancel.Token);
                    }
                    if (!RealTimeMonitor || !Recording)
                    {
                        break;
                    }

                    byte[] frame = new byte[FrameSize];
                    PutBigEndian(frame, 0, samplesPerFrame, 2);
                    PutBigEndian(frame, 2, components, 2);
                    PutBigEndian(frame, 4, period, 4);
                    PutBigEndian(frame, 8, time, 8);
                    for (int n = 0; n < samplesPerFrame; n++)
                    {
                        for (int c = 0; c < components; c++)
                        {
                            PutBigEndian(frame, FrameHeaderSize + 4 * (n * components + c), SignalInMicroVolts(time + (long)n * period, c), 4);
                        }
                    }
                    Send(frame);
                    time = due;
                }
            }
            catch (Exception)
            {
            }

            lock (_stateLock)
            {
                _streaming = false;
            }
            Log("real-time monitor stopped");
        }

        private static void PutBigEndian(byte[] target, int offset, long value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                target[offset + i] = (byte)value;
                value >>= 8;
            }
        }
        #endregion

        private void Log(string message)
        {
            _options.Log?.Invoke($"Atom {SerialNumber} ({Address}): {message}");
        }

        public void Dispose()
        {
            _cancel.Cancel();
            _discoveryClient?.Dispose();
            _wifiResetClient?.Dispose();
            Disconnect();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
