/*
 * Sends single delete commands to a connected Atom over its TCP socket and turns the outcome into
 * a CommandResult. Each delete method first filters by the caller's selection flags and the
 * connection state. It then records the pending command in shared instance state
 * (CommandCompletedTask, LastSingleTCPCommandSent, the response buffer and packet counters),
 * builds a NUL-terminated command string and sends it with SendTcpString. Next it waits for
 * CommandCompletedTask to complete or for a timeout, clears LastSingleTCPCommandSent and maps the
 * outcome to success, to the completed task's result, or to a send or timeout error. Because that
 * state is shared, two overlapping calls on one instance would overwrite each other's pending
 * values.
 */
#region .NET Using Statements

using System;
using System.Threading.Tasks;

#endregion .NET Using Statements

#region Project Using Statements

using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.MVVM;


#endregion Project Using Statements

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket : ObservableObject
    {
        #region Enums
        /// <summary>
        /// Command identifiers; the delete methods store DeleteFile or DeleteDirectory in
        /// LastSingleTCPCommandSent while a reply is awaited and set it back to None afterwards.
        /// </summary>
        public enum AtomCommand
        {
            None,
            DirectoriesList,
            FilesList,
            FileData,
            DeleteDirectory,
            DeleteFile,
            QuickFormat,
            PowerOff,
            StartRecording,
            StopRecording,
            Beep,
            CloseAndReopenTcpSocket,
            FlushTcpBuffer,
            RebootWifiModule,
            WifiOffAndOn,
            WifiOffPermanently,
            SetSampleRate,
            SetGain,
            SetAcquisitionParameters,
            StartRealTimeMonitor,
            StopRealTimeMonitor,
        }
        #endregion Enums
        /// <summary>
        /// Asks the device to delete one file. It returns success when selection skips the file,
        /// when FakeDelete is on, or when a completed reply arrives. Failures come back with
        /// IsCompleted false: IsCriticalFailure is true for a bad name or an inactive network card,
        /// and false for a lost socket, a failed send or a timeout.
        /// </summary>
        public async Task<CommandResult> DeleteFileOnceWithCommandResult(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            // Starts as the success result (completed, not critical, not canceled); every skip
            // path returns it unchanged, so skipped items count as done.
            CommandResult l_oCommandResult = new CommandResult(true, false, false);
            string l_sDisplayString = string.Empty;

            if (this.Atom == null || atomFile == null)
                return l_oCommandResult; // nothing to remove

            // Each flag present in selectionType turns on one selection check; for example,
            // Atoms|Files with an unselected file returns success without sending, while with only
            // Atoms set the file's own selection is ignored.
            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms
                && this.Atom.Selected == false)
                return l_oCommandResult;

            if ((selectionType & BaseAtomObject.SelectionType.Files) == BaseAtomObject.SelectionType.Files
                && atomFile.Selected == false)
                return l_oCommandResult;

            // Refreshes the Atom's IsConnected flag from the socket before deciding; a null socket
            // reads as not connected.
            this.Atom.IsConnected = this.ClientTCPSocket?.Connected ?? false;

            // Both connection failures return IsCompleted false with only a message set, leaving
            // ErrorType None, ErrorCode null and IsCriticalFailure false.
            if (this.ClientTCPSocket == null)
            {
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return l_oCommandResult;
            }
            else if (this.Atom.IsConnected == false)
            {
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return l_oCommandResult;
            }

            // In FakeDelete mode the file is passed to RemoveFromParent and success is returned
            // without any traffic to the device.
            if (AtomSocket.FakeDelete)
            {
                atomFile.RemoveFromParent();
                return l_oCommandResult;
            }

            // The pending-command state is replaced before sending. The wait below then starts
            // with a fresh uncompleted task, and the buffer, sizes and packet counters describe
            // this one-packet command with a 47-byte expected response.
            this.CommandCompletedTask = new TaskCompletionSource<CommandResult>();

            this.LastAtomFileSent = atomFile;

            this.LastSingleTCPCommandSent = AtomCommand.DeleteFile;

            this.CommandResponseBuffer = new byte[BufferSizes.TcpBufferSize];
            this.CommandResponseExpectedSize = 47u;
            this.CommandResponseReceivedSize = 0;

            this.PacketCommandIndex = 0;
            this.PacketResponseIndex = 0;
            this.TotalExpectedPackets = 1;

            string l_sCommandString;
            try
            {
                // A null AtomDirectory or a null name throws here and lands in the catch below,
                // which uses the directory-name error code for any such exception.
                string l_sDirectoryName = atomFile.AtomDirectory.DirectoryNameForCommand;
                if (l_sDirectoryName.Length <= 0)
                {
                    l_oCommandResult.IsCompleted = false;
                    l_oCommandResult.IsCriticalFailure = true;
                    l_oCommandResult.ErrorType = ErrorType.PCError;
                    l_oCommandResult.ErrorCode = CommandResult.InvalidAtomDirectoryName;
                    l_oCommandResult.ErrorMessage = "Invalid directory name";
                    this.LastSingleTCPCommandSent = AtomCommand.None;
                    CommandCompletedTask?.TrySetResult(l_oCommandResult);
                    return l_oCommandResult;
                }

                string l_sFilenameName = atomFile.FileNameForCommand;
                if (l_sFilenameName.Length <= 0)
                {
                    l_oCommandResult.IsCompleted = false;
                    l_oCommandResult.IsCriticalFailure = true;
                    l_oCommandResult.ErrorType = ErrorType.PCError;
                    l_oCommandResult.ErrorCode = CommandResult.InvalidAtomFileName;
                    l_oCommandResult.ErrorMessage = "Invalid file name";
                    this.LastSingleTCPCommandSent = AtomCommand.None;
                    CommandCompletedTask?.TrySetResult(l_oCommandResult);
                    return l_oCommandResult;
                }

                // The device path is the directory and file joined by a slash; for directory D1
                // and file F.DAT the command becomes "Atom v1.00 Cmd:004000     D1/F.DAT" followed
                // by a NUL terminator.
                l_sDirectoryName = $"{l_sDirectoryName}/{l_sFilenameName}";

                l_sCommandString = $"Atom v1.00 Cmd:004000     {l_sDirectoryName}\0";
            }
            catch (Exception)
            {
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.IsCriticalFailure = true;
                l_oCommandResult.ErrorType = ErrorType.PCError;
                l_oCommandResult.ErrorCode = CommandResult.InvalidAtomDirectoryName;
                l_oCommandResult.ErrorMessage = $"Invalid directory name. Could not convert Atom directory name {atomFile?.OriginalRootName} to a string";
                this.LastSingleTCPCommandSent = AtomCommand.None;
                CommandCompletedTask?.TrySetResult(l_oCommandResult);
                return l_oCommandResult;
            }

            // A successful send returns nothing yet: the method goes on to wait for the reply and
            // logs the send only when LogPacket is set.
            bool result = SendTcpString(l_sCommandString);
            if (result)
            {
                if (LogPacket == true)
                {
                    l_sDisplayString = $"TCP Delete File Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} Succeed";
                    LogManager.WriteAll(l_sDisplayString,
                        $"Command sent: {l_sCommandString}");
                }
            }
            else
            {
                // The send failed, so the pending command is cleared before returning.
                this.LastSingleTCPCommandSent = AtomCommand.None;
                // An active network interface makes the failure non-critical (TcpSendError);
                // otherwise it is treated as a removed network card and is critical. TrySetResult
                // also completes the pending task with the same result and has no effect if that
                // task is already completed.
                if (this.Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    l_sDisplayString = $"TCP Delete File Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} Failed";
                    l_oCommandResult.IsCompleted = false;
                    l_oCommandResult.IsCriticalFailure = false;
                    l_oCommandResult.ErrorType = ErrorType.PCError;
                    l_oCommandResult.ErrorCode = CommandResult.TcpSendError;
                    l_oCommandResult.ErrorMessage = l_sDisplayString;
                    CommandCompletedTask?.TrySetResult(l_oCommandResult);
                    
                    LogManager.WriteAll(l_sDisplayString,
                         $"Command sent: {l_sCommandString}",
                         LogMessageType.Warning);

                    return l_oCommandResult;
                }
                
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.IsCriticalFailure = true;
                l_oCommandResult.ErrorType = ErrorType.PCError;
                l_oCommandResult.ErrorCode = CommandResult.NetworkCardRemoved;
                l_oCommandResult.ErrorMessage = "Network card not active";
                CommandCompletedTask?.TrySetResult(l_oCommandResult);
                return l_oCommandResult;
            }

            // The wait grows with the expected packet count; with a 2000 ms base, 500 ms per
            // packet and TotalExpectedPackets of 1, it waits up to 2500 ms.
            int l_iResponseWaitTimeInMs = this.AtomNetworkSettings.TcpCommandResponseTimeoutInMs + (this.AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * this.TotalExpectedPackets);
            // WhenAny returns when either task finishes and does not throw on timeout, so
            // completion is checked explicitly below.
            await Task.WhenAny(this.CommandCompletedTask.Task, Task.Delay(l_iResponseWaitTimeInMs));

            // Cleared after the wait whether or not a reply came.
            this.LastSingleTCPCommandSent = AtomCommand.None;

            if (this.CommandCompletedTask.Task.IsCompleted)
            {
                // A reply with IsCompleted true returns this method's own success result; any
                // other reply, including IsCompleted null, is returned as is so its error details
                // reach the caller.
                if (this.CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    if (LogPacket == true)
                    {
                        l_sDisplayString = $"TCP Delete File Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} received a response successfully";
                        LogManager.WriteAll(l_sDisplayString,
                            $"Command sent: {l_sCommandString}");
                    }
                    return l_oCommandResult;
                }
                return this.CommandCompletedTask.Task.Result;
            }

            // On timeout the split matches a failed send: a non-critical TcpSendError with a
            // no-response message while the interface is active, otherwise a critical
            // NetworkCardRemoved.
            if (this.Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
            {
                l_sDisplayString = $"TCP Delete File Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} did not get a response";
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.IsCriticalFailure = false;
                l_oCommandResult.ErrorType = ErrorType.PCError;
                l_oCommandResult.ErrorCode = CommandResult.TcpSendError;
                l_oCommandResult.ErrorMessage = l_sDisplayString;

                LogManager.WriteAll(l_sDisplayString,
                     $"Command sent: {l_sCommandString}",
                     LogMessageType.Warning);

                return l_oCommandResult;
            }

            l_oCommandResult.IsCompleted = false;
            l_oCommandResult.IsCriticalFailure = true;
            l_oCommandResult.ErrorType = ErrorType.PCError;
            l_oCommandResult.ErrorCode = CommandResult.NetworkCardRemoved;
            l_oCommandResult.ErrorMessage = "Network card not active";
            return l_oCommandResult;
        }
        /// <summary>
        /// This will delete just the directory.
        /// </summary>
        /// <param name="atomDirectory"></param>
        /// <param name="selectionType"></param>
        /// <returns></returns>
        public async Task<CommandResult> DeleteDirectoryOnceWithCommandResult(AtomDirectory atomDirectory, BaseAtomObject.SelectionType selectionType)
        {
            // Follows the same skip, connection, FakeDelete, send, wait and result rules as the
            // file delete, using the Directories flag and adding a validity check.
            CommandResult l_oCommandResult = new CommandResult(true, false, false);
            string l_sDisplayString = string.Empty;

            if (this.Atom == null || atomDirectory == null)
                return l_oCommandResult; // nothing to remove

            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms 
                && this.Atom.Selected == false)
                return l_oCommandResult;

            if ((selectionType & BaseAtomObject.SelectionType.Directories) == BaseAtomObject.SelectionType.Directories 
                && atomDirectory.Selected == false)
                return l_oCommandResult;

            // Invalid directories are skipped as successes unless the caller includes the
            // InvalidDirectories flag; for example, Directories alone skips a directory whose
            // IsDirectoryValid is false, while Directories|InvalidDirectories still deletes it
            // when it is selected.
            if ((selectionType & BaseAtomObject.SelectionType.InvalidDirectories) != BaseAtomObject.SelectionType.InvalidDirectories 
                && atomDirectory.IsDirectoryValid == false)
                return new CommandResult(true,false);

            this.Atom.IsConnected = this.ClientTCPSocket?.Connected ?? false;

            if (this.ClientTCPSocket == null)
            {
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return l_oCommandResult;
            }
            else if (this.Atom.IsConnected == false)
            {
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return l_oCommandResult;
            }

            if (AtomSocket.FakeDelete)
            {
                atomDirectory.RemoveFromParent();
                return l_oCommandResult;
            }

            // Records the directory in LastAtomDirectorySent and resets the shared response state
            // as for a file delete.
            this.CommandCompletedTask = new TaskCompletionSource<CommandResult>();

            this.LastAtomDirectorySent = atomDirectory;

            this.LastSingleTCPCommandSent = AtomCommand.DeleteDirectory;

            this.CommandResponseBuffer = new byte[BufferSizes.TcpBufferSize];
            this.CommandResponseExpectedSize = 47u;
            this.CommandResponseReceivedSize = 0;

            this.PacketCommandIndex = 0;
            this.PacketResponseIndex = 0;
            this.TotalExpectedPackets = 1;

            string l_sCommandString;
            try
            {
                string l_sDirectoryName = atomDirectory.DirectoryNameForCommand;
                if (l_sDirectoryName.Length <= 0)
                {
                    l_oCommandResult.IsCompleted = false;
                    l_oCommandResult.IsCriticalFailure = true;
                    l_oCommandResult.ErrorType = ErrorType.PCError;
                    l_oCommandResult.ErrorCode = CommandResult.InvalidAtomDirectoryName;
                    l_oCommandResult.ErrorMessage = "Invalid directory name";
                    this.LastSingleTCPCommandSent = AtomCommand.None;
                    return l_oCommandResult;
                }

                // Only the directory name is sent, after the 005000 command code; directory D1
                // gives "Atom v1.00 Cmd:005000     D1" with a NUL terminator.
                l_sCommandString = $"Atom v1.00 Cmd:005000     {l_sDirectoryName}\0";
            }
            catch (Exception)
            {
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.IsCriticalFailure = true;
                l_oCommandResult.ErrorType = ErrorType.PCError;
                l_oCommandResult.ErrorCode = CommandResult.InvalidAtomDirectoryName;
                l_oCommandResult.ErrorMessage = "Invalid directory name";
                this.LastSingleTCPCommandSent = AtomCommand.None;
                return l_oCommandResult;
            }

            bool result = SendTcpString(l_sCommandString);
            if (result)
            {
                if (LogPacket == true)
                {
                    l_sDisplayString = $"TCP Delete Directory Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} Succeed";
                    LogManager.WriteAll(l_sDisplayString,
                        $"Command sent: {l_sCommandString}");
                }
            }
            else
            {
                this.LastSingleTCPCommandSent = AtomCommand.None;
                if (this.Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    l_sDisplayString = $"TCP Delete Directory Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} Failed";
                    l_oCommandResult.IsCompleted = false;
                    l_oCommandResult.IsCriticalFailure = false;
                    l_oCommandResult.ErrorType = ErrorType.PCError;
                    l_oCommandResult.ErrorCode = CommandResult.TcpSendError;
                    l_oCommandResult.ErrorMessage = l_sDisplayString;
                    CommandCompletedTask?.TrySetResult(l_oCommandResult);

                    LogManager.WriteAll(l_sDisplayString,
                         $"Command sent: {l_sCommandString}",
                         LogMessageType.Warning);

                    return l_oCommandResult;
                }

                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.IsCriticalFailure = true;
                l_oCommandResult.ErrorType = ErrorType.PCError;
                l_oCommandResult.ErrorCode = CommandResult.NetworkCardRemoved;
                l_oCommandResult.ErrorMessage = "Network card not active";
                CommandCompletedTask?.TrySetResult(l_oCommandResult);
                return l_oCommandResult;
            }

            // Timeout for the single expected packet, computed as for the file delete.
            int l_iResponseWaitTimeInMs = this.AtomNetworkSettings.TcpCommandResponseTimeoutInMs + (this.AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * this.TotalExpectedPackets);
            await Task.WhenAny(this.CommandCompletedTask.Task, Task.Delay(l_iResponseWaitTimeInMs));

            this.LastSingleTCPCommandSent = AtomCommand.None;

            // Same mapping as the file delete: a completed reply is success, any other completed
            // result is returned unchanged, and no result means a timeout.
            if (this.CommandCompletedTask.Task.IsCompleted)
            {
                if (this.CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    if (LogPacket == true)
                    {
                        l_sDisplayString = $"TCP Delete Directory Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} received a response successfully";
                        LogManager.WriteAll(l_sDisplayString,
                            $"Command sent: {l_sCommandString}");
                    }
                    return l_oCommandResult;
                }
                return this.CommandCompletedTask.Task.Result;
            }

            if (this.Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
            {
                l_sDisplayString = $"TCP Delete Directory Command sent to Atom {this.Atom?.SerialNumber} with IP {this.Atom?.IP} did not get a response";
                l_oCommandResult.IsCompleted = false;
                l_oCommandResult.IsCriticalFailure = false;
                l_oCommandResult.ErrorType = ErrorType.PCError;
                l_oCommandResult.ErrorCode = CommandResult.TcpSendError;
                l_oCommandResult.ErrorMessage = l_sDisplayString;

                LogManager.WriteAll(l_sDisplayString,
                     $"Command sent: {l_sCommandString}",
                     LogMessageType.Warning);

                return l_oCommandResult;
            }

            l_oCommandResult.IsCompleted = false;
            l_oCommandResult.IsCriticalFailure = true;
            l_oCommandResult.ErrorType = ErrorType.PCError;
            l_oCommandResult.ErrorCode = CommandResult.NetworkCardRemoved;
            l_oCommandResult.ErrorMessage = "Network card not active";
            return l_oCommandResult;
        }
    }
}
