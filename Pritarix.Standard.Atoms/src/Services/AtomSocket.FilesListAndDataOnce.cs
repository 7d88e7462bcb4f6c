using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket : ObservableObject
    {
        #region Control TCP Commands

        /// <summary>
        /// Get the Files List for a selected Atom Directory. This function is used for doing tasks that should only be done once and are not expected to be part of multiple commands.
        /// This function will block until all the file list is retrieved, or the command fails or it times out
        /// </summary>
        /// <param name="atomDirectory">The directory object with the directory name as an array of bytes.</param>
        /// <returns>Returns true if getting the FileList succeed or if the Atom or atomDirectory are null, null if the directory name or the network card are not valid or on a critical failure, or false if failed to get a response</returns>
        public async Task<bool?> GetFilesListOnce(AtomDirectory atomDirectory)
        {
            if (atomDirectory == null || Atom == null) return true;

            atomDirectory.RemoveAllFiles();
            Atom.IsConnected = ClientTCPSocket?.Connected ?? false;
            if (ClientTCPSocket == null) return false;
            if (!Atom.IsConnected) return false;

            //Prepare the command for sending a file list command
            CommandCompletedTask = new TaskCompletionSource<CommandResult>();
            LastSingleTCPCommandSent = AtomCommand.FilesList;
            LastAtomDirectorySent = atomDirectory;
            PacketCommandIndex = 0;
            PacketResponseIndex = 0;
            TotalExpectedPackets = 1;
            CommandResponseBuffer = new byte[BufferSizes.TcpBufferSize]; //MTU = 1460, change this if the network MTU either MTU size changes
            CommandResponseExpectedSize = BufferSizes.TcpBufferSize;
            CommandResponseReceivedSize = 0;

            //Send the file list command to the Atom
            string commandToSend;
            try
            {
                //Atom text commands are v1.00 Act:XXXX sssssssssssssssssss where v1.00 is the version of the command set and the version of the command string, 
                // Act identifies a group of grouped commands (Cmd), XXXX identifies the command, 6 spaces are a separator, sssssssssssssssssss is an ASCII text string with undetermined size, with commands that do not take a string it will be empty.
                if (atomDirectory.DirectoryNameForCommand.Length > 0)
                {
                    commandToSend = $"Atom v1.00 Cmd:002000     {atomDirectory.DirectoryNameForCommand}{'\0'}";
                }
                else
                {
                    LastSingleTCPCommandSent = AtomCommand.None;
                    return null;
                }
            }
            catch (Exception)
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                return null;
            }

            bool success = SendTcpString(commandToSend);
            if (!success)
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError, null, null));
                    LogManager.WriteAll("TCP File List Command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " Failed", "Command sent: " + commandToSend, messageType: LogMessageType.Error);
                    return false;
                }
                CommandCompletedTask?.TrySetResult(new CommandResult(false, true, false, ErrorType.PCError, null, null));
                return null;
            }

            //Wait the expected time for the response needed for the amount of data in bytes that we expect.
            int maxExpectedWaitTime = AtomNetworkSettings.TcpCommandResponseTimeoutInMs + (AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * TotalExpectedPackets);

            //Wait while this this command is being sent and we are waiting for our response or a timer to expire (has not sent a response after X amount of seconds)
            //https://stackoverflow.com/questions/22485700/wait-and-continue-execution-after-time-delay-or-event
            //http://msdn.microsoft.com/en-us/library/dd997364.aspx
            await Task.WhenAny(
                CommandCompletedTask.Task,
                Task.Delay(maxExpectedWaitTime));

            LastSingleTCPCommandSent = AtomCommand.None;
            if (CommandCompletedTask.Task.IsCompleted)
            {
                if (CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    return true;
                }
                if (CommandCompletedTask.Task.Result.IsCriticalFailure == true)
                {
                    return null;
                }
                return false;
            }
            else
            {
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    LogManager.WriteAll("TCP File List Command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " did not get a response", "Command sent: " + commandToSend, messageType: LogMessageType.Error);
                    return false;
                }
                return null;
            }
        }

        /// <summary>
        /// Get the Data for a given file in our local PC, the file will be downloaded to our PC and we will update its status to downloaded to our PC (regardless of success or failure when copying it to alternate directories).
        /// This function is used for doing tasks that should only be done once and are not expected to be part of multiple commands.
        /// This function will block until all the file is retrieved, or the command fails or it times out
        /// </summary>
        /// <param name="atomFile">The File that needs to be downloaded</param>
        /// <param name="selectionType">Only do this action for files that match this file type</param>
        /// <returns>Returns a CommandResult whose IsCompleted is true if getting the file data succeed or there was nothing to download, or false otherwise.</returns>
        public async Task<CommandResult> GetFileDataOnceWithCommandResult(AtomFile atomFile, Models.BaseAtomObject.SelectionType selectionType)
        {
            CommandResult returnValue = new CommandResult(true, false, false, ErrorType.PCError, null, null);
            if (Atom == null || atomFile == null)
            {
                return returnValue;
            }

            if ((selectionType & Models.BaseAtomObject.SelectionType.Atoms) == Models.BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false)
                {
                    return returnValue;
                }
            }

            if ((selectionType & Models.BaseAtomObject.SelectionType.Files) == Models.BaseAtomObject.SelectionType.Files)
            {
                if (atomFile.Selected == false)
                {
                    return returnValue;
                }
            }
            else if(atomFile.MarkFileForDownload == false)
            {
                return returnValue;
            }

            if (atomFile.FileAlreadyDownloaded)
            {
                return returnValue;
            }

            Atom.IsConnected = ClientTCPSocket?.Connected ?? false;
            if (ClientTCPSocket == null)
            {
                returnValue.IsCompleted = false;
                returnValue.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return returnValue;
            }
            if (!Atom.IsConnected)
            {
                returnValue.IsCompleted = false;
                returnValue.ErrorMessage = "Application Lost TCP Socket Connection with Atom";
                return returnValue;
            }

            LastAtomFileSent = atomFile;

            if (!atomFile.CanRetrieveFileData)
            {
                returnValue.IsCompleted = false;
                returnValue.IsCriticalFailure = true;
                returnValue.ErrorType = ErrorType.PCError;
                returnValue.ErrorCode = 5;
                returnValue.ErrorMessage = "Invalid Atom file";
                return returnValue;
            }

            try
            {
                byte[] data = new byte[1];
                var result = atomFile.WriteFile(data, 1);
                if (result == true)
                {
                    atomFile.DeleteFileInPC();
                }
                else
                {

                    int errorCode;
                    string error;
                    if (result == null)
                    {
                        errorCode = 2;
                        error = "Exception while creating Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " to Disk for Atom " + Atom?.SerialNumber;
                    }
                    else
                    {
                        errorCode = 1;
                        error = "Exception while writing Atom data file to Disk from Atom " + Atom?.SerialNumber + " Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " File " + LastAtomFileSent?.DisplayName;
                    }

                    LogManager.WriteAll(error, "", messageType: LogMessageType.Error);
                    CommandErrorDescription = error;
                    return new CommandResult(false, true, false, ErrorType.PCError, errorCode, error);
                }
            }
            catch (Exception exception)
            {
                var error = "Exception while writing Atom data file to Disk from Atom " + Atom?.SerialNumber + " Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " File " + LastAtomFileSent?.DisplayName + ": " + exception.Message;
                LogManager.WriteAll(error, exception.StackTrace, messageType: LogMessageType.Error);
                CommandErrorDescription = error;
                return new CommandResult(false, true, false, ErrorType.PCError, 1, error);
            }

            //Prepare the command for sending a file data command
            CommandCompletedTask = new TaskCompletionSource<CommandResult>();
            LastSingleTCPCommandSent = AtomCommand.FileData;
            if (CommandResponseBuffer == null || CommandResponseBuffer.Length < atomFile.FileSizeInBytes)
            {
                CommandResponseBuffer = new byte[atomFile.FileSizeInBytes];
            }

            CommandResponseExpectedSize = atomFile.FileSizeInBytes;
            CommandResponseReceivedSize = 0;

            atomFile.DownloadedSucceed = null;

            PacketCommandIndex = 0;
            PacketResponseIndex = 0;
            TotalExpectedPackets = (int)(CommandResponseExpectedSize / BufferSizes.TcpBufferSize);
            if (CommandResponseExpectedSize % BufferSizes.TcpBufferSize != 0)
                TotalExpectedPackets++;

            //Send the file data command to the Atom
            
            string commandToSend;
            try
            {
                //Atom text commands are v1.00 Act:XXXX sssssssssssssssssss where v1.00 is the version of the command set and the version of the command string, 
                // Act identifies a group of grouped commands (Cmd), XXXX identifies the command, 6 spaces are a separator, sssssssssssssssssss is an ASCII text string with undetermined size, with commands that do not take a string it will be empty.
                
                string dirName = atomFile.AtomDirectory.DirectoryNameForCommand;
                if (dirName.Length <= 0)
                {
                    returnValue.IsCompleted = false;
                    returnValue.IsCriticalFailure = true;
                    returnValue.ErrorType = ErrorType.PCError;
                    returnValue.ErrorCode = 3;
                    returnValue.ErrorMessage = string.Format("Invalid directory name. Could not convert Atom directory name {0} to a string", atomFile.AtomDirectory.OriginalName);
                    LastSingleTCPCommandSent = AtomCommand.None;
                    atomFile.DownloadedSucceed = false;
                    return returnValue;
                }
                
                string fileName = atomFile.FileNameForCommand;
                if (fileName.Length <= 0)
                {
                    returnValue.IsCompleted = false;
                    returnValue.IsCriticalFailure = true;
                    returnValue.ErrorType = ErrorType.PCError;
                    returnValue.ErrorCode = 4;
                    returnValue.ErrorMessage = "Invalid file name. Could not convert Atom file name " + fileName + " to a string";
                    LastSingleTCPCommandSent = AtomCommand.None;
                    atomFile.DownloadedSucceed = false;
                    return returnValue;
                }

                commandToSend = $"Atom v1.00 Cmd:001000     {dirName}/{fileName}{'\0'}";
            }
            catch (Exception)
            {
                returnValue.IsCompleted = false;
                returnValue.IsCriticalFailure = true;
                returnValue.ErrorType = ErrorType.PCError;
                returnValue.ErrorCode = 3;
                returnValue.ErrorMessage = string.Format("Invalid directory name. Could not convert Atom directory name {0} to a string", atomFile.OriginalRootName);
                LastSingleTCPCommandSent = AtomCommand.None;
                atomFile.DownloadedSucceed = false;
                return returnValue;
            }

            bool success = SendTcpString(commandToSend);
            if (success)
            {
                if (LogPacket)
                {
                    string log = "TCP File Data Command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " Succeed";
                    LogManager.WriteAll(log, "Command sent: " + commandToSend, messageType: LogMessageType.Verbose);
                }
            }
            else
            {
                LastSingleTCPCommandSent = AtomCommand.None;
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    string log = "TCP File Data Command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " Failed";
                    returnValue.IsCompleted = false;
                    returnValue.IsCriticalFailure = false;
                    returnValue.ErrorType = ErrorType.PCError;
                    returnValue.ErrorCode = 6;
                    returnValue.ErrorMessage = log;
                    CommandCompletedTask?.TrySetResult(returnValue);
                    LogManager.WriteAll(log, "Command sent: " + commandToSend, messageType: LogMessageType.Error);
                    return returnValue;
                }
                returnValue.IsCompleted = false;
                returnValue.IsCriticalFailure = true;
                returnValue.ErrorType = ErrorType.PCError;
                returnValue.ErrorCode = 7;
                returnValue.ErrorMessage = "Network card not active";
                CommandCompletedTask?.TrySetResult(returnValue);
                return returnValue;
            }

            //Wait the expected time for the response needed for the amount of data in bytes that we expect.
            int maxExpectedWaitTime = AtomNetworkSettings.TcpCommandResponseTimeoutInMs + (AtomNetworkSettings.TcpCommandResponseAdditionalTimeoutPerPacketInMs * TotalExpectedPackets);

            //Wait while this this command is being sent and we are waiting for our response or a timer to expire (has not sent a response after X amount of seconds)
            //https://stackoverflow.com/questions/22485700/wait-and-continue-execution-after-time-delay-or-event
            //http://msdn.microsoft.com/en-us/library/dd997364.aspx
            await Task.WhenAny(
                CommandCompletedTask.Task,
                Task.Delay(maxExpectedWaitTime));

            LastSingleTCPCommandSent = AtomCommand.None;
            if (CommandCompletedTask.Task.IsCompleted)
            {
                if (CommandCompletedTask.Task.Result.IsCompleted == true)
                {
                    if (LogPacket)
                    {
                        string log = "TCP File Data Command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " received a response successfully";
                        LogManager.WriteAll(log, "Command sent: " + commandToSend, messageType: LogMessageType.Verbose);
                    }

                    atomFile.DownloadedSucceed = true;
                    atomFile.CopyFileToAlternateDirectory();
                    return returnValue;
                }
                returnValue = CommandCompletedTask.Task.Result;
                return returnValue;
            }
            else
            {
                if (Atom?.AtomsGroup?.NetworkInterface?.IsActive == true)
                {
                    string log = "TCP File Data Command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " did not get a response";
                    returnValue.IsCompleted = false;
                    returnValue.IsCriticalFailure = false;
                    returnValue.ErrorType = ErrorType.PCError;
                    returnValue.ErrorCode = 6;
                    returnValue.ErrorMessage = log;
                    LogManager.WriteAll(log, "Command sent: " + commandToSend, messageType: LogMessageType.Error);
                    return returnValue;
                }
                returnValue.IsCompleted = false;
                returnValue.IsCriticalFailure = true;
                returnValue.ErrorType = ErrorType.PCError;
                returnValue.ErrorCode = 7;
                returnValue.ErrorMessage = "Network card not active";
                return returnValue;
            }
        }

        #endregion
    }
}
