/*
 * Manages one TCP connection to an Atom: it sends byte or string commands through a client socket,
 * starts and replaces a background receiver task for incoming packets, and shuts the socket down
 * under a lock. Command helpers wrap a single-send routine in a retry loop that keeps going while
 * the Atom has a command scheduled. The file listing first makes sure the directory list is
 * complete and then walks the directories one by one. The socket, the closed flag, the receiver
 * task and its exit event are shared state: a new receiver is started only after the previous one
 * has exited or been torn down. Status and error descriptions are published as observable
 * properties while commands run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Properties;
using Pritarix.Standard.Atoms.Services.RealTimeMonitor;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;
using SocketExtension = Pritarix.Standard.ExtensionsUtils.SocketExtension;

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket : ObservableObject
    {
        #region static field, properties
        /// <summary>
        /// Process-wide switches shared by every instance; the static constructor seeds the first
        /// two from the debug settings.
        /// </summary>
        public static bool LogPacket { get; set; } = false;
        public static bool FakeDelete { get; set; } = false;
        public static bool DeleteAllDirEnable { get; set; } = true;
        public static bool UseFileSelection = true;
        #endregion


        /// <summary>
        /// Static constructor to monitor EnableLog and FakeDelete enables
        /// </summary>
        static AtomSocket()
        {
            // Copies the current debug values first, so the class starts in sync before any change
            // event fires.
            FakeDelete = DebuggableObservableObject.FakeDelete;
            LogPacket = DebuggableObservableObject.LogPacket;
            // Subscribing here in the static constructor happens once per process, not once per
            // instance.
            DebuggableObservableObject.LogPacketEnableChanged += OnLogPacketEnableChanged;
            DebuggableObservableObject.FakeDeleteEnableChanged += OnFakeDeleteEnableChanged;
        }

        #region private fields
        /// <summary>
        /// Together with the per-packet limit below, this sets how many directory packets can be
        /// needed to fetch a full directory list.
        /// </summary>
        private readonly int _maxTotalDirectoryInAtom = 17500;
        private readonly int _maxDirectoriesPerPacket = 175;
        private Atom _atom;
        private Socket _clientTCPSocket;
        private NetworkInterface _networkInterface;
        private readonly int _maxPacketsToGetAllDirectories;
        private TaskCompletionSource<CommandResult> _commandCompletedTask;
        /// <summary>
        /// Starts at 1 and can only be changed from inside this class.
        /// </summary>
        private int _totalExpectedPackets = 1;
        private AtomCommand _lastSingleTCPCommandSent = 0;
        private string _lastCommandStringSent;
        private string _commandStatusDescription = "";
        private string _commandErrorDescription = "";
        /// <summary>
        /// Created already signaled, so waiting for a previous receiver returns at once when no
        /// receiver has run yet.
        /// </summary>
        private readonly ManualResetEvent _clientTCPReceiverTaskExitEvent;
        private Task _clientTCPReceiverTask;
        private List<AtomDirectory> _tempDirectories;
        private int _maxDirectoryListCommandRetries = 2;
        private int _maxDownloadDataCommandRetries = 2;
        private int _maxFileListCommandRetries = 2;
        /// <summary>
        /// Starts true, so calling CloseSocket before any connection only logs and returns.
        /// </summary>
        private bool _tcpSocketClosed;

        /// <summary>
        /// Serializes CloseSocket, so two closers cannot both shut down and close the same socket.
        /// </summary>
        private readonly object _socketClosingLock;
        public readonly object _speedlock;
        private readonly object _commandlock;
        private Thread _receiverThread;
        #endregion

        #region Constructor
        public AtomSocket(Atom atom)
        {
            _socketClosingLock = new object();
            _speedlock = new object();
            _commandlock = new object();
            // The socket is treated as closed until a connection sets it up.
            _tcpSocketClosed = true;
            _clientTCPReceiverTaskExitEvent = new ManualResetEvent(true);
            _atom = atom;

            // Ceiling division: 17500 / 175 = 100 with no remainder, so 100 packets; a total of
            // 17600 would give 100 plus one for the remainder, so 101.
            _maxPacketsToGetAllDirectories = (_maxTotalDirectoryInAtom / _maxDirectoriesPerPacket);
            if ((_maxTotalDirectoryInAtom % _maxDirectoriesPerPacket) > 0)
                _maxPacketsToGetAllDirectories++;

            // Null-conditional, so a null atom leaves the interface null instead of throwing.
            _networkInterface = _atom?.NetworkInterface;
        }

        #endregion

        #region Public Fields/Properties
        public NetworkInterface NetworkInterface
        {
            get => _networkInterface;
            set => _networkInterface = value;
        }

        /// <summary>
        /// Yields null when no network interface is set.
        /// </summary>
        public AtomNetworkSettings AtomNetworkSettings => NetworkInterface?.AtomNetworkSettings;

        public bool TcpSocketClosed
        {
            get => _tcpSocketClosed;
            set => _tcpSocketClosed = value;
        }

        public Socket ClientTCPSocket
        {
            get => _clientTCPSocket;
            set => _clientTCPSocket = value;
        }

        public Atom Atom
        {
            get { return _atom; }
            set { _atom = value; }
        }


        public TaskCompletionSource<CommandResult> CommandCompletedTask
        {
            get { return _commandCompletedTask; }
            set { _commandCompletedTask = value; }
        }

        public AtomCommand LastSingleTCPCommandSent
        {
            get => _lastSingleTCPCommandSent;
            set
            {
                // Setting the command back to 0 also clears the last command string before the new
                // value is stored.
                if (value == 0)
                    LastCommandStringSent = "";
                SetProperty(ref _lastSingleTCPCommandSent, value);
            }
        }

        public string LastCommandStringSent
        {
            get => _lastCommandStringSent;
            set => SetProperty(ref _lastCommandStringSent, value);
        }
        public int PacketCommandIndex { get; private set; }
        public int TotalExpectedPackets
        {
            get => _totalExpectedPackets;
            private set => _totalExpectedPackets = value;
        }
        public int PacketResponseIndex { get; private set; }
        public AtomDirectory LastAtomDirectorySent{ get; private set; }
        public AtomFile LastAtomFileSent { get; private set; }
        public uint CommandResponseReceivedSize { get; private set; }
        public uint CommandResponseExpectedSize { get; private set; }
        public byte[] CommandResponseBuffer { get; private set; }

        public string CommandStatusDescription
        {
            get => _commandStatusDescription;
            set => SetProperty(ref _commandStatusDescription, value);
        }

        public string CommandErrorDescription
        {
            get => _commandErrorDescription;
            set => SetProperty(ref _commandErrorDescription, value);
        }

        public Task ClientTCPReceiverTask
        {
            get => _clientTCPReceiverTask;
            set => _clientTCPReceiverTask = value;
        }

        public int MaxDirectoryListCommandRetries
        {
            get => _maxDirectoryListCommandRetries;
            private set => _maxDirectoryListCommandRetries = value;
        }
        public int MaxFileListCommandRetries
        {
            get => _maxFileListCommandRetries;
            private set => _maxFileListCommandRetries = value;
        }
        public int MaxDownloadDataCommandRetries
        {
            get => _maxDownloadDataCommandRetries;
            private set => _maxDownloadDataCommandRetries = value;
        }

        public AtomRealTimeMonitor AtomRealTimeMonitor
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// A family of errors can happen: ConnectionReset, SendTimeOut,Stopping_due_ping_timeout, ...
        /// We shouldn't lose connection if atom can be re-discovered.
        /// </summary>
        protected void UpdateCommandStatusDescriptionWhenNotConnected()
        {
            // Picks one of four messages from two facts: whether the Atom has connected before,
            // and whether atom discovery is on. A null Atom counts as never connected and as
            // discovery off, which gives WaitingForConnectionEnableDetectAtom.
            if (Atom?.HasConnectedBefore??false)
            {
                if (Atom == null || !(Atom.NetworkInterface?.DiscoverAtoms == true))
                    CommandStatusDescription = Resources.LostConnectionEnableDetectAtom;
                else
                    CommandStatusDescription = Resources.LostConnectionWaitingForConnection;
            }
            else
            {
                if (Atom == null || !(Atom.NetworkInterface?.DiscoverAtoms == true))
                    CommandStatusDescription = Resources.WaitingForConnectionEnableDetectAtom;
                else
                    CommandStatusDescription = Resources.WaitingForConnection;
            }
        }


        /// <summary>
        /// Declared async void, so callers cannot await it or observe when it ends. It connects to
        /// the given endpoint and then writes a fixed test line every two seconds.
        /// </summary>
        public async void CreateSimulatorTCPThread(IPAddress remoteIP, int remotePort = AtomNetworkConstants.TCP_PC_PORT)
        {
            using (TcpClient client = new TcpClient())
            {
                bool connected = true;
                String msgError;

                try
                {
                    // A failed connect is logged and ends the method, so the write loop never
                    // starts.
                    await client.ConnectAsync(remoteIP, remotePort);

                    msgError = $"Atom simulator connected to {remoteIP.ToString()} + {remotePort}";
                    LogManager.WriteAll(msgError);
                }

                catch (Exception e)
                {
                    msgError = $"ConnectAsync Exception when creating simulator connection: {e.Message}";
                    LogManager.WriteAll(msgError, e.StackTrace, LogMessageType.Error);
                    return;
                }

                using (NetworkStream stream = client.GetStream())
                {
                    // The writer is told to leave the stream open, so disposing the writer does
                    // not close the stream; the enclosing using blocks dispose the stream and the
                    // client.
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII, 1024, true))
                    {
                        // AutoFlush pushes each line onto the network at once instead of holding
                        // it in the 1024-byte buffer.
                        writer.AutoFlush = true;
                        string line = "TCP Test packet A";
                        do
                        {
                            try
                            {
                                await Task.Delay(2000);
                                await writer.WriteLineAsync(line);
                            }
                            catch (Exception e)
                            {
                                msgError = $"WriteLineAsync Exception for atom simulator: {e.Message}";
                                LogManager.WriteAll(msgError, e.StackTrace, LogMessageType.Error);
                                // The first write failure ends the loop, and the using blocks then
                                // dispose the writer, stream and client.
                                connected = false;
                            }
                        } while (connected);
                    }
                }
            }
        }

        /// <summary>
        /// A new receiver is started only after the previous one has exited or been torn down.
        /// </summary>
        public Task CreateTcpClientReceiver(Socket clientTcpSocket)
        {
            // When the wait fails, the socket is closed and the exit event is set again, so the
            // next waiter does not block on a receiver that is being abandoned.
            if (!WaitForClientTCPReceiverTaskToExitIfNeeded())
            {
                _receiverThread = null;
                CloseSocket("Aborting brutally TCP receiver");
                _clientTCPReceiverTaskExitEvent?.Set();
            }
            // StartNew with an async delegate returns a task of a task; Unwrap makes the stored
            // task stand for the receiver's own work, so it completes only when the receiver
            // completes.
            ClientTCPReceiverTask = Task.Factory.StartNew(socket => TcpClientPacketReceiver(socket as Socket), clientTcpSocket).Unwrap();
            return ClientTCPReceiverTask;
        }

        public bool SendTcpPacket(byte[] packetBuffer)
        {
            // With no Atom, nothing is sent and the call still reports success.
            if (Atom == null)
                return true;

            // The socket extension returns a nullable count. With no socket the result is null,
            // and the comparison with 0 is then false, so the call reports failure.
            var returnValue = ClientTCPSocket?.Send(packetBuffer, out string msgError, out string detailedMsg);
            // The connection state is refreshed after every send, whether or not the send worked.
            Atom.IsConnected = ClientTCPSocket?.Connected == true;
            return returnValue > 0;
        }

        public bool SendTcpString(string stringBuffer)
        {
            // The string is recorded before it is converted and sent, so it is kept even if the
            // send fails.
            LastCommandStringSent = stringBuffer;
            var buffer = stringBuffer.StringToBytes();
            return SendTcpPacket(buffer);
        }

        /// <summary>
        /// Marked obsolete with the error flag set, so any call to it fails to compile.
        /// </summary>
        [Obsolete("This method is obsolete. Use SendTcpPacket", true)]
        public async Task<bool> SendTcpPacketAsync(byte[] packetBuffer, bool waitForResponse, int timeoutInMs = -1)
        {
            if (timeoutInMs < 0)
                timeoutInMs = AtomNetworkSettings.TcpCommandResponseTimeoutInMs;

            if (timeoutInMs < 0)
                timeoutInMs = AtomNetworkConstants.TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS;

            var returnValue = ClientTCPSocket?.Send(packetBuffer, out string msgError, out string detailedMsg);
            Atom.IsConnected = ClientTCPSocket?.Connected == true;
            return returnValue > 0;
        }

        [Obsolete("This method is obsolete. Use SendTcpString", true)]
        public async Task<bool> SendTcpStringAsync(string stringBuffer, bool waitForResponse, int timeoutInMs = -1)
        {
            LastCommandStringSent = stringBuffer;
            if (timeoutInMs < 0)
                timeoutInMs = AtomNetworkSettings.TcpCommandResponseTimeoutInMs;

            if (timeoutInMs < 0)
                timeoutInMs = AtomNetworkConstants.TCP_COMMAND_RESPONSE_TIMEOUT_IN_MS;


            var buffer = stringBuffer.StringToBytes();
            return await SendTcpPacketAsync(buffer, waitForResponse, timeoutInMs);
        }

        public void CloseSocket(string functionName = "")
        {
            string msgError1 = "";
            string msgError2 = "";
            string msgError3 = "";
            string msgError4 = "";
            string msgError5 = "";
            string msgError6 = "";

            // Everything up to the end of this block runs under the closing lock. The log messages
            // are only built inside it and written after it is released, so logging never runs
            // while the lock is held.
            lock (_socketClosingLock)
            {
                // The Atom is marked disconnected even when the socket turns out to be closed
                // already.
                Atom.IsConnected = false;
                // A null socket or one already flagged closed only clears the reference and logs,
                // so repeated calls are harmless no-ops.
                if (ClientTCPSocket == null || _tcpSocketClosed)
                {
                    _tcpSocketClosed = true;
                    ClientTCPSocket = null;
                    LogManager.WriteAll($"{functionName}: Socket already closed, so not Shutting down client TCP socket on " +
                                        $"{Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} for Atom {Atom?.SerialNumber} " +
                                        $" with IP {Atom?.IP}");
                    return;
                }

                // The flag is set before shutdown starts, so a later caller takes the early-return
                // path even if shutdown or close throws.
                _tcpSocketClosed = true;

                // Shutdown and Close sit in separate try blocks, so a failed shutdown still lets
                // the socket be closed.
                try
                {
                    msgError1 = functionName + $": Shutting down client TCP socket on " +
                                $"{Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} for Atom {Atom?.SerialNumber} " +
                                $"with IP {Atom?.IP}";
                    ClientTCPSocket?.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e)
                {
                    msgError2 = $"{functionName}: Exception when shutting down client TCP socket on " +
                                $"{Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} for Atom {Atom?.SerialNumber} " +
                                $"with IP {Atom?.IP} {e.Message}";
                    msgError4 = e.StackTrace;
                }

                try
                {
                    msgError3 = functionName + $": Closing client TCP socket on " +
                                $"{Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} for Atom {Atom?.SerialNumber} " +
                                $" with IP {Atom?.IP}"; ;
                    ClientTCPSocket?.Close();
                }
                catch (Exception e)
                {
                    msgError5 = $"{functionName}: Exception when closing client TCP socket on " +
                                $"{Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} for Atom {Atom?.SerialNumber} " +
                                $"with IP {Atom?.IP} {e.Message}";
                    msgError6 = e.StackTrace;
                }

                // The reference is cleared whether or not either step threw.
                ClientTCPSocket = null;
            }

            // Both progress messages are always logged; the error entries follow only when the
            // matching exception text was captured.
            LogManager.WriteAll(msgError1);
            if (msgError2 != "")
                LogManager.WriteAll(msgError2, msgError4, LogMessageType.Error);

            LogManager.WriteAll(msgError3);
            if (msgError5 != "")
                LogManager.WriteAll(msgError5, msgError6, LogMessageType.Error);
        }

        /// <summary>
        /// Check that the task was running,
        /// then wait for its thread to exit (or timeaout)
        /// if (not exited) and
        /// the thread still hasn't exited then
        /// kill it brutally
        /// </summary>
        public bool WaitForClientTCPReceiverTaskToExitIfNeeded()
        {
            string msgError;
            try
            {
                // TaskStatus values above WaitingForChildrenToComplete are RanToCompletion,
                // Canceled and Faulted, so this branch means the old task has already ended. A
                // null task makes the comparison false and falls through to the event wait, which
                // returns at once while the event is still signaled.
                if (ClientTCPReceiverTask?.Status > TaskStatus.WaitingForChildrenToComplete)
                {
                    msgError = "No existing client TCP Receiver Task is running or waiting for children task to finish"
                    + " or waiting to run for Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " on Adapter IP " + Atom?.AtomsGroup?.NetworkInterface?.AdapterIP;
                    LogManager.WriteAll(msgError);
                    return true;
                }

                // Waits up to 10000 ms for the receiver to signal the exit event.
                if (_clientTCPReceiverTaskExitEvent?.WaitOne(10000) == true)
                {
                    msgError = "Finished waiting for existing client TCP receiver task to exit for Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " on Adapter IP " + Atom?.AtomsGroup?.NetworkInterface?.AdapterIP;
                    LogManager.WriteAll(msgError);
                    return true;
                }

                msgError = "Waiting timeout. Client TCP receiver task did not exit so killing task brutally for Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " on Adapter IP " + Atom?.AtomsGroup?.NetworkInterface?.AdapterIP;
                LogManager.WriteAll(msgError, "", LogMessageType.Error);
                // On timeout, the thread reference is dropped, the socket is closed so the
                // receiver's socket calls can end, and the event is set so later waits do not
                // block.
                _receiverThread = null;
                CloseSocket("WaitForClientTCPReceiverTaskToExitIfNeeded");
                _clientTCPReceiverTaskExitEvent?.Set();
                return false;
            }
            catch (Exception e)
            {
                msgError = "Exception when waiting for existing client TCP receiver task to exit : " + e.Message;
                LogManager.WriteAll(msgError, e.StackTrace, LogMessageType.Error);
            }
            // The exception path tears down the same way as a timeout and also returns false.
            _receiverThread = null;
            CloseSocket("Aborting brutally TcpClientPacketReceiver");
            _clientTCPReceiverTaskExitEvent?.Set();
            return false;
        }

        public async Task<bool> SendSimpleCommand(string commandToSend, AtomCommand atomCommand, string commandStatusDescription,
            uint commandResponseExpectedSize = 0, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var result = await SendSimpleCommandWithCommandResult(commandToSend, atomCommand, commandStatusDescription, commandResponseExpectedSize, selectionType);
            // Only a result with IsCompleted exactly true counts as success.
            return result.IsCompleted == true;
        }

        public async Task<CommandResult> SendSimpleCommandWithCommandResult(string commandToSend, AtomCommand atomCommand, string commandStatusDescription,
            uint commandResponseExpectedSize = 0, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            CommandResult returnCommandResult = new CommandResult(true, false, false, ErrorType.None, null, null);
            if (Atom == null)
                return returnCommandResult;

            // Bitwise test of the Atoms flag. When it is present and this Atom is not selected,
            // the command is skipped and the initial result is returned without sending.
            bool isAtomSelection = (selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms;

            if (isAtomSelection && Atom.Selected == false)
                return returnCommandResult;

            CommandStatusDescription = commandStatusDescription;
            CommandErrorDescription = "";

            // Each pass sends the command once. A failure that is neither critical nor canceled is
            // retried every 500 ms for as long as the Atom still has a command scheduled; any
            // other outcome leaves the loop.
            while (true)
            {
                returnCommandResult = await SendSimpleCommandOnceWithCommandResult(commandToSend, atomCommand, commandStatusDescription, commandResponseExpectedSize, selectionType);
                if (returnCommandResult.IsCompleted == false)
                    CommandErrorDescription = returnCommandResult.ErrorMessage;
                if (returnCommandResult.IsCompleted == false && returnCommandResult.IsCriticalFailure == false && returnCommandResult.IsCanceled == false)
                {
                    if (Atom.IsCommandScheduled)
                    {
                        await Task.Delay(500);
                        continue;
                    }

                    // Once scheduling has stopped, a plain failure is replaced by a freshly built
                    // result instead of the attempt's own.
                    returnCommandResult = new CommandResult(false, false, true, ErrorType.None, null, null);
                }
                break;
            }
            // The status is cleared on every path that leaves the loop; the early returns above
            // leave it untouched.
            CommandStatusDescription = "";
            return returnCommandResult;
        }

        public async Task<bool> GetFilesList(bool forceFileList = false, TimePeriodCollection timePeriodCollection = null)
        {
            // Returns at once when there is no Atom, or when the list is already complete and not
            // forced.
            if (Atom == null || ((!forceFileList) && Atom.FilesListCommandCompleted == true))
                return true;

            // The list is marked incomplete first and stays that way if a directory is skipped or
            // a fetch fails.
            Atom.FilesListCommandCompleted = false;
            bool commandCompleted = true;
            if (Atom.DirectoriesListCommandCompleted == false)
            {
                // The directory list is fetched first, because the loop below walks those
                // directories; if that fetch fails, the method stops with false.
                if (await GetDirectoriesList(true) == false)
                    return false;
            }

            bool result = true;
            // Only a forced, unfiltered run clears the known files before listing them again.
            if (timePeriodCollection == null && forceFileList == true)
                Atom.RemoveAllFiles();

            int dirCount = 0;
            foreach (var dir in Atom.AtomDirectories.GetList())
            {
                if (dir != null)
                {
                    if (LogPacket)
                    {
                        LogManager.WriteAll($"Getting files for Directory {dir.Index + 1} of {Atom.AtomDirectories.Count}");
                    }
                    // A directory whose time range misses every requested period is skipped, but
                    // the run is then not marked complete. Example: with three directories and a
                    // filter that hits only the second, the first and third are skipped, the
                    // result stays true, and FilesListCommandCompleted ends false.
                    if (timePeriodCollection != null && timePeriodCollection.HasIntersectionPeriods(dir.TimeRange) == false)
                    {
                        commandCompleted = false;
                        // Skipping goes on only while a command is scheduled; otherwise the walk
                        // stops and reports false.
                        if (Atom.IsCommandScheduled)
                            continue;

                        result = false;
                        break;
                    }
                    // dirCount is incremented after it is read, so the first directory shows as 0
                    // of the total, while the packet log above shows Index + 1.
                    CommandStatusDescription = string.Format(Resources.GettingFileListForDir, dirCount++, Atom.AtomDirectories.Count);
                    // Calls the per-directory overload, and the &= keeps any earlier failure.
                    result &= await GetFilesList(dir, forceFileList);
                    // The walk also stops when scheduling has ended, even after a successful
                    // fetch, so a run that ends early is never marked complete.
                    if (result == false || Atom.IsCommandScheduled == false)
                    {
                        commandCompleted = false;
                        result = false;
                        break;
                    }
                }
            }
            CommandStatusDescription = "";
            // The flag is true only if every directory was fetched without a skip or a break.
            Atom.FilesListCommandCompleted = commandCompleted;
            return result;
        }
    }
}
