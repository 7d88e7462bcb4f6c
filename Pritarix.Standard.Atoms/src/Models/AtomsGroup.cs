/*
 * Holds one group of atoms that belongs to a network interface and keeps that group in step with
 * the tree above and below it. Lookups find an atom by serial number, IP or MAC address, and
 * GetAtom combines them with fallback rules. AddAtom, RemoveAtom and RemoveAllAtoms change the
 * collection and adjust the TotalAtoms counters on the group, interface, interfaces group and PC,
 * raising the static AtomAdded and AtomRemoved events. Command, speed and selection methods act on
 * the group itself and then fan out to child atoms and/or up to the owning NetworkInterface
 * according to their flags.
 */
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Network;
using Itenso.TimePeriod;
using System;
using static Pritarix.Standard.Models.Diagnostics.LogManager;
namespace Pritarix.Standard.Atoms.Models
{
    public class AtomsGroup : BaseAtomObject
    {
        /// <summary>
        /// Backing field for NetworkInterface; the owning interface, whose parents give
        /// NetworkInterfacesGroup and PC.
        /// </summary>
        private NetworkInterface _networkInterface; 
        /// <summary>
        /// Backing field for AtomsCollection; the constructor sets it and the getter recreates it
        /// if it is null, so readers through the property never see null.
        /// </summary>
        private ObservableRangeCollection<Atom> _atomsCollection;
        #region Events

        /// <summary>
        /// Static, so one subscription hears additions from every group; the sender argument is
        /// always null and the atom is the payload.
        /// </summary>
        public static event EventHandler<Atom> AtomAdded;
        /// <summary>
        /// Static like AtomAdded and raised with a null sender by both RemoveAtom and
        /// RemoveAllAtoms.
        /// </summary>
        public static event EventHandler<Atom> AtomRemoved;
        #endregion

        #region Contructors
        /// <summary>
        /// The interface is passed to the base constructor and also stored here through the
        /// property setter, which goes through SetProperty.
        /// </summary>
        public AtomsGroup(NetworkInterface networkInterface) : base(networkInterface)
        {
            this.NetworkInterface = networkInterface;
            this.DirectoriesListCommandCompleted = true;
            this.FilesListCommandCompleted = true;
            this.FilesDataCommandCompleted = true;
            _atomsCollection = new ObservableRangeCollection<Atom>();
        }
        #endregion

        #region Properties


        /// <summary>
        /// An alias for NetworkInterface.PcGroupSettings
        /// </summary>
        public IPcGroupSettings PcGroupSettings
        {
            get
            {
                return NetworkInterface.PcGroupSettings;
            }
        }

        /// <summary>
        /// Assigning a new collection goes through SetProperty, so bindings watching the property
        /// see the swap.
        /// </summary>
        public ObservableRangeCollection<Atom> AtomsCollection {
            get {
                if (_atomsCollection == null)
                {
                    _atomsCollection = new ObservableRangeCollection<Atom>();
                }
                return _atomsCollection;
            }
            set {
                SetProperty(ref _atomsCollection, value);
            } }

        public NetworkInterface NetworkInterface
        {
            get
            {
                return _networkInterface;
            }
            set
            {
                SetProperty(ref _networkInterface, value);
            }
        }

        public NetworkInterfacesGroup NetworkInterfacesGroup
        {
            get
            {
                // Null-conditional, so a group without an interface yields null here, and PC below
                // follows the same chain.
                return NetworkInterface?.NetworkInterfacesGroup;
            }
        }
        public PC PC
        {
            get
            {
                return NetworkInterfacesGroup?.PC;
            }
        }

        /// <summary>
        /// Position of this group in its interface's group list; if the group is not in that list
        /// IndexOf gives -1 and Name becomes "Atom Group 0".
        /// </summary>
        public int Index { get { return NetworkInterface.AtomsGroupsCollection.IndexOf(this); } }
        public string Name => $"Atom Group {Index + 1}";
        #endregion

        #region Methods

        /// <summary>
        /// The true argument makes any call to this method a compile-time error, so callers must
        /// switch to GetAllDescendentAtoms.
        /// </summary>
        [Obsolete("This method is obsolete. Use GetAllDescendentAtoms", true)]
        public System.Collections.Generic.IEnumerable<Atom> GetAtomsList()
        {
            return AtomsCollection;
        }

        /// <summary>
        /// Returns null for a null or empty serial; otherwise the first atom whose SerialNumber
        /// matches exactly, with ordinal, case-sensitive string equality.
        /// </summary>
        public Atom GetAtomBySerialNumber(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber) || serialNumber.Length < 1)
            {
                return null;
            }
            else
            {
                return AtomsCollection.FirstElement(a => a.SerialNumber == serialNumber);
            }
        }

        public Atom GetAtomByIP(string ip)
        {
            if (string.IsNullOrEmpty(ip) || ip.Length < 7)
            {
                return null;
            }
            else
            {
                return AtomsCollection.FirstElement(a => a.IP == ip);
            }
        }

        public Atom GetAtomByMacAddress(string macAddress)
        {
            // The address is passed by ref, so the value logged and compared below is whatever the
            // validator leaves in the variable, not necessarily the caller's original text.
            if (!MacAddresses.IsValidMacAddress(ref macAddress))
            {
                return null;
            }
            else
            {
                string msg = "Searching for Atom with MAC Address " + macAddress;
                LogManager.WriteAll(msg);
                return AtomsCollection.FirstElement(a => a.MacAddress == macAddress);
            }
        }

        /// <summary>
        /// Resolves an atom from whichever identifiers are supplied, preferring serial, then MAC,
        /// then IP. A fallback match is discarded when the found atom already has a valid
        /// identifier of a stronger kind. Example: serial "" and MAC "AA" with no MAC match falls
        /// to IP; if the IP match has a valid MAC, null is returned.
        /// </summary>
        public Atom GetAtom(string serialNumber, string ip, string macAddress = null)
        {
            Atom theAtom = null;
            if (string.IsNullOrEmpty(serialNumber))
            {
                // No serial and no MAC: the IP is the only key, and its result is returned without
                // further checks.
                if (string.IsNullOrEmpty(macAddress))
                {
                    return GetAtomByIP(ip);
                }
                else
                {
                    theAtom = GetAtomByMacAddress(macAddress);
                    if (theAtom == null)
                    {
                        // MAC lookup failed, so try IP, but only accept an atom whose own MAC is
                        // not valid; an atom with a valid, different MAC is treated as another
                        // device.
                        theAtom = GetAtomByIP(ip);
                        if (theAtom != null && theAtom.IsValidMacAddress)
                        {
                            theAtom = null;
                        }
                    }
                }
            }
            else
            {
                theAtom = GetAtomBySerialNumber(serialNumber);
                if (theAtom == null)
                {
                    // Serial lookup failed; fall back to IP when no MAC was given, otherwise to
                    // MAC.
                    if (string.IsNullOrEmpty(macAddress))
                    {
                        theAtom = GetAtomByIP(ip);
                    }
                    else
                    {
                        theAtom = GetAtomByMacAddress(macAddress);
                    }
                    if (theAtom != null)
                    {
                        // The fallback match is accepted only if the atom has neither a valid
                        // serial nor a valid MAC; otherwise null is returned so a different
                        // identified atom is not reused.
                        if (theAtom.IsValidSerialNumber || theAtom.IsValidMacAddress)
                        {
                            theAtom = null;
                        }
                    }
                }
            }
            return theAtom;
        }

        public void AddAtom(Atom atom)
        {
            // Null atoms are ignored entirely, so counters are not touched.
            if (atom == null)
            {
                return;
            }

            // Counters are bumped at every level that exists, each parent checked for null before
            // use, and only then is the atom added and the event raised.
            TotalAtoms++;
            if (NetworkInterface != null)
            {
                NetworkInterface.TotalAtoms++;
                if (NetworkInterface.NetworkInterfacesGroup != null)
                {
                    NetworkInterface.NetworkInterfacesGroup.TotalAtoms++;
                    if (NetworkInterface.NetworkInterfacesGroup.PC != null)
                    {
                        NetworkInterface.NetworkInterfacesGroup.PC.TotalAtoms++;
                    }
                }
            }
            AtomsCollection.Add(atom);
            // Raised after the atom is in the collection, so handlers can already find it there.
            AtomAdded?.Invoke(null, atom);
        }

        /// <summary>
        /// Runs the bookkeeping inside a delegate handed to Invoker.Invoke, then optionally shuts
        /// the atom's socket and waits for its receiver task outside that delegate. Waiting is only
        /// attempted when closeAtomTcpSocket is true.
        /// </summary>
        public void RemoveAtom(Atom atom, bool closeAtomTcpSocket = true, bool waitClientTcpReceiverTaskToExitIfNeeded = true)
        {
            Invoker.Invoke(() =>
            {
                LogManager.WriteAll($"Removing Atom {atom?.SerialNumber} from Atom group with {AtomsCollection.Count} atoms");
                // Decrements all four counters; unlike AddAtom these parent accesses have no null
                // checks.
                TotalAtoms--;
                NetworkInterface.TotalAtoms--;
                NetworkInterface.NetworkInterfacesGroup.TotalAtoms--;
                NetworkInterface.NetworkInterfacesGroup.PC.TotalAtoms--;

                // Directories are cleared and AtomRemoved raised before handlers are detached and
                // the atom leaves the collection, so subscribers still see the atom in the group.
                atom?.RemoveAllDirectories();
                AtomRemoved?.Invoke(null, atom);
                atom?.RemoveHandlers();
                AtomsCollection.Remove(atom);

                LogManager.WriteAll($"Atom {atom?.SerialNumber} removed from Atom group: Collection count= {AtomsCollection.Count } TotalAtoms={TotalAtoms}, NetworkInterface.TotalAtoms={NetworkInterface.TotalAtoms}, NetworkInterface.NetworkInterfacesGroup.TotalAtoms={NetworkInterface.NetworkInterfacesGroup.TotalAtoms},NetworkInterface.NetworkInterfacesGroup.PC={ NetworkInterface.NetworkInterfacesGroup.PC}");
            }, true);

            if (closeAtomTcpSocket)
            {
                atom?.AtomSocket?.CloseSocket("Shutdown Atom TCP sockets");
                // Socket close errors are caught and logged here so the wait step below still
                // runs.
                try
                {
                    atom?.AtomSocket?.CloseSocket("Shutdown Atom TCP sockets");
                }
                catch (Exception ex)
                {
                    string msg = "Exception when closing TCP client socket for Atom " + atom?.SerialNumber + " on adapter " +atom?.AtomsGroup?.NetworkInterface?.AdapterIP + ": " + ex.Message;
                    WriteAll(msg, ex.StackTrace, LogMessageType.Error);
                }

                if (waitClientTcpReceiverTaskToExitIfNeeded)
                {
                    // Errors while waiting are logged and swallowed, so RemoveAtom does not throw
                    // from this step.
                    try
                    {
                        LogManager.WriteAll("Waiting for client TCP receiver task to exit on adapter " + NetworkInterface?.AdapterIP + " for Atom " + atom?.SerialNumber + " with IP " + atom?.IP);
                        atom?.AtomSocket?.WaitForClientTCPReceiverTaskToExitIfNeeded();
                    }
                    catch (Exception ex)
                    {
                        string msg = "Exception when waiting for client TCP receiver task to exit on adapter " + NetworkInterface?.AdapterIP + " for Atom " + atom?.SerialNumber + " with IP " + atom?.IP + ": " + ex.Message;
                        WriteAll(msg, ex.StackTrace, LogMessageType.Error);
                    }
                }

            }
        }

        /// <summary>
        /// Closes each atom's socket in turn; each close has its own try/catch, so one failing
        /// socket is logged and the loop moves on to the rest.
        /// </summary>
        public void CloseAllAtomsTCPSocket()
        {
            LogManager.WriteAll($"Closing all TCP clients sockets on Atom Group {Index + 1} for adapter {NetworkInterface?.AdapterIP}");
            foreach (var item in AtomsCollection.GetList())
            {
                try
                {
                    item?.AtomSocket?.CloseSocket("Closing all TCP client sockets on Atom " + item?.SerialNumber + " for adapter " + item?.AtomsGroup?.NetworkInterface?.AdapterIP);
                }
                catch (Exception ex)
                {
                    string msg = "CloseSocketException when closing TCP client sockets on Atom " + item?.SerialNumber + " for adapter " + item?.AtomsGroup?.NetworkInterface?.AdapterIP + ": " + ex.Message;
                    WriteAll(msg, ex.StackTrace, LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// Waits atom by atom for each receiver task; a failure on one atom is logged and does not
        /// stop the waits for the others.
        /// </summary>
        public void WaitForAllClientTCPReceiverTasksToExitIfNeeded()
        {
            LogManager.WriteAll($"Waiting for all TCP clients tasks to exit on Atom Group {Index + 1} for adapter {NetworkInterface?.AdapterIP} to exit");
            foreach (var item in AtomsCollection.GetList())
            {
                try
                {
                    LogManager.WriteAll("Waiting for all TCP client threads to exit on Atom " + item?.SerialNumber + " for adapter " + item?.AtomsGroup?.NetworkInterface?.AdapterIP);
                    item?.AtomSocket?.WaitForClientTCPReceiverTaskToExitIfNeeded();
                }
                catch (Exception ex)
                {
                    string msg = "Exception when waiting for all TCP client threads to exit on Atom " + item?.SerialNumber + " for adapter " + item?.AtomsGroup?.NetworkInterface?.AdapterIP + ": " + ex.Message;
                    WriteAll(msg, ex.StackTrace, LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// Both flags default to false, so by default atoms are detached without touching sockets.
        /// Waiting happens only when closing was also requested, and closing comes first.
        /// </summary>
        public void RemoveAllAtoms(bool closeAllAtomsTCPSockets = false, bool waitForAllClientTCPReceiverTasksToExitIfNeeded = false)
        {
            LogManager.WriteAll("Removing All Atom");

            if (closeAllAtomsTCPSockets)
            {
                CloseAllAtomsTCPSocket();
                if (waitForAllClientTCPReceiverTasksToExitIfNeeded)
                {
                    WaitForAllClientTCPReceiverTasksToExitIfNeeded();
                }
            }

            // Each atom gets the same detach sequence as in RemoveAtom (directories, event,
            // handlers), but counters are adjusted once for the whole group below instead of per
            // atom.
            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    item.RemoveAllDirectories();
                    AtomRemoved?.Invoke(null, item);
                    item.RemoveHandlers();
                }
            }
            // Parent counters are reduced by the collection count before the Clear call below, so
            // the count still reflects the atoms being removed. Example: 5 atoms and interface
            // TotalAtoms 12 leaves the interface at 7.
            TotalAtoms = 0;
            if (NetworkInterface != null)
            {
                NetworkInterface.TotalAtoms -= AtomsCollection.Count;
                if (NetworkInterface.NetworkInterfacesGroup != null)
                {
                    NetworkInterface.NetworkInterfacesGroup.TotalAtoms -= AtomsCollection.Count;
                    if (NetworkInterface.NetworkInterfacesGroup.PC != null)
                    {
                        NetworkInterface.NetworkInterfacesGroup.PC.TotalAtoms -= AtomsCollection.Count;
                    }
                }
            }
            if (AtomsCollection == null)
            {
                AtomsCollection = new ObservableRangeCollection<Atom>();
            }
            else
            {
                AtomsCollection.Clear();
            }
            LogManager.WriteAll("All Atom Removed");
        }

        /// <summary>
        /// Hands removal to the owning interface with the same two flags; with no interface nothing
        /// happens.
        /// </summary>
        public void RemoveFromParent(bool closeAllAtomsTCPSockets = true, bool waitForAllClientTCPReceiverTasksToExitIfNeeded = true)
        {
            NetworkInterface?.RemoveAtomsGroup(this, closeAllAtomsTCPSockets, waitForAllClientTCPReceiverTasksToExitIfNeeded);
        }
        /// <summary>
        /// Adds up the directory counts of all non-null atoms and stores the total in
        /// TotalDirectories; 3 atoms with 2, 0 and 4 directories give 6.
        /// </summary>
        private void ComputeTotalDirectories()
        {
            var v = 0;
            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    v += item.AtomDirectories.Count;
                }
            }
            TotalDirectories = v;
        }

        private void ComputeTotalFiles()
        {
            decimal n;
            n = 0m;
            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    n += item.AtomDirectories.Count;
                }
            }
            TotalFiles = n;
        }

        /// <summary>
        /// Applies the setting to this group, then optionally upward and downward. The parent call
        /// passes false for setChildren so it does not fan back down into sibling groups, while
        /// setParents keeps climbing. Atoms get false for their second flag, so they do not cascade
        /// further.
        /// </summary>
        public void ScheduleCommand(bool enable, bool setChildren, bool setParents = false)
        {
            ScheduleCommand(enable);
            if (setParents)
            {
                NetworkInterface?.ScheduleCommand(enable, false, setParents);
            }
            if (setChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.ScheduleCommand(enable, false);
                }
            }
        }

        /// <summary>
        /// Same up-and-down pattern as ScheduleCommand, but every caller must pass both flags since
        /// neither has a default.
        /// </summary>
        public void EnableDiskCommand(bool enable, bool setChildren, bool setParents)
        {
            EnableDiskCommand(enable);
            if (setParents)
            {
                NetworkInterface?.EnableDiskCommand(enable, false, setParents);
            }
            if (setChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.EnableDiskCommand(enable, false);
                }
            }
        }

        /// <summary>
        /// Restarts the group's own average-speed measurement, then the parent chain without
        /// fanning down, then each atom with cascading disabled.
        /// </summary>
        public void RestartAverageNetworkSpeedMeasurement(bool restartChildren, bool restartParents)
        {
            RestartAverageNetworkSpeedMeasurement();
            if (restartParents)
            {
                NetworkInterface?.RestartAverageNetworkSpeedMeasurement(false, restartParents);
            }
            if (restartChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.RestartAverageNetworkSpeedMeasurement(false);
                }
            }
        }

        /// <summary>
        /// Reset counterpart of the average-speed restart, following the same parent-then-children
        /// order.
        /// </summary>
        public void ResetAverageNetworkSpeedMeasurement(bool resetChildren, bool resetParents)
        {
            ResetAverageNetworkSpeedMeasurement();
            if (resetParents)
            {
                NetworkInterface?.ResetAverageNetworkSpeedMeasurement(false, resetParents);
            }
            if (resetChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.ResetAverageNetworkSpeedMeasurement(false);
                }
            }
        }

        /// <summary>
        /// Recomputes this group's average speed before asking parents or children to update
        /// theirs.
        /// </summary>
        public void UpdateAverageNetworkSpeed(bool updateChildren, bool updateParents)
        {
            UpdateAverageNetworkSpeed();
            if (updateParents)
            {
                NetworkInterface?.UpdateAverageNetworkSpeed(false, updateParents);
            }
            if (updateChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.UpdateAverageNetworkSpeed(false);
                }
            }
        }

        /// <summary>
        /// Real-time counterpart of the average-speed restart, with the same flag handling.
        /// </summary>
        public void RestartRealTimeNetworkSpeedMeasurement(bool restartChildren, bool restartParents)
        {
            RestartRealTimeNetworkSpeedMeasurement();
            if (restartParents)
            {
                NetworkInterface?.RestartRealTimeNetworkSpeedMeasurement(false, restartParents);
            }

            if (restartChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.RestartRealTimeNetworkSpeedMeasurement(false);
                }
            }
        }
        /// <summary>
        /// Resets this group's real-time measurement, then optionally the parent chain and each
        /// atom without further cascading.
        /// </summary>
        public void ResetRealTimeNetworkSpeedMeasurement(bool resetChildren, bool resetParents)
        {
            ResetRealTimeNetworkSpeedMeasurement();
            if (resetParents)
            {
                NetworkInterface?.ResetRealTimeNetworkSpeedMeasurement(false, resetParents);
            }

            if (resetChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.ResetRealTimeNetworkSpeedMeasurement(false);
                }
            }
        }

        /// <summary>
        /// Updates this group's real-time speed first, then optionally parents and atoms, with the
        /// same flag pattern.
        /// </summary>
        public void UpdateRealTimeNetworkSpeed(bool updateChildren, bool updateParents)
        {
            UpdateRealTimeNetworkSpeed();
            if (updateParents)
            {
                NetworkInterface?.UpdateRealTimeNetworkSpeed(false, updateParents);
            }

            if (updateChildren)
            {
                foreach (var item in AtomsCollection.GetList())
                {
                    item?.UpdateRealTimeNetworkSpeed(false);
                }
            }
        }

        /// <summary>
        /// Atoms are both the direct children and the only descendants of a group, so this and
        /// GetAllDescendentAtoms return the same live collection.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<BaseAtomObject> GetChildrenCollection()
        {
            return AtomsCollection;
        }
        public override System.Collections.Generic.IEnumerable<Atom> GetAllDescendentAtoms()
        {
            return AtomsCollection;
        }

        /// <summary>
        /// Matches with Equals, so the result depends on how Atom defines equality.
        /// </summary>
        public override bool IsAtomExist(Atom atomQuey)
        {
            return AtomsCollection?.FirstElement(x => x.Equals(atomQuey)) != null;
        }
        /// <summary>
        /// An empty group counts as complete. Otherwise any incomplete atom gives false, and the
        /// result is true only if at least one non-null atom was checked, so a collection holding
        /// only nulls returns false.
        /// </summary>
        public override bool IsFilesListCompleted()
        {
            var n = 0;
            if (AtomsCollection.Count == 0)
            {
                return true;
            }

            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    if (!item.IsFilesListCompleted())
                    {
                        return false;
                    }
                    n += 1;
                }
            }

            return n > 0;
        }
        /// <summary>
        /// Lets each atom apply the time-period selection, sums the per-atom counts into this
        /// group, and derives a tri-state Selected from them. The Download bit of selectionType
        /// decides whether the downloaded/not-downloaded counters are tracked and which rule sets
        /// Selected.
        /// </summary>
        public override bool? Select(TimePeriodCollection timePeriodCollection, BaseAtomObject.SelectionType selectionType)
        {
            bool result;
            result = (selectionType & BaseAtomObject.SelectionType.Download) == BaseAtomObject.SelectionType.Download;
            // With no atoms everything is zeroed and the group is unselected; the download
            // counters are cleared only in Download mode.
            if (AtomsCollection.Count == 0)
            {
                Selected = false;
                SelectedFilesCount = 0m;
                SelectedFilesSizeInBytes = 0m;
                if (result)
                {
                    SelectedFilesDownloadedCount = 0m;
                    SelectedFilesDownloadedSizeInBytes = 0m;
                    SelectedFilesNotDownloadedCount = 0m;
                    SelectedFilesNotDownloadedSizeInBytes = 0m;
                }
                return false;
            }

            decimal selectedCount;
            selectedCount = 0m;
            decimal selectedFilesSizeInBytes;
            selectedFilesSizeInBytes = 0m;
            decimal selectedFilesDownloadedCount;
            selectedFilesDownloadedCount = 0m;
            decimal selectedFilesDownloadedSizeInBytes;
            selectedFilesDownloadedSizeInBytes = 0m;
            decimal selectedFilesNotDownloadedCount;
            selectedFilesNotDownloadedCount = 0m;
            decimal selectedFilesNotDownloadedSizeInBytes;
            selectedFilesNotDownloadedSizeInBytes = 0m;

            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    item.Select(timePeriodCollection, selectionType);
                    selectedCount += item.SelectedFilesCount;
                    selectedFilesSizeInBytes += item.SelectedFilesSizeInBytes;
                    if (result)
                    {
                        selectedFilesDownloadedCount += item.SelectedFilesDownloadedCount;
                        selectedFilesDownloadedSizeInBytes += item.SelectedFilesDownloadedSizeInBytes;
                        selectedFilesNotDownloadedCount += item.SelectedFilesNotDownloadedCount;
                        selectedFilesNotDownloadedSizeInBytes += item.SelectedFilesNotDownloadedSizeInBytes;
                    }
                }
            }

            SelectedFilesCount = selectedCount;
            SelectedFilesSizeInBytes = selectedFilesSizeInBytes;
            bool? selected;
            if (result)
            {
                SelectedFilesDownloadedCount = selectedFilesDownloadedCount;
                SelectedFilesDownloadedSizeInBytes = selectedFilesDownloadedSizeInBytes;
                SelectedFilesNotDownloadedCount = selectedFilesNotDownloadedCount;
                SelectedFilesNotDownloadedSizeInBytes = selectedFilesNotDownloadedSizeInBytes;
                // Download mode: nothing selected or everything already downloaded gives false,
                // everything still pending gives true, and a mix gives null. Example: 10 selected,
                // 4 downloaded, 6 not gives null.
                if (selectedCount == 0m || selectedFilesDownloadedCount == selectedCount)
                {
                    Selected = false;
                }
                else if (selectedFilesNotDownloadedCount == selectedCount)
                {
                    Selected = true;
                }
                else
                {
                    selected = null;
                    Selected = selected;
                }
            }
            else if (TotalFiles == selectedCount)
            {
                Selected = true;
            }
            else if (selectedCount > 0m)
            {
                selected = null;
                Selected = selected;
            }
            else
            {
                Selected = false;
            }

            selected = base.Selected;
            bool? interfaceSelected;
            bool? groupSelected;
            // When the group ends up selected or partial, the interface and its interfaces group
            // are both set to null (partial) so the tree above reflects a selection beneath it; a
            // false result leaves them untouched.
            if (!(selected.GetValueOrDefault() == false & selected.HasValue) && NetworkInterface != null)
            {
                var networkInterface = NetworkInterface;
                interfaceSelected = null;
                networkInterface.Selected = interfaceSelected;

                var networkInterfacesGroup = NetworkInterface.NetworkInterfacesGroup;
                groupSelected = null;
                networkInterfacesGroup.Selected = groupSelected;
            }

            return base.Selected;
        }

        /// <summary>
        /// Selects at atom level rather than file level. Atoms whose SelectAtom returns true or
        /// null are counted; all counted gives true, some gives null, none gives false. Example: 3
        /// atoms with 2 counted gives null.
        /// </summary>
        public override bool? SelectAtom(TimePeriodCollection timePeriodCollection)
        {
            if (AtomsCollection.Count == 0)
            {
                Selected = false;
                return false;
            }
            decimal selectedAtomsCount;
            selectedAtomsCount = 0m;
            bool? atomSelected;
            bool notSelected;
            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    atomSelected = item.SelectAtom(timePeriodCollection);
                    notSelected = false;
                    if (!(atomSelected.GetValueOrDefault() == notSelected & atomSelected.HasValue))
                    {
                        selectedAtomsCount += 1m;
                    }
                }
            }

            if (selectedAtomsCount == AtomsCollection.Count)
            {
                Selected = true;
            }
            else if (selectedAtomsCount > 0m)
            {
                atomSelected = null;
                Selected = atomSelected;
            }
            else
            {
                Selected = false;
            }

            atomSelected = base.Selected;
            notSelected = false;

            bool? interfaceSelected;
            bool? groupSelected;
            // As in Select, a true or partial result marks the interface and interfaces group as
            // partial.
            if (!(atomSelected.GetValueOrDefault() == notSelected & atomSelected.HasValue) && NetworkInterface != null)
            {
                var networkInterface = NetworkInterface;
                interfaceSelected = null;
                networkInterface.Selected = interfaceSelected;

                var networkInterfacesGroup = NetworkInterface.NetworkInterfacesGroup;
                groupSelected = null;
                networkInterfacesGroup.Selected = groupSelected;
            }

            return base.Selected;
        }
        /// <summary>
        /// Returns at once when the group is already false. Otherwise every atom is unselected
        /// before the group's own flag is cleared.
        /// </summary>
        public override void UnselectAtom()
        {
            var selected = Selected;
            bool? notSelected = false;
            if (selected.GetValueOrDefault() == notSelected.GetValueOrDefault() & selected.HasValue == notSelected.HasValue)
            {
                return;
            }

            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    item.UnselectAtom();
                }
            }
            Selected = false;
        }
        public override void Unselect(BaseAtomObject.SelectionType selectionType)
        {
            var selected = base.Selected;
            bool? notSelected = false;
            // Skips work only when the group is both unselected and its counters are already clear
            // for this selection type; a false flag with stale counts still triggers the full
            // reset.
            if (selected.GetValueOrDefault() == notSelected.GetValueOrDefault() & selected.HasValue == notSelected.HasValue && IsSelectionCountClear(selectionType))
            {
                return;
            }

            foreach (var item in AtomsCollection.GetList())
            {
                if (item != null)
                {
                    item.Unselect(selectionType);
                }
            }

            // The download-related counters are cleared only when the Download bit is set; the
            // general file count and size are always cleared.
            if ((selectionType & BaseAtomObject.SelectionType.Download) == BaseAtomObject.SelectionType.Download)
            {
                SelectedFilesDownloadedCount = 0m;
                SelectedFilesDownloadedSizeInBytes = 0m;
                SelectedFilesNotDownloadedSizeInBytes = 0m;
                SelectedFilesNotDownloadedCount = 0m;
            }
            SelectedFilesCount = 0m;
            SelectedFilesSizeInBytes = 0m;
            base.Selected = false;
        }
        #endregion
    }
}
