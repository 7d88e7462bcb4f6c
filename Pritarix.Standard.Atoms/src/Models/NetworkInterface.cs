/*
 * Models one network adapter on a PC and the AtomsGroups discovered through it, as a node between
 * its parent NetworkInterfacesGroup and its child groups. Most operations walk
 * AtomsGroupsCollection via GetList(), skip null groups and delegate to each group, then store an
 * aggregate on this node. Tree-wide actions (scheduling, disk commands, speed measurement) take
 * up/down flags and run on this node before passing them on. Selection methods fold child results
 * into the tri-state Selected and push an indeterminate state up to the parent. Group counts are
 * kept in step with the parent's TotalAtomGroups, and removals run inside Invoker.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.Models;

public class NetworkInterface : BaseAtomObject
{
    /// <summary>
    /// Created in the constructor with this adapter as its owner. The setter can replace it or set
    /// it to null, which DiscoverByEthernet tolerates.
    /// </summary>
    private AtomsDiscoveryService _atomsDiscoveryService;
    private NetworkInterfacesGroup _networkInterfacesGroup;
    private ObservableRangeCollection<AtomsGroup> _atomsGroupsCollection;
    private string _adapterIP;
    private bool _isWireless;
    private string _gatewayIP = "";
    private string _dhcpServerIp;
    private long _speedInBitsPerSecond;
    private string _description = "";
    private string _macAddress = "";
    private string _adapterName = "";
    private int _discoveryCommandBroadcastCount;
    private int _discoveryUnicastCommandCount;
    /// <summary>
    /// Starts true and is overwritten by AutoDiscoverAtomsOnStart whenever LoadAtomNetworkSetting
    /// runs.
    /// </summary>
    private bool _discoverAtoms = true;
    /// <summary>
    /// Left null until first read through AtomNetworkSettings, which builds it lazily.
    /// </summary>
    private AtomNetworkSettings _atomNetworkSettings;
    private bool _isActive;
    private bool _isConnected;
        
    public NetworkInterface(NetworkInterfacesGroup networkInterfacesGroup) : base(networkInterfacesGroup)
    {
        _isActive = true;
        _networkInterfacesGroup = networkInterfacesGroup;
        // The three command-completion flags start set, before any list or data command has been
        // issued on this adapter.
        DirectoriesListCommandCompleted = true;
        FilesListCommandCompleted = true;
        FilesDataCommandCompleted = true;
        _atomsGroupsCollection = [];
        // Runs last, after the parent group and collection are assigned, because the service is
        // handed this instance.
        AtomsDiscoveryService = new AtomsDiscoveryService(this);
    }

    public IPAddress GatewayIPAddress { get; set; }
    public IPAddress DhcpServerAddress { get; set; }

    public AtomNetworkSettings AtomNetworkSettings
    {
        get
        {
            // Lazy load: the first read, or any read after the setter stores null, rebuilds the
            // settings from the group defaults. That also resets DiscoverAtoms as a side effect.
            if (_atomNetworkSettings is null) LoadAtomNetworkSetting();
            return _atomNetworkSettings;
        }
        set => _atomNetworkSettings = value;
    }

    public bool IsWifiReset
    {
        set
        {
            // The assigned value is ignored. Any assignment, even false, sets IsWifiReset = true
            // on every non-null descendant atom.
            var atomWifiList = GetAllDescendentAtoms().GetList();
            foreach (var atom in atomWifiList)
                if (atom is not null)
                    atom.IsWifiReset = true;
        }
    }

    /// <summary>
    /// Needs NetworkInterfacesGroup to be set, since this reads through it with no null check,
    /// unlike PC below.
    /// </summary>
    public IPcGroupSettings PcGroupSettings => NetworkInterfacesGroup.PcGroupSettings;

    public ObservableRangeCollection<AtomsGroup> AtomsGroupsCollection
    {
        // The getter recreates an empty collection if the field is null, so the loops in this
        // class never enumerate a null collection.
        get => _atomsGroupsCollection ??= [];
        set => SetProperty(ref _atomsGroupsCollection, value);
    }

    public AtomsDiscoveryService AtomsDiscoveryService
    {
        get => _atomsDiscoveryService;
        set => _atomsDiscoveryService = value;
    }

    public string AdapterIP { get => _adapterIP;
        set => SetProperty(ref _adapterIP, value); }
        
    public NetworkInterfacesGroup NetworkInterfacesGroup
    {
        get => _networkInterfacesGroup;
        set => SetProperty(ref _networkInterfacesGroup, value);
    }

    public PC PC => NetworkInterfacesGroup?.PC;

    public string Description { get => _description;
        set => SetProperty(ref _description, value); }

    public string MacAddress { get => _macAddress;
        set => SetProperty(ref _macAddress, value); }

    public bool IsWireless { get => _isWireless;
        set => SetProperty(ref _isWireless, value); }

    public string GatewayIP { get => _gatewayIP;
        set => SetProperty(ref _gatewayIP, value); }

    public long SpeedInBitsPerSecond { get => _speedInBitsPerSecond;
        set => SetProperty(ref _speedInBitsPerSecond, value); }

    public string DhcpServerIp { get => _dhcpServerIp;
        set => SetProperty(ref _dhcpServerIp, value); }

    public string AdapterName { get => _adapterName;
        set => SetProperty(ref _adapterName, value); }

    public int DiscoveryCommandBroadcastCount { get => _discoveryCommandBroadcastCount;
        set => SetProperty(ref _discoveryCommandBroadcastCount, value); }

    public int DiscoveryUnicastCommandCount { get => _discoveryUnicastCommandCount;
        set => SetProperty(ref _discoveryUnicastCommandCount, value); }
        
    public bool IsActive { get => _isActive;
        set => SetProperty(ref _isActive, value); }

    public bool IsConnected { get => _isConnected;
        set => SetProperty(ref _isConnected, value); }

    public bool DiscoverAtoms { get => _discoverAtoms;
        set => SetProperty(ref _discoverAtoms, value); }

    /// <summary>
    /// Passing true to Obsolete makes any call to this method a compile error.
    /// </summary>
    [Obsolete("This method is obsolete. Use GetAllDescendentAtoms", true)]
    public IEnumerable<Atom> GetAtomsList()
    {
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
        foreach (var atom in atomsGroup.AtomsCollection.GetList())
            yield return atom;
    }

    public void LoadAtomNetworkSetting()
    {
        // Builds a new settings object and fills it from the parent group's
        // DefaultAtomNetworkSettings. NetworkInterfacesGroup must therefore be set before this
        // runs.
        _atomNetworkSettings = new AtomNetworkSettings();
        _atomNetworkSettings.Copy(NetworkInterfacesGroup.DefaultAtomNetworkSettings);
        DiscoverAtoms = _atomNetworkSettings.AutoDiscoverAtomsOnStart;
    }

    public async Task DiscoverByEthernet()
    {
        // Does nothing when no discovery service is attached.
        if (AtomsDiscoveryService is not null) await AtomsDiscoveryService.DiscoverByEthernet();
    }

    public void AddAtomsGroup(AtomsGroup atomsGroup)
    {
        // Adds one to both this adapter's count and the parent group's count before appending the
        // group.
        TotalAtomGroups++;
        NetworkInterfacesGroup.TotalAtomGroups++;
        AtomsGroupsCollection.Add(atomsGroup);
    }

    public void RemoveAtomsGroup(AtomsGroup atomsGroup, bool closeAllAtomsTCPSockets = true,
        bool waitForAllClientTCPReceiverTasksToExitIfNeeded = true)
    {
        // The counts are decremented before the group's atoms are removed and the group leaves the
        // collection. By default, sockets are closed and receiver tasks are awaited as part of the
        // atom removal.
        Invoker.Invoke(() =>
        {
            {
                TotalAtomGroups--;
                NetworkInterfacesGroup.TotalAtomGroups--;
                atomsGroup.RemoveAllAtoms(closeAllAtomsTCPSockets, waitForAllClientTCPReceiverTasksToExitIfNeeded);
                AtomsGroupsCollection?.Remove(atomsGroup);
            }
        }, true);
    }

    public void CloseAllAtomsTCPSocket()
    {
        LogManager.WriteAll("Closing all Atom TCP clients sockets on adapter " + AdapterIP);

        // Logs first, then asks each non-null group to close its atoms' TCP sockets.
        foreach (var atomsGroup in AtomsGroupsCollection.GetList()) atomsGroup?.CloseAllAtomsTCPSocket();
    }

    public void WaitForAllClientTCPReceiverTasksToExitIfNeeded()
    {
        LogManager.WriteAll("Waiting for all TCP clients tasks to exit for adapter " + AdapterIP + " to exit");

        foreach (var atomsGroup in AtomsGroupsCollection.GetList()) atomsGroup?.WaitForAllClientTCPReceiverTasksToExitIfNeeded();
    }

    public void RemoveAllAtomsGroups(bool closeAllAtomsTCPSockets = false,
        bool waitForAllClientTCPReceiverTasksToExitIfNeeded = false)
    {
        Invoker.Invoke(() =>
        {
            {
                LogManager.WriteAll("Removing All AtomsGroups");

                // Waiting for receiver tasks only happens when closing the sockets was also
                // requested.
                if (closeAllAtomsTCPSockets)
                {
                    CloseAllAtomsTCPSocket();

                    if (waitForAllClientTCPReceiverTasksToExitIfNeeded) WaitForAllClientTCPReceiverTasksToExitIfNeeded();
                }

                // Atoms are removed with both flags false, because any socket closing and waiting
                // was already handled above.
                foreach (var atomsGroup in AtomsGroupsCollection.GetList()) atomsGroup?.RemoveAllAtoms(false, false);

                // This adapter's own count is zeroed directly, while the parent counts are reduced
                // by the number of groups.
                TotalAtomGroups = 0;

                if (NetworkInterfacesGroup != null)
                {
                    // This must run before Clear, because it uses the current Count. For example,
                    // with 3 groups here and a group total of 5, the group total becomes 2. After
                    // Clear the subtraction would be 0.
                    NetworkInterfacesGroup.TotalAtomGroups -= AtomsGroupsCollection.Count;
                    if (NetworkInterfacesGroup.PC != null) NetworkInterfacesGroup.PC.TotalAtomGroups -= AtomsGroupsCollection.Count;
                }

                if (AtomsGroupsCollection == null)
                    AtomsGroupsCollection = [];
                else
                    AtomsGroupsCollection.Clear();

                LogManager.WriteAll("All AtomsGroups Removed");
            }
        }, true);
    }

    public Atom GetAtomByIP(string ip)
    {
        // Returns the first match in collection order. It returns null when there are no groups or
        // no group has the IP.
        Atom atom = null;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
        {
            atom = atomsGroup?.GetAtomByIP(ip);
            if (atom is not null) return atom;
        }
        return atom;
    }

    public Atom GetAtomByMacAddress(string macAddress)
    {
        Atom atom = null;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
        {
            atom = atomsGroup?.GetAtomByMacAddress(macAddress);
            if (atom is not null) return atom;
        }
        return atom;
    }


    /// <summary>
    /// Matching rules belong to AtomsGroup.GetAtom. This only returns the first non-null result
    /// across groups, or null.
    /// </summary>
    public Atom GetAtom(string serialNumber, string ip, string macAddress = null)
    {
        Atom atom = null;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
        {
            atom = atomsGroup?.GetAtom(serialNumber, ip, macAddress);
            if (atom is not null) return atom;
        }
        return atom;
    }

    /// <summary>
    /// Recounts from scratch by summing AtomsCollection.Count over non-null groups. For example,
    /// groups of 2 and 5 atoms set TotalAtoms to 7.
    /// </summary>
    private void ComputeTotalAtoms()
    {
        var totalAtoms = 0;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
            if (atomsGroup is not null)
                totalAtoms += atomsGroup.AtomsCollection.Count;
        TotalAtoms = totalAtoms;
    }

    /// <summary>
    /// Same recount pattern as ComputeTotalAtoms, summing each non-null group's TotalDirectories.
    /// </summary>
    private void ComputeTotalDirectories()
    {
        var totalDirectories = 0;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
            if (atomsGroup is not null)
                totalDirectories += atomsGroup.TotalDirectories;

        TotalDirectories = totalDirectories;
    }

    /// <summary>
    /// Applies the change here first. The parent is called with (false, true) so it only continues
    /// upward, and children with (true, false) so they only continue downward. This keeps the
    /// recursion from bouncing back between levels.
    /// </summary>
    public void ScheduleCommand(bool enable, bool setChildren, bool setParents = false)
    {
        ScheduleCommand(enable);

        if (setParents) NetworkInterfacesGroup?.ScheduleCommand(enable, false, true);

        if (setChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.ScheduleCommand(enable, true, false);
    }

    /// <summary>
    /// Same self, then parent upward, then children downward pattern as ScheduleCommand.
    /// </summary>
    public void EnableDiskCommand(bool enable, bool setChildren, bool setParents)
    {
        EnableDiskCommand(enable);

        if (setParents) NetworkInterfacesGroup?.EnableDiskCommand(enable, false, true);

        if (setChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.EnableDiskCommand(enable, true, false);
    }

    /// <summary>
    /// Same up/down propagation pattern, for restarting the average speed measurement.
    /// </summary>
    public void RestartAverageNetworkSpeedMeasurement(bool restartChildren, bool restartParents)
    {
        RestartAverageNetworkSpeedMeasurement();

        if (restartParents) NetworkInterfacesGroup?.RestartAverageNetworkSpeedMeasurement(false, true);

        if (restartChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.RestartAverageNetworkSpeedMeasurement(true, false);
    }

    /// <summary>
    /// Same up/down propagation pattern, for resetting the average speed measurement.
    /// </summary>
    public void ResetAverageNetworkSpeedMeasurement(bool resetChildren, bool resetParents)
    {
        ResetAverageNetworkSpeedMeasurement();

        if (resetParents) NetworkInterfacesGroup?.ResetAverageNetworkSpeedMeasurement(false, true);

        if (resetChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.ResetAverageNetworkSpeedMeasurement(true, false);
    }

    /// <summary>
    /// Same up/down propagation pattern, for updating the average speed.
    /// </summary>
    public void UpdateAverageNetworkSpeed(bool updateChildren, bool updateParents)
    {
        UpdateAverageNetworkSpeed();

        if (updateParents) NetworkInterfacesGroup?.UpdateAverageNetworkSpeed(false, true);

        if (updateChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.UpdateAverageNetworkSpeed(true, false);
    }

    /// <summary>
    /// Same up/down propagation pattern, for restarting the real-time measurement.
    /// </summary>
    public void RestartRealTimeNetworkSpeedMeasurement(bool restartChildren, bool restartParents)
    {
        RestartRealTimeNetworkSpeedMeasurement();

        if (restartParents) NetworkInterfacesGroup?.RestartRealTimeNetworkSpeedMeasurement(false, true);

        if (restartChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.RestartRealTimeNetworkSpeedMeasurement(true, false);
    }

    /// <summary>
    /// Same up/down propagation pattern, for resetting the real-time measurement.
    /// </summary>
    public void ResetRealTimeNetworkSpeedMeasurement(bool resetChildren, bool resetParents)
    {
        ResetRealTimeNetworkSpeedMeasurement();

        if (resetParents) NetworkInterfacesGroup?.ResetRealTimeNetworkSpeedMeasurement(false, true);

        if (resetChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.ResetRealTimeNetworkSpeedMeasurement(true, false);
    }

    /// <summary>
    /// Same up/down propagation pattern, for updating the real-time speed.
    /// </summary>
    public void UpdateRealTimeNetworkSpeed(bool updateChildren, bool updateParents)
    {
        UpdateRealTimeNetworkSpeed();

        if (updateParents) NetworkInterfacesGroup?.UpdateRealTimeNetworkSpeed(false, true);

        if (updateChildren)
            foreach (var atomsGroup in AtomsGroupsCollection.GetList())
                atomsGroup?.UpdateRealTimeNetworkSpeed(true, false);
    }

    public override IEnumerable<BaseAtomObject> GetChildrenCollection() => AtomsGroupsCollection;

    /// <summary>
    /// An iterator, so the groups are only read when the caller enumerates the result, not when the
    /// method is called.
    /// </summary>
    public override IEnumerable<Atom> GetAllDescendentAtoms()
    {
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
            foreach (var atom in atomsGroup.GetAllDescendentAtoms().GetList())
                yield return atom;
    }

    public override bool IsAtomExist(Atom atomQuey)
    {
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
            if (atomsGroup is not null && atomsGroup.IsAtomExist(atomQuey)) return true;
        return false;
    }

    /// <summary>
    /// With no groups the result is true. With groups present, it is false if any non-null group is
    /// incomplete, and also false if every entry is null, since at least one counted group is
    /// required.
    /// </summary>
    public override bool IsFilesListCompleted()
    {
        var totalActiveAtomGroups = 0;
        if (AtomsGroupsCollection.Count <= 0) return true;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
            if (atomsGroup is not null)
            {
                if (!atomsGroup.IsFilesListCompleted()) return false;

                totalActiveAtomGroups++;
            }

        return totalActiveAtomGroups > 0;
    }

    public override bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType)
    {
        // Tests the Download bit of the flags value, so a combined flag that includes Download
        // also counts as download mode.
        var isDownload = (selectionType & SelectionType.Download) == SelectionType.Download;
        // With no groups, the selection state and counters are cleared. The download counters are
        // cleared only in download mode.
        if (AtomsGroupsCollection.Count <= 0)
        {
            Selected = false;
            SelectedFilesCount = 0;
            SelectedFilesSizeInBytes = 0;
            if (isDownload)
            {
                SelectedFilesDownloadedCount = 0;
                SelectedFilesDownloadedSizeInBytes = 0;
                SelectedFilesNotDownloadedCount = 0;
                SelectedFilesNotDownloadedSizeInBytes = 0;
            }

            return false;
        }

        // These accumulate the children's decimal counters, which are then written to this node
        // once after the loop.
        decimal selectedCount = 0;
        decimal selectedSize = 0;
        decimal selectedDownloadedCount = 0;
        decimal selectedDownloadedSize = 0;
        decimal notDownloadedCount = 0;
        decimal notDownloadedSize = 0;

        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
        {
            if (atomsGroup is null) continue;
            // The child's returned state is discarded. Only the counters the child updated on
            // itself are summed.
            _ = atomsGroup.Select(timePeriodCollection, selectionType);
            selectedCount += atomsGroup.SelectedFilesCount;
            selectedSize += atomsGroup.SelectedFilesSizeInBytes;
            if (!isDownload) continue;
            selectedDownloadedCount += atomsGroup.SelectedFilesDownloadedCount;
            selectedDownloadedSize += atomsGroup.SelectedFilesDownloadedSizeInBytes;
            notDownloadedCount += atomsGroup.SelectedFilesNotDownloadedCount;
            notDownloadedSize += atomsGroup.SelectedFilesNotDownloadedSizeInBytes;
        }

        SelectedFilesCount = selectedCount;
        SelectedFilesSizeInBytes = selectedSize;
        if (isDownload)
        {
            SelectedFilesDownloadedCount = selectedDownloadedCount;
            SelectedFilesDownloadedSizeInBytes = selectedDownloadedSize;
            SelectedFilesNotDownloadedCount = notDownloadedCount;
            SelectedFilesNotDownloadedSizeInBytes = notDownloadedSize;
            // Download mode: nothing selected, or everything selected already downloaded, gives
            // false. Everything selected not yet downloaded gives true. Otherwise the result is
            // null; for example, 10 selected with 4 downloaded and 6 not gives null.
            if (selectedCount == 0 || selectedDownloadedCount == selectedCount)
                Selected = false;
            else if (notDownloadedCount == selectedCount)
                Selected = true;
            else
                Selected = null;
        }
        else if (TotalFiles == selectedCount)
        {
            // Non-download mode: all files selected gives true, some gives null, none gives false.
            // When TotalFiles and selectedCount are both 0, this branch wins, so the result is
            // true.
            Selected = true;
        }
        else if (selectedCount > 0)
        {
            Selected = null;
        }
        else
        {
            Selected = false;
        }
        // When this node is true or partial, the parent is only marked indeterminate and is not
        // recomputed here.
        if (Selected != false && NetworkInterfacesGroup is not null) NetworkInterfacesGroup.Selected = null;
        return Selected;
    }

    public override bool? SelectAtom(TimePeriodCollection timePeriodCollection)
    {
        if (AtomsGroupsCollection.Count <= 0)
        {
            Selected = false;
            return false;
        }

        // Counts the groups that report true, and notes whether any group reported a partial
        // (null) selection.
        decimal selectedAtoms = 0;
        var nullFlag = false;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList())
        {
            if (atomsGroup is null) continue;
            var result = atomsGroup.SelectAtom(timePeriodCollection);
            switch (result)
            {
                case true:
                    selectedAtoms++;
                    break;
                case null:
                    nullFlag = true;
                    break;
            }
        }

        // Compares against Count, which includes null entries. Three groups with two true and one
        // false give false, not null, because only a partial child produces null.
        if (selectedAtoms == AtomsGroupsCollection.Count)
            Selected = true;
        else if (nullFlag)
            Selected = null;
        else
            Selected = false;
        if (Selected != false && NetworkInterfacesGroup is not null) NetworkInterfacesGroup.Selected = null;
        return Selected;
    }

    public override void UnselectAtom()
    {
        // Returns early without touching the children when this node is already unselected.
        if (Selected == false) return;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList()) atomsGroup?.UnselectAtom();
        Selected = false;
    }

    public override void Unselect(SelectionType selectionType)
    {
        // Skips the work only when this node is unselected and its counters for this selection
        // type are already clear.
        if (Selected == false && IsSelectionCountClear(selectionType)) return;
        foreach (var atomsGroup in AtomsGroupsCollection.GetList()) atomsGroup?.Unselect(selectionType);
        // The download counters are cleared only for Download selections. The general count and
        // size are always cleared.
        if ((selectionType & SelectionType.Download) == SelectionType.Download)
        {
            SelectedFilesDownloadedCount = 0;
            SelectedFilesDownloadedSizeInBytes = 0;
            SelectedFilesNotDownloadedSizeInBytes = 0;
            SelectedFilesNotDownloadedCount = 0;
        }

        SelectedFilesCount = 0;
        SelectedFilesSizeInBytes = 0;
        Selected = false;
    }
}
