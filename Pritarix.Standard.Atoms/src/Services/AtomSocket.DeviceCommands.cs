/*
 * Sends single commands to an Atom device and handles the replies: deleting a directory with
 * retries, packing sample-rate and gain codes into one control character, power-off, SD card
 * format, recording, real-time monitor and beep. The command methods hand a command string to
 * SendSimpleCommand or its variants. Incoming bytes go through one of three response handlers,
 * each of which calls GetResponseData. GetResponseData collects packets into CommandResponseBuffer
 * until CommandResponseExpectedSize is reached, tracking progress in PacketResponseIndex and
 * CommandResponseReceivedSize. A handler completes CommandCompletedTask only once GetResponseData
 * gives a definite result; a null IsCompleted means keep waiting.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Properties;
using Pritarix.Standard.Atoms.Services.RealTimeMonitor;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket : ObservableObject
    {
        /// <summary>
        /// Returns true when the delete completes, and also when the directory is skipped, because
        /// the skip paths return a completed result.
        /// </summary>
        public async Task<bool> DeleteDirectory(AtomDirectory atomDirectory, BaseAtomObject.SelectionType selectionType)
        {
            var result = await DeleteDirectoryWithCommandResult(atomDirectory, selectionType);

            return result.IsCompleted == true;
        }

        /// <summary>
        /// Checks the selection filters, then retries single delete attempts every 500 ms. It stops
        /// on success, on a critical failure or cancellation, or once the Atom no longer has a
        /// command scheduled.
        /// </summary>
        public async Task<CommandResult> DeleteDirectoryWithCommandResult(AtomDirectory atomDirectory, BaseAtomObject.SelectionType selectionType)
        {
            // Starts as "completed", so each early return below reports success without sending
            // anything to the Atom.
            CommandResult commandResult = new CommandResult(true, false);

            if (Atom == null || atomDirectory == null) { return commandResult; }

            // If the Atoms flag is in selectionType, only a selected Atom is acted on; otherwise
            // its selection is ignored.
            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false) { return commandResult; }
            }

            // The Directories flag applies the same check to the directory's own selection.
            if ((selectionType & BaseAtomObject.SelectionType.Directories) == BaseAtomObject.SelectionType.Directories)
            {
                if (atomDirectory.Selected == false) { return commandResult; }
            }

            // Invalid directories are skipped as completed unless the caller includes the
            // InvalidDirectories flag.
            if ((selectionType & BaseAtomObject.SelectionType.InvalidDirectories) != BaseAtomObject.SelectionType.InvalidDirectories && atomDirectory.IsDirectoryValid == false)
            {
                return new CommandResult(true, false);
            }

            // These progress flags are cleared after the loop on every path out of it, so a
            // retried delete keeps showing as in progress.
            atomDirectory.IsCommandInProgress = true;
            CommandStatusDescription = string.Format(Resources.DeletingDirectoryAndAll, atomDirectory?.DisplayName);
            CommandErrorDescription = "";

            while (true)
            {
                // Each attempt replaces commandResult, so the value returned is the last attempt's
                // result or the cancel result built below.
                commandResult = await DeleteDirectoryOnceWithCommandResult(atomDirectory, selectionType);

                if (commandResult.IsCompleted != false) { break; }
                // The error text of a failed attempt is shown while the loop keeps retrying.
                CommandErrorDescription = commandResult.ErrorMessage;
                if (commandResult.IsCriticalFailure != false || commandResult.IsCanceled == true) { break; }
                // Once the Atom no longer has a command scheduled, retrying stops and a new
                // not-completed result is returned in place of the last failure.
                if (Atom.IsCommandScheduled == false)
                {
                    commandResult = new CommandResult(false, false, true);
                    break;
                }

                // The pause stops the loop from re-sending the delete command in a tight cycle.
                await Task.Delay(500);
            }

            atomDirectory.IsCommandInProgress = false;
            CommandStatusDescription = "";
            return commandResult;
        }

        /// <summary>
        /// Maps a SampleRatesChoice to its device code by using the enum's integer value as an
        /// index. For example, index 0 gives 0x04, index 4 gives 0x00 and index 5 gives 0x05.
        /// </summary>
        public byte ConvertSampleRateToAtomCommandParameter(SampleRatesChoice sampleRate)
        {
            // 0xFF is a sentinel for an undefined rate; callers test for it and return false
            // rather than send a command.
            if (sampleRate == SampleRatesChoice.UNDEFINED) { return 0xFF; }
            byte[] rateCode = new byte[6] { 0x04, 0x03, 0x02, 0x01, 0x00, 0x05 };

            int index = (int)sampleRate;
            // Any value outside the six table entries throws; the setter methods catch this and
            // log it.
            if (index >= rateCode.Length || index < 0) { throw new Exception("Invalid sample rate index"); }

            return rateCode[index];
        }

        /// <summary>
        /// Builds the control byte with the rate code in the upper nibble and all ones in the lower
        /// nibble, then sends it as one character inside the command string.
        /// </summary>
        public async Task<bool> SetSampleRate(BaseAtomObject.SelectionType selectionType, SampleRatesChoice sampleRate)
        {
            Byte settings = 0; char controlCommandValueChar = '\0';

            try
            {
                settings = this.ConvertSampleRateToAtomCommandParameter(sampleRate);
                if (settings == 0xFF) { return false; }
                // Example: a code of 0x03 is shifted to 0x30, and OR-ing in 0x0F gives 0x3F.
                settings = (byte)(settings << 4);
                settings |= 0x0F;
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message);
                return false;
            }

            try { controlCommandValueChar = Convert.ToChar(settings); }
            catch (Exception e)
            {
                LogManager.WriteAll($"Could not convert Sample Rate to ASCII char. " + e.Message, e.StackTrace);
                return false;
            }

            // The control character sits between the fixed "Cmd:0100" prefix and the trailing "0"
            // and null terminator.
            return await SendSimpleCommand($"Atom v1.00 Cmd:0100{controlCommandValueChar}0\0", AtomCommand.SetSampleRate, Resources.SettingSampleRate, 0, selectionType);
        }

        /// <summary>
        /// The gain code equals the enum's index for values 0 to 6; any other value throws.
        /// </summary>
        public byte ConvertGainToAtomCommandParameter(GainsChoice gain)
        {
            byte[] gainCode = new byte[7] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };

            int index = (int)gain;
            if (index >= gainCode.Length || index < 0) { throw new Exception("Invalid Gain index"); }

            return gainCode[index];
        }

        /// <summary>
        /// Mirrors SetSampleRate with the nibbles swapped: the gain code goes in the lower nibble
        /// and the upper nibble is set to all ones.
        /// </summary>
        public async Task<bool> SetGain(BaseAtomObject.SelectionType selectionType, GainsChoice gain)
        {
            Byte settings = 0; string controlCommandString = null;

            try
            {
                settings = this.ConvertGainToAtomCommandParameter(gain);
                // Example: gain index 2 gives 0x02, and OR-ing in 0xF0 gives 0xF2.
                settings |= 0xF0;
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message);
                return false;
            }

            try
            {
                byte[] controlCommand = new byte[] { settings };
                // Unlike SetSampleRate, the byte is turned into a string with the BytesToString
                // extension instead of Convert.ToChar.
                controlCommandString = controlCommand.BytesToString();
            }
            catch (Exception e)
            {
                LogManager.WriteAll($"Could not convert Gain to ASCII char. " + e.Message, e.StackTrace);
                return false;
            }

            return await SendSimpleCommand($"Atom v1.00 Cmd:0100" + controlCommandString + "0\0", AtomCommand.SetGain, Resources.SettingGain, 0, selectionType);
        }

        /// <summary>
        /// Sets the gain and sample rate 
        /// </summary>
        public async Task<bool> SetAcquisitionParameters(BaseAtomObject.SelectionType selectionType, SampleRatesChoice sampleRate, GainsChoice gain)
        {
            // Combines both codes in one control byte, so a single command sets rate and gain
            // together.
            Char controlCommandValueChar;

            // First Set Sample Rate (upper nibble of control byte)
            int sampleRatesCommandSettingValue = 0;
            try
            {
                sampleRatesCommandSettingValue = ConvertSampleRateToAtomCommandParameter(sampleRate);
                // The undefined-rate sentinel stops the command here, before the gain is looked
                // up.
                if (sampleRatesCommandSettingValue == 0xFF) { return false; }
                sampleRatesCommandSettingValue = sampleRatesCommandSettingValue << 4;
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message);
                return false;
            }

            // Now Set Gain  (lower nibble of control byte)
            byte gainsCommandSettingValue = 0;
            try
            {
                gainsCommandSettingValue = ConvertGainToAtomCommandParameter(gain);
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message);
                return false;
            }

            // Now Compound Sample Rate & Gain
            int controlCommandValueInt = sampleRatesCommandSettingValue | gainsCommandSettingValue;

            // Example: rate code 0x01 shifted to 0x10, OR-ed with gain code 0x03, gives 0x13 as
            // the control character.
            try { controlCommandValueChar = Convert.ToChar(controlCommandValueInt); }
            catch (Exception e)
            {
                LogManager.WriteAll($"Could not convert Gain and Sample Rate to ASCII char. " + e.Message, e.StackTrace);
                return false;
            }

            return await SendSimpleCommand($"Atom v1.00 Cmd:0100{controlCommandValueChar}0\0", AtomCommand.SetAcquisitionParameters, Resources.SettingAcquisitionParameters, 14, selectionType);
        }

        public async Task<bool> PowerOff(BaseAtomObject.SelectionType selectionType)
        {
            // PowerOff sends only a single attempt and ignores its result. It then detaches the
            // Atom and closes its TCP socket, so the method returns true unless one of these steps
            // throws.
            await SendSimpleCommandOnceWithCommandResult("Atom v1.00 Cmd:025000\0", AtomCommand.PowerOff, Resources.PoweringOffAtom, 0, selectionType);
            Atom.RemoveFromParent(closeAtomTcpSocket: true);

            return true;
        }

        public async Task<bool> QuickFormat(BaseAtomObject.SelectionType selectionType)
        {
            // With FakeDelete set, only the local directory list is cleared and nothing is sent to
            // the Atom.
            if (FakeDelete)
            {
                Atom.RemoveAllDirectories();
                return true;
            }
            bool result = await SendSimpleCommand("Atom v1.00 Cmd:026000\0", AtomCommand.QuickFormat, "Formatting SD card", 14, selectionType);
            // After a successful format, the directory list is fetched again with
            // forceDirectoriesList set so the cleared card is reflected.
            if (result) { await GetDirectoriesList(forceDirectoriesList: true); }
            return result;
        }

        public async Task<bool> StopRecordingData(BaseAtomObject.SelectionType selectionType)
        {
            return await SendSimpleCommand("Atom v1.00 Cmd:027000\0", AtomCommand.StopRecording, Resources.StopRecording, 0, selectionType);
        }

        public async Task<bool> StartRecordingData(BaseAtomObject.SelectionType selectionType)
        {
            return await SendSimpleCommand("Atom v1.00 Cmd:028000\0", AtomCommand.StartRecording, Resources.StartRecording, 0, selectionType);
        }

        public async Task<bool> StartRealTimeMonitor(BaseAtomObject.SelectionType selectionType)
        {
            // When deactivating real time monitor, first Stop Recording+(Wait to be sure it has stopped) and then Send Stop Command
            bool result = await SendSimpleCommand("Atom v1.00 Cmd:030000\0", AtomCommand.StartRealTimeMonitor, "", 0, selectionType);
            // Recording is started only after the monitor command succeeds. Either failure returns
            // false.
            if (result)
            {
                result = await this.SendSimpleCommand("Atom v1.00 Cmd:028000\0", AtomCommand.StartRecording, Resources.StartRecording, 0, selectionType);
                // The enable flag and LastSingleTCPCommandSent are set only when both commands
                // succeed.
                if (result) { Atom.RealTimeMonitorEnable = true; LastSingleTCPCommandSent = AtomCommand.StartRealTimeMonitor; }
                return result;
            }

            return result;
        }

        public async Task<bool> StopRealTimeMonitor(BaseAtomObject.SelectionType selectionType)
        {
            // Stops in the reverse order of StartRealTimeMonitor: recording is stopped first, then
            // the monitor.
            bool result = await SendSimpleCommand("Atom v1.00 Cmd:027000\0", AtomCommand.StopRecording, Resources.StopRecording, 0, selectionType);
            if (result)
            {
                result = await SendSimpleCommand("Atom v1.00 Cmd:031000\0", AtomCommand.StopRealTimeMonitor, "", 0, selectionType);
                if (result)
                {
                    // After both stop commands succeed, the monitor state is reset and any
                    // buffered monitor data is discarded.
                    Atom.RealTimeMonitorEnable = false; LastSingleTCPCommandSent = AtomCommand.None;
                    AtomRealTimeMonitor?.EmptyDataBuffer();
                }
                return result;
            }

            return result;
        }

        public async Task<bool> Beep(BaseAtomObject.SelectionType selectionType)
        {
            return await SendSimpleCommand("Atom v1.00 Cmd:029000\0", AtomCommand.Beep, Resources.BeepAtom, 0, selectionType);
        }

        /// <summary>
        /// Interprets one received packet and returns a three-state result: IsCompleted true when
        /// the expected byte count has been gathered, null to keep waiting, and false on failure.
        /// It relies on PacketResponseIndex to tell the first packet of a reply from later ones.
        /// </summary>
        private CommandResult GetResponseData(byte[] buffer, int bytesReceived, string responseMagicHeader, string responseErrorHeader)
        {
            try
            {
                // A missing Atom or an inactive network interface gives a result with code 7 and
                // its second flag set, unlike the ClientTCPSocket case below.
                if (Atom == null || Atom?.AtomsGroup?.NetworkInterface?.IsActive != true)
                {
                    string issue = "Application is exiting or Network card removed. So application stop waiting for response to last command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP;
                    LogManager.WriteAll(issue, "Command sent: " + LastSingleTCPCommandSent.ToString(), LogMessageType.Verbose);
                    return new CommandResult(false, true, false, ErrorType.PCError, 7, issue);
                }

                if (ClientTCPSocket == null)
                {
                    string issue = "ClientTCPSocket is null or application is exiting. So application stop waiting for response to last command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP;
                    LogManager.WriteAll(issue, "Command sent: " + LastSingleTCPCommandSent.ToString(), LogMessageType.Verbose);
                    return new CommandResult(false, false, false, ErrorType.PCError, 8, issue);
                }

                int index = -1;
                // Did not receive any response bytes (Usual when requesting to turn off some functionality on Atom, when requesting to download a non-existent file...)
                if (CommandResponseReceivedSize < 0) { CommandResponseReceivedSize = 0; }
                // An empty packet is only logged as a warning and the caller keeps waiting.
                if (bytesReceived <= 0)
                {
                    string issue = "No response bytes received for last command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP;
                    LogManager.WriteAll(issue, "Command sent: " + LastSingleTCPCommandSent.ToString(), LogMessageType.Warning);
                    return new CommandResult(null, false);
                }

                string response = buffer.BytesToString(bytesReceived);

                // Only the first packet is searched for the OK header; later packets are
                // continuation data, so index stays -1 here.
                if (PacketResponseIndex == 0)
                {
                    if (response == null) { return new CommandResult(null, false); }
                    try
                    {
                        index = response.IndexOf(responseMagicHeader);
                    }
                    catch (ArgumentNullException e)
                    {
                        LogManager.WriteAll(e.Message, e.StackTrace);
                    }
                    catch (Exception e)
                    {
                        LogManager.WriteAll(e.Message, e.StackTrace);
                    }
                }

                // The error header is searched for in every packet, not only the first.
                int errorIndex = -1;
                try
                {
                    if (response != null) { errorIndex = response.IndexOf(responseErrorHeader); }
                }
                catch (ArgumentNullException)
                {
                    errorIndex = -1;
                }
                catch (Exception e)
                {
                    LogManager.WriteAll(e.Message, e.StackTrace);
                    errorIndex = -1;
                }

                // if Atom replied with a critical error (NACK + Atom_v1.01 ERR) to one of the commands we had sent...
                if (errorIndex >= 0)
                {
                    string issue = "Response for command " + (LastSingleTCPCommandSent).ToString() + ": '" + this.LastCommandStringSent + $"' from Atom {Atom?.SerialNumber} with IP {Atom?.IP} return a critical error";
                    LogManager.WriteAll(issue, response?.Left(100), LogMessageType.Error);
                    return new CommandResult(false, true, false, ErrorType.AtomError, null, issue);
                }

                // A first packet without the OK header is ignored. A later packet is copied from
                // its first byte.
                if (index < 0)
                {
                    if (PacketResponseIndex == 0)
                    {
                        LogManager.WriteAll("No response with Magic Header received for last command sent to Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP, "Command sent: " + LastSingleTCPCommandSent.ToString() + "  Response received: " + response?.Left(100), LogMessageType.Warning);
                        return new CommandResult(null, false);
                    }
                    else
                    {
                        index = 0;
                    }
                }

                // Counting packets here makes the next call treat its data as a continuation.
                PacketResponseIndex++;

                lock (_speedlock)
                {
                    // Example: a 100-byte first packet with the header at offset 10 adds 89. A
                    // later packet of 100 bytes, with index 0, adds 99.
                    int receivedBytes = bytesReceived - index - 1;
                    Atom.AverageBytesReceived += receivedBytes;
                    Atom.AtomsGroup.AverageBytesReceived += receivedBytes;
                    Atom.AtomsGroup.NetworkInterface.AverageBytesReceived += receivedBytes;
                    Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.AverageBytesReceived += receivedBytes;
                    Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.AverageBytesReceived += receivedBytes;
                }

                // Copies from the header onward, so the header bytes become the start of
                // CommandResponseBuffer. Copying stops once the expected size is reached, and
                // extra bytes are dropped.
                for (int h = index; h < bytesReceived; h++)
                {
                    if (CommandResponseReceivedSize < CommandResponseExpectedSize && CommandResponseReceivedSize <= CommandResponseBuffer.Length)
                    {
                        CommandResponseBuffer[CommandResponseReceivedSize++] = buffer[h];
                    }
                }

                // Example: expecting 100 bytes, a 40-byte first packet returns null. A 70-byte
                // second packet adds 60 more and completes the response.
                if (CommandResponseReceivedSize >= CommandResponseExpectedSize)
                {
                    CommandResponseReceivedSize = CommandResponseExpectedSize;

                    if (LogPacket == true)
                    {
                        LogManager.WriteAll($"Received full response. Expected {CommandResponseExpectedSize} bytes and received {CommandResponseReceivedSize} bytes for last command sent to Atom {Atom?.SerialNumber} with IP {Atom?.IP}", "Command sent: " + (this.LastSingleTCPCommandSent).ToString(), LogMessageType.Verbose);
                    }
                    return new CommandResult(true, false);
                }

                return new CommandResult(null, false);
            }
            catch (Exception e)
            {
                string message = "Exception when receiving response from Atom " + Atom?.SerialNumber + " with IP " + Atom?.IP + " on adapter " + Atom?.AtomsGroup?.NetworkInterface?.AdapterIP + " " + e.Message;
                LogManager.WriteAll(message, e.StackTrace);
            }

            // Reached only after an exception has been caught and logged; it reports a failed
            // result with a PC error type.
            return new CommandResult(false, false, false, ErrorType.PCError);
        }

        /// <summary>
        /// Used for commands whose reply needs no post-processing. The awaiting code is released
        /// only once GetResponseData gives a definite result.
        /// </summary>
        protected void DefaultCommandResponseHandler(byte[] buffer, int bytesReceived)
        {
            CommandResult commandResult = GetResponseData(buffer, bytesReceived, "Atom v1.01  OK:", "Atom v1.01 ERR");

            try
            {
                // A null IsCompleted means more packets are expected, so the task is left pending.
                if (commandResult.IsCompleted == null) { return; }

                // LastSingleTCPCommandSent is cleared before the task is completed, for both
                // success and failure.
                LastSingleTCPCommandSent = AtomCommand.None;
                if (commandResult.IsCompleted == true) CommandCompletedTask?.TrySetResult(new CommandResult(true, false));
                else CommandCompletedTask?.TrySetResult(commandResult);
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace);
                LastSingleTCPCommandSent = AtomCommand.None;
                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));
            }
        }

        /// <summary>
        /// Same flow as DefaultCommandResponseHandler, but a successful reply also updates the
        /// deleted file's local state.
        /// </summary>
        protected void DeleteFileCommandResponseHandler(byte[] buffer, int bytesReceived)
        {
            CommandResult commandResult = GetResponseData(buffer, bytesReceived, "Atom v1.01  OK:", "Atom v1.01 ERR");

            try
            {
                if (commandResult.IsCompleted == null) { return; }

                LastSingleTCPCommandSent = AtomCommand.None;
                if (commandResult.IsCompleted == true)
                {
                    // The file is marked done and removed from its parent before the task is
                    // completed, so awaiting code sees the updated tree.
                    LastAtomFileSent.FilesDataCommandCompleted = true;
                    LastAtomFileSent.RemoveFromParent();

                    CommandCompletedTask?.TrySetResult(new CommandResult(true, false));
                }
                else CommandCompletedTask?.TrySetResult(commandResult);
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace);
                LastSingleTCPCommandSent = AtomCommand.None;
                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));
            }
        }

        /// <summary>
        /// Same flow again for directories. A successful reply marks both the files-data and
        /// files-list steps as done before the directory is removed.
        /// </summary>
        protected void DeleteDirectoryCommandResponseHandler(byte[] buffer, int bytesReceived)
        {
            CommandResult commandResult = GetResponseData(buffer, bytesReceived, "Atom v1.01  OK:", "Atom v1.01 ERR");

            try
            {
                if (commandResult.IsCompleted == null) { return; }

                LastSingleTCPCommandSent = AtomCommand.None;
                if (commandResult.IsCompleted == true)
                {
                    // Both flags are set before the directory is detached and before the awaiting
                    // task is completed.
                    LastAtomDirectorySent.FilesDataCommandCompleted = true;
                    LastAtomDirectorySent.FilesListCommandCompleted = true;
                    LastAtomDirectorySent.RemoveFromParent();
                    CommandCompletedTask?.TrySetResult(new CommandResult(true, false));
                }
                else CommandCompletedTask?.TrySetResult(commandResult);
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace);
                LastSingleTCPCommandSent = AtomCommand.None;
                CommandCompletedTask?.TrySetResult(new CommandResult(false, false, false, ErrorType.PCError));
            }
        }
    }
}
