using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Threading.Tasks;

namespace Pritarix.Standard.Atoms.Services
{
    public static partial class AtomsCommand
    {
        public static async Task<bool> GroupCommand(AtomsGroup atoms, Delegate atomCommand, bool IsParentCommand = true, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.Atoms, params object[] args)
        {
            try
            {
                if (atoms is null)
                    return false;
                if (IsParentCommand && atoms.IsCommandScheduled)
                    return false;
                if (atoms.IsCommandInProgress)
                    return false;
                var count = atoms?.AtomsCollection?.Count;
                if (count is null || count <= 0)
                    return true;
                int atomsCount = count.Value;

                var selectedAtoms = (selectionType & BaseAtomObject.SelectionType.AtomsGroups) != BaseAtomObject.SelectionType.AtomsGroups || atoms.Selected != false;
                var pc = atoms?.NetworkInterface?.NetworkInterfacesGroup?.PC;
                bool result = true;

                if (selectedAtoms)
                {
                    atoms.IsCommandCanceled = false;
                    LogManager.WriteAll(
                        $"Sending high level generic Atom group command {atomCommand?.Method?.Name}",
                        $"Delegate Method: {atomCommand?.Method}", messageType: (LogMessageType.Verbose | LogMessageType.Information));
                    atoms.IsCommandInProgress = true;
                    atoms.NetworkInterface.IsCommandInProgress = true;
                    atoms.NetworkInterface.NetworkInterfacesGroup.IsCommandInProgress = true;
                    atoms.NetworkInterface.NetworkInterfacesGroup.PC.IsCommandInProgress = true;
                    IsBusy = true;
                    pc?.RestartAverageNetworkSpeedMeasurement();
                    if (IsParentCommand)
                    {
                        atoms?.ScheduleCommand(true);
                        StartNetworkSpeedTimer(pc);
                    }
                    Task<bool>[] tasks = new Task<bool>[atomsCount];
                    int index = 0;
                    foreach (var atom in atoms.AtomsCollection.GetList())
                    {
                        LogManager.WriteAll(
                            $"Started sending high level generic Atom command {index + 1} of {atomsCount} to Atom {atom?.SerialNumber}", "",
                            messageType: (LogMessageType.Verbose | LogMessageType.Information));
                        tasks[index++] = Task.Run(() => Command(atom, atomCommand, false, selectionType, args));
                    }
                    LogManager.WriteAll(
                        $"High level generic Atom group command has been sent to {atomsCount} Atom", "",
                        messageType: (LogMessageType.Verbose | LogMessageType.Information));
                    var results = await Task.WhenAll(tasks);
                    foreach (var res in results)
                    {
                        if (!res)
                        {
                            result = false;
                            break;
                        }
                    }
                    atoms?.ResetAverageNetworkSpeedMeasurement();
                    atoms?.ResetRealTimeNetworkSpeedMeasurement();
                    if (result)
                    {
                        LogManager.WriteAll(
                            $"High level generic group command {atomCommand?.Method?.Name} succeed",
                            $"Delegate Method: {atomCommand?.Method}",
                            messageType: (LogMessageType.Verbose | LogMessageType.Information));
                    }
                    else
                    {
                        var abortedAtoms = atoms?.AtomsCollection?.GetList(a => a.IsCommandCanceled);
                        if (abortedAtoms?.Count > 0)
                        {
                            LogManager.WriteAll(
                                $"High level generic group command {atomCommand?.Method?.Name}  was canceled by user",
                                $"Delegate Method: {atomCommand?.Method}",
                                messageType: (LogMessageType.Verbose | LogMessageType.Information));
                            if (atoms != null)
                                atoms.IsCommandCanceled = true;
                        }
                        else
                        {
                            LogManager.WriteAll(
                                $"High level generic group command {atomCommand?.Method?.Name} failed",
                                $"Delegate Method: {atomCommand?.Method}",
                                messageType: (LogMessageType.Verbose | LogMessageType.Error));
                        }
                    }
                }
                atoms?.ScheduleCommand(false);
                pc?.UpdateCommandSchedule();
                if (IsParentCommand)
                {
                    IsBusy = false;
                    atoms?.NetworkInterface?.ResetAverageNetworkSpeedMeasurement(false, true);
                    atoms?.ResetRealTimeNetworkSpeedMeasurement(false, true);
                    StopNetworkSpeedTimer();
                }
                else
                    atoms?.NetworkInterface.NetworkInterfacesGroup?.PC.RestartAverageNetworkSpeedMeasurement();
                if (atoms != null)
                    atoms.IsCommandInProgress = false;
                return result;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(
                    $"Exception for generic Atom group command : {ex.Message}",
                    $"{ex.StackTrace}", messageType: (LogMessageType.Verbose | LogMessageType.Error));
                return false;
            }
        }

#if false // another design of AtomsCommand.NetworkInterfacesGroupDispatch NetworkInterfacesGroupCommand, kept out of the build
        public static async Task<bool> GroupCommand(NetworkInterfacesGroup networkInterfacesGroup, Delegate atomCommand, bool IsParentCommand = true, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.Atoms, object[] args = null)
        {
            try
            {
                if (networkInterfacesGroup is null)
                    return false;
                if (IsParentCommand && networkInterfacesGroup.IsCommandScheduled)
                    return false;
                if (networkInterfacesGroup.IsCommandInProgress)
                    return false;
                var count = networkInterfacesGroup?.NetworkInterfaceGroupCollection?.Count;
                if (count is null || count <= 0)
                    return true;
                int networkInterfacesGroupCount = count.Value;
                var selectedNetworkInterfaces = (selectionType & BaseAtomObject.SelectionType.NetworkInterfaces) != BaseAtomObject.SelectionType.NetworkInterfaces || networkInterfacesGroup.Selected != false;
                var pc = networkInterfacesGroup?.PC;
                bool result = true;
                if (selectedNetworkInterfaces)
                {
                    networkInterfacesGroup.IsCommandCanceled = false;
                    LogManager.WriteAll(
                                        $"Sending high level generic network interface command {atomCommand?.Method?.Name}",
                                        $"Delegate Method: {atomCommand?.Method}", logType: (LogMessageType.Internal | LogMessageType.Info));
                    networkInterfacesGroup.IsCommandInProgress = true;
                    networkInterfacesGroup.PC.IsCommandInProgress = true;
                    pc?.RestartAverageNetworkSpeedMeasurement();
                    if (IsParentCommand)
                    {
                        networkInterfacesGroup?.ScheduleCommand(true);
                        StartNetworkSpeedTimer(pc);
                    }
                    IsBusy = true;
                    Task<bool>[] tasks = new Task<bool>[networkInterfacesGroupCount];
                    var count1 = 0;
                    foreach (var networkInterface in networkInterfacesGroup.NetworkInterfaceGroupCollection.GetList())
                    {
                        if (networkInterface is not null)
                            LogManager.WriteAll(
                                $"Started sending high level generic Network interface Group command {count1 + 1} of {networkInterfacesGroupCount} to Network interface {networkInterface.Interface?.IndexInfo}", "",
                                logType: (LogMessageType.Internal | LogMessageType.Info));
                        tasks[count1++] = Task.Run(() => NetworkInterfaceCommand(networkInterface, atomCommand, false, selectionType, args));
                    }
                    LogManager.WriteAll(string.Format("High level generic group command has been sent to {0} Network interface", networkInterfacesGroupCount), "",
                                        logType: (LogMessageType.Internal | LogMessageType.Info));
                    var results = await Task.WhenAll(tasks);
                    foreach (var res in results)
                    {
                        if (!res)
                        {
                            result = false;
                            break;
                        }
                    }
                    networkInterfacesGroup?.OrderNetworkInterfaces();
                    networkInterfacesGroup?.ResetAverageNetworkSpeedMeasurement();
                    networkInterfacesGroup?.ResetRealTimeNetworkSpeedMeasurement();
                    if (result)
                    {
                        LogManager.WriteAll(
                            $"High level generic network interface command {atomCommand?.Method?.Name} succeed",
                            $"Delegate Method: {atomCommand?.Method}",
                            logType: (LogMessageType.Internal | LogMessageType.Info));
                    }
                    else
                    {
                        var abortedAtoms = networkInterfacesGroup?.NetworkInterfaceGroupCollection?.GetList(a => a.IsCommandCanceled);
                        if (abortedAtoms?.Count > 0)
                        {
                            LogManager.WriteAll(
                                $"High level generic network interface command {atomCommand?.Method?.Name} was canceled by user",
                                $"Delegate Method: {atomCommand?.Method}",
                                logType: (LogMessageType.Internal | LogMessageType.Info));
                            if (networkInterfacesGroup != null)
                                networkInterfacesGroup.IsCommandCanceled = true;
                        }
                        else
                        {
                            LogManager.WriteAll(
                                $"High level generic network interface  command {atomCommand?.Method?.Name} failed",
                                $"Delegate Method: {atomCommand?.Method}",
                                logType: (LogMessageType.Internal | LogMessageType.Error));
                        }
                    }
                }
                networkInterfacesGroup?.ScheduleCommand(false);
                pc?.UpdateCommandSchedule();
                if (IsParentCommand)
                {
                    IsBusy = false;
                    networkInterfacesGroup?.PC?.ResetAverageNetworkSpeedMeasurement(false, true);
                    networkInterfacesGroup?.ResetRealTimeNetworkSpeedMeasurement(false, true);
                    StopNetworkSpeedTimer();
                }
                else
                    networkInterfacesGroup?.PC.RestartAverageNetworkSpeedMeasurement();
                if (networkInterfacesGroup != null)
                    networkInterfacesGroup.IsCommandInProgress = false;
                return result;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(
                    $"Exception for generic network interface command: {ex.Message}",
                    $"{ex.StackTrace}", logType: (LogMessageType.Internal | LogMessageType.Error));
                return false;
            }
        }
#endif

        public static async Task<bool> NetworkInterfaceCommand(NetworkInterface networkInterface, Delegate atomCommand, bool IsParentCommand = true, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.Atoms, params object[] args)
        {
            try
            {
                if (networkInterface is null)
                    return false;
                if (IsParentCommand && networkInterface.IsCommandScheduled)
                    return false;
                if (networkInterface.IsCommandInProgress)
                    return false;
                var count = networkInterface?.AtomsGroupsCollection?.Count;
                if (count is null || count <= 0)
                    return true;
                int atomGroupsCount = count.Value;
                var selectedNetworkInterfaces = (selectionType & BaseAtomObject.SelectionType.NetworkInterfaces) != BaseAtomObject.SelectionType.NetworkInterfaces || networkInterface.Selected != false;
                var pc = networkInterface?.NetworkInterfacesGroup?.PC;
                bool result = true;
                if (selectedNetworkInterfaces)
                {
                    networkInterface.IsCommandCanceled = false;
                    LogManager.WriteAll(
                                        $"Sending high level generic network interface command {atomCommand?.Method?.Name}",
                                        $"Delegate Method: {atomCommand?.Method}", messageType: (LogMessageType.Verbose | LogMessageType.Information));
                    networkInterface.IsCommandInProgress = true;
                    networkInterface.NetworkInterfacesGroup.IsCommandInProgress = true;
                    networkInterface.NetworkInterfacesGroup.PC.IsCommandInProgress = true;
                    pc?.RestartAverageNetworkSpeedMeasurement();
                    if (IsParentCommand)
                    {
                        networkInterface?.ScheduleCommand(true);
                        StartNetworkSpeedTimer(pc);
                    }
                    IsBusy = true;
                    var count1 = 0;
                    foreach (var atomsGroup in networkInterface.AtomsGroupsCollection.GetList())
                    {
                        if (atomsGroup is not null)
                            LogManager.WriteAll($"Started sending high level generic Atom group command {count1 + 1} of {atomGroupsCount} to Atom group {atomsGroup.Index + 1}", "",
                                messageType: (LogMessageType.Verbose | LogMessageType.Information));
                        result &= await GroupCommand(atomsGroup, atomCommand, false, selectionType, args);
                        count1++;
                    }
                    LogManager.WriteAll($"High level generic network interface command has been sent to {atomGroupsCount} Atom groups", "",
                        messageType: (LogMessageType.Verbose | LogMessageType.Information));
                    networkInterface?.ResetAverageNetworkSpeedMeasurement();
                    networkInterface?.ResetRealTimeNetworkSpeedMeasurement();
                    if (result)
                    {
                        LogManager.WriteAll(
                            $"High level generic network interface command {atomCommand?.Method?.Name} succeed",
                            $"Delegate Method: {atomCommand?.Method}",
                            messageType: (LogMessageType.Verbose | LogMessageType.Information));
                    }
                    else
                    {
                        var abortedAtoms = networkInterface?.AtomsGroupsCollection?.GetList(a => a.IsCommandCanceled);
                        if (abortedAtoms?.Count > 0)
                        {
                            LogManager.WriteAll(
                                $"High level generic network interface command {atomCommand?.Method?.Name} was canceled by user",
                                $"Delegate Method: {atomCommand?.Method}",
                                messageType: (LogMessageType.Verbose | LogMessageType.Information));
                            if (networkInterface != null)
                                networkInterface.IsCommandCanceled = true;
                        }
                        else
                        {
                            LogManager.WriteAll(
                                $"High level generic network interface command {atomCommand?.Method?.Name} failed",
                                $"Delegate Method: {atomCommand?.Method}",
                                messageType: (LogMessageType.Verbose | LogMessageType.Error));
                        }
                    }
                }
                networkInterface?.ScheduleCommand(false);
                pc?.UpdateCommandSchedule();
                if (IsParentCommand)
                {
                    IsBusy = false;
                    networkInterface?.NetworkInterfacesGroup?.ResetAverageNetworkSpeedMeasurement(false, true);
                    networkInterface?.ResetRealTimeNetworkSpeedMeasurement(false, true);
                    StopNetworkSpeedTimer();
                }
                else
                    networkInterface?.NetworkInterfacesGroup?.PC.RestartAverageNetworkSpeedMeasurement();
                if (networkInterface != null)
                    networkInterface.IsCommandInProgress = false;
                return result;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(
                    $"Exception for generic network interface command: {ex.Message}",
                    $"{ex.StackTrace}", messageType: (LogMessageType.Verbose | LogMessageType.Error));
                return false;
            }
        }
    }
}
