/*
 * Represents one atom device as a node under a chain of PC, NetworkInterfacesGroup,
 * NetworkInterface and AtomsGroup, and owns a collection of AtomDirectory objects that hold
 * AtomFile objects. Most properties are fields exposed through SetProperty, while a few derive
 * state: connection history, the file-data command flag, and SampleRate and Gain created on first
 * read. The directory and file methods keep running totals consistent by changing the same
 * counters on this atom and on each ancestor, with collection changes passed to Invoker with its
 * main-thread flag set. The selection methods push a selection into directories or files, sum
 * their selected counts back into this atom, set a three-state Selected value and mark ancestors
 * as partly selected. The constructor subscribes to the PC's mirror-root event, and
 * RemoveHandlers, called from FreeManagedResources, detaches it.
 */
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Network;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Pritarix.Standard.Atoms;

namespace Pritarix.Standard.Atoms.Models
{
  /// <summary>
  /// Inherits its counters, Selected state, TimeRange, StartDate and EndDate, and the parameterless
  /// measurement and command methods from BaseAtomObject; this class adds the device fields and the
  /// code that forwards changes to the ancestors reached through AtomsGroup.
  /// </summary>
  public class Atom : BaseAtomObject
  {
    /// <summary>
    /// Public lock object that no method in this class locks on; because it is a public field,
    /// outside code can synchronize on the same per-atom instance.
    /// </summary>
    public object CommandLock = new object();
    /// <summary>
    /// Starts as an empty string rather than null, so NameId can be read as a string before
    /// anything assigns it.
    /// </summary>
    private string _nameId = string.Empty;
    /// <summary>
    /// Left null until assigned; IsValidSerialNumber treats null and empty the same way.
    /// </summary>
    private string _serialNumber;
    private int _discoveryResponsePacketCount;
    private int _discoveryCommandCount;
    private int _connectionCount;
    private int _disconnectionCount;
    private bool _isConnected;
    private bool _hasConnectedBefore;
    private string _ip;
    private string _macAddress;
    private float _batteryVoltageInVolt;
    private float _batteryCurrentInAmps;
    private float _batteryChargeInPercent;
    private string _mCFirmwareVersion;
    private string _tCFirmwareVersion;
    private string _sGFirmwareVersion;
    private SampleRate _sampleRate;
    private Gain _gain;
    private string _commandVersion;
    private bool _ignoreInComputeTimeWindow;
    /// <summary>
    /// Plotting defaults to on, while the other real-time flags (monitor, save, upload) start
    /// false.
    /// </summary>
    private bool _plotRealTimeData = true;
    /// <summary>
    /// Created in the constructor with a back reference to this atom, so the socket can reach the
    /// atom that owns it.
    /// </summary>
    private Services.AtomSocket _atomSocket;
    private ObservableRangeCollection<AtomDirectory> _atomDirectories;
    private string _description = string.Empty;
    /// <summary>
    /// Writing this through the LastAtomCommandSent setter also recomputes
    /// IsFileDataLastCommandSent.
    /// </summary>
    private Services.AtomSocket.AtomCommand _lastAtomCommandSent;
    private bool _realTimeMonitorEnable;
    private bool _saveRealTimeData;
    private bool _uploadRealTimeDataToServer;
    private AtomsGroup _atomsGroup;
    /// <summary>
    /// Changed only by the LastAtomCommandSent setter in this class, which keeps it true across a
    /// FileData command followed by None.
    /// </summary>
    private bool _isFileDataLastCommandSent;

    /// <summary>
    /// _atomsGroup is assigned before anything else because the PC property is resolved through
    /// AtomsGroup, and the event subscription at the end of the constructor depends on it.
    /// </summary>
    public Atom(AtomsGroup atomsGroup = null) : base(atomsGroup) {
            _atomsGroup      = atomsGroup;
            // The socket is given this atom as its owner; the AtomSocket property can replace it
            // later.
            _atomSocket      = new Services.AtomSocket(this);

            bool invokeOnMainThread = true;
            // The directory collection is created through Invoker with the main-thread flag, as
            // are the later changes to it in AddDirectory, AddDirectories, RemoveDirectory and
            // RemoveAllDirectories.
            Invoker.Invoke(() => {
                AtomDirectories  = new ObservableRangeCollection<AtomDirectory>();
            }, invokeOnMainThread);

            // Sets the bounds of the network-speed range held by the base class for this atom.
            MinNetworkSpeedInBytesPerSecond   = 0d;
            MaxNetworkSpeedInBytesPerSecond   = 153600d;

            // An atom counts itself as exactly one atom; TotalConnectedAtoms is likewise kept at 0
            // or 1 by the IsConnected setter.
            TotalAtoms       = 1;

            // Subscribes only when the full ancestor chain already exists at construction. An atom
            // built without an AtomsGroup, or with an incomplete chain, does not receive
            // mirror-root changes.
            if (PC != null)
              PC.MirrorRootDirectoryChanged += OnMirrorRootDirectoryChanged;
    }

    #region Public Property

    /// <summary>
    /// Gets or sets a value indicating whether ignore in compute time window.
    /// </summary>
    public bool IgnoreInComputeTimeWindow {
      get {
        return _ignoreInComputeTimeWindow;
      }
      set {
        // Assigned through SetProperty, the pattern this class uses for its bound properties, so
        // observers of the object are told of the change.
        SetProperty(ref _ignoreInComputeTimeWindow, value);
      }
    }

    public string NameId {
      get {
        return _nameId;
      }
      set {
        SetProperty(ref _nameId, value);
      }
    }

    public string Description {
      get {
        return _description;
      }
      set {
        SetProperty(ref _description, value);
      }
    }

    public string SerialNumber {
      get {
        return _serialNumber;
      }
      set {
        SetProperty(ref _serialNumber, value);
      }
    }

    public bool IsValidSerialNumber {
      get {
        // A non-null, non-empty string is valid, including one made only of spaces. This is
        // computed on each read and raises no change notification of its own.
        return _serialNumber != null && _serialNumber.Length>0;
      }
    }

    public int DiscoveryResponsePacketCount {
      get {
        return _discoveryResponsePacketCount;
      }
      set {
        SetProperty(ref _discoveryResponsePacketCount, value);
      }
    }

    public int DiscoveryCommandCount {
      get {
        return _discoveryCommandCount;
      }
      set {
        SetProperty(ref _discoveryCommandCount, value);
      }
    }

    public int ConnectionCount {
      get {
        return _connectionCount;
      }
      set {
        SetProperty(ref _connectionCount, value);
      }
    }

    public int DisconnectionCount {
      get {
        return _disconnectionCount;
      }
      set {
        SetProperty(ref _disconnectionCount, value);
      }
    }

    public bool IsConnected {
      get {
        return _isConnected;
      }
      set {
        // HasConnectedBefore latches: it is set on the first true and nothing here clears it. For
        // example, false, then true, then false leaves HasConnectedBefore true.
        if (!HasConnectedBefore && value==true) {
          HasConnectedBefore = true;
        }
        SetProperty(ref _isConnected, value);
        // Derived from the field after SetProperty, so this atom contributes 1 to the connected
        // total while connected and 0 otherwise.
        TotalConnectedAtoms = _isConnected?1:0;
      }
    }

    public bool HasConnectedBefore {
      get {
        return _hasConnectedBefore;
      }
      set {
        SetProperty(ref _hasConnectedBefore, value);
      }
    }

    /// <summary>
    /// Plain auto-property with no change notification, unlike the properties around it.
    /// </summary>
    public bool IsWifiReset { get; set; }

    public string IP {
      get {
        return _ip;
      }
      set {
        SetProperty(ref _ip, value);
      }
    }

    /// <summary>
    /// Gets or sets the battery voltage in volt.
    /// </summary>
    public float BatteryVoltageInVolt {
      get {
        return _batteryVoltageInVolt;
      }
      set {
        SetProperty(ref _batteryVoltageInVolt, value);
      }
    }

    /// <summary>
    /// Gets or sets the battery current in amps.
    /// </summary>
    public float BatteryCurrentInAmps {
      get {
        return _batteryCurrentInAmps;
      }
      set {
        SetProperty(ref _batteryCurrentInAmps, value);
      }
    }

    /// <summary>
    /// Gets or sets the battery charge in percent.
    /// </summary>
    public float BatteryChargeInPercent {
      get {
        return _batteryChargeInPercent;
      }
      set {
        SetProperty(ref _batteryChargeInPercent, value);
      }
    }

    /// <summary>
    /// Gets or sets the mc firmware version.
    /// </summary>
    public string MCFirmwareVersion {
      get {
        return _mCFirmwareVersion;
      }
      set {
        SetProperty(ref _mCFirmwareVersion, value);
      }
    }

    /// <summary>
    /// Gets or sets the tc firmware version.
    /// </summary>
    public string TCFirmwareVersion {
      get {
        return _tCFirmwareVersion;
      }
      set {
        SetProperty(ref _tCFirmwareVersion, value);
      }
    }

    /// <summary>
    /// Gets or sets the sg firmware version.
    /// </summary>
    public string SGFirmwareVersion {
      get {
        return _sGFirmwareVersion;
      }
      set {
        SetProperty(ref _sGFirmwareVersion, value);
      }
    }

    public SampleRate SampleRate {
      get {
        // Created on first read, so the getter does not return null. Assigning null makes the next
        // read create a fresh default SampleRate.
        if (_sampleRate == null)
          _sampleRate = new SampleRate();

        return _sampleRate;
      }
      set {
        SetProperty(ref _sampleRate, value);
      }
    }

    public Gain Gain {
      get {
        // Same rule as SampleRate: a missing or null Gain is replaced by a new default instance
        // when read.
        if (_gain == null)
          _gain = new Gain();

        return _gain;
      }
      set {
        SetProperty(ref _gain, value);
      }
    }

    public string CommandVersion {
      get {
        return _commandVersion;
      }
      set {
        SetProperty(ref _commandVersion, value);
      }
    }

    public Atoms.Services.AtomSocket AtomSocket {
      get {
        return _atomSocket;
      }

      set {
        SetProperty(ref _atomSocket, value);
      }
    }

    public AtomsGroup AtomsGroup {
      get {
        return _atomsGroup;
      }
      set {
        SetProperty(ref _atomsGroup, value);
      }
    }
    
    /// <summary>
    /// These three properties null-propagate, so a missing link anywhere in the chain makes that
    /// level and every level above it null.
    /// </summary>
    public NetworkInterface NetworkInterface => AtomsGroup?.NetworkInterface;
    public NetworkInterfacesGroup NetworkInterfacesGroup => NetworkInterface?.NetworkInterfacesGroup;
    public PC PC => NetworkInterfacesGroup?.PC;

    public ObservableRangeCollection<AtomDirectory> AtomDirectories {
      get {
        return _atomDirectories;
      }

      set {
        SetProperty(ref _atomDirectories, value);
      }
    }

    /// <summary>
    /// Gets or sets the mac address.
    /// </summary>
    public string MacAddress {
      get {
        return _macAddress;
      }
      set {
        SetProperty(ref _macAddress, value);
      }
    }

    public Services.AtomSocket.AtomCommand LastAtomCommandSent {
      get {
        return _lastAtomCommandSent;
      }

      set {
        SetProperty(ref _lastAtomCommandSent, value);
        // IsFileDataLastCommandSent becomes true when FileData is sent and stays true while None
        // follows it; any other command clears it. For example, FileData gives true, then None
        // keeps true, then another command gives false, and a later None leaves it false.
        if(_lastAtomCommandSent == Services.AtomSocket.AtomCommand.FileData || 
          (_lastAtomCommandSent == Services.AtomSocket.AtomCommand.None && IsFileDataLastCommandSent)) {
          IsFileDataLastCommandSent = true;
        } else {
          IsFileDataLastCommandSent = false;
        }
      }
    }

    public bool RealTimeMonitorEnable {
      get {
        return _realTimeMonitorEnable;
      }

      set {
        SetProperty(ref _realTimeMonitorEnable, value);
      }
    }

    public bool SaveRealTimeData {
      get {
        return _saveRealTimeData;
      }

      set {
        SetProperty(ref _saveRealTimeData, value);
      }
    }

    public bool UploadRealTimeDataToServer {
      get {
        return _uploadRealTimeDataToServer;
      }

      set {
        SetProperty(ref _uploadRealTimeDataToServer, value);
      }
    }

    public bool PlotRealTimeData {
      get {
        return _plotRealTimeData;
      }

      set {
        SetProperty(ref _plotRealTimeData, value);
      }
    }
    public bool IsFileDataLastCommandSent {
      get {
        return _isFileDataLastCommandSent;
      }

      set {
        SetProperty(ref _isFileDataLastCommandSent, value);
      }
    }

    public bool IsValidMacAddress {
      get {
        // The field is passed by ref, so the helper can replace _macAddress directly rather than
        // through the MacAddress setter.
        return MacAddresses.IsValidMacAddress(ref _macAddress);
      }
    }

    /// <summary>
    /// Both properties return null when the collection is null or when FirstElement or LastElement
    /// gives nothing that casts to AtomDirectory.
    /// </summary>
    public AtomDirectory FirstDirectory => AtomDirectories?.FirstElement() as AtomDirectory;

    public AtomDirectory LastDirectory => AtomDirectories?.LastElement() as AtomDirectory;

    #endregion

    #region Public Methods

    /// <summary>
    /// Creates the simulator.
    /// </summary>
    /// <param name="localUdpPort">The local UDP port.</param>
    /// <param name="remoteUdpPort">The remote UDP port.</param>
    public void CreateSimulator(int localUdpPort = Services.AtomNetworkConstants.UDP_ATOM_PORT, int remoteUdpPort = Services.AtomNetworkConstants.UDP_PC_PORT) {
      // Delegates to the socket; the default ports come from AtomNetworkConstants, and a caller
      // can swap them to run against another endpoint.
      AtomSocket.CreateSimulatorDiscoveryReceiverThread(localUdpPort, remoteUdpPort);
    }

    /// <summary>
    /// Applies the command to this atom through the base overload, then, if asked, forwards it to
    /// AtomsGroup with false and true as the extra flags. The parent-forwarding methods below use
    /// the same pattern. AtomsGroup must not be null when setParents is true.
    /// </summary>
    public void ScheduleCommand(bool enable, bool setParents) {
      ScheduleCommand(enable);

      if (setParents)
        AtomsGroup.ScheduleCommand(enable, false, true);
    }

    public void EnableDiskCommand(bool enable, bool setParents) {
      EnableDiskCommand(enable);

      if (setParents)
        AtomsGroup.EnableDiskCommand(enable, false, true);
    }

    /// <summary>
    /// Same pattern as ScheduleCommand: the base method runs on this atom first, and the parent
    /// call follows only when the flag is set.
    /// </summary>
    public void RestartAverageNetworkSpeedMeasurement(bool restartParents) {
      RestartAverageNetworkSpeedMeasurement();

      if (restartParents)
        AtomsGroup.RestartAverageNetworkSpeedMeasurement(false, true);
    }

    /// <summary>
    /// Reset counterpart of the restart method above; the parent is reset after this atom.
    /// </summary>
    public void ResetAverageNetworkSpeedMeasurement(bool resetParents) {
      ResetAverageNetworkSpeedMeasurement();

      if (resetParents)
        AtomsGroup.ResetAverageNetworkSpeedMeasurement(false, true);
    }

    /// <summary>
    /// Updates the average network.
    /// </summary>
    public void UpdateAverageNetworkSpeed(bool updateParents) {
      // Recomputes this atom's average first, so the group's update that follows sees this atom's
      // new value.
      UpdateAverageNetworkSpeed();

      if (updateParents)
        AtomsGroup.UpdateAverageNetworkSpeed(false, true);
    }

    /// <summary>
    /// Real-time counterpart of the average-speed restart, following the same order of this atom
    /// first, then the parent.
    /// </summary>
    public void RestartRealTimeNetworkSpeedMeasurement(bool restartParents) {
      RestartRealTimeNetworkSpeedMeasurement();

      if (restartParents)
        AtomsGroup.RestartRealTimeNetworkSpeedMeasurement(false, true);
    }

    /// <summary>
    /// Resets this atom's real-time measurement before the optional parent reset.
    /// </summary>
    public void ResetRealTimeNetworkSpeedMeasurement(bool resetParents) {
      ResetRealTimeNetworkSpeedMeasurement();

      if (resetParents)
        AtomsGroup.ResetRealTimeNetworkSpeedMeasurement(false, true);
    }

    /// <summary>
    /// Updates the real time network speed.
    /// </summary>
    public void UpdateRealTimeNetworkSpeed(bool updateParents) {
      // Updates this atom's real-time speed before the parent's, in the same order as the
      // average-speed update.
      UpdateRealTimeNetworkSpeed();

      if (updateParents)
        AtomsGroup.UpdateRealTimeNetworkSpeed(false, true);
    }

    /// <summary>
    /// Adds one to TotalDirectories on this atom and on each of the four ancestors, then appends
    /// the directory and recomputes StartDate and EndDate. The ancestor lines have no null checks,
    /// so the whole chain must exist. For example, an atom with 3 directories under a PC with 10
    /// ends with 4 and 11.
    /// </summary>
    public void AddDirectory(AtomDirectory directory) {
      Invoker.Invoke(() => {
        TotalDirectories = TotalDirectories + 1;
        AtomsGroup.TotalDirectories += 1;
        AtomsGroup.NetworkInterface.TotalDirectories += 1;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.TotalDirectories += 1;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.TotalDirectories += 1;
        AtomDirectories?.Add(directory);
        UpdateStartEndDateUsingValidDirectoriesTime();
      }, true);
    }

    /// <summary>
    /// Adds the list's Count once per level instead of once per item, and appends with a single
    /// AddRange that uses Add as its notification action. An empty list leaves the counters
    /// unchanged; a null list throws when Count is read.
    /// </summary>
    public void AddDirectories(List<AtomDirectory> atomDirectoriesList) {
      Invoker.Invoke(() => {
        TotalDirectories = TotalDirectories + atomDirectoriesList.Count;
        AtomsGroup.TotalDirectories += atomDirectoriesList.Count;
        AtomsGroup.NetworkInterface.TotalDirectories += atomDirectoriesList.Count;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.TotalDirectories += atomDirectoriesList.Count;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.TotalDirectories += atomDirectoriesList.Count;
        AtomDirectories.AddRange(atomDirectoriesList, NotifyCollectionChangedAction.Add);
        UpdateStartEndDateUsingValidDirectoriesTime();
      }, true);
    }

    /// <summary>
    /// Adds the directory.
    /// </summary>
    /// <param name="atom">The atom.</param>
    /// <param name="commandName">Name of the command.</param>
    public void AddDirectory(Atom atom, byte[] commandName) {
      // Builds the directory from the raw command name with this atom as its owner, then goes
      // through AddDirectory so the counters and dates update.
      var atomDirectory = new AtomDirectory(this, commandName);
      AddDirectory(atomDirectory);
    }

    /// <summary>
    /// Removes the directory.
    /// </summary>
    /// <param name="directory">The directory.</param>
    public void RemoveDirectory(AtomDirectory directory) {
      // Subtracts one at each level, then removes the directory's files while it is still in the
      // collection, removes the directory, and recomputes the date range from the directories that
      // remain.
      Invoker.Invoke(() => {
        TotalDirectories = TotalDirectories - 1;
        AtomsGroup.TotalDirectories -= 1;
        AtomsGroup.NetworkInterface.TotalDirectories -= 1;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.TotalDirectories -= 1;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.TotalDirectories -= 1;
        directory.RemoveAllFiles();
        AtomDirectories?.Remove(directory);
        UpdateStartEndDateUsingValidDirectoriesTime();
      }, true);
    }

    /// <summary>
    /// This atom's counter is set to 0 outright, while each ancestor is reduced by the current
    /// directory Count; that Count must be read before Clear runs. Files are removed first so that
    /// their totals come off the ancestors while the directories still exist.
    /// </summary>
    public void RemoveAllDirectories() {
      Invoker.Invoke(() => {
        LogManager.WriteAll("Clearing Directory List for Atom " + SerialNumber);
        TotalDirectories = 0;
        AtomsGroup.TotalDirectories -= AtomDirectories.Count;
        AtomsGroup.NetworkInterface.TotalDirectories -= AtomDirectories.Count;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.TotalDirectories -= AtomDirectories.Count;
        AtomsGroup.NetworkInterface.NetworkInterfacesGroup.PC.TotalDirectories -= AtomDirectories.Count;
        RemoveAllFiles();

        if (AtomDirectories is null) {
          AtomDirectories = new ObservableRangeCollection<AtomDirectory>();
        } else {
          // Each directory is disposed before the collection is cleared, while the elements are
          // still reachable through it.
          AtomDirectories.DisposeElements();
          AtomDirectories.Clear();
          LogManager.WriteAll("Directory List cleared for Atom " + SerialNumber);
        }
      }, true);
    }

    /// <summary>
    /// The order matters here. Failure flags are reset first, then this atom's nine file totals are
    /// subtracted from each ancestor that exists, then each directory drops its files, and only
    /// then are this atom's totals zeroed. Zeroing earlier would subtract zeros. For example, an
    /// atom with TotalFiles 12 under a group with 40 leaves the group at 28 and the atom at 0.
    /// </summary>
    public void RemoveAllFiles() {
      LogManager.WriteAll("Clearing File List for Atom " + SerialNumber);
      ResetDataDownloadFailure();

      if (AtomsGroup != null) {
        AtomsGroup.TotalFiles -= TotalFiles;
        AtomsGroup.TotalValidFiles -= TotalValidFiles;
        AtomsGroup.TotalFilesSizeInBytes -= TotalFilesSizeInBytes;
        AtomsGroup.TotalValidFilesSizeInBytes -= TotalValidFilesSizeInBytes;
        AtomsGroup.TotalBytesDownloaded -= TotalBytesDownloaded;
        AtomsGroup.TotalFilesDownloaded -= TotalFilesDownloaded;
        AtomsGroup.TotalFilesDownloadedErrors -= TotalFilesDownloadedErrors;
        AtomsGroup.TotalFilesNotDownloaded -= TotalFilesNotDownloaded;
        AtomsGroup.TotalBytesNotDownloaded -= TotalBytesNotDownloaded;
      }

      if (NetworkInterface != null) {
        NetworkInterface.TotalFiles -= TotalFiles;
        NetworkInterface.TotalValidFiles -= TotalValidFiles;
        NetworkInterface.TotalFilesSizeInBytes -= TotalFilesSizeInBytes;
        NetworkInterface.TotalValidFilesSizeInBytes -= TotalValidFilesSizeInBytes;
        NetworkInterface.TotalBytesDownloaded -= TotalBytesDownloaded;
        NetworkInterface.TotalFilesDownloaded -= TotalFilesDownloaded;
        NetworkInterface.TotalFilesDownloadedErrors -= TotalFilesDownloadedErrors;
        NetworkInterface.TotalFilesNotDownloaded -= TotalFilesNotDownloaded;
        NetworkInterface.TotalBytesNotDownloaded -= TotalBytesNotDownloaded;
      }

      if (NetworkInterfacesGroup != null) {
        NetworkInterfacesGroup.TotalFiles -= TotalFiles;
        NetworkInterfacesGroup.TotalValidFiles -= TotalValidFiles;
        NetworkInterfacesGroup.TotalFilesSizeInBytes -= TotalFilesSizeInBytes;
        NetworkInterfacesGroup.TotalValidFilesSizeInBytes -= TotalValidFilesSizeInBytes;
        NetworkInterfacesGroup.TotalBytesDownloaded -= TotalBytesDownloaded;
        NetworkInterfacesGroup.TotalFilesDownloaded -= TotalFilesDownloaded;
        NetworkInterfacesGroup.TotalFilesDownloadedErrors -= TotalFilesDownloadedErrors;
        NetworkInterfacesGroup.TotalFilesNotDownloaded -= TotalFilesNotDownloaded;
        NetworkInterfacesGroup.TotalBytesNotDownloaded -= TotalBytesNotDownloaded;
      }

      if (PC != null) {
        PC.TotalFiles -= TotalFiles;
        PC.TotalValidFiles -= TotalValidFiles;
        PC.TotalFilesSizeInBytes -= TotalFilesSizeInBytes;
        PC.TotalValidFilesSizeInBytes -= TotalValidFilesSizeInBytes;
        PC.TotalBytesDownloaded -= TotalBytesDownloaded;
        PC.TotalFilesDownloaded -= TotalFilesDownloaded;
        PC.TotalFilesDownloadedErrors -= TotalFilesDownloadedErrors;
        PC.TotalFilesNotDownloaded -= TotalFilesNotDownloaded;
        PC.TotalBytesNotDownloaded -= TotalBytesNotDownloaded;
      }

      // Times only the per-directory removal loop, and the log line reports how long it took.
      Stopwatch stopWatch = Stopwatch.StartNew();

      // Null entries in the list are skipped through the null-conditional call.
      foreach (AtomDirectory atomDirectory in AtomDirectories.GetList()) {
        atomDirectory?.RemoveAllFilesFromParent();
      }
      stopWatch?.Stop();
      LogManager.WriteAll($"File List from Atom {SerialNumber} cleared in {stopWatch?.Elapsed}");

      TotalFilesDownloaded = 0;
      TotalFilesDownloadedErrors = 0;
      TotalFilesNotDownloaded = 0;
      TotalBytesNotDownloaded = 0;
      TotalFiles = 0;
      TotalFilesSizeInBytes = 0;
      TotalValidFiles = 0;
      TotalValidFilesSizeInBytes = 0;
      TotalBytesDownloaded = 0;
    }

    public void RemoveFromParent(bool closeAtomTcpSocket = true, bool waitClientTcpReceiverTaskToExitIfNeeded = true) {
      AtomsGroup?.RemoveAtom(this, closeAtomTcpSocket, waitClientTcpReceiverTaskToExitIfNeeded);
    }

    /// <summary>
    /// Clears this atom's failure state, then rebuilds the failure aggregates one ancestor at a
    /// time, from the bottom up. At each level it counts children that still fail and clears the
    /// level if none do, re-sums the children's file and directory counts if the level is still
    /// flagged, and clears everything if the summed file count is zero or less.
    /// </summary>
    protected void ResetDataDownloadFailure() {
      IsDataDownloadFailure = false;
      TotalDirectoriesWithDataDownloadFailure = 0;
      TotalFilesWithDataDownloadFailure = 0;

      if (AtomsGroup != null) {
        // Counts the atoms in the group that still report a failure, skipping null entries. For
        // example, if another atom still has 3 failing files, the count becomes 1 and the sums
        // below give 3 files.
        AtomsGroup.TotalAtomsWithDataDownloadFailure = AtomsGroup.AtomsCollection.CountElements(f => f?.IsDataDownloadFailure == true);
        if (AtomsGroup.TotalAtomsWithDataDownloadFailure <= 0) {
          AtomsGroup.IsDataDownloadFailure = false;
          AtomsGroup.TotalAtomsWithDataDownloadFailure = 0;
          AtomsGroup.TotalDirectoriesWithDataDownloadFailure = 0;
          AtomsGroup.TotalFilesWithDataDownloadFailure = 0;
        }

        // Runs only while the group is still flagged, and replaces the group totals with fresh
        // sums over its atoms instead of adjusting them.
        if (AtomsGroup.IsDataDownloadFailure) {
          int totalFilesWithDataDownloadFailure = 0;
          int totalDirectoriesWithDataDownloadFailure = 0;

          foreach (Atom atom in AtomsGroup.AtomsCollection.GetList()) {
            if (atom != null) {
              totalFilesWithDataDownloadFailure += atom.TotalFilesWithDataDownloadFailure;
              totalDirectoriesWithDataDownloadFailure += atom.TotalDirectoriesWithDataDownloadFailure;
            }
          }

          AtomsGroup.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
          AtomsGroup.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
        }

        // A final guard: even if an atom is still flagged, a group whose summed failing-file count
        // is zero or less is cleared completely.
        if(AtomsGroup.TotalFilesWithDataDownloadFailure <= 0) {
          AtomsGroup.IsDataDownloadFailure = false;
          AtomsGroup.TotalFilesWithDataDownloadFailure = 0;
          AtomsGroup.TotalDirectoriesWithDataDownloadFailure = 0;
          AtomsGroup.TotalAtomsWithDataDownloadFailure = 0;
        }
      }

      // The interface level sums the AtomsGroup figures just rebuilt above, so the group block
      // must run before this one. Unlike the group-level count, this lambda does not skip null
      // entries.
      if (NetworkInterface != null) {
        NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = NetworkInterface.AtomsGroupsCollection.CountElements(f => f.IsDataDownloadFailure);
        if (NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure <= 0) {
          NetworkInterface.IsDataDownloadFailure = false;
          NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = 0;
          NetworkInterface.TotalAtomsWithDataDownloadFailure = 0;
          NetworkInterface.TotalDirectoriesWithDataDownloadFailure = 0;
          NetworkInterface.TotalFilesWithDataDownloadFailure = 0;
        }

        if (NetworkInterface.IsDataDownloadFailure) {
          int totalFilesWithDataDownloadFailure = 0;
          int totalDirectoriesWithDataDownloadFailure = 0;
          int totalAtomsWithDataDownloadFailure = 0;

          // Adds up atom, directory and file failure counts from each group, so the interface
          // totals are rebuilt from the group level rather than from single atoms.
          foreach (AtomsGroup atomsGroup in NetworkInterface.AtomsGroupsCollection.GetList()) {
            if (atomsGroup != null) {
              totalFilesWithDataDownloadFailure += atomsGroup.TotalFilesWithDataDownloadFailure;
              totalDirectoriesWithDataDownloadFailure += atomsGroup.TotalDirectoriesWithDataDownloadFailure;
              totalAtomsWithDataDownloadFailure += atomsGroup.TotalAtomsWithDataDownloadFailure;
            }
          }

          NetworkInterface.TotalAtomsWithDataDownloadFailure = totalAtomsWithDataDownloadFailure;
          NetworkInterface.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
          NetworkInterface.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
        }

        if (NetworkInterface.TotalFilesWithDataDownloadFailure <= 0) {
          NetworkInterface.IsDataDownloadFailure = false;
          NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = 0;
          NetworkInterface.TotalAtomsWithDataDownloadFailure = 0;
          NetworkInterface.TotalDirectoriesWithDataDownloadFailure = 0;
          NetworkInterface.TotalFilesWithDataDownloadFailure = 0;
        }
      }

      // Same rebuild one level higher, based on the interface totals computed just above, with an
      // extra count of interfaces that still fail.
      if (NetworkInterfacesGroup != null) {
        NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = NetworkInterfacesGroup.NetworkInterfacesCollection.CountElements(f => f.IsDataDownloadFailure);
        if (NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure <= 0) {
          NetworkInterfacesGroup.IsDataDownloadFailure = false;
          NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = 0;
        }

        if (NetworkInterfacesGroup.IsDataDownloadFailure) {
          int totalFilesWithDataDownloadFailure = 0;
          int totalDirectoriesWithDataDownloadFailure = 0;
          int totalAtomsWithDataDownloadFailure = 0;
          int totalAtomsGroupsWithDataDownloadFailure = 0;

          foreach (NetworkInterface networkInterface in NetworkInterfacesGroup.NetworkInterfacesCollection.GetList()) {
            if (networkInterface != null) {
              totalFilesWithDataDownloadFailure += networkInterface.TotalFilesWithDataDownloadFailure;
              totalDirectoriesWithDataDownloadFailure += networkInterface.TotalDirectoriesWithDataDownloadFailure;
              totalAtomsWithDataDownloadFailure += networkInterface.TotalAtomsWithDataDownloadFailure;
              totalAtomsGroupsWithDataDownloadFailure += networkInterface.TotalAtomsGroupsWithDataDownloadFailure;
            }
          }

          NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
          NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
          NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = totalAtomsWithDataDownloadFailure;
          NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = totalAtomsGroupsWithDataDownloadFailure;
        }

        // As at the lower levels, a summed file count of zero or less clears the flag and the
        // totals, even when some interface still reported a failure.
        if (NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure <= 0) {
          NetworkInterfacesGroup.IsDataDownloadFailure = false;
          NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = 0;
          NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = 0;
        }
      }
    }

    /// <summary>
    /// Zeroes the six selection counters only; Selected, the directories and the ancestors are left
    /// as they are, unlike Unselect.
    /// </summary>
    public void ClearSelectionStatistics() {
      SelectedFilesCount = 0;
      SelectedFilesSizeInBytes = 0;
      SelectedFilesDownloadedCount = 0;
      SelectedFilesDownloadedSizeInBytes = 0;
      SelectedFilesNotDownloadedCount = 0;
      SelectedFilesNotDownloadedSizeInBytes = 0;
    }

    public AtomDirectory GetAtomDirectory(string directory) {
      // Exact, case-sensitive match on DisplayName; the first match wins when names repeat.
      return AtomDirectories.FirstElement(a => a.DisplayName == directory);
    }

    public AtomFile GetAtomFile(string directory, string fileName) {
      AtomDirectory atomDirectory = GetAtomDirectory(directory);

      // A directory that is not found gives null rather than an exception, and so does a file
      // missing from a found directory, provided the directory's lookup returns null.
      if (atomDirectory != null) {
        return atomDirectory.GetAtomFile(fileName);
      }

      return null;
    }

    public void UpdateStartEndDateUsingValidDirectoriesTime() {
      // Does nothing when there are no directories or the collection is null, so StartDate and
      // EndDate keep their previous values.
      if (AtomDirectories?.Count > 0) {
        DateTime? startDate = null;
        DateTime? endDate = null;

        try {
          // Only directories marked valid take part. For example, valid ranges of days 2 to 5 and
          // days 1 to 3 give a StartDate of day 1 and, below, an EndDate of day 5, whatever range
          // an invalid directory has.
          startDate = AtomDirectories.Where(x => x.IsDirectoryValid).Min<AtomDirectory, DateTime>(a => a.StartDate);
          StartDate = startDate.Value;
        } catch (ArgumentNullException ex) {
          string message = @"ArgumentNullException when looking for minimum date time in valid directory: " + ex.Message;
          LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Warning);
        } catch (InvalidOperationException) {
        } catch (Exception ex) {
          string message = @"ArgumentNullException when looking for when looking for minimum date time in valid directory: " + ex.Message;
          LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Warning);
        }

        // EndDate is computed only after a StartDate was found. If computing the maximum fails,
        // EndDate falls back to StartDate, which gives an empty range rather than an end date left
        // from before.
        if (startDate != null) {
          try {
            endDate = AtomDirectories.Where(x => x.IsDirectoryValid).Max<AtomDirectory, DateTime>(a => a.EndDate);
            EndDate = endDate.Value;
          } catch (ArgumentNullException ex) {
            string message = @"ArgumentNullException when looking for maximum date time in valid directory: " + ex.Message;
            LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Warning);
            EndDate = StartDate;
          } catch (InvalidOperationException) {
            EndDate = StartDate;
          } catch (Exception ex) {
            string message = @"ArgumentNullException when looking for when looking for maximum date time in valid directory: " + ex.Message;
            LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Warning);
            EndDate = StartDate;
          }
        }
      }
    }

    /// <summary>
    /// Gets the atoms group.
    /// </summary>
    /// <returns></returns>
    public AtomsGroup GetAtomsGroup() {
      return AtomsGroup;
    }

    public NetworkInterface GetNetworkInterface() {
      // Same null-propagating chain as the NetworkInterface property, offered as a method.
      return AtomsGroup?.NetworkInterface;
    }

    public NetworkInterfacesGroup GetNetworkInterfacesGroup() {
      // Gives null if AtomsGroup or its NetworkInterface is missing.
      return AtomsGroup?.NetworkInterface?.NetworkInterfacesGroup;
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// When the PC's mirror root changes, the download statistics of the files under this atom are
    /// reinitialized. The string argument is not read, and null directories and files are skipped.
    /// It runs on whatever thread raises the event.
    /// </summary>
    private void OnMirrorRootDirectoryChanged(object sender, string e) {
      foreach (var atomDirectory in AtomDirectories.GetList()) {
        if (atomDirectory != null) {
          foreach (var atomFile in atomDirectory.AtomFiles.GetList()) {
            atomFile?.InitDownloadStatistics();
          }
        }
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Resolves PC at call time, so it detaches from the PC the atom currently belongs to. If the
    /// chain is incomplete at that moment, nothing is detached.
    /// </summary>
    public void RemoveHandlers() {
      if (PC != null)
        PC.MirrorRootDirectoryChanged -= OnMirrorRootDirectoryChanged;
    }

    /// <summary>
    /// Gets the children collections.
    /// </summary>
    /// <returns></returns>
    public override IEnumerable<BaseAtomObject> GetChildrenCollection() {
      // Directories are this node's children. Returning the typed collection as IEnumerable of
      // BaseAtomObject relies on interface covariance, which requires AtomDirectory to derive from
      // BaseAtomObject.
      return AtomDirectories;
    }

    public override IEnumerable<Atom> GetAllDescendentAtoms() {
      // An iterator that yields this atom exactly once, since an atom is the lowest level that
      // holds atoms.
      yield return this;
    }

    public override bool IsAtomExist(Atom atomQuey) {
      // Uses Equals, so the result follows whatever equality Atom inherits.
      return this.Equals(atomQuey);
    }

    public override bool IsFilesListCompleted() {
      // Reports the inherited flag instead of inspecting the directories.
      return FilesListCommandCompleted;
    }

    /// <summary>
    /// Selects the directories and files within the specified time period collection.
    /// </summary>
    /// <param name="timePeriodCollection">The time period collection.</param>
    /// <returns></returns>
    public override bool? Select(Itenso.TimePeriod.TimePeriodCollection timePeriodCollection, SelectionType selectionType) {
      // Decodes the flags. filesOnly is true when Directories is set without Files; for example,
      // Directories alone gives filesOnly true, and Directories with Files gives false.
      bool download = (selectionType & SelectionType.Download) == SelectionType.Download;
      bool directories = (selectionType & SelectionType.Directories) == SelectionType.Directories;
      bool files = (selectionType & SelectionType.Files) == SelectionType.Files;
      bool filesOnly = directories && !files;

      // With no directories, the counters are cleared (download ones only in download mode) and
      // false is returned without touching the ancestors.
      if (AtomDirectories.Count <= 0) {
        Selected = false;
        SelectedFilesCount = 0;
        SelectedFilesSizeInBytes = 0;
        if (download) {
          SelectedFilesDownloadedCount = 0;
          SelectedFilesDownloadedSizeInBytes = 0;
          SelectedFilesNotDownloadedCount = 0;
          SelectedFilesNotDownloadedSizeInBytes = 0;
        }

        return false;
      }

      decimal selectedFilesCount = 0;
      decimal selectedFilesSizeInBytes = 0;
      decimal selectedFilesDownloadedCount = 0;
      decimal selectedFilesDownloadedSizeInBytes = 0;
      decimal selectedFilesNotDownloadedCount = 0;
      decimal selectedFilesNotDownloadedSizeInBytes = 0;

      // A null period collection selects regardless of time. Otherwise the atom takes part only if
      // its TimeRange meets at least one period, and if it does not, Unselect clears it.
      if (timePeriodCollection == null || timePeriodCollection.HasIntersectionPeriods(TimeRange)) {
        foreach (AtomDirectory atomDirectory in AtomDirectories.GetList()) {
          if (atomDirectory != null) {
            if (download) {
              // In download mode, a directory whose file list cannot be retrieved is neither
              // selected nor counted.
              if (atomDirectory.CanRetrieveFilesList) {
                atomDirectory.Select(timePeriodCollection, selectionType);
                selectedFilesCount += atomDirectory.SelectedFilesCount;
                selectedFilesSizeInBytes += atomDirectory.SelectedFilesSizeInBytes;
                selectedFilesDownloadedCount += atomDirectory.SelectedFilesDownloadedCount;
                selectedFilesDownloadedSizeInBytes += atomDirectory.SelectedFilesDownloadedSizeInBytes;
                selectedFilesNotDownloadedCount += atomDirectory.SelectedFilesNotDownloadedCount;
                selectedFilesNotDownloadedSizeInBytes += atomDirectory.SelectedFilesNotDownloadedSizeInBytes;
              }
            } else {
              atomDirectory.Select(timePeriodCollection, selectionType);
              
              // In files-only mode, Selected is forced to null and nothing is summed, so
              // SelectedFilesCount ends at 0.
              if (filesOnly) {
                Selected = null;
              } else { 
                selectedFilesCount += atomDirectory.SelectedFilesCount;
                selectedFilesSizeInBytes += atomDirectory.SelectedFilesSizeInBytes;
              }
            }
          }
        }

        SelectedFilesCount = selectedFilesCount;
        SelectedFilesSizeInBytes = selectedFilesSizeInBytes;
        if (download) {
          SelectedFilesDownloadedCount = selectedFilesDownloadedCount;
          SelectedFilesDownloadedSizeInBytes = selectedFilesDownloadedSizeInBytes;
          SelectedFilesNotDownloadedCount = selectedFilesNotDownloadedCount;
          SelectedFilesNotDownloadedSizeInBytes = selectedFilesNotDownloadedSizeInBytes;

          // Download outcome: nothing selected, or everything already downloaded, gives false;
          // everything not yet downloaded gives true; a mix gives null. For example, 10 selected
          // with 4 downloaded gives null, and 10 selected with 10 not downloaded gives true.
          if (selectedFilesCount == 0 || selectedFilesDownloadedCount == selectedFilesCount) {
            Selected = false;
          } else if (selectedFilesNotDownloadedCount == selectedFilesCount) {
            Selected = true;
          } else {
            Selected = null;
          }
        } else if (filesOnly) {
          Selected = null;
        } else if (TotalFiles == selectedFilesCount) {
          Selected = true;
        } else if (selectedFilesCount > 0) {
          Selected = null;
        } else {
          Selected = false;
        }

      } else {
        Unselect(selectionType);
      }

      // A non-false result marks each existing ancestor as partly selected. A false result leaves
      // the ancestors unchanged instead of clearing them.
      if (Selected != false) {
        if (AtomsGroup != null) {
          AtomsGroup.Selected = null;

          if (AtomsGroup.NetworkInterface != null) {
            AtomsGroup.NetworkInterface.Selected = null;

            if (AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null) {
              AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
            }
          }
        }
      }

      return Selected;
    }

    /// <summary>
    /// Applies the same rules as Select to one directory without a time filter. The atom's counters
    /// are replaced by that directory's counts alone; for example, an atom with 30 files selected
    /// across three directories ends at 8 after selecting a directory with 8.
    /// </summary>
    public bool? SelectDirectory(AtomDirectory atomDirectory, SelectionType selectionType) {
      bool download = (selectionType & SelectionType.Download) == SelectionType.Download;
      bool directories = (selectionType & SelectionType.Directories) == SelectionType.Directories;
      bool files = (selectionType & SelectionType.Files) == SelectionType.Files;
      bool filesOnly = directories && !files;

      // The empty check looks at this atom's collection; it does not test whether the given
      // directory belongs to it.
      if (AtomDirectories.Count <= 0) {
        Selected = false;
        SelectedFilesCount = 0;
        SelectedFilesSizeInBytes = 0;
        if (download) {
          SelectedFilesDownloadedCount = 0;
          SelectedFilesDownloadedSizeInBytes = 0;
          SelectedFilesNotDownloadedCount = 0;
          SelectedFilesNotDownloadedSizeInBytes = 0;
        }

        return false;
      }

      decimal selectedFilesCount = 0;
      decimal selectedFilesSizeInBytes = 0;
      decimal selectedFilesDownloadedCount = 0;
      decimal selectedFilesDownloadedSizeInBytes = 0;
      decimal selectedFilesNotDownloadedCount = 0;
      decimal selectedFilesNotDownloadedSizeInBytes = 0;

      if (download) {
        // A directory whose file list cannot be retrieved leaves every counter at 0 in download
        // mode, which makes Selected false below.
        if (atomDirectory.CanRetrieveFilesList) {
          atomDirectory.Select(null, selectionType);
          selectedFilesCount += atomDirectory.SelectedFilesCount;
          selectedFilesSizeInBytes += atomDirectory.SelectedFilesSizeInBytes;
          selectedFilesDownloadedCount += atomDirectory.SelectedFilesDownloadedCount;
          selectedFilesDownloadedSizeInBytes += atomDirectory.SelectedFilesDownloadedSizeInBytes;
          selectedFilesNotDownloadedCount += atomDirectory.SelectedFilesNotDownloadedCount;
          selectedFilesNotDownloadedSizeInBytes += atomDirectory.SelectedFilesNotDownloadedSizeInBytes;
        }
      } else {
        atomDirectory.Select(null, selectionType);

        if (filesOnly) {
          Selected = null;
        } else {
          selectedFilesCount += atomDirectory.SelectedFilesCount;
          selectedFilesSizeInBytes += atomDirectory.SelectedFilesSizeInBytes;
        }
      }

      SelectedFilesCount = selectedFilesCount;
      SelectedFilesSizeInBytes = selectedFilesSizeInBytes;
      if (download) {
        SelectedFilesDownloadedCount = selectedFilesDownloadedCount;
        SelectedFilesDownloadedSizeInBytes = selectedFilesDownloadedSizeInBytes;
        SelectedFilesNotDownloadedCount = selectedFilesNotDownloadedCount;
        SelectedFilesNotDownloadedSizeInBytes = selectedFilesNotDownloadedSizeInBytes;

        if (selectedFilesCount == 0 || selectedFilesDownloadedCount == selectedFilesCount) {
          Selected = false;
        } else if (selectedFilesNotDownloadedCount == selectedFilesCount) {
          Selected = true;
        } else {
          Selected = null;
        }
      } else if (filesOnly) {
        Selected = null;
      } else if (TotalFiles == selectedFilesCount) {
        Selected = true;
      } else if (selectedFilesCount > 0) {
        Selected = null;
      } else {
        Selected = false;
      }

      if (Selected != false) {
        if (AtomsGroup != null) {
          AtomsGroup.Selected = null;

          if (AtomsGroup.NetworkInterface != null) {
            AtomsGroup.NetworkInterface.Selected = null;

            if (AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null) {
              AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
            }
          }
        }
      }

      return Selected;
    }

    /// <summary>
    /// Selects a single file and sets this atom's counters to that file's counts alone. The file
    /// must have an AtomDirectory, because the code reads it unconditionally whenever the result is
    /// not false.
    /// </summary>
    public bool? SelectFile(AtomFile atomFile, SelectionType selectionType) {
      bool download = (selectionType & SelectionType.Download) == SelectionType.Download;
      bool invalidDirectories = (selectionType & SelectionType.InvalidDirectories) == SelectionType.InvalidDirectories;
      bool directories = (selectionType & SelectionType.Directories) == SelectionType.Directories;
      bool files = (selectionType & SelectionType.Files) == SelectionType.Files;
      bool filesOnly = directories && !files;

      AtomDirectory atomDirectory = atomFile.AtomDirectory;
      decimal selectedFilesCount = 0;
      decimal selectedFilesSizeInBytes = 0;
      decimal selectedFilesDownloadedCount = 0;
      decimal selectedFilesDownloadedSizeInBytes = 0;
      decimal selectedFilesNotDownloadedCount = 0;
      decimal selectedFilesNotDownloadedSizeInBytes = 0;

        // Passes no time filter, so the file is selected whatever its time range.
        atomFile.Select(null, selectionType);
        selectedFilesCount += atomFile.SelectedFilesCount;
        selectedFilesSizeInBytes += atomFile.SelectedFilesSizeInBytes;
        if (download) {
          selectedFilesDownloadedCount += atomFile.SelectedFilesDownloadedCount;
          selectedFilesDownloadedSizeInBytes += atomFile.SelectedFilesDownloadedSizeInBytes;
          selectedFilesNotDownloadedCount += atomFile.SelectedFilesNotDownloadedCount;
          selectedFilesNotDownloadedSizeInBytes += atomFile.SelectedFilesNotDownloadedSizeInBytes;
        }

      SelectedFilesCount = selectedFilesCount;
      SelectedFilesSizeInBytes = selectedFilesSizeInBytes;
      if (download) {
        SelectedFilesDownloadedCount = selectedFilesDownloadedCount;
        SelectedFilesDownloadedSizeInBytes = selectedFilesDownloadedSizeInBytes;
        SelectedFilesNotDownloadedCount = selectedFilesNotDownloadedCount;
        SelectedFilesNotDownloadedSizeInBytes = selectedFilesNotDownloadedSizeInBytes;

        // Same three-state rule as Select in download mode; this method has no files-only branch.
        if (selectedFilesCount == 0 || selectedFilesDownloadedCount == selectedFilesCount) {
          Selected = false;
        } else if (selectedFilesNotDownloadedCount == selectedFilesCount) {
          Selected = true;
        } else {
          Selected = null;
        }
      } else if (TotalFiles == selectedFilesCount) {
        Selected = true;
      } else if (selectedFilesCount > 0) {
        Selected = null;
      } else {
        Selected = false;
      }

      // Ancestors are marked starting from the file's own directory and through atomDirectory.Atom
      // rather than this, so the marking follows the file's actual owners.
      if (Selected != false) {
        atomDirectory.Selected = null;
        if (atomDirectory.Atom!=null) {
          atomDirectory.Atom.Selected = null;
          if (atomDirectory.Atom.AtomsGroup != null) {
            atomDirectory.Atom.AtomsGroup.Selected = null;

            if (atomDirectory.Atom.AtomsGroup.NetworkInterface != null) {
              atomDirectory.Atom.AtomsGroup.NetworkInterface.Selected = null;

              if (atomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null) {
                atomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
              }
            }
          }
        }
      }

      return Selected;
    }

    /// <summary>
    /// Selects the whole atom on time alone, without touching directories, files or counters; a
    /// null collection always selects.
    /// </summary>
    public override bool? SelectAtom(Itenso.TimePeriod.TimePeriodCollection timePeriodCollection = null) {
      if (timePeriodCollection == null || timePeriodCollection.HasIntersectionPeriods(TimeRange)) {
        Selected = true;
      } else {
        Selected = false;
      }

      if (Selected != false) {
        if (AtomsGroup != null) {
          AtomsGroup.Selected = null;

          if (AtomsGroup.NetworkInterface != null) {
            AtomsGroup.NetworkInterface.Selected = null;

            if (AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null) {
              AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
            }
          }
        }
      }

      return Selected;
    }

    public override void UnselectAtom() {
      // Sets the flag only; counters, directories and ancestors are untouched, unlike Unselect.
      Selected = false;
    }

    public override void Unselect(SelectionType selectionType) {
      // Returns early when the atom is already unselected and the inherited check reports its
      // counters clear for this selection type, which avoids walking the directories again.
      if (Selected == false && IsSelectionCountClear(selectionType)) {
        return;
      }

      foreach (AtomDirectory atomDirectory in AtomDirectories.GetList()) {
        if (atomDirectory != null) {
          atomDirectory.Unselect(selectionType);
        }
      }

      // Download counters are cleared only when the Download flag is set; the file count and size
      // are always cleared.
      if ((selectionType & SelectionType.Download) == SelectionType.Download) {
        SelectedFilesDownloadedCount = 0;
        SelectedFilesDownloadedSizeInBytes = 0;
        SelectedFilesNotDownloadedSizeInBytes = 0;
        SelectedFilesNotDownloadedCount = 0;
      }
      SelectedFilesCount = 0;
      SelectedFilesSizeInBytes = 0;
      Selected = false;
    }

    /// <summary>
    /// The base cleanup runs first, then the PC handler is detached so that a disposed atom no
    /// longer reacts to mirror-root changes.
    /// </summary>
    protected override void FreeManagedResources() {
      base.FreeManagedResources();

      // remove event handlers
      RemoveHandlers();
    }

    protected override void FreeUnmanagedRessources() {
      // nothing for now
    }

    #endregion

  }
}
