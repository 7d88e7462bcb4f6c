using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Itenso.TimePeriod;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.Services
{
    public static partial class AtomsCommand
    {
        //------------------------------------ Atom Services ---------------------------------------

        public static async Task<bool> NetworkInterfacesGroupCommand(NetworkInterfacesGroup networkInterfacesGroup, Delegate atomCommand, bool IsParentCommand, BaseAtomObject.SelectionType selectionType, params object[] args)
        {
            try
            {
                // This first condition check is added here because a CanExecute method is failing when some NetworkInterfaceGroup Commands button click returns FALSE htus not calling a method execution and not making a valid class instance
                if(networkInterfacesGroup == null)
                {
                    return false;
                }

                // The table command control block is stress free, so it returns immediately to prện any extra commands
                if(IsParentCommand && networkInterfacesGroup.IsCommandScheduled)
                {
                    return false;
                }

                if(networkInterfacesGroup.IsCommandInProgress || networkInterfacesGroup.PC.IsCommandInProgress)
                {
                    return false;
                }

                int AtomsInBatch = networkInterfacesGroup?.NetworkInterfacesCollection?.Count ?? 0; // Batch is defined in the batch control
                if (AtomsInBatch <= 0)
                {
                    return true;
                }

                bool IsTableSelected = !selectionType.HasFlag(BaseAtomObject.SelectionType.NetworkInterfaceGroups) || networkInterfacesGroup.Selected != false;
                
                bool success = true;

                PC PC = networkInterfacesGroup?.PC;
                if (IsTableSelected)
                {
                    networkInterfacesGroup.IsCommandCanceled = false;

                    LogManager.WriteAll(
                        "Sending high level generic network interface group command " + atomCommand?.Method?.Name,
                        $"Delegate Method: {atomCommand?.Method}",
                        LogMessageType.Information, LogMessageEncoding.ASCII);

                    networkInterfacesGroup.IsCommandInProgress = true;
                    networkInterfacesGroup.PC.IsCommandInProgress = true;
                    IsBusy = true;
                    PC?.RestartAverageNetworkSpeedMeasurement();
                    if (IsParentCommand)
                    {
                        StartNetworkSpeedTimer(PC);
                        // The parent group command locks the command system from receiving other commands if the parent group command is already in progress
                        PC.ScheduleCommand(true);
                    }

                    // Transfers to all Atoms
                    
                    Task<bool>[] tasks = new Task<bool>[AtomsInBatch];

                    int i = 0;

                    foreach(NetworkInterface networkInterface in networkInterfacesGroup.NetworkInterfacesCollection.GetList())
                    {
                        LogManager.WriteAll(
                            $"Started sending high level generic network interface command {i + 1} of {AtomsInBatch} to network interface {networkInterface?.AdapterIP}",
                            "", LogMessageType.Information, LogMessageEncoding.ASCII);

                        tasks[i++] = Task.Run(async () => await NetworkInterfaceCommand(networkInterface, atomCommand, false, selectionType, args));
                    }

                    LogManager.WriteAll(
                        $"High level generic network interface group command has been sent to {AtomsInBatch} network interfaces",
                        "", LogMessageType.Information, LogMessageEncoding.ASCII);

                    // bool[] is an array of the return result of all atom commands issued in the network interface group
                    bool[] tasksResult = await Task.WhenAll(tasks);

                    foreach(bool IsTaskCompleted in tasksResult)
                    {
                        if(!IsTaskCompleted)
                        {
                            success = false;
                            break;
                        }
                    }
                    networkInterfacesGroup?.ResetAverageNetworkSpeedMeasurement();
                    networkInterfacesGroup?.ResetRealTimeNetworkSpeedMeasurement();


                    // Log only the issued atom command method call
                    if (success == true)
                    {
                        LogManager.WriteAll(
                            "High level generic network interface group command " + atomCommand?.Method?.Name + " succeed",
                            $"Delegate Method: {atomCommand?.Method}",
                            LogMessageType.Information, LogMessageEncoding.ASCII);
                    }
                    else
                    {
                        List<NetworkInterface> _Atoms = networkInterfacesGroup?.NetworkInterfacesCollection?.GetList(a => a.IsCommandCanceled);
                        if (_Atoms?.Count > 0)
                        {
                            LogManager.WriteAll(
                                "High level generic network interface group command " + atomCommand?.Method?.Name + " was canceled by user",
                                $"Delegate Method: {atomCommand?.Method}",
                                LogMessageType.Information, LogMessageEncoding.ASCII);

                            if(networkInterfacesGroup != null)
                            {
                                networkInterfacesGroup.IsCommandCanceled = true;
                            }
                        }
                        else
                        {
                            LogManager.WriteAll(
                                "High level generic network interface group command " + atomCommand?.Method?.Name + " failed or was canceled by user",
                                $"Delegate Method: {atomCommand?.Method}",
                                LogMessageType.Error, LogMessageEncoding.ASCII);
                        }
                    }
                }

                // Atomic commands are fast and keep the command system occupied, preventing received commands in this period to participate in it
                networkInterfacesGroup?.PC?.ScheduleCommand(false);
                networkInterfacesGroup?.ScheduleCommand(false);
                PC?.UpdateCommandSchedule();

                if (IsParentCommand)
                {
                    IsBusy = false;
                    
                    networkInterfacesGroup?.PC?.ResetAverageNetworkSpeedMeasurement();
                    networkInterfacesGroup?.PC?.ResetRealTimeNetworkSpeedMeasurement();

                    StopNetworkSpeedTimer();
                }
                else
                {
                    networkInterfacesGroup?.PC?.RestartAverageNetworkSpeedMeasurement();
                }
                if (networkInterfacesGroup != null)
                {
                    networkInterfacesGroup.IsCommandInProgress = false;
                    
                    if (networkInterfacesGroup.PC != null)
                    {
                        networkInterfacesGroup.PC.IsCommandInProgress = false;
                    }
                }

                return success;
            }
            catch(Exception exception)
            {
                LogManager.WriteAll(
                    "Exception for generic network interface group command: " + exception.Message,
                    exception.StackTrace ?? "",
                    LogMessageType.Error, LogMessageEncoding.ASCII);
                return false;
            }
        }

#if false // repeats the AtomsGroup overload in AtomsCommand.DownloadDeleteBeepPowerOff with swapped parameters, kept out of the build
        public static async Task<bool> DownloadFilesData(BaseAtomObject.SelectionType selectionType, AtomsGroup atoms, TimePeriodCollection timePeriodCollection)
        {
            try
            {
                LogManager.WriteAll($"Downloading Files from Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.COMMAND, LogMessageEncoding.ASCII);

                // Delegate Method to be called by GroupCommand
                Func<Atom, BaseAtomObject.SelectionType, TimePeriodCollection, Task<bool>> atomCommand = (x, selection, timePeriod) =>
                {
                    x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
                    return x.AtomSocket.GetFilesData(selection, timePeriod);
                };

                var result = await GroupCommand(atoms, atomCommand, true, selectionType, new object[] { selectionType, timePeriodCollection });

                return result;
            }
            catch (Exception exception)
            {
                LogManager.WriteAll("Exception For Download Files Data Command", exception.StackTrace ?? "", LogMessageType.ERROR, LogMessageEncoding.ASCII);
                return false;
            }
        }
#endif

#if false // repeats the AtomsGroup overload in AtomsCommand.DownloadDeleteBeepPowerOff with swapped parameters, kept out of the build
        public static async Task<bool> DeleteDirectories(BaseAtomObject.SelectionType selectionType, AtomsGroup atoms, TimePeriodCollection timePeriodCollection)
        {
            try
            {
                LogManager.WriteAll($"Deleting Directories in all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.COMMAND, LogMessageEncoding.ASCII);

                // Delegate Method to be called by GroupCommand
                Func<Atom, BaseAtomObject.SelectionType, TimePeriodCollection, Task<bool>> atomCommand = (x, selection, timePeriod) =>
                {
                    x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteDirectory;
                    return x.AtomSocket.DeleteDirectories(selection, timePeriod);
                };

                var result = await GroupCommand(atoms, atomCommand, true, selectionType, new object[] { selectionType, timePeriodCollection });
                return result;
            }
            catch (Exception exception)
            {
                LogManager.WriteAll("Exception For Delete Directories Command", exception.StackTrace ?? "", LogMessageType.ERROR, LogMessageEncoding.ASCII);
                return false;
            }
        }
#endif

#if false // repeats the AtomsGroup overload in AtomsCommand.RecordingAndFormat with swapped parameters, kept out of the build
        public static async Task<bool> StartRecordingData(BaseAtomObject.SelectionType selectionType, AtomsGroup atoms)
        {
            try
            {
                LogManager.WriteAll($"Start Recording in all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.COMMAND, LogMessageEncoding.ASCII);

                // Delegate Method to be called by GroupCommand
                Func<Atom, BaseAtomObject.SelectionType, Task<bool>> atomCommand = (x, selection) =>
                {
                    x.LastAtomCommandSent = AtomSocket.AtomCommand.StartRecording;
                    return x.AtomSocket.StartRecordingData(selection);
                };

                var result = await GroupCommand(atoms, atomCommand, true, selectionType, new object[] { selectionType });
                return result;
            }
            catch (Exception exception)
            {
                LogManager.WriteAll("Exception For Start Recording Command", exception.StackTrace ?? "", LogMessageType.ERROR, LogMessageEncoding.ASCII);
                return false;
            }
        }
#endif


#if false // repeats the AtomsGroup overload in AtomsCommand.RecordingAndFormat with swapped parameters, kept out of the build
        public static async Task<bool> StopRecordingData(BaseAtomObject.SelectionType selectionType, AtomsGroup atoms)
        {
            try
            {
                LogManager.WriteAll($"Stop Recording in all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.COMMAND, LogMessageEncoding.ASCII);

                // Delegate Method to be called by GroupCommand
                Func<Atom, BaseAtomObject.SelectionType, Task<bool>> atomCommand = (x, selection) =>
                {
                    x.LastAtomCommandSent = AtomSocket.AtomCommand.StopRecording;
                    return x.AtomSocket.StopRecordingData(selection);
                };

                var result = await GroupCommand(atoms, atomCommand, true, selectionType, new object[] { selectionType });
                return result;
            }
            catch (Exception exception)
            {
                LogManager.WriteAll("Exception For Stop Recording Command", exception.StackTrace ?? "", LogMessageType.ERROR, LogMessageEncoding.ASCII);
                return false;
            }
        }
#endif

#if false // repeats the AtomsGroup overload in AtomsCommand.RecordingAndFormat with swapped parameters, kept out of the build
        public static async Task<bool> QuickFormat(BaseAtomObject.SelectionType selectionType, AtomsGroup atoms)
        {
            try
            {
                LogManager.WriteAll($"Quick Format of all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.COMMAND, LogMessageEncoding.ASCII);

                // Delegate Method to be called by GroupCommand
                Func<Atom, BaseAtomObject.SelectionType, Task<bool>> atomCommand = (x, selection) =>
                {
                    x.LastAtomCommandSent = AtomSocket.AtomCommand.QuickFormat;
                    return x.AtomSocket.QuickFormat(selection);
                };

                var result = await GroupCommand(atoms, atomCommand, true, selectionType, new object[] { selectionType });
                return result;
            }
            catch (Exception exception)
            {
                LogManager.WriteAll("Exception For QuickFormat Command", exception.StackTrace ?? "", LogMessageType.ERROR, LogMessageEncoding.ASCII);
                return false;
            }
        }
#endif

#if false // repeats the AtomsGroup overload in AtomsCommand.AcquisitionAndWifi with swapped parameters, kept out of the build
        public static async Task<bool> SetSampleRate(BaseAtomObject.SelectionType selectionType, SampleRatesChoice atomSampleRate, AtomsGroup atoms)
        {
            try
            {
                LogManager.WriteAll($"Setting Sampling Rate in all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.COMMAND, LogMessageEncoding.ASCII);

                // Delegate Method to be called by GroupCommand
                Func<Atom, BaseAtomObject.SelectionType, SampleRatesChoice, Task<bool>> atomCommand = (x, selection, sampleRate) =>
                { 
                    x.LastAtomSampleRate = x.AtomSocket.CurrentSampleRate;
                    x.LastAtomCommandSent = AtomSocket.AtomCommand.ChangeSampleRate;
                    return x.AtomSocket.ChangeSampleRate(selection, sampleRate);
                };

                var result = await GroupCommand(atoms, atomCommand, true, selectionType, new object[] { selectionType, atomSampleRate });
                return result;
            }
            catch (Exception exception)
            {
                LogManager.WriteAll("Exception For Setting Sample Rate Command", exception.StackTrace ?? "", LogMessageType.ERROR, LogMessageEncoding.ASCII);
                return false;
            }
        }
#endif
    }
}
