/*
 * Sends high level commands to Atoms. Each operation is wrapped in a delegate whose first
 * parameter is the Atom, and a common routine runs it: it checks scheduling and selection, sets
 * busy flags on the Atom, AtomsGroup, NetworkInterface, NetworkInterfacesGroup and PC chain,
 * tracks network speed, logs the outcome and clears state. Command handles one Atom.
 * AtomsListCommand runs Command on many Atoms at once; it owns the PC-level schedule and speed
 * timer and calls Command as a non-parent, so those steps are not repeated per Atom. The public
 * DirectoriesList, FilesList and download methods only build the delegate and choose an entry
 * point by target type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Models.Diagnostics;
using Itenso.TimePeriod;
using static Pritarix.Standard.Atoms.Models.BaseAtomObject;

namespace Pritarix.Standard.Atoms.Services
{
    public static partial class AtomsCommand
    {
        /// <summary>
        /// Static, so a single timer slot is shared by every command running in the process at the
        /// same time.
        /// </summary>
        private static System.Threading.Timer _networkSpeedTimer;

        #region Properties

        /// <summary>
        /// Process-wide busy flag. Command sets it whenever the Atom is selected but clears it only
        /// for parent commands. AtomsListCommand sets it before its checks and clears it on each
        /// return after that point.
        /// </summary>
        public static bool IsBusy
        {
            get => _isBusy;
            set => _isBusy = value;
        }

        #endregion

        /// <summary>
        /// Core method to call any high level command to a selected Atom
        /// </summary>
        /// <param name="atom">The Atom to send command to</param>
        /// <param name="atomCommand">The command to send</param>
        /// <param name="IsParentCommand">Used to verify if the command will also affects all the parent elements, mainly used to update scheduling, network speed and busy status all the way upstream</param>
        /// <param name="args">argument(s) to send with the command, arg(s) will appened to the indicated command delegate method in the order they are declared</param>
        public static async Task<bool> Command(Atom atom, Delegate atomCommand, bool IsParentCommand, SelectionType selectionType, params object[] args)
        {
            try
            {
                // Stays null when the Atom is not selected; the final return never reads it in
                // that case because of short-circuit evaluation.
                Task<bool> atomResult = null;

                //Atom is null
                if (atom == null) return false;

                //Parent command is already scheduled
                if (IsParentCommand && atom.IsCommandScheduled) return false;

                //Atom is already in progress (i.e. the atomSocket channel is busy)
                if (atom.IsCommandInProgress) return false;

                //Check if atoms is selected
                var Selected = (selectionType.HasFlag(SelectionType.Atoms))
                    ? atom.Selected != false
                    : true;

                //Get required objects
                var pc = atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup?.PC;

                // An unselected Atom skips the whole send, yet still falls through to the
                // unscheduling and cleanup below, and Command returns true for it.
                if (Selected)
                {

                    //Flag as busy
                    atom.IsCommandCanceled = false;
                    // Busy flags go up the whole ownership chain. At the end Command clears only
                    // the Atom's own flag; AtomsListCommand clears the upstream flags after its
                    // batch.
                    atom.IsCommandInProgress = true;
                    atom.AtomsGroup.IsCommandInProgress = true;
                    atom.AtomsGroup.NetworkInterface.IsCommandInProgress = true;
                    atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.IsCommandInProgress = true;
                    atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.IsCommandInProgress = true;
                    // Set for non-parent calls as well, where this method does not clear it; the
                    // batch caller owns the reset.
                    IsBusy = true;

                    //Prepare average network speed calculation
                    pc?.RestartAverageNetworkSpeedMeasurement();

                    //Schedule command if parent command
                    if (IsParentCommand)
                    {
                        // Only a parent command schedules the Atom and starts the speed timer.
                        // Inside AtomsListCommand the PC is scheduled once and the timer runs for
                        // the whole batch.
                        atom?.ScheduleCommand(true, true);
                        StartNetworkSpeedTimer(pc);
                    }

                    //Send command
                    var aLog = "Sending high level generic Atom command " + atomCommand?.Method?.Name + " to Atom " + atom?.SerialNumber + " with IP " + atom.IP;
                    LogManager.WriteAll(aLog, $"Delegate Method: {atomCommand?.Method}");
                    Trace.WriteLine(aLog);

                    // Add delegate and argument and invoke
                    if (args != null && args.Length >= 1)
                    {
                        // The Atom is put in front of the caller's arguments, so the delegate's
                        // parameters must be the Atom followed by args in their declared order.
                        // Example: FilesList(atom, dir, false) passes args [dir, false], which are
                        // invoked as (atom, dir, false).
                        var arglist = new List<object>(args);
                        arglist.Insert(0, atom);
                        // DynamicInvoke needs the argument count and types to match the delegate
                        // exactly, and the cast needs the delegate to return Task<bool>.
                        atomResult = (Task<bool>)atomCommand.DynamicInvoke(arglist.ToArray());
                        await atomResult;
                    }
                    else
                    {
                        // Taken when no extra arguments were given (params yields an empty array)
                        // or when args is null, so the delegate must take the Atom alone.
                        atomResult = (Task<bool>)atomCommand.DynamicInvoke(atom);
                        await atomResult;
                    }

                    //Verify if successful, display and log
                    if (atomResult.Result)
                    {
                        aLog = "High level generic Atom command " + atomCommand?.Method?.Name + " sent to Atom " + atom?.SerialNumber + " with IP " + atom?.IP + " Succeed";
                        LogManager.WriteAll(aLog, $"Delegate Method: {atomCommand?.Method}");
                        Trace.WriteLine(aLog);
                    }
                    else if (atom.IsCommandScheduled)
                    {
                        // A false result while the Atom is still scheduled counts as a real
                        // failure and is logged as an error.
                        aLog = "High level generic Atom command " + atomCommand?.Method?.Name + " sent to Atom " + atom?.SerialNumber + " with IP " + atom?.IP + " Failed";
                        LogManager.WriteAll(aLog, $"Delegate Method: {atomCommand?.Method}", LogMessageType.Error);
                        Trace.WriteLine(aLog);
                    }
                    else
                    {
                        // A false result after the schedule has already been cleared is read as a
                        // user cancellation, and the Atom is flagged as canceled rather than
                        // failed.
                        atom.IsCommandCanceled = true;
                        aLog = "High level generic Atom command " + atomCommand?.Method?.Name + " sent to Atom " + atom?.SerialNumber + " with IP " + atom?.IP + " was canceled by user";
                        LogManager.WriteAll(aLog, $"Delegate Method: {atomCommand?.Method}");
                        Trace.WriteLine(aLog);
                    }

                    //Reset average network speed measurement
                    atom?.ResetAverageNetworkSpeedMeasurement();

                    //Reset real time network speed variables
                    atom?.ResetRealTimeNetworkSpeedMeasurement();
                }

                //Clear command has scheduled
                atom?.ScheduleCommand(false);
                // Runs for selected and unselected Atoms alike, so the PC's schedule reflects this
                // Atom no longer being scheduled.
                pc?.UpdateCommandSchedule();

                //Flag as not busy if parent command
                if (IsParentCommand)
                {
                    // Only a parent command ends busy state and the timer here; for batch calls
                    // AtomsListCommand does this once after every task has finished.
                    IsBusy = false;

                    //Reset network speed calculation variables
                    atom?.AtomsGroup.ResetAverageNetworkSpeedMeasurement();
                    atom?.AtomsGroup.ResetRealTimeNetworkSpeedMeasurement();

                    //Stop Network speed calculation
                    StopNetworkSpeedTimer();
                }
                else
                {
                    //Restore pc calculation
                    atom?.AtomsGroup?.NetworkInterface.NetworkInterfacesGroup?.PC.RestartAverageNetworkSpeedMeasurement();
                }

                //Flag as not busy anymore
                if (atom != null)
                {
                    // Both reset so the next Command is not rejected by the in-progress check
                    // above.
                    atom.IsCommandInProgress = false;
                    atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
                }
                // Example: unselected gives true whatever happened; selected gives the delegate's
                // own result.
                return !Selected || atomResult.Result;
            }
            catch (Exception err)
            {
                // Exceptions from the delegate, the cast or logging all end here. Atom-level state
                // is restored and false is returned instead of rethrowing.
                LogManager.WriteAll("Exception for generic Atom command: " + err.Message, err.StackTrace ?? "", LogMessageType.Error);
                atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
                atom.ScheduleCommand(false);
                atom.IsCommandInProgress = false;
                return false;
            }
        }

        /// <summary>
        /// Sends the same high level command to every Atom of a list at the same time
        /// </summary>
        /// <param name="atoms">The list of Atoms to send command to</param>
        /// <param name="atomCommand">The command to send</param>
        /// <param name="args">argument(s) to send with the command, arg(s) will appened to the indicated command delegate method in the order they are declared</param>
        public static async Task<bool> AtomsListCommand(List<Atom> atoms, Delegate atomCommand, SelectionType selectionType, params object[] args)
        {
            //Atoms list is null
            if (atoms == null) return false;

            // Set before the checks, so each early return below has to clear it again.
            IsBusy = true;

            //Skip if any atom is already scheduled or in progress
            foreach (var atom in atoms)
            {
                // One scheduled or busy Atom rejects the whole batch before any flag is set, so no
                // Atom gets a partial run.
                if (atom.IsCommandScheduled)
                {
                    IsBusy = false;
                    return false;
                }

                if (atom.IsCommandInProgress)
                {
                    IsBusy = false;
                    return false;
                }
            }

            //Flag as busy
            PC pc = null;
            // The PC is taken from the first Atom whose NetworkInterfacesGroup exposes one; that
            // PC alone is scheduled, measured and timed for the batch.
            foreach (var atom in atoms)
            {
                if (pc == null)
                    pc = atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup?.PC;

                atom.AtomsGroup.IsCommandInProgress = true;
                atom.AtomsGroup.NetworkInterface.IsCommandInProgress = true;
                atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.IsCommandInProgress = true;
                atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.IsCommandInProgress = true;
            }

            //Prepare average network speed calculation
            pc?.RestartAverageNetworkSpeedMeasurement();

            //Schedule command
            pc?.ScheduleCommand(true, true);
            // Started once for the batch. Each Command below is a non-parent call and does not
            // start or stop the timer.
            StartNetworkSpeedTimer(pc);

            //Send command to all atoms
            var tasks = new Task<bool>[atoms.Count];
            var index = 0;
            bool finalResult = true;
            foreach (var atom in atoms)
            {
                LogManager.WriteAll("Atom " + atom?.SerialNumber + " sending", "");
                // foreach gives each iteration its own atom variable, so every lambda captures a
                // different Atom. IsParentCommand is false, so per-Atom scheduling and timer
                // handling are skipped and run at PC level here instead.
                tasks[index++] = Task.Run(() => Command(atom, atomCommand, false, selectionType, args));
            }

            // The tasks run concurrently; WhenAll returns results in the same order as the atoms
            // list. An empty list yields an empty array and the batch reports true.
            var results = await Task.WhenAll(tasks);
            LogManager.WriteAll($"All {atoms?.Count} Atom sent", "");

            // Any single false fails the batch. Example: results [true, false, true] set
            // finalResult to false at the second entry.
            foreach (var atomResult in results)
            {
                if (!atomResult)
                {
                    finalResult = false;
                    break;
                }
            }

            //Reset network speed calculation variables
            pc?.ResetAverageNetworkSpeedMeasurement(true);
            // The true argument is passed to both PC-level resets.
            pc?.ResetRealTimeNetworkSpeedMeasurement(true);

            //Log overal command execution
            if (finalResult)
                LogManager.WriteAll($"{atomCommand} succeed", "");
            else
                LogManager.WriteAll($"{atomCommand} failed", "", LogMessageType.Error);

            //Clear command has scheduled
            pc?.ScheduleCommand(false);
            // Unscheduling happens only after every Atom task has finished, so no Atom looks free
            // while the batch is still running.
            pc?.UpdateCommandSchedule();

            //Done, clear state
            IsBusy = false;
            // Stopped before the flags are cleared, once all Atoms have reported.
            StopNetworkSpeedTimer();

            //Flag as not busy anymore
            foreach (var atom in atoms)
            {
                // Clears the upstream flags Command left set, plus each Atom's own flag as a
                // second reset.
                atom.IsCommandInProgress = false;
                atom.AtomsGroup.IsCommandInProgress = false;
                atom.AtomsGroup.NetworkInterface.IsCommandInProgress = false;
                atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.IsCommandInProgress = false;
                atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.IsCommandInProgress = false;
            }

            return finalResult;
        }

        #region Atom methods

        /// <summary>
        /// Single-Atom entry point: a parent command, so it schedules the Atom and runs the speed
        /// timer. The force flag reaches GetDirectoriesList as the delegate's second parameter.
        /// </summary>
        public async static Task<bool> DirectoriesList(Atom atom, SelectionType selectionType = SelectionType.None, bool forceDirectoriesList = false)
        {
            // The lambda records which command is running before it calls the socket, so
            // LastAtomCommandSent matches the request while it is in flight.
            Func<Atom, bool, Task<bool>> atomCommand = (x, force) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.DirectoriesList; return x.AtomSocket.GetDirectoriesList(force); };
            var result = await Command(atom, atomCommand, true, selectionType, forceDirectoriesList).ConfigureAwait(true);
            // Reset again after Command returns, so the field is None even after early rejections
            // that return before Command's own reset.
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return result;
        }

        #endregion

        #region Group methods

        /// <summary>
        /// Same delegate as the single-Atom overload, but GroupCommand fans it out over the group's
        /// Atoms.
        /// </summary>
        public async static Task<bool> DirectoriesList(AtomsGroup atoms, SelectionType selectionType = SelectionType.None, bool forceDirectoriesList = false)
        {
            Func<Atom, bool, Task<bool>> atomCommand = (x, force) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.DirectoriesList; return x.AtomSocket.GetDirectoriesList(force); };
            return await GroupCommand(atoms, atomCommand, true, selectionType, forceDirectoriesList).ConfigureAwait(true);
        }

        #endregion

        #region NetworkInterface methods
        /// <summary>
        /// Same delegate, sent through NetworkInterfaceCommand with IsParentCommand true.
        /// </summary>
        public async static Task<bool> DirectoriesList(NetworkInterface networkInterface, SelectionType selectionType = SelectionType.None, bool forceDirectoriesList = false)
        {
            Func<Atom, bool, Task<bool>> atomCommand = (x, force) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.DirectoriesList; return x.AtomSocket.GetDirectoriesList(force); };
            return await NetworkInterfaceCommand(networkInterface, atomCommand, true, selectionType, forceDirectoriesList).ConfigureAwait(true);
        }
        #endregion

        #region NetworkInterfacesGroup methods
        /// <summary>
        /// Same delegate, sent through NetworkInterfacesGroupCommand with IsParentCommand true.
        /// </summary>
        public async static Task<bool> DirectoriesList(NetworkInterfacesGroup networkInterfacesGroup, SelectionType selectionType = SelectionType.None, bool forceDirectoriesList = false)
        {
            Func<Atom, bool, Task<bool>> atomCommand = (x, force) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.DirectoriesList; return x.AtomSocket.GetDirectoriesList(force); };
            return await NetworkInterfacesGroupCommand(networkInterfacesGroup, atomCommand, true, selectionType, forceDirectoriesList).ConfigureAwait(true);
        }
        #endregion

        #region PC methods
        /// <summary>
        /// A PC has no entry point of its own; its NetworkInterfacesGroup is handed to
        /// NetworkInterfacesGroupCommand.
        /// </summary>
        public async static Task<bool> DirectoriesList(PC pc, SelectionType selectionType = SelectionType.None, bool forceDirectoriesList = false)
        {
            Func<Atom, bool, Task<bool>> atomCommand = (x, force) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.DirectoriesList; return x.AtomSocket.GetDirectoriesList(force); };
            return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, atomCommand, true, selectionType, forceDirectoriesList).ConfigureAwait(true);
        }
        #endregion

        /// <summary>
        /// Lists files in one directory. The arguments (atomDirectory, forceFileList) map in order
        /// to the lambda's (directory, force) after the Atom.
        /// </summary>
        public async static Task<bool> FilesList(Atom atom, AtomDirectory atomDirectory, SelectionType selectionType = SelectionType.None, bool forceFileList = false)
        {
            Func<Atom, AtomDirectory, bool, Task<bool>> atomCommand = (x, directory, force) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FilesList; return x.AtomSocket.GetFilesList(directory, force); };
            var result = await Command(atom, atomCommand, true, selectionType, atomDirectory, forceFileList).ConfigureAwait(true);
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return result;
        }
        /// <summary>
        /// Lists files Atom-wide, optionally filtered by a time period collection; null is passed
        /// through to GetFilesList as is.
        /// </summary>
        public async static Task<bool> FilesList(Atom atom, SelectionType selectionType = SelectionType.None, bool forceFilesList = false, TimePeriodCollection timePeriodCollection = null)
        {
            Func<Atom, bool, TimePeriodCollection, Task<bool>> atomCommand = (x, force, timePeriod) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FilesList; return x.AtomSocket.GetFilesList(force, timePeriod); };
            var result = await Command(atom, atomCommand, true, selectionType, forceFilesList, timePeriodCollection).ConfigureAwait(true);
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return result;
        }

        /// <summary>
        /// Group form of the time-period FilesList; the argument order (force, timePeriod) must
        /// match the lambda for DynamicInvoke to bind.
        /// </summary>
        public async static Task<bool> FilesList(AtomsGroup atoms, SelectionType selectionType = SelectionType.None, bool forceFilesList = false, TimePeriodCollection timePeriodCollection = null)
        {
            Func<Atom, bool, TimePeriodCollection, Task<bool>> atomCommand = (x, force, timePeriod) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FilesList; return x.AtomSocket.GetFilesList(force, timePeriod); };
            return await GroupCommand(atoms, atomCommand, true, selectionType, forceFilesList, timePeriodCollection).ConfigureAwait(true);
        }
        public async static Task<bool> FilesList(NetworkInterface networkInterface, SelectionType selectionType = SelectionType.None, bool forceFilesList = false, TimePeriodCollection timePeriodCollection = null)
        {
            Func<Atom, bool, TimePeriodCollection, Task<bool>> atomCommand = (x, force, timePeriod) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FilesList; return x.AtomSocket.GetFilesList(force, timePeriod); };
            return await NetworkInterfaceCommand(networkInterface, atomCommand, true, selectionType, forceFilesList, timePeriodCollection).ConfigureAwait(true);
        }
        public async static Task<bool> FilesList(NetworkInterfacesGroup networkInterfacesGroup, SelectionType selectionType = SelectionType.None, bool forceFilesList = false, TimePeriodCollection timePeriodCollection = null)
        {
            Func<Atom, bool, TimePeriodCollection, Task<bool>> atomCommand = (x, force, timePeriod) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FilesList; return x.AtomSocket.GetFilesList(force, timePeriod); };
            return await NetworkInterfacesGroupCommand(networkInterfacesGroup, atomCommand, true, selectionType, forceFilesList, timePeriodCollection).ConfigureAwait(true);
        }
        public async static Task<bool> FilesList(PC pc, SelectionType selectionType = SelectionType.None, bool forceFilesList = false, TimePeriodCollection timePeriodCollection = null)
        {
            Func<Atom, bool, TimePeriodCollection, Task<bool>> atomCommand = (x, force, timePeriod) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FilesList; return x.AtomSocket.GetFilesList(force, timePeriod); };
            return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, atomCommand, true, selectionType, forceFilesList, timePeriodCollection).ConfigureAwait(true);
        }

        /// <summary>
        /// Downloads one file. selectionType is used twice: Command uses it for the selection
        /// check, and it is also passed to GetFilesData as the delegate's third parameter.
        /// </summary>
        public async static Task<bool> DownloadFileData(Atom atom, AtomFile atomFile, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll($"Downloading File {atomFile?.OriginalRootNameAsString} in Atom {atom?.SerialNumber}", "", LogMessageType.Verbose | LogMessageType.Information);
            Func<Atom, AtomFile, SelectionType, Task<bool>> atomCommand = (x, file, selection) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData; return x.AtomSocket.GetFilesData(file, selection); };
            // Arguments bind as (atom, atomFile, selectionType) to the lambda's (x, file,
            // selection).
            var result = await Command(atom, atomCommand, true, selectionType, atomFile, selectionType).ConfigureAwait(true);
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return result;
        }

        /// <summary>
        /// Downloads the files of one directory, optionally limited by a time period collection.
        /// </summary>
        public async static Task<bool> DownloadFilesData(Atom atom, AtomDirectory atomDirectory, SelectionType selectionType = SelectionType.None, TimePeriodCollection timePeriodCollection = null)
        {
            LogManager.WriteAll($"Downloading Files from directory {atomDirectory?.OriginalNameAsString} in Atom {atom?.SerialNumber}", "", LogMessageType.Verbose | LogMessageType.Information);
            // Set before Command as well as inside the lambda, so the FileData marker is already
            // present while Command runs its checks and logging.
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
            Func<Atom, AtomDirectory, SelectionType, TimePeriodCollection, Task<bool>> atomCommand = (x, dir, selection, timePeriod) => { x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData; return x.AtomSocket.GetFilesData(dir, selection, timePeriod); };
            // Arguments bind in order as (atom, atomDirectory, selectionType,
            // timePeriodCollection) to the lambda's four parameters.
            var result = await Command(atom, atomCommand, true, selectionType, atomDirectory, selectionType, timePeriodCollection).ConfigureAwait(true);
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return result;
        }
    }
}
