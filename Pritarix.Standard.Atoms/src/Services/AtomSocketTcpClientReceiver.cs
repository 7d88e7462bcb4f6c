/*
 * Runs the network side of an Atom connection. A UDP loop answers discovery packets and, after its
 * first successful reply, starts a TCP thread toward the sender. A blocking TCP receive loop
 * stores its socket in ClientTCPSocket and adds each packet's byte count to counters from the Atom
 * up to the PC. It then hands the packet to the real-time monitor or to a handler chosen by
 * LastSingleTCPCommandSent. SendTcpData sends a command string on a long-running task, then waits
 * until CommandCompletedTask completes or a timeout passes. The receive loop also completes that
 * task with a failure when it ends normally.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Network;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket
    {
        /// <summary>
        /// Binds a UDP client on localUdpPort and answers discovery packets until the receive
        /// reports abort or a send fails because the client is disposed or in an invalid state;
        /// being async void, it returns to the caller at its first await.
        /// </summary>
        internal async void CreateSimulatorDiscoveryReceiverThread(int localUdpPort, int remoteUdpPort)
        {
            UdpClient udpClient = null;
            string error = null;
            string errorStackTrace = "";
            bool abort = false;
            Udp udp = new Udp();

            // Retries binding every 3 seconds until a client is created; an abort reported by
            // CreateUdpClient ends the method before any client exists.
            while (udpClient == null)
            {
                udpClient = udp.CreateUdpClient(out abort, localUdpPort, null);
                if (abort)
                    return;

                if (udpClient == null)
                    await Task.Delay(3000);
            }

            // Replies are numbered from 1 and the count rises with each reply attempted, so the
            // third discovery packet answered gets "Packet 3"; tcpThreadCreated keeps this call
            // from starting more than one TCP thread.
            int packetNumber = 1;
            bool tcpThreadCreated = false;

            try
            {
                try
                {
                    while (true)
                    {
                        UdpReceiveCommandResult receiveResult = await udp.GetUdpPacket(udpClient);
                        if (receiveResult.Abort)
                            return;

                        // Packets whose text lacks the discovery phrase get no reply and do not
                        // advance the packet number.
                        if (!receiveResult.Command.Contains("Atom box discovery"))
                            continue;

                        string response = "Atom Simulator Discovered- Packet " + packetNumber++;
                        byte[] responseBytes = response.StringToBytes();
                        // The reply goes to the sender's address but on remoteUdpPort, not on the
                        // port the packet came from.
                        IPEndPoint remoteEndPoint = new IPEndPoint(receiveResult.ReceiveResult.RemoteEndPoint.Address, remoteUdpPort);

                        try
                        {
                            // Cleared on each attempt so the finally block logs only an error
                            // raised by this send.
                            error = null;
                            errorStackTrace = "";
                            await udpClient.SendAsync(responseBytes, responseBytes.Length, remoteEndPoint);

                            // Reached only after SendAsync succeeds, so a failed first reply
                            // leaves the TCP thread to a later discovery packet; the flag is set
                            // before the call so a second reply never starts another.
                            if (!tcpThreadCreated)
                            {
                                tcpThreadCreated = true;
                                CreateSimulatorTCPThread(remoteEndPoint.Address, AtomNetworkConstants.TCP_PC_PORT);
                            }
                        }
                        catch (ArgumentNullException ex)
                        {
                            // An argument or socket error is logged, and the loop keeps listening
                            // for the next discovery packet.
                            error = ex.Message;
                            errorStackTrace = ex.StackTrace;
                        }
                        catch (ObjectDisposedException ex)
                        {
                            error = ex.Message;
                            errorStackTrace = ex.StackTrace;
                            // A disposed or invalid client cannot send again, so the method
                            // returns; the finally block still logs the error and the outer
                            // finally disposes the client.
                            return;
                        }
                        catch (InvalidOperationException ex)
                        {
                            error = ex.Message;
                            errorStackTrace = ex.StackTrace;
                            return;
                        }
                        catch (SocketException ex)
                        {
                            error = ex.Message;
                            errorStackTrace = ex.StackTrace;
                        }
                        catch (Exception ex)
                        {
                            error = ex.Message;
                            errorStackTrace = ex.StackTrace;
                            udpClient.Dispose();
                        }
                        finally
                        {
                            // Runs on the return paths too, so errors that end the loop are logged
                            // before exit.
                            if (error != null)
                                LogManager.WriteAll(error, errorStackTrace, LogMessageType.Error);
                        }
                    }
                }
                catch (OperationCanceledException ex)
                {
                    error = "OperationCanceledException: " + ex.Message;
                    LogManager.WriteAll(error, ex.StackTrace, LogMessageType.Warning);
                    udpClient.Dispose();
                }
                catch (Exception ex)
                {
                    LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Warning);
                    udpClient.Dispose();
                }
            }
            finally
            {
                // Runs on every exit once a client exists, including the abort return from
                // GetUdpPacket.
                udpClient.Dispose();
            }
        }

        /// <summary>
        /// Reads from the TCP socket in a blocking loop until the socket disconnects, the network
        /// interface goes inactive, a read error occurs or an exception is thrown; on every one of
        /// these exits it closes the socket and signals _clientTCPReceiverTaskExitEvent.
        /// </summary>
        private async Task TcpClientPacketReceiver(Socket clientTcpSocket)
        {
            string logString;

            // Reset at start and set at exit so code waiting on the event can tell when this
            // receiver has finished.
            _clientTCPReceiverTaskExitEvent?.Reset();
            _receiverThread = System.Threading.Thread.CurrentThread;

            int bufferSize;

            logString = $"Started TCP receiver and waiting for TCP packets from Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}";
            LogManager.WriteAll(logString, "");
            Trace.WriteLine(logString); // Log message to debug output

            string error = "";
            string errorStackTrace = "";
            int dataReceived = 0;

            // The socket becomes the shared ClientTCPSocket that the send path and
            // CheckActiveSocketAndPacketResponse use.
            _tcpSocketClosed = false;
            ClientTCPSocket = clientTcpSocket;
            if (Atom != null)
                Atom.IsWifiReset = false;

            try
            {
                // Offset stays 0, so each read overwrites the buffer from its start and handlers
                // see only the current packet's bytes.
                byte[] receiveBuffer = new byte[BufferSizes.TcpBufferSize + 1];
                int offset = 0;

                do
                {
                    // Chosen on every pass, so turning the real-time monitor on or off changes the
                    // read size from the next read.
                    bufferSize = Atom.RealTimeMonitorEnable ? BufferSizes.TcpBufferSize_544 : BufferSizes.TcpBufferSize;

                    Atom.IsConnected = ClientTCPSocket?.Connected ?? false;
                    // dataLength is null when no socket is set; a null compares false with both 0
                    // and > 0, so it falls through to the disconnect checks.
                    int? dataLength = ClientTCPSocket?.Receive(receiveBuffer, offset, bufferSize, SocketFlags.None, out error, out errorStackTrace);
                    Atom.IsConnected = ClientTCPSocket?.Connected ?? false;

                    // Ends the loop as soon as the interface is missing or inactive, even if this
                    // read returned data.
                    if (Atom?.AtomsGroup?.NetworkInterface?.IsActive != true)
                        break;

                    if (dataLength > 0)
                    {
                        // Adds the same count at five levels; a 120-byte packet adds 120 to the
                        // Atom, its group, the interface, the interfaces group and the PC.
                        lock (_speedlock)
                        {
                            // Count incoming bytes
                            int bytesReceived = (int)dataLength;
                            Atom.RealTimeBytesReceived += bytesReceived;
                            Atom.AtomsGroup.RealTimeBytesReceived += bytesReceived;
                            Atom.AtomsGroup.NetworkInterface.RealTimeBytesReceived += bytesReceived;
                            Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.RealTimeBytesReceived += bytesReceived;
                            Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.RealTimeBytesReceived += bytesReceived;
                            // Count incoming bytes
                        }

                        if (LogPacket)
                        {
                            // The hex dump is capped at MaxHexStringPacketLength bytes however
                            // long the packet is.
                            string logStringBytes = receiveBuffer.BytesToHexString(0, Math.Min(BufferSizes.MaxHexStringPacketLength, (int)dataLength));

                            // dataReceived rises only when a packet is logged, so it numbers
                            // logged packets, not all packets.
                            logString = $"PC received TCP Packet {dataReceived++} with {dataLength} bytes from Atom {Atom?.SerialNumber} with IP {Atom?.IP}";
                            LogManager.WriteAll(logString, logStringBytes ?? "", LogMessageType.Information, LogMessageEncoding.BytesToHexString);
                        }

                        // Monitor mode takes every packet, whatever command was last sent.
                        if (Atom.RealTimeMonitorEnable)
                        {
                            // Created on first use and reused for later packets.
                            AtomRealTimeMonitor ??= new RealTimeMonitor.AtomRealTimeMonitor(this);
                            AtomRealTimeMonitor.RealTimeMonitorResponseHandlerWithNewFormat(receiveBuffer, (int)dataLength);
                        }
                        else
                        {
                            // Each packet goes to the handler for the last single command sent;
                            // QuickFormat uses the default handler, and StartRealTimeMonitor feeds
                            // the monitor the same way monitor mode does.
                            switch (LastSingleTCPCommandSent)
                            {
                                case AtomCommand.DirectoriesList:
                                    DirectoriesListCommandResponseHandler(receiveBuffer, (int)dataLength);
                                    break;
                                case AtomCommand.FilesList:
                                    FilesListCommandResponseHandler(receiveBuffer, (int)dataLength);
                                    break;
                                case AtomCommand.FileData:
                                    DataFileResponseHandler(receiveBuffer, (int)dataLength);
                                    break;
                                case AtomCommand.DeleteFile:
                                    DeleteFileCommandResponseHandler(receiveBuffer, (int)dataLength);
                                    break;
                                case AtomCommand.DeleteDirectory:
                                    DeleteDirectoryCommandResponseHandler(receiveBuffer, (int)dataLength);
                                    break;
                                case AtomCommand.QuickFormat:
                                    DefaultCommandResponseHandler(receiveBuffer, (int)dataLength);
                                    break;
                                case AtomCommand.StartRealTimeMonitor:
                                    AtomRealTimeMonitor ??= new RealTimeMonitor.AtomRealTimeMonitor(this);
                                    AtomRealTimeMonitor.RealTimeMonitorResponseHandlerWithNewFormat(receiveBuffer, (int)dataLength);
                                    break;
                                default:
                                    // Packets with no matching command are only logged as hex, not
                                    // parsed.
                                    string logStringBytes = receiveBuffer.BytesToHexString(0, Math.Min(BufferSizes.MaxHexStringPacketLength, (int)dataLength));

                                    logString = $"PC received unexpected TCP Packet {dataReceived++} with {dataLength} bytes from Atom {Atom?.SerialNumber} with IP {Atom?.IP}";
                                    LogManager.WriteAll(logString, logStringBytes ?? "", LogMessageType.Information, LogMessageEncoding.BytesToHexString);
                                    break;
                            }
                        }

                        // Skips the disconnect checks and goes back to the loop condition for the
                        // next read.
                        continue;
                    }

                    Atom.IsConnected = ClientTCPSocket?.Connected ?? false;
                    // A null error becomes "" so the log calls below get a string.
                    if ((error?.Length ?? 0) <= 0)
                    {
                        error = "";
                    }

                    if (!Atom.IsConnected)
                    {
                        // A disconnect after a WiFi module reset is expected, so it is logged as a
                        // warning and the flag is cleared; any other disconnect is logged as an
                        // error.
                        if (Atom.IsWifiReset)
                        {
                            logString = $"TCP Receiver was interrupted because Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} was disconnected due to a WiFi module reset command sent";
                            LogManager.WriteAll(logString, error, LogMessageType.Warning);
                            Atom.IsWifiReset = false; // Was since used
                        }
                        else
                        {
                            logString = $"TCP Receiver was interrupted because Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP} was not connected";
                            LogManager.WriteAll(logString, error, LogMessageType.Error);
                        }
                        break;
                    }

                    // A zero-byte read on a connected socket is treated as an idle timeout; when
                    // the receive timeout is under 500 ms, a 500 ms pause spaces out the polling.
                    // Any other length reaching here means Receive reported a failure, and the
                    // loop ends.
                    if (dataLength == 0)
                    {
                        if (Atom.AtomSocket.AtomNetworkSettings.TcpPacketReceiveTimeoutInMs < 500)
                            await Task.Delay(500);
                    }
                    else
                    {
                        logString = $"TCP Receiver was interrupted because it got a critical Socket error for Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}";
                        LogManager.WriteAll(logString, error, LogMessageType.Error);
                        break;
                    }
                } while ((ClientTCPSocket != null) && (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true));

                // Reached only when the loop ends without an exception; a command still waiting
                // gets a failed PCError result, and TrySetResult leaves a task that is already
                // completed unchanged.
                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError, null, null));
            }
            catch (SocketException ex)
            {
                error = $"SocketException error for Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}: {ex.Message}";
                LogManager.WriteAll(error, ex.StackTrace, LogMessageType.Error);
            }
            catch (Exception ex)
            {
                error = $"Exception in TCP receiver for Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}  {ex.Message}";
                LogManager.WriteAll(error, ex.StackTrace, LogMessageType.Error);
            }

            // Runs after both the normal end and the catch blocks, so the socket is closed on
            // every exit.
            CloseSocket("TcpClientPacketReceiver");

            logString = $"Exiting TCP receiver for Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}";
            LogManager.WriteAll(logString, "");
            if (Atom != null)
                Atom.IsWifiReset = false;
            // Signalled only after the socket is closed, so a waiter that wakes up does not find
            // the old socket still open.
            _clientTCPReceiverTaskExitEvent?.Set();
            _receiverThread = null;

            if (AtomRealTimeMonitor != null)
            {
                // Stops the monitor's upload when the receiver ends, since no more monitor packets
                // will arrive.
                AtomRealTimeMonitor.StopUploadToServer();
            }

            Trace.WriteLine(logString); // Log message to debug output
        }

        /// <summary>
        /// Waits for the response of the command just sent, as long as the TCP socket stays connected.
        /// </summary>
        private async Task<CommandResult> CheckActiveSocketAndPacketResponse(Atoms.Models.BaseAtomObject.SelectionType selectionType, uint commandResponseExpectedSize, AtomCommand atomCommand)
        {
            // The connection state is refreshed before waiting, so a dropped socket fails at once
            // instead of waiting out the timeout.
            Atom.IsConnected = ClientTCPSocket?.Connected ?? false;
            if (!Atom.IsConnected)
                return new CommandResult(false, false, false, ErrorType.PCError, CommandResult.InvalidTcpSocket, "Application Lost TCP Socket Connection with Atom");

            // An expected size of 0, the only value at or below 0 for a uint, means no reply is
            // awaited, as does a missing task; both return a default CommandResult at once.
            if (commandResponseExpectedSize <= 0 || CommandCompletedTask == null)
                return new CommandResult();

            // The wait grows with the packet count; with a 2000 ms base, 100 ms per packet and 5
            // expected packets it lasts 2700 ms.
            await Task.WhenAny(CommandCompletedTask.Task, Task.Delay(AtomNetworkSettings.TcpCommandResponseTimeoutInMs + AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * TotalExpectedPackets));
            // Checked after WhenAny because either task may have won; a completed task's Result is
            // returned without blocking.
            if (CommandCompletedTask.Task.IsCompleted)
                return CommandCompletedTask.Task.Result;

            // The timeout won, so the result names the command that got no reply.
            return new CommandResult(false, false, false, ErrorType.PCError, CommandResult.TcpSendError, $"Command '{atomCommand}' sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} did not get a response");
        }

        /// <summary>
        /// Sends commandToSend, then waits for the reply through
        /// CheckActiveSocketAndPacketResponse; any exception from sending or waiting becomes a
        /// failed PCError result instead of reaching the caller.
        /// </summary>
        private async Task<CommandResult> SendTcpData(Atoms.Models.BaseAtomObject.SelectionType selectionType, uint commandResponseExpectedSize, AtomCommand atomCommand, string commandToSend)
        {
            try
            {
                // The blocking send runs on a task created with the LongRunning option, so the
                // caller awaits it instead of blocking on the socket.
                var syncTask = Task.Factory.StartNew(delegate ()
                {
                    SendTcpString(commandToSend);
                }, TaskCreationOptions.LongRunning);

                await syncTask;

                return await CheckActiveSocketAndPacketResponse(selectionType, commandResponseExpectedSize, atomCommand);
            }
            catch (Exception ex)
            {
                var logstring1 =
                    $"Exception sending command '{atomCommand}' to Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}";
                // The stack trace is logged here, while the message goes into the returned result.
                LogManager.WriteAll(logstring1, ex.StackTrace);

                var logstring =
                    $"Exception sending command '{atomCommand}' to Atom {Atom?.SerialNumber} with IP {Atom?.IP} on Adapter IP {Atom?.AtomsGroup?.NetworkInterface?.AdapterIP}: {ex.Message}";
                return new CommandResult(null, null, true, ErrorType.PCError, null, logstring);
            }
        }

    }
}
