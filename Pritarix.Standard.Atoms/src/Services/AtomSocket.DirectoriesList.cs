using System;
using System.Net.Sockets;
using Pritarix.Standard;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Atoms.Properties;
using System.Threading;

namespace Pritarix.Standard.Atoms.Services
{
    /// <summary>
    /// Represents a socket (UDP and TCP) for an Atom
    /// </summary>
    public partial class AtomSocket : ObservableObject
    {
        /// <summary>
        /// Send a command to an Atom or a group of Atoms using both UDP and TCP protocols and get a CommandResult, in case of command response failure error info
        /// also returns in CommandResult.
        /// </summary>
        /// <param name="atomCommand">Atom Command</param>
        /// <param name="commandToSend">Command to send with no line terminator</param>
        /// <param name="commandResponseExpectedSize">Size in bytes of expected response</param>
        /// <returns>Success</returns>
        public async Task<CommandResult> SendSimpleCommandOnceWithCommandResult(string commandToSend, AtomCommand atomCommand, string commandStatusDescription, uint commandResponseExpectedSize, 
            BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.Atoms)
        {
            var cr = new CommandResult(true, false);

            if (Atom == null)
                return cr;

            if (selectionType.HasFlag(BaseAtomObject.SelectionType.Atoms) && Atom.Selected==false)
                return cr;

            Atom.IsConnected = ClientTCPSocket?.Connected ?? false;

            if (ClientTCPSocket == null)
            {
                cr.IsCompleted = false;
                cr.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return cr;
            }

            if (Atom.IsConnected == false) //Multicast UDP is over TCP Socket, if it ain't connected over TCP then can't send anything, simple
            {
                cr.IsCompleted = false;
                cr.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return cr;
            }

            CommandCompletedTask = new TaskCompletionSource<CommandResult>();
            CommandResponseBuffer = new byte[BufferSizes.TcpBufferSize];
            CommandResponseExpectedSize = commandResponseExpectedSize;
            LastSingleTCPCommandSent = atomCommand;
            CommandResponseReceivedSize = 0;
            PacketCommandIndex = PacketResponseIndex = 0;
            TotalExpectedPackets = 1;

            var sendResult = SendTcpString(commandToSend);

            if (sendResult) //Response will be sent to OnTCPResponseReceived, which in turn will set the appropriate CommandCompleted TaskCompletionSource
            {
                if (LogPacket)
                    LogManager.WriteAll($"Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Succeed", $"Command sent: {commandToSend}");
            }
            else
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    var errString = $"Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Failed";
                    cr.IsCompleted = false;
                    cr.IsCriticalFailure = false;//not really critical, the Atom may be alive and will be back soon
                    cr.ErrorType = ErrorType.PCError;
                    cr.ErrorCode = 6;
                    cr.ErrorMessage = errString;

                    CommandCompletedTask?.TrySetResult(cr);

                    LogManager.WriteAll(errString, $"Command sent:  {commandToSend}", LogMessageType.Error);
                    return cr;
                }
                else
                {
                    cr.IsCompleted = false;
                    cr.IsCriticalFailure = true;
                    cr.ErrorType = ErrorType.PCError;
                    cr.ErrorCode = 7;
                    cr.ErrorMessage = "Network card not active";

                    CommandCompletedTask?.TrySetResult(cr);

                    return cr;
                }
            }

            if (CommandResponseExpectedSize <= 0)
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                CommandCompletedTask?.TrySetResult(cr);
                return cr;
            }

            var responseTimeOut = AtomNetworkSettings.TcpCommandResponseTimeoutInMs + AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * TotalExpectedPackets;

            await Task.WhenAny(CommandCompletedTask.Task, Task.Delay(responseTimeOut));

            LastSingleTCPCommandSent = AtomCommand.None;

            if (CommandCompletedTask.Task.IsCompleted)
            {
                if (CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    if (LogPacket)
                        LogManager.WriteAll($"Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} received a response successfully", $"Command sent: {commandToSend}");
                    return cr;
                }
                else
                {
                    return CommandCompletedTask.Task.Result;
                }
            }

            if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
            {
                var errString = $"Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} did not get a response";
                cr.IsCompleted = false;
                cr.IsCriticalFailure = false;//not really critical, the Atom may be alive and will be back soon
                cr.ErrorType = ErrorType.PCError;
                cr.ErrorCode = 6;
                cr.ErrorMessage = errString;

                LogManager.WriteAll(errString, $"Command sent: {commandToSend}", LogMessageType.Error);

                return cr;
            }
            else
            {
                cr.IsCompleted = false;
                cr.IsCriticalFailure = true;
                cr.ErrorType = ErrorType.PCError;
                cr.ErrorCode = 7;
                cr.ErrorMessage = "Network card not active";
                return cr;
            }
        }
        /// <summary>
        /// Gets a list (see Atom.AtomDirectories) of all Directories for this Atom using the Directories List Command from TCP, retrying while the Atom reports no directories.
        /// </summary>
        /// <returns>Success</returns>
        public async Task<bool> GetDirectoriesList(bool forceDirectoriesList = false)
        {
            if (Atom == null) return true;

            if (forceDirectoriesList == false && Atom.DirectoriesListCommandCompleted == true) return true;

            if (Invoker.IsOnUIThread())
                LogManager.WriteAll("GetDirectoriesList is running on UI Thread");

            LogManager.WriteAll($"GetDirectoriesList for Atom {Atom?.SerialNumber} with IP {Atom?.IP} Started");

            Atom.DirectoriesListCommandCompleted = false;
            Atom.FilesListCommandCompleted = false;
            CommandStatusDescription = Resources.GettingDirectoriesInfo;
            var success = false;


            bool? localSuccess = false;
            int directoryListCommandCounter = 0;

            do
            {
                localSuccess = (await GetDirectoriesListOnce());

                if (localSuccess == false) //False means Atom responded to TCP command but said it has ZERO directories
                {
                    Atom.IsConnected = ClientTCPSocket?.Connected ?? false;

                    if (Atom.IsConnected)
                    {
                        directoryListCommandCounter++;
                        CommandStatusDescription = String.Format(Resources.GettingDirectoriesInfoRetry, directoryListCommandCounter, MaxDirectoryListCommandRetries);
                    }
                    else
                        UpdateCommandStatusDescriptionWhenNotConnected();

                    await Task.Delay(500);
                }

            } while (localSuccess == false && Atom.IsCommandScheduled && directoryListCommandCounter <= MaxDirectoryListCommandRetries);

            success = localSuccess.GetValueOrDefault();

            CommandStatusDescription = "";

            if (localSuccess == true && Atom.IsCommandScheduled)
            {
                Atom.DirectoriesListCommandCompleted = true;
                Atom.DirectoriesListError = false;
            }
            else
            {
                if (directoryListCommandCounter > MaxDirectoryListCommandRetries || localSuccess == null)
                {
                    Atom.DirectoriesListCommandCompleted = true;
                    Atom.DirectoriesListError = true;
                }
                else
                    Atom.DirectoriesListCommandCompleted = false;
            }

            //Lets sort directories by Start Date
            if (Atom.DirectoriesListCommandCompleted && success && _tempDirectories != null)
            {
                try
                {
                    _tempDirectories.Sort((x, y) => DateTime.Compare(x.StartDate, y.StartDate));

                    Atom.AddDirectories(_tempDirectories); 
                }
                catch (Exception e)
                {
                    var stringToLog = $"Exception while sorting directories in Atom {Atom?.SerialNumber} with IP {Atom?.IP}: {e.Message}" ;
                    LogManager.WriteAll(stringToLog, e.StackTrace, LogMessageType.Error);
                }
            }

            _tempDirectories?.Clear();

            if (Atom.DirectoriesListCommandCompleted == true && Atom?.AtomDirectories?.Count <= 0)
            {
                Atom.FilesListCommandCompleted = true; //If there are no directories, lets flag files list as completed!!
            }

            LogManager.WriteAll($"GetDirectoriesList for Atom {Atom?.SerialNumber} with IP {Atom?.IP} Finished. Found {Atom?.AtomDirectories?.Count} directories");

            return success;
        }

        /// <summary>
        /// Sends the Directories List Command once over TCP and waits for the response.
        /// </summary>
        /// <returns>Null if incomplete or Success</returns>
        protected async Task<bool?> GetDirectoriesListOnce()
        {
            if (Atom == null) return true;

            Atom.IsConnected = ClientTCPSocket?.Connected ?? false;

            if (ClientTCPSocket == null)
                return false;

            if (Atom.IsConnected == false) //Multicast UDP is over TCP Socket, if it ain't connected over TCP then can't send anything, simple
                return false;

            Atom.RemoveAllDirectories();

            if(_tempDirectories == null)
            {
                _tempDirectories = new List<AtomDirectory>();
            }
            else
            {
                _tempDirectories.Clear();
            }
            

            CommandCompletedTask = new TaskCompletionSource<CommandResult>();
            LastSingleTCPCommandSent = AtomCommand.DirectoriesList;
            PacketCommandIndex = 0;
            TotalExpectedPackets = 1;
            CommandResponseBuffer = new byte[BufferSizes.TcpBufferSize];
            CommandResponseExpectedSize = BufferSizes.TcpBufferSize;
            PacketResponseIndex = 0;
            CommandResponseReceivedSize = 0;

            var cmd = String.Format("Atom v1.00 Cmd:002{0:00}      \0", PacketCommandIndex);

            var sendResult = SendTcpString(cmd);

            if (sendResult) //Response will be sent to OnTCPResponseReceived, which in turn will set the appropriate CommandCompleted TaskCompletionSource
            {
                if (LogPacket)
                    LogManager.WriteAll($"TCP Directory List Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Succeed", $"Command sent: {cmd}");
            }
            else
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    CommandCompletedTask?.TrySetResult(new CommandResult
                    {
                        IsCompleted = false,
                        IsCriticalFailure = false, //not really critical, the Atom may be alive and will be back soon
                        ErrorType = ErrorType.PCError
                    });

                    var errString = $"TCP Directory List Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Failed";
                    LogManager.WriteAll(errString, $"Command sent: {cmd}", LogMessageType.Error);

                    return false;
                }
                else
                {
                    CommandCompletedTask?.TrySetResult(new CommandResult
                    {
                        IsCompleted = false,
                        IsCriticalFailure = true,
                        ErrorType = ErrorType.PCError
                    });
                    return null;
                }
            }

            var responseTimeOut = AtomNetworkSettings.TcpCommandResponseTimeoutInMs + AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * TotalExpectedPackets;

            var completedTask = await Task.WhenAny(CommandCompletedTask.Task, Task.Delay(responseTimeOut));

            LastSingleTCPCommandSent = AtomCommand.None;

            if (CommandCompletedTask.Task.IsCompleted)
            {
                if (CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    if (LogPacket)
                        LogManager.WriteAll($"TCP Directory List Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} received a response successfully", $"Command sent: {cmd}");

                    return true;
                }
                else if (CommandCompletedTask.Task.Result.IsCriticalFailure == true)
                {
                    return null;
                }
                else
                    return false;
            }

            if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
            {
                var errString = $"TCP Directory List Command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} did not get a response";
                LogManager.WriteAll(errString, $"Command sent: {cmd}", LogMessageType.Error);

                return false;
            }

            return null;
        }

#if false // repeats AtomSocket.FilesListAndDataOnce GetFilesListOnce, kept out of the build
        protected async Task<bool?> GetFilesListOnce(AtomDirectory atomDirectory)
        {
            if (Atom == null || atomDirectory == null) return null;

            Atom.IsConnected = ClientTCPSocket?.Connected ?? false;

            if (ClientTCPSocket == null)
                return false;

            if (Atom.IsConnected == false) //Multicast UDP is over TCP Socket, if it ain't connected over TCP then can't send anything, simple
                return false;

            string cmd = $"Atom v1.00 Cmd:011001D{atomDirectory.Index}\0";

            CommandCompletedTask = new TaskCompletionSource<CommandResult>();
            LastSingleTCPCommandSent = AtomCommand.FilesList;
            PacketCommandIndex = 0;
            TotalExpectedPackets = 1;

            CommandResponseBuffer = new byte[WiFiBufferSizeInBytes];
            CommandResponseExpectedSize = WiFiBufferSizeInBytes;
            PacketResponseIndex = 0;
            CommandResponseReceivedSize = 0;

            var sendResult = SendTcpString(cmd);
            if (sendResult == true) //Response will be sent to OnTCPResponseReceived, which in turn will set the appropriate CommandCompleted TaskCompletionSource
            {
                if (LogPacket)
                    LogManager.WriteAll($"TCP File List Command for directory {atomDirectory.Name} sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Succeed", $"Command sent: {cmd}");
            }
            else
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    CommandCompletedTask?.TrySetResult(new CommandResult
                    {
                        IsCompleted = false,
                        IsCriticalFailure = false, //not really critical, the Atom may be alive and will be back soon
                        ErrorType = ErrorType.PCError
                    });

                    var errString = $"TCP File List Command for directory {atomDirectory.Name} sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Failed";
                    LogManager.WriteAll(errString, $"Command sent: {cmd}", LogMessageType.Error);
                    return false;
                }
                else
                {
                    CommandCompletedTask?.TrySetResult(new CommandResult
                    {
                        IsCompleted = false,
                        IsCriticalFailure = true,
                        ErrorType = ErrorType.PCError
                    });
                    return null;
                }
            }

            var responseTimeOut = AtomNetworkSettings.TcpCommandResponseTimeoutInMs + AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * TotalExpectedPackets;

            await Task.WhenAny(CommandCompletedTask.Task, Task.Delay(responseTimeOut));

            LastSingleTCPCommandSent = AtomCommand.None;

            if (CommandCompletedTask.Task.IsCompleted)
            {
                if (CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    if (LogPacket)
                        LogManager.WriteAll($"TCP File List Command for Directory {atomDirectory.Name} sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} received a response successfully", $"Command sent: {cmd}");

                    return true;
                }
                else if (CommandCompletedTask.Task.Result.IsCriticalFailure == true)
                {
                    return null;
                }
                else
                    return false;
            }
            
            if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
            {
                var errString = $"TCP File List Command for directory {atomDirectory.Name} sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} did not get a response";
                LogManager.WriteAll(errString, $"Command sent: {cmd}", LogMessageType.Error);
                return false;
            }

            return null;
        }
#endif
    }
}
