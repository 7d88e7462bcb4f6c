/*
 * Processes the replies an Atom unit sends to three TCP commands: directory listing, file listing
 * and data file download. Each handler first passes the incoming chunk to GetResponseData with the
 * expected OK and error headers. A completion state of false ends the command, and a state that is
 * neither false nor true means more bytes are awaited. A command is ended by clearing
 * LastSingleTCPCommandSent and then setting a CommandResult on CommandCompletedTask, which
 * releases whoever awaits that task. Directory listings can span several packets, tracked through
 * PacketCommandIndex and TotalExpectedPackets and collected in _tempDirectories; file listings
 * fill LastAtomDirectorySent, and downloads write LastAtomFileSent to disk.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Network;

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket : ObservableObject
    {
        /// <summary>
        /// Handles one directory-list reply packet. It checks the folder count and serial number,
        /// and on the first packet works out how many packets to expect. It then copies 8-byte
        /// directory records from offset 32 and either requests the next packet or completes the
        /// command.
        /// </summary>
        protected void DirectoriesListCommandResponseHandler(byte[] buffer, int bytesReceived)
        {
            // The parsing below reads CommandResponseBuffer, not the raw buffer argument, so it
            // depends on the response data GetResponseData has gathered.
            var result = GetResponseData(buffer, bytesReceived, "Atom v1.01  OK:", "Atom v1.01 ERR:");

            try
            {
                // A false state, such as a reply carrying the error header, ends the command with
                // GetResponseData's own result passed through unchanged.
                if (result.IsCompleted == false)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;
                    CommandCompletedTask?.TrySetResult(result);
                    return;
                }

                // Any state other than true means the reply is still partial. Returning here
                // leaves the command and task untouched so the next chunk can continue it.
                if (result.IsCompleted != true)
                    return;

                var folderNumberInPacket =
                    AtomFieldsParser.ParseNumberOfFoldersInPacketInDirectoryListPacket(
                        CommandResponseBuffer);

                if (LogPacket)
                {
                    var message =
                        "Folders List Response contains " + folderNumberInPacket +
                        " folders in packet for Atom " + Atom?.SerialNumber + " ";

                    LogManager.WriteAll(message, "", LogMessageType.Verbose);
                }

                // A count of zero completes with success and ErrorType.None, while a negative
                // count fails with PCError. Both cases log a warning and stop before any record is
                // read.
                if (folderNumberInPacket <= 0)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;

                    var message =
                        "Folders List Response contains invalid number of folders in packet for Atom " +
                        Atom?.SerialNumber + " ";

                    LogManager.WriteAll(message, "", LogMessageType.Warning);

                    CommandCompletedTask?.TrySetResult(new CommandResult(folderNumberInPacket == 0, false, false,
                        folderNumberInPacket == 0 ? ErrorType.None : ErrorType.PCError));

                    return;
                }

                var atomSerialNumber = AtomFieldsParser.ParseAtomSerialNumberInResponsePacket(CommandResponseBuffer);

                if (LogPacket)
                {
                    var message = "Folders List Response contains Atom Serial Number " + atomSerialNumber;

                    LogManager.WriteAll(message, "", LogMessageType.Verbose);
                }

                // An empty serial number is treated as a malformed reply and fails the command.
                if (atomSerialNumber.Length <= 0)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;

                    var message =
                        "Folders List Response does not contains Atom Serial Number " + Atom?.SerialNumber;

                    LogManager.WriteAll(message, "", LogMessageType.Warning);

                    CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                    return;
                }

                // A mismatch is only logged and parsing carries on. The check is skipped when the
                // Atom has no valid serial number yet.
                if (Atom.IsValidSerialNumber && atomSerialNumber != Atom.SerialNumber)
                {
                    var message = "Atom serial number " + atomSerialNumber +
                                  " in Folders List Response does not match Atom serial number " +
                                  Atom?.SerialNumber;

                    LogManager.WriteAll(message, "", LogMessageType.Warning);
                }

                // Only the first packet's total is used to compute TotalExpectedPackets. Later
                // packets reuse the value stored here.
                if (PacketCommandIndex == 0)
                {
                    var atomTotalFoldersCount =
                        AtomFieldsParser.ParseNumberOfAtomFoldersInDirectoryListPacket(CommandResponseBuffer);

                    if (LogPacket)
                    {
                        var message =
                            "Folders List Response indicates that Atom " + Atom?.SerialNumber + " has a total of " +
                            atomTotalFoldersCount + " folders ";

                        LogManager.WriteAll(message, "", LogMessageType.Verbose);
                    }

                    // An Atom reporting no folders at all completes successfully with nothing
                    // added.
                    if (atomTotalFoldersCount <= 0)
                    {
                        LastSingleTCPCommandSent = AtomCommand.None;

                        CommandCompletedTask?.TrySetResult(new CommandResult(true));

                        return;
                    }

                    // This is a ceiling division. If the per-packet limit were 10 and the total
                    // 25, then 25 / 10 = 2, and the remainder of 5 raises it to 3 packets.
                    TotalExpectedPackets = atomTotalFoldersCount / _maxDirectoriesPerPacket;

                    if (atomTotalFoldersCount % _maxDirectoriesPerPacket != 0)
                        TotalExpectedPackets++;

                    if (LogPacket)
                    {
                        var message = $"Folders List Response indicates that {TotalExpectedPackets} packets are expected";

                        LogManager.WriteAll(message, "", LogMessageType.Verbose);
                    }
                }

                // Records follow a 32-byte header, each 8 bytes long. Record j starts at 32 + 8 *
                // j, so the third record (j = 2) starts at byte 48.
                var startIndex = 32;
                var directorySize = 8;

                // The list is created only once and is not cleared here, so records from every
                // packet of the listing accumulate in it.
                _tempDirectories ??= new List<AtomDirectory>();

                for (var j = 0; j < folderNumberInPacket; j++)
                {
                    try
                    {
                        var directoryBytes = new byte[directorySize];
                        // If the buffer is too short for a record, the copy throws. Either catch
                        // then fails the whole command with PCError, leaving already-added
                        // directories in the list.
                        Array.Copy(CommandResponseBuffer, startIndex, directoryBytes, 0, directorySize);

                        startIndex += 8;

                        _tempDirectories.Add(new AtomDirectory(Atom, directoryBytes));
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        var logMessage = "ArgumentOutOfRangeException while getting folder names in response packet in Atom " + Atom?.SerialNumber + ": " + ex.Message;

                        LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);

                        LastSingleTCPCommandSent = AtomCommand.None;

                        CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                        return;
                    }
                    catch (Exception ex)
                    {
                        var logMessage = "Exception while getting folder names in response packet in Atom " + Atom?.SerialNumber + ": " + ex.Message;

                        LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);

                        LastSingleTCPCommandSent = AtomCommand.None;

                        CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                        return;
                    }
                }

                // The index counts packets already processed and also selects the packet number
                // requested next.
                PacketCommandIndex++;

                if (PacketCommandIndex < TotalExpectedPackets)
                {
                    // Resetting these counters makes the next reply be gathered from an empty
                    // buffer rather than appended to this one.
                    PacketResponseIndex = 0;
                    CommandResponseReceivedSize = 0;

                    // The two-digit format pads the index, so index 3 yields "Cmd:00203", followed
                    // by fixed padding and a NUL terminator. CommandCompletedTask is left pending,
                    // so the caller keeps waiting while further packets arrive.
                    var pktCommand = $"Atom v1.00 Cmd:002{PacketCommandIndex:00}      \0";

                    var sendSucceed = SendTcpString(pktCommand);

                    if (sendSucceed)
                    {
                        if (LogPacket)
                        {
                            var message =
                                $"Additional Directory Command Packet {PacketCommandIndex} sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Succeed";

                            LogManager.WriteAll(message, "Command sent: " + pktCommand);
                        }
                    }
                    else
                    {
                        // A failed send aborts the listing with PCError, since the remaining
                        // packets can no longer be requested.
                        LastSingleTCPCommandSent = AtomCommand.None;

                        CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                        var message =
                            $"Additional Directory Command packet {PacketCommandIndex} sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP} Failed";

                        LogManager.WriteAll(message, "Command sent: " + pktCommand, LogMessageType.Error);

                        return;
                    }
                }
                else
                {
                    // All expected packets have been processed, so the listing completes
                    // successfully.
                    LastSingleTCPCommandSent = AtomCommand.None;

                    CommandCompletedTask?.TrySetResult(new CommandResult(true));
                }
            }
            catch (Exception ex)
            {
                // Any unexpected failure in parsing or sending is logged and turned into a PCError
                // result, so the awaiting caller is always released.
                LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);

                LastSingleTCPCommandSent = AtomCommand.None;

                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));
            }
        }

        /// <summary>
        /// Handles a file-list reply for LastAtomDirectorySent in a single packet. It validates the
        /// serial number and file count, parses 17-byte file records from offset 32, and sorts them
        /// by timestamp. The sorted files are then added to the directory.
        /// </summary>
        protected void FilesListCommandResponseHandler(byte[] buffer, int bytesReceived)
        {
            var result = GetResponseData(buffer, bytesReceived, "Atom v1.01  OK:", "Atom v1.01 ERR:");

            try
            {
                if (result.IsCompleted == false)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;
                    CommandCompletedTask?.TrySetResult(result);
                    return;
                }

                if (result.IsCompleted != true)
                    return;

                var atomSerialNumber = AtomFieldsParser.ParseAtomSerialNumberInResponsePacket(CommandResponseBuffer);

                if (LogPacket)
                {
                    var message = "File List Response contains Atom Serial Number " + atomSerialNumber;

                    LogManager.WriteAll(message, "", LogMessageType.Verbose);
                }

                if (atomSerialNumber.Length <= 0)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;

                    var message =
                        "File List Response does not contains Atom Serial Number " + Atom?.SerialNumber;

                    LogManager.WriteAll(message, "", LogMessageType.Warning);

                    CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                    return;
                }

                if (Atom.IsValidSerialNumber && atomSerialNumber != Atom.SerialNumber)
                {
                    var message = "Atom Serial Number " + atomSerialNumber +
                                  " in File List Response does not match Atom serial number " +
                                  Atom?.SerialNumber;

                    LogManager.WriteAll(message, "", LogMessageType.Warning);
                }

                var filesInPacketCount = AtomFieldsParser.ParseNumberOfFilesInPacketInFileListPacket(CommandResponseBuffer);

                if (LogPacket)
                {
                    var message =
                        "File List Response contains " + filesInPacketCount +
                        " files in packet for Atom " + Atom?.SerialNumber + " ";

                    LogManager.WriteAll(message, "", LogMessageType.Verbose);
                }

                // A negative count fails with PCError. A count of zero below completes
                // successfully without touching the directory.
                if (filesInPacketCount < 0)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;

                    var message =
                        "File List Response contains invalid number of files in packet for Atom " +
                        Atom?.SerialNumber + " ";

                    LogManager.WriteAll(message, "", LogMessageType.Warning);

                    CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                    return;
                }

                if (filesInPacketCount == 0)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;

                    CommandCompletedTask?.TrySetResult(new CommandResult(true));

                    return;
                }
                
                // More than 60 entries marks the directory's content as not valid. Every record is
                // still parsed and added.
                if (filesInPacketCount > 60)
                {
                    LastAtomDirectorySent.IsDirectoryContentValid = false;
                }

                // Record j starts at 32 + 17 * j, so the third record (j = 2) starts at byte 66.
                var startIndex = 32;
                var fileSize = 17;
                var tempFilesList = new List<AtomFile>();

                for (var j = 0; j < filesInPacketCount; j++)
                {
                    try
                    {
                        var file = AtomFieldsParser.ParseFileInFilesListPacket(LastAtomDirectorySent, CommandResponseBuffer, startIndex);

                        startIndex += fileSize;
                        
                        // An unparseable record is skipped but flags the directory as not valid,
                        // and the remaining records are still read.
                        if (file is not null)
                            tempFilesList.Add(file);
                        else
                            LastAtomDirectorySent.IsDirectoryContentValid = false;
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        var logMessage = "Exception when parsing Files names in File List Packet response in Atom " + Atom?.SerialNumber + " Directory " + LastAtomDirectorySent?.DisplayName + ": " + ex.Message;

                        LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);

                        LastSingleTCPCommandSent = AtomCommand.None;

                        CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));

                        // Only ArgumentOutOfRangeException is caught at this level. Any other
                        // exception reaches the outer catch, which does not mark the directory as
                        // not valid.
                        LastAtomDirectorySent.IsDirectoryContentValid = false;

                        return;
                    }
                }

                try
                {
                    // Files are ordered by ascending DateTime before being added. A failure while
                    // sorting or adding is only logged, and the command still reports success
                    // below.
                    tempFilesList.Sort((x, y) => DateTime.Compare(x.DateTime, y.DateTime));
                    LastAtomDirectorySent.AddFiles(tempFilesList);
                }
                catch (Exception ex)
                {
                    var logMessage = "Exception while sorting files in Atom " + Atom?.SerialNumber + " Directory " + LastAtomDirectorySent?.DisplayName + ": " + ex.Message;

                    LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);
                }

                LastSingleTCPCommandSent = AtomCommand.None;

                CommandCompletedTask?.TrySetResult(new CommandResult(true));
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);

                LastSingleTCPCommandSent = AtomCommand.None;

                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));
            }
        }

        /// <summary>
        /// Handles data-file download chunks. Download progress is updated on every chunk,
        /// including partial ones. Once the reply is complete, the received bytes are written to
        /// disk through LastAtomFileSent.
        /// </summary>
        protected void DataFileResponseHandler(byte[] buffer, int bytesReceived)
        {
            // The success header here is just the "Atom" prefix, unlike the list commands, so its
            // check is looser than the specific error header's.
            var result = GetResponseData(buffer, bytesReceived, "Atom", "Atom A    v1.01 FS ERROR:");

            try
            {
                if (result.IsCompleted == false)
                {
                    LastSingleTCPCommandSent = AtomCommand.None;

                    CommandCompletedTask?.TrySetResult(result);

                    return;
                }

                // Progress is updated before the completion check, so partial chunks still report
                // how many bytes have arrived so far.
                LastAtomFileSent.TotalBytesDownloaded = CommandResponseReceivedSize;

                // Only files flagged as selected also update the selected-download byte count.
                if (LastAtomFileSent.Selected == true)
                    LastAtomFileSent.SelectedFilesDownloadedSizeInBytes = CommandResponseReceivedSize;

                if (result.IsCompleted != true)
                    return;

                // The write length is clamped to the buffer length. If 5000 bytes were counted but
                // the buffer holds 4096, only 4096 are written.
                var dataSize = (int)CommandResponseReceivedSize;

                if (dataSize > CommandResponseBuffer.Length)
                    dataSize = CommandResponseBuffer.Length;

                try
                {
                    var writeFilePassed = LastAtomFileSent.WriteFile(CommandResponseBuffer, dataSize);

                    if (writeFilePassed != true)
                    {
                        // WriteFile's result has three states. Null means the directory could not
                        // be created (error code 2), and false means the file write failed (error
                        // code 1).
                        var errCode = writeFilePassed == null ? 2 : 1;

                        var errMessage = writeFilePassed == null
                            ? "Exception while creating Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " to Disk for Atom " + Atom?.SerialNumber + " "
                            : "Exception while writing Atom data file to Disk from Atom " + Atom?.SerialNumber + " Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " File " + LastAtomFileSent?.DisplayName + " ";

                        LogManager.WriteAll(errMessage, "", LogMessageType.Error);

                        LastSingleTCPCommandSent = AtomCommand.None;

                        // The error text is kept on the socket as well as in the result, so it can
                        // still be read after the task completes.
                        CommandErrorDescription = errMessage;

                        CommandCompletedTask?.TrySetResult(new CommandResult(false, true, false, ErrorType.PCError, errCode, errMessage));
                    }
                    else
                    {
                        LastSingleTCPCommandSent = AtomCommand.None;

                        CommandCompletedTask?.TrySetResult(new CommandResult(true));
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown by WriteFile is reported the same way as a false result,
                    // with error code 1.
                    var errMessage = "Exception while writing Atom data file to Disk from Atom " + Atom?.SerialNumber + " Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " File " + LastAtomFileSent?.DisplayName + ": " + ex.Message;

                    LogManager.WriteAll(errMessage, ex.StackTrace, LogMessageType.Error);

                    LastSingleTCPCommandSent = AtomCommand.None;

                    CommandErrorDescription = errMessage;

                    CommandCompletedTask?.TrySetResult(new CommandResult(false, true, false, ErrorType.PCError, 1, errMessage));
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures before the write, such as updating progress on
                // LastAtomFileSent.
                var logMessage = "Exception while getting file data in Atom " + Atom?.SerialNumber + " Directory " + LastAtomFileSent?.AtomDirectory?.DisplayName + " File " + LastAtomFileSent?.DisplayName + ": " + ex.Message;

                LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);

                LastSingleTCPCommandSent = AtomCommand.None;

                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));
            }
        }

        /// <summary>
        /// LogPacket is static, so toggling it switches packet logging for every socket instance at
        /// once.
        /// </summary>
        private static void OnLogPacketEnableChanged(object sender, bool enable)
        {
            LogPacket = enable;
        }
        
        /// <summary>
        /// FakeDelete is static as well, so this setting applies to all sockets at once.
        /// </summary>
        private static void OnFakeDeleteEnableChanged(object sender, bool enable)
        {
            FakeDelete = enable;
        }

        /// <summary>
        /// Any exception raised while logging or releasing base resources is swallowed, so disposal
        /// of the socket never throws.
        /// </summary>
        protected override void FreeManagedResources()
        {
            try
            {
                LogManager.WriteAll("Freeing AtomSocket Managed Resources");

                base.FreeManagedResources();
            }
            catch (Exception) { }
        }
    }
}
