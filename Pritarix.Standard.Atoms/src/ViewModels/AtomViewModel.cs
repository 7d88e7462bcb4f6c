/*
 * Presents one Atom model as a tree-view item. Each constructor copies the model's state into
 * change-notifying properties, and the base class's periodic OnUpdateTimerChildren refreshes much
 * of that state again. UpdateDownloadProgress turns the selected-file counts and byte sizes into
 * percentage, count, status and remaining-time text. The item lazily builds one
 * AtomDirectoryViewModel child per directory, in ascending or reversed order. User commands are
 * forwarded to the static AtomsCommand methods. The DisableUpdateSampleRate and DisableUpdateGain
 * flags are shared between the command handlers and the timer refresh, so the timer doesn't
 * overwrite a selector while its command is awaiting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// Children of this item are AtomDirectoryViewModel instances created by CreateChildViewModel,
    /// and the parent is whatever the chosen constructor passes to the base class.
    /// </summary>
    public class AtomViewModel : AtomTreeViewItemViewModel
    {
        /// <summary>
        /// Shown as FormattedTimeRemaining when a download is running but no average network speed
        /// is known yet; it is paired with TimeRemaining set to new TimeSpan(long.MaxValue).
        /// </summary>
        private const string MinusOneDescription = "...";

        #region Constructors
        /// <summary>
        /// Parentless constructor: the item starts expanded and attaches no CollectionChanged
        /// handler to the atom's directories.
        /// </summary>
        public AtomViewModel(Models.Atom atom)
            : base(atom)
        {
            ItemName = "AtomViewModel";

            AutoExpand = true;

            FilesListCommandDescription = "Get List of every Files from this Atom";
            DirectoriesListCommandDescription = "Get List of every Directories from this Atom";

            // Atom is assigned before InitFromAtom because InitFromAtom ends in
            // UpdateDownloadProgress, which can reach
            // UpdateFormattedFilesNumberStatusWhenNotConnected, and that method reads the Atom
            // property rather than the parameter.
            Atom = atom;
            InitFromAtom(atom);
        }

        /// <summary>
        /// Used under an AtomsGroupViewModel: children load lazily by default and the item starts
        /// collapsed. This constructor reads Atom.AtomDirectories directly without a null check, so
        /// the atom must already have a directories collection.
        /// </summary>
        public AtomViewModel(Models.Atom atom, AtomsGroupViewModel parent, bool lazyLoadChildren = true)
            : base(atom, parent, lazyLoadChildren)
        {
            ItemName = "AtomViewModel";

            AutoExpand = false;

            FilesListCommandDescription = "Get List of every Files from this Atom";
            DirectoriesListCommandDescription = "Get List of every Directories from this Atom";

            Atom = atom;
            InitFromAtom(atom);

            // Subscribed after InitFromAtom, so TotalDirectories starts from the count read there
            // and later collection changes go to the inherited handler.
            Atom.AtomDirectories.CollectionChanged += OnAtomObjectsCollectionChanged;
        }

        /// <summary>
        /// For any other tree parent: lazy loading is off by default and, like the parentless
        /// constructor, it attaches no collection handler.
        /// </summary>
        public AtomViewModel(Models.Atom atom, AtomTreeViewItemViewModel parent, bool lazyLoadChildren = false)
            : base(atom, parent, lazyLoadChildren)
        {
            ItemName = "AtomViewModel";

            AutoExpand = false;

            FilesListCommandDescription = "Get List of every Files from this Atom";
            DirectoriesListCommandDescription = "Get List of every Directories from this Atom";

            Atom = atom;
            InitFromAtom(atom);
        }

        /// <summary>
        /// Copies the model's current values into the view-model properties once.
        /// OnUpdateTimerChildren later refreshes only some of them. Values such as
        /// TotalConnectedAtoms, TotalAtoms, IsDiskCommandEnabled, IsCommandScheduled and the
        /// directories/files list completion flags keep what is copied here unless they are set
        /// elsewhere.
        /// </summary>
        private void InitFromAtom(Atom atom)
        {
            SerialNumber = atom.SerialNumber;
            IsDiskCommandEnabled = atom.IsDiskCommandEnabled;

            IsCommandScheduled = atom.IsCommandScheduled;
            IsCommandInProgress = atom.IsCommandInProgress;

            TotalConnectedAtoms = atom.TotalConnectedAtoms;
            TotalAtoms = atom.TotalAtoms;

            SelectedFilesCount = atom.SelectedFilesCount;
            SelectedFilesSizeInBytes = atom.SelectedFilesSizeInBytes;
            SelectedFilesDownloadedCount = atom.SelectedFilesDownloadedCount;
            SelectedFilesNotDownloadedCount = atom.SelectedFilesNotDownloadedCount;
            SelectedFilesDownloadedSizeInBytes = atom.SelectedFilesDownloadedSizeInBytes;
            SelectedFilesNotDownloadedSizeInBytes = atom.SelectedFilesNotDownloadedSizeInBytes;
            DirectoriesListCommandCompleted = atom.DirectoriesListCommandCompleted;
            FilesListCommandCompleted = atom.FilesListCommandCompleted;
            FilesDataCommandCompleted = atom.FilesDataCommandCompleted;
            AllFilesDownloaded = atom.AllFilesDownloaded;
            FilesPartiallyDownloaded = atom.FilesPartiallyDownloaded;

            // When the atom has no directories collection, TotalDirectories keeps its previous
            // value.
            if(atom.AtomDirectories != null)
                TotalDirectories = atom.AtomDirectories.Count;

            IP = atom.IP;
            MacAddress = atom.MacAddress;
            IsConnected = atom.IsConnected;
            HasConnectedBefore = atom.HasConnectedBefore;
            IsFileDataLastCommandSent = atom.IsFileDataLastCommandSent;
            SampleRate = atom.SampleRate;
            Gain = atom.Gain;

            // A null argument gives no command-in-progress hint. In UpdateDownloadProgress, only
            // an explicit false clears the remaining-time placeholder on its own.
            UpdateDownloadProgress(null);
        }
        #endregion
        private Atom _atom;
        /// <summary>
        /// The model this view model mirrors. The real-time data setters and every command handler
        /// dereference it, so it must be non-null when they run.
        /// </summary>
        public Atom Atom
        {
            get { return _atom; }
            set { SetProperty(ref _atom, value); }
        }

         /// <summary>
         /// Returns null while the lazy-load dummy child is present. Otherwise it casts every child
         /// to AtomDirectoryViewModel lazily, so a child of another type would throw
         /// InvalidCastException only when the result is enumerated.
         /// </summary>
         public IEnumerable<AtomDirectoryViewModel> ChildrenViewModel
        {
            get {
                if (HasDummyChild)
                    return null;

                var children = this.Children;
                return children?.Cast<AtomDirectoryViewModel>();
            }
        }

        /// <summary>
        /// Directories are listed oldest first when true, newest first otherwise.
        /// </summary>
        public bool SortByAscendingOrder { get; set; } = true;

        /// <summary>
        /// One-based position among the parent's children, e.g. the third child gives 3. IndexOf
        /// returns -1 when this item isn't in the list, which yields 0. A Parent is required.
        /// </summary>
        public int SequenceNumber => Parent.Children.IndexOf(this) + 1;

        private int _discoveryCommandCount;

        /// <summary>
        /// The four discovery counters are set only by OnUpdateTimerChildren. The broadcast and
        /// unicast counts come from the atom group's network interface, and the other two come from
        /// the atom itself.
        /// </summary>
        public int DiscoveryCommandCount
        {
            get { return _discoveryCommandCount; }
            set { SetProperty(ref _discoveryCommandCount, value); }
        }

        private int _discoveryResponsePacketCount;

        public int DiscoveryResponsePacketCount
        {
            get { return _discoveryResponsePacketCount; }
            set { SetProperty(ref _discoveryResponsePacketCount, value); }
        }

        private int _discoveryCommandBroadcastCount;

        public int DiscoveryCommandBroadcastCount
        {
            get { return _discoveryCommandBroadcastCount; }
            set { SetProperty(ref _discoveryCommandBroadcastCount, value); }
        }

        private int _discoveryUnicastCommandCount;

        public int DiscoveryUnicastCommandCount
        {
            get { return _discoveryUnicastCommandCount; }
            set { SetProperty(ref _discoveryUnicastCommandCount, value); }
        }

        private string _serialNumber;

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        private string _ip;
        public string IP
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value); }
        }

        private float _batteryVoltageInVolt;
        /// <summary>
        /// The battery values and the three firmware version strings aren't copied in InitFromAtom,
        /// so they keep their defaults (0 and null) until the first timer refresh.
        /// </summary>
        public float BatteryVoltageInVolt
        {
            get { return _batteryVoltageInVolt; }
            set { SetProperty(ref _batteryVoltageInVolt, value); }
        }

        private float _batteryCurrentInAmps;
        public float BatteryCurrentInAmps
        {
            get { return _batteryCurrentInAmps; }
            set { SetProperty(ref _batteryCurrentInAmps, value); }
        }

        private float _batteryChargeInPercent;
        public float BatteryChargeInPercent
        {
            get { return _batteryChargeInPercent; }
            set { SetProperty(ref _batteryChargeInPercent, value); }
        }

        private string _mCFirmwareVersion;
        public string MCFirmwareVersion
        {
            get { return _mCFirmwareVersion; }
            set { SetProperty(ref _mCFirmwareVersion, value); }
        }

        private string _tCFirmwareVersion;
        public string TCFirmwareVersion
        {
            get { return _tCFirmwareVersion; }
            set { SetProperty(ref _tCFirmwareVersion, value); }
        }

        private string _sGFirmwareVersion;
        public string SGFirmwareVersion
        {
            get { return _sGFirmwareVersion; }
            set { SetProperty(ref _sGFirmwareVersion, value); }
        }

        private string _macAddress;
        public string MacAddress
        {
            get { return _macAddress; }
            set { SetProperty(ref _macAddress, value); }
        }

        private string _commandStatusDescription = "";
        /// <summary>
        /// Refreshed on each tick from the atom's socket, with "" when the socket or its text is
        /// null. UpdateDownloadProgress shows it as the status while a connected download has no
        /// known size.
        /// </summary>
        public string CommandStatusDescription
        {
            get { return _commandStatusDescription; }
            set { SetProperty(ref _commandStatusDescription, value); }
        }

        private string _commandErrorDescription = "";
        /// <summary>
        /// The setter derives IsCommandErrorDisplayed from the length of the stored text, so ""
        /// hides the error. The timer passes "" rather than null through the ?? fallback.
        /// </summary>
        public string CommandErrorDescription
        {
            get { return _commandErrorDescription; }
            set {
                SetProperty(ref _commandErrorDescription, value);
                IsCommandErrorDisplayed = CommandErrorDescription.Length > 0;
            }
        }

        private string _lastAtomCommandSentDescription;
        /// <summary>
        /// A short label set in OnUpdateTimerChildren from the atom's last command, e.g. FileData
        /// gives "Download". Any value the switch doesn't list gives "".
        /// </summary>
        public string LastAtomCommandSentDescription
        {
            get { return _lastAtomCommandSentDescription; }
            set { SetProperty(ref _lastAtomCommandSentDescription, value); }
        }

        private bool _isCommandErrorDisplayed;
        public bool IsCommandErrorDisplayed
        {
            get { return _isCommandErrorDisplayed; }
            set { SetProperty(ref _isCommandErrorDisplayed, value); }
        }
        
        private bool _isConnected;

        public bool IsConnected
        {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        private bool _hasConnectedBefore;

        public bool HasConnectedBefore
        {
            get { return _hasConnectedBefore; }
            set { SetProperty(ref _hasConnectedBefore, value); }
        }

        private SampleRate _sampleRate;

        /// <summary>
        /// The getter creates a default SampleRate on first read so callers never receive null,
        /// even after null is assigned. That instance is stored directly in the field, without
        /// going through SetProperty.
        /// </summary>
        public SampleRate SampleRate
        {
            get
            {
                if(_sampleRate == null)
                    _sampleRate = new SampleRate();
                return _sampleRate; }
            set { SetProperty(ref _sampleRate, value); }
        }

        private Gain _gain;

        /// <summary>
        /// Same lazy default as SampleRate: the getter stores a new Gain directly in the field when
        /// it finds null.
        /// </summary>
        public Gain Gain
        {
            get
            {
                if (_gain == null)
                    _gain = new Gain();
                return _gain;
            }
            set { SetProperty(ref _gain, value); }
        }

        private bool _isFileDataLastCommandSent;
        public bool IsFileDataLastCommandSent
        {
            get { return _isFileDataLastCommandSent; }
            set { SetProperty(ref _isFileDataLastCommandSent, value); }
        }

        private float _percentCompletedDividedbyHundred;

        /// <summary>
        /// Ratio of downloaded bytes to selected bytes, e.g. 0.25 for 250 of 1000. It is 0 when no
        /// progress applies and 1 when the download counts as complete.
        /// </summary>
        public float PercentCompletedDividedbyHundred
        {
            get { return _percentCompletedDividedbyHundred; }
            set { SetProperty(ref _percentCompletedDividedbyHundred, value); }
        }

        private string _formattedPercentCompleted = "";

        public string FormattedPercentCompleted
        {
            get { return _formattedPercentCompleted; }
            set { SetProperty(ref _formattedPercentCompleted, value); }
        }

        private string _formattedPercentCompletedWithSymbol = "";

        public string FormattedPercentCompletedWithSymbol
        {
            get { return _formattedPercentCompletedWithSymbol; }
            set { SetProperty(ref _formattedPercentCompletedWithSymbol, value); }
        }

        private double _percentCompleted;

        /// <summary>
        /// The same ratio multiplied by 100, but -1 marks "no progress to show", where
        /// PercentCompletedDividedbyHundred uses 0.
        /// </summary>
        public double PercentCompleted
        {
            get { return _percentCompleted; }
            set { SetProperty(ref _percentCompleted, value); }
        }

        private bool _isDownloaded;

        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set { SetProperty(ref _isDownloaded, value); }
        }

        private string _formattedTimeRemaining = "";

        public string FormattedTimeRemaining
        {
            get { return _formattedTimeRemaining; }
            set { SetProperty(ref _formattedTimeRemaining, value); }
        }

        /// <summary>
        /// The one-hour default is replaced in each constructor, because every path through the
        /// UpdateDownloadProgress call at the end of InitFromAtom sets TimeRemaining unless that
        /// call throws.
        /// </summary>
        private TimeSpan _timeRemaining = TimeSpan.FromHours(1);

        public TimeSpan TimeRemaining
        {
            get { return _timeRemaining; }
            set { SetProperty(ref _timeRemaining, value); }
        }

        private decimal _selectedFilesCount;

        /// <summary>
        /// -1 is the sentinel that UpdateDownloadProgress writes when no file-data command has been
        /// sent. Otherwise the property mirrors the atom's count and is refreshed through Invoker
        /// on each tick; the other selected-file counts and sizes follow the same rule.
        /// </summary>
        public decimal SelectedFilesCount
        {
            get { return _selectedFilesCount; }
            set { SetProperty(ref _selectedFilesCount, value); }
        }

        /// <summary>
        /// The formatted texts start as "0" and are first replaced by the UpdateDownloadProgress
        /// call in the constructor.
        /// </summary>
        private string _formattedSelectedFilesCount = "0";

        public string FormattedSelectedFilesCount
        {
            get { return _formattedSelectedFilesCount; }
            set { SetProperty(ref _formattedSelectedFilesCount, value); }
        }

        private decimal _selectedFilesDownloadedCount;

        public decimal SelectedFilesDownloadedCount
        {
            get { return _selectedFilesDownloadedCount; }
            set { SetProperty(ref _selectedFilesDownloadedCount, value); }
        }

        private string _formattedSelectedFilesDownloadedCount = "0";

        public string FormattedSelectedFilesDownloadedCount
        {
            get { return _formattedSelectedFilesDownloadedCount; }
            set { SetProperty(ref _formattedSelectedFilesDownloadedCount, value); }
        }

        private string _formattedFilesNumberStatus = "";

        /// <summary>
        /// Holds either a downloaded/selected pair such as "3/10" or a status message.
        /// IsFormattedFilesNumberMessageStatus says which one it is.
        /// </summary>
        public string FormattedFilesNumberStatus
        {
            get { return _formattedFilesNumberStatus; }
            set { SetProperty(ref _formattedFilesNumberStatus, value); }
        }

        private bool _isFormattedFilesNumberMessageStatus;

        /// <summary>
        /// True when FormattedFilesNumberStatus holds a message (connection, preparing, SD card
        /// error or command status) rather than a count pair.
        /// </summary>
        public bool IsFormattedFilesNumberMessageStatus
        {
            get { return _isFormattedFilesNumberMessageStatus; }
            set { SetProperty(ref _isFormattedFilesNumberMessageStatus, value); }
        }

        private decimal _selectedFilesNotDownloadedCount;

        public decimal SelectedFilesNotDownloadedCount
        {
            get { return _selectedFilesNotDownloadedCount; }
            set { SetProperty(ref _selectedFilesNotDownloadedCount, value); }
        }

        private string _formattedSelectedFilesNotDownloadedCount = "0";

        public string FormattedSelectedFilesNotDownloadedCount
        {
            get { return _formattedSelectedFilesNotDownloadedCount; }
            set { SetProperty(ref _formattedSelectedFilesNotDownloadedCount, value); }
        }

        private decimal _selectedFilesSizeInBytes;

        /// <summary>
        /// Chooses the progress branch in UpdateDownloadProgress. At or below 0 no percentage is
        /// computed from bytes, which also means there is never a division by a zero size.
        /// </summary>
        public decimal SelectedFilesSizeInBytes
        {
            get { return _selectedFilesSizeInBytes; }
            set { SetProperty(ref _selectedFilesSizeInBytes, value); }
        }

        private string _formattedSelectedFilesSize = "0";

        public string FormattedSelectedFilesSize
        {
            get { return _formattedSelectedFilesSize; }
            set { SetProperty(ref _formattedSelectedFilesSize, value); }
        }

        private decimal _selectedFilesDownloadedSizeInBytes;

        public decimal SelectedFilesDownloadedSizeInBytes
        {
            get { return _selectedFilesDownloadedSizeInBytes; }
            set { SetProperty(ref _selectedFilesDownloadedSizeInBytes, value); }
        }

        private string _formattedSelectedFilesDownloadedSize = "0";

        public string FormattedSelectedFilesDownloadedSize
        {
            get { return _formattedSelectedFilesDownloadedSize; }
            set { SetProperty(ref _formattedSelectedFilesDownloadedSize, value); }
        }
        
        private decimal _selectedFilesNotDownloadedSizeInBytes;

        public decimal SelectedFilesNotDownloadedSizeInBytes
        {
            get { return _selectedFilesNotDownloadedSizeInBytes; }
            set { SetProperty(ref _selectedFilesNotDownloadedSizeInBytes, value); }
        }

        private string _formattedSelectedFilesNotDownloadedSize = "0";

        public string FormattedSelectedFilesNotDownloadedSize
        {
            get { return _formattedSelectedFilesNotDownloadedSize; }
            set { SetProperty(ref _formattedSelectedFilesNotDownloadedSize, value); }
        }

        /// <summary>
        /// This field backs HalfScaleValueInMilliVolt further down and starts at 1.
        /// </summary>
        private double _halfScaleValueInMilliVolt = 1;

        /// <summary>
        /// Backed by _halfScaleValueOldInMilliVolt, which starts at -1. Its setter writes the field
        /// directly, so it raises no notification through SetProperty and doesn't call
        /// UpdateDataPointAndPaint.
        /// </summary>
        public double HalfScaleValueOldInMilliVolt
        {
            get { return _halfScaleValueOldInMilliVolt; }
            set { _halfScaleValueOldInMilliVolt = value; }
        }

        private int _amountOfDataToDisplayInSeconds = 10;

        /// <summary>
        /// AmountOfDataToDisplayInSeconds, HalfScaleValueInMilliVolt and GraphHeight each call
        /// UpdateDataPointAndPaint after every assignment, even one that leaves the value
        /// unchanged, because SetProperty's result isn't checked.
        /// </summary>
        public int AmountOfDataToDisplayInSeconds
        {
            get { return _amountOfDataToDisplayInSeconds; }
            set { 
                SetProperty(ref _amountOfDataToDisplayInSeconds, value);

                UpdateDataPointAndPaint();
            }
        }

        private double _halfScaleValueOldInMilliVolt = -1;

        public double HalfScaleValueInMilliVolt
        {
            get { return _halfScaleValueInMilliVolt; }
            set { 
                SetProperty(ref _halfScaleValueInMilliVolt, value);

                UpdateDataPointAndPaint();
            }
        }

        private int _numberOfComponents = 3;

        public int NumberOfComponents
        {
            get { return _numberOfComponents; }
            set { SetProperty(ref _numberOfComponents, value); }
        }

        private double _graphHeight = 100;

        public double GraphHeight
        {
            get { return _graphHeight; }
            set {
                SetProperty(ref _graphHeight, value);

                UpdateDataPointAndPaint();
            }
        }

        private bool _saveRealTimeData;

        /// <summary>
        /// Writes through to the atom model, but the getter returns this view model's own field.
        /// That field starts false and is never read back from the atom, so the two can differ if
        /// the model changes elsewhere.
        /// </summary>
        public bool SaveRealTimeData
        {
            get { return _saveRealTimeData; }
            set { 
                SetProperty(ref _saveRealTimeData, value);

                Atom.SaveRealTimeData = value; 
            }
        }

        private bool _uploadRealTimeDataToServer;

        /// <summary>
        /// Same write-through as SaveRealTimeData: the value goes to
        /// Atom.UploadRealTimeDataToServer, and the getter returns the local field.
        /// </summary>
        public bool UploadRealTimeDataToServer
        {
            get { return _uploadRealTimeDataToServer; }
            set
            {
                SetProperty(ref _uploadRealTimeDataToServer, value);
                Atom.UploadRealTimeDataToServer = value;
            }
        }

        #region Overrides of TreeViewItemViewModel

        /// <summary>
        /// Adds one child per non-null directory, produced by CreateChildViewModel. It returns
        /// without adding anything when Atom or its directories collection is null.
        /// </summary>
        protected override void LoadChildren()
        {
            if (Atom == null)
                return;
            if(Atom.AtomDirectories == null)
                return;

            // SortByAscendingOrder only picks between the collection's own order and its reverse;
            // nothing here compares dates.
            if (SortByAscendingOrder)
            {
                // The outer try catches failures of the enumeration itself, which stop loading and
                // keep the children added so far. The inner try covers one directory, so a failing
                // directory is logged and skipped while the rest still load.
                try
                {
                    // Sorted By Date Time In Ascending Order
                    foreach (var atomDirectory in Atom.AtomDirectories.GetList())
                    {
                        if(atomDirectory == null)
                            continue;
                        
                        try
                        {
                            var childViewModel = CreateChildViewModel(atomDirectory);
                            Children.Add(childViewModel);
                        }
                        catch (Exception ex)
                        {
                            var logMessage = "Exception while loading Atom directories sorted by date time in ascending order in Atom " + Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " +ex.Message;
                            LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var logMessage = "Exception while loading Atom directories sorted by date time in ascending order in Atom " + Atom?.SerialNumber + ": " + ex.Message;
                    LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);
                }
            }
            else
            {
                try
                {
                    // Sorted By Date Time In Descending Order
                    foreach (var atomDirectory in Atom.AtomDirectories.Reverse().GetList())
                    {
                        if (atomDirectory == null)
                            continue;

                        try
                        {
                            var childViewModel = CreateChildViewModel(atomDirectory);
                            Children.Add(childViewModel);
                        }
                        catch (Exception ex)
                        {
                            var logMessage = "Exception while loading Atom directories sorted by date time in descending order in Atom " + Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " +ex.Message;
                            LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var logMessage = "Exception while loading Atom directories sorted by date time in descending order in Atom " + Atom?.SerialNumber + ": " + ex.Message;
                    LogManager.WriteAll(logMessage, ex.StackTrace, LogMessageType.Error);
                }
            }
        }

        /// <summary>
        /// Virtual factories used by OnTreeViewItemSelected. An override decides which companion
        /// view model type is created the first time this item is selected.
        /// </summary>
        public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(Atom atom)
        {
            return new AtomsCommonTimesViewModel(atom);
        }

        public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(Atom atom)
        {
            return new AllAtomsDescendantViewModel(atom);
        }

        /// <summary>
        /// Does nothing while _cleaning is set. The first selection creates the descendant and
        /// common-times view models for this atom. Later selections reload those existing instances
        /// with this atom instead of creating new ones.
        /// </summary>
        protected override void OnTreeViewItemSelected()
        {
            if(_cleaning)
                return;

            if (AllAtomsDescendantViewModel == null)
            {
                AllAtomsDescendantViewModel = CreateAllAtomsDescendantViewModel(Atom);
            }
            else
            {
                AllAtomsDescendantViewModel.LoadAtomViewModels(Atom);
            }

            if (AtomsCommonTimesViewModel == null)
            {
                AtomsCommonTimesViewModel = CreateAtomsCommonTimesViewModel(Atom);
            }
            else
            {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(Atom);
            }
        }

        protected override void OnTreeViewItemUnselected()
        {
        }

        /// <summary>
        /// Periodic refresh. It runs the base refresh, then copies model state into properties,
        /// syncs the sample-rate and gain selectors, labels the last command, and finally updates
        /// the selected-file counters and progress through Invoker. A null Atom returns right after
        /// the base call. Reading Atom.AtomsGroup.NetworkInterface requires the atom to belong to a
        /// group.
        /// </summary>
        protected override void OnUpdateTimerChildren()
        {
            base.OnUpdateTimerChildren();
            if (Atom == null) 
                return;

            if(Atom.AtomDirectories != null)
                TotalDirectories = Atom.AtomDirectories.Count;

            DiscoveryCommandCount = Atom.DiscoveryCommandCount;
            DiscoveryResponsePacketCount = Atom.DiscoveryResponsePacketCount;
            DiscoveryCommandBroadcastCount = Atom.AtomsGroup.NetworkInterface.DiscoveryCommandBroadcastCount;
            DiscoveryUnicastCommandCount = Atom.AtomsGroup.NetworkInterface.DiscoveryUnicastCommandCount;

            BatteryVoltageInVolt = Atom.BatteryVoltageInVolt;
            BatteryCurrentInAmps = Atom.BatteryCurrentInAmps;
            BatteryChargeInPercent = Atom.BatteryChargeInPercent;

            MCFirmwareVersion = Atom.MCFirmwareVersion;
            TCFirmwareVersion = Atom.TCFirmwareVersion;
            SGFirmwareVersion = Atom.SGFirmwareVersion;

            SerialNumber = Atom.SerialNumber;
            IP = Atom.IP;
            MacAddress = Atom.MacAddress;

            // IsConnected is first set to true and then to the model's value. SampleRate and Gain
            // below likewise receive a fresh default instance before the model's instance.
            IsConnected = true;
            IsConnected = Atom.IsConnected;
            HasConnectedBefore = Atom.HasConnectedBefore;

            SampleRate = new SampleRate();
            SampleRate = Atom.SampleRate;

            Gain = new Gain();
            Gain = Atom.Gain;

            // While the user is changing a selection, neither selector is overwritten from the
            // model. Each selector is also skipped while its own Disable flag is set;
            // ExecuteSetSampleRateCommand and ExecuteSetGainCommand hold those flags across their
            // await.
            if (!UserChangingParameterSelection)
            {
                bool isDifferent;

                if (!DisableUpdateSampleRate)
                {
                    // The selected sample rate is replaced only when its choice differs from the
                    // model's. PendingUpdate is copied on every tick regardless, so the selector's
                    // pending mark clears once the model clears it.
                    isDifferent = SampleRatesViewModel.SelectedSampleRate.SampleRatesChoice != SampleRate.SampleRatesChoice;

                    if (isDifferent)
                    {
                        SampleRatesViewModel.SelectedSampleRate = SampleRate;
                    }

                    SampleRatesViewModel.PendingUpdate = SampleRate.PendingUpdate;
                }

                if (!DisableUpdateGain)
                {
                    // Same rule as for the sample rate: replace the selected gain only on a
                    // different choice, and copy PendingUpdate every time.
                    isDifferent = GainsViewModel.SelectedGain.GainsChoice != Gain.GainsChoice;

                    if (isDifferent)
                    {
                        GainsViewModel.SelectedGain = Gain;
                    }

                    GainsViewModel.PendingUpdate = Gain.PendingUpdate;
                }
            }

            // Maps the model's last command to a display label; RebootWifiModule, for instance, is
            // shown as "Reset WiFi Module".
            switch (Atom.LastAtomCommandSent)
            {
                case AtomSocket.AtomCommand.DirectoriesList:
                    LastAtomCommandSentDescription = "Dir";
                    break;
                case AtomSocket.AtomCommand.FilesList:
                    LastAtomCommandSentDescription = "Files";
                    break;
                case AtomSocket.AtomCommand.FileData:
                    LastAtomCommandSentDescription = "Download";
                    break;
                case AtomSocket.AtomCommand.DeleteDirectory:
                    LastAtomCommandSentDescription = "Delete Dir";
                    break;
                case AtomSocket.AtomCommand.DeleteFile:
                    LastAtomCommandSentDescription = "Delete File";
                    break;
                case AtomSocket.AtomCommand.PowerOff:
                    LastAtomCommandSentDescription = "Power Off";
                    break;
                case AtomSocket.AtomCommand.QuickFormat:
                    LastAtomCommandSentDescription = "Quick Format";
                    break;
                case AtomSocket.AtomCommand.SetAcquisitionParameters:
                    LastAtomCommandSentDescription = "Set Acquisition Parameters";
                    break;
                case AtomSocket.AtomCommand.SetGain:
                    LastAtomCommandSentDescription = "Set Gain";
                    break;
                case AtomSocket.AtomCommand.SetSampleRate:
                    LastAtomCommandSentDescription = "Set Sample Rate";
                    break;
                case AtomSocket.AtomCommand.StartRecording:
                    LastAtomCommandSentDescription = "Start Recording";
                    break;
                case AtomSocket.AtomCommand.StopRecording:
                    LastAtomCommandSentDescription = "Stop Recording";
                    break;
                case AtomSocket.AtomCommand.Beep:
                    LastAtomCommandSentDescription = "Beep";
                    break;
                case AtomSocket.AtomCommand.CloseAndReopenTcpSocket:
                    LastAtomCommandSentDescription = "Close and Reopen Tcp Socket";
                    break;
                case AtomSocket.AtomCommand.FlushTcpBuffer:
                    LastAtomCommandSentDescription = "Flush Tcp Buffer";
                    break;
                case AtomSocket.AtomCommand.RebootWifiModule:
                    LastAtomCommandSentDescription = "Reset WiFi Module";
                    break;
                case AtomSocket.AtomCommand.WifiOffAndOn:
                    LastAtomCommandSentDescription = "WiFi Off And On";
                    break;
                case AtomSocket.AtomCommand.WifiOffPermanently:
                    LastAtomCommandSentDescription = "WiFi Off Permanently";
                    break;
                default:
                    LastAtomCommandSentDescription = "";
                    break;
            }

            // Both texts fall back to "" when the atom or its socket is null, which keeps
            // CommandErrorDescription's length check from seeing null.
            CommandStatusDescription = Atom?.AtomSocket?.CommandStatusDescription ?? "";
            CommandErrorDescription = Atom?.AtomSocket?.CommandErrorDescription ?? "";

            IsFileDataLastCommandSent = Atom.IsFileDataLastCommandSent;
            FilesDataCommandCompleted = Atom.FilesDataCommandCompleted;

            // These descriptions depend on FilesListCommandCompleted and
            // DirectoriesListCommandCompleted, which this method doesn't re-read from the model;
            // only FilesDataCommandCompleted is refreshed above.
            if (FilesListCommandCompleted)
                FilesListCommandDescription = "Re-download the File List from this Atom";
            else
                FilesListCommandDescription = "Download the File List from this Atom";

            if (DirectoriesListCommandCompleted)
                DirectoriesListCommandDescription = "Re-download the Folder List from this Atom";
            else
                DirectoriesListCommandDescription = "Download the Folder List from this Atom";

            // The counters and the progress update run inside the delegate given to Invoker, and
            // Atom is checked again inside it. True is passed as the command-in-progress hint, so
            // the "..." placeholder then depends only on the not-downloaded size and
            // IsCommandInProgress.
            Invoker.Invoke(() => { 
                if(Atom != null)
                {
                    SelectedFilesCount = Atom.SelectedFilesCount;
                    SelectedFilesSizeInBytes = Atom.SelectedFilesSizeInBytes;
                    SelectedFilesDownloadedCount = Atom.SelectedFilesDownloadedCount;
                    SelectedFilesNotDownloadedCount = Atom.SelectedFilesNotDownloadedCount;
                    SelectedFilesDownloadedSizeInBytes = Atom.SelectedFilesDownloadedSizeInBytes;
                    SelectedFilesNotDownloadedSizeInBytes = Atom.SelectedFilesNotDownloadedSizeInBytes;

                    UpdateDownloadProgress(true);
                }
             }, true);
        }

        /// <summary>
        /// Chooses one of four resource messages from two facts: whether the atom has ever
        /// connected, and whether discovery is on for its network interface. A missing interface or
        /// a null DiscoverAtoms counts as discovery off. For example, a never-connected atom with
        /// discovery off shows WaitingForConnectionEnableDetectAtom.
        /// </summary>
        protected void UpdateFormattedFilesNumberStatusWhenNotConnected()
        {
            IsFormattedFilesNumberMessageStatus = true;
            FormattedFilesNumberStatus = "";

            if (!HasConnectedBefore)
            {
                var discoverAtoms = Atom?.NetworkInterface?.DiscoverAtoms;
                if ((discoverAtoms == null) || !((bool)discoverAtoms))
                {
                    FormattedFilesNumberStatus = Properties.Resources.WaitingForConnectionEnableDetectAtom;
                }
                else
                {
                    FormattedFilesNumberStatus = Properties.Resources.WaitingForConnection;
                }
            }
            else
            {
                var discoverAtoms = Atom?.NetworkInterface?.DiscoverAtoms;
                if ((discoverAtoms == null) || !((bool)discoverAtoms))
                {
                    FormattedFilesNumberStatus = Properties.Resources.LostConnectionEnableDetectAtom;
                }
                else
                {
                    FormattedFilesNumberStatus = Properties.Resources.LostConnectionWaitingForConnection;
                }
            }
        }

        /// <summary>
        /// Derives every progress property from IsFileDataLastCommandSent, the selected byte sizes,
        /// FilesDataCommandCompleted, DirectoriesListError, IsConnected and the average network
        /// speed. The argument only affects the remaining-time text when no speed is known.
        /// </summary>
        protected virtual void UpdateDownloadProgress(bool? downloadSelectedFilesCommandInProgress)
        {
            try
            {
                // With no file-data command sent, every count and size becomes -1 and every text
                // becomes "". The status then shows an SD card error, a preparing message when
                // connected, or a connection message.
                if (!IsFileDataLastCommandSent)
                {
                    PercentCompletedDividedbyHundred = 0;
                    PercentCompleted = -1;

                    FormattedPercentCompleted = "";
                    FormattedPercentCompletedWithSymbol = "";
                    IsDownloaded = false;

                    FormattedTimeRemaining = "";
                    TimeRemaining = TimeSpan.Zero;

                    SelectedFilesCount = -1;
                    FormattedSelectedFilesCount = "";

                    SelectedFilesDownloadedCount = -1;
                    FormattedSelectedFilesDownloadedCount = "";

                    // DirectoriesListError takes priority over the connection state when the
                    // status message is chosen.
                    if (DirectoriesListError)
                    {
                        FormattedFilesNumberStatus = "";
                        FormattedFilesNumberStatus = String.Format(Properties.Resources.FormattedSelectedFilesDownloadedCountSdCardError, FormattedSelectedFilesDownloadedCount);
                        IsFormattedFilesNumberMessageStatus = true;
                    }
                    else if (IsConnected)
                    {
                        FormattedFilesNumberStatus = "";
                        FormattedFilesNumberStatus = Properties.Resources.PreparingDownload;
                        IsFormattedFilesNumberMessageStatus = true;
                    }
                    else
                    {
                        UpdateFormattedFilesNumberStatusWhenNotConnected();
                    }

                    SelectedFilesNotDownloadedCount = -1;
                    FormattedSelectedFilesNotDownloadedCount = "";

                    SelectedFilesSizeInBytes = -1;
                    FormattedSelectedFilesSize = "";

                    SelectedFilesDownloadedSizeInBytes = -1;
                    FormattedSelectedFilesDownloadedSize = "";

                    SelectedFilesNotDownloadedSizeInBytes = -1;
                    FormattedSelectedFilesNotDownloadedSize = "";
                }
                else
                {
                    // "N0" formats with the current culture's group separator and no decimals,
                    // e.g. 1234 becomes "1,234" in an English culture. Sizes go through
                    // UnitFormat.FormatFilesSize, whose unit outputs aren't used afterwards.
                    FormattedSelectedFilesCount = SelectedFilesCount.ToString("N0");
                    FormattedSelectedFilesDownloadedCount = SelectedFilesDownloadedCount.ToString("N0");
                    FormattedSelectedFilesNotDownloadedCount = SelectedFilesNotDownloadedCount.ToString("N0");

                    ByteUnit filesDataSelectSizeUnits; 
                    FormattedSelectedFilesSize = UnitFormat.FormatFilesSize((double)SelectedFilesSizeInBytes, out filesDataSelectSizeUnits);

                    ByteUnit filesDataDownloadedSizeUnits; 
                    FormattedSelectedFilesDownloadedSize = UnitFormat.FormatFilesSize((double)SelectedFilesDownloadedSizeInBytes, out filesDataDownloadedSizeUnits);

                    ByteUnit filesDataNotDownloadedSizeUnits;
                    FormattedSelectedFilesNotDownloadedSize = UnitFormat.FormatFilesSize((double)SelectedFilesNotDownloadedSizeInBytes, out filesDataNotDownloadedSizeUnits);

                    // With no positive total size, no percentage can be computed from bytes, so
                    // completion is decided by FilesDataCommandCompleted instead.
                    if (SelectedFilesSizeInBytes <= 0)
                    {
                        // A finished file-data command counts as 100% even when zero bytes are
                        // selected.
                        if (IsFileDataLastCommandSent && FilesDataCommandCompleted)
                        {
                            // With a directories list error, completion is still shown as 100%,
                            // but the status is the SD card error message rather than a count
                            // pair.
                            if (DirectoriesListError)
                            {
                                FormattedPercentCompleted = "100";
                                FormattedPercentCompletedWithSymbol = "100%";

                                PercentCompletedDividedbyHundred = 1;
                                PercentCompleted = 100;

                                IsDownloaded = true;
                                IsFormattedFilesNumberMessageStatus = true;
                                FormattedFilesNumberStatus = "";

                                FormattedFilesNumberStatus = String.Format(Properties.Resources.FormattedSelectedFilesDownloadedCountSdCardError, FormattedSelectedFilesDownloadedCount);
                            }
                            else
                            {
                                // Normal completion shows the count pair, e.g. "0/0" when nothing
                                // was selected.
                                FormattedPercentCompleted = "";
                                FormattedPercentCompleted = "100";
                                FormattedPercentCompletedWithSymbol = "";
                                FormattedPercentCompletedWithSymbol = "100%";

                                PercentCompletedDividedbyHundred = 1;
                                PercentCompleted = 100;

                                IsDownloaded = true;
                                IsFormattedFilesNumberMessageStatus = false;
                                FormattedFilesNumberStatus = "";

                                FormattedFilesNumberStatus = FormattedSelectedFilesDownloadedCount + "/" + FormattedSelectedFilesCount;
                            }
                        }
                        else if (IsFileDataLastCommandSent)
                        {
                            // The command was sent but hasn't finished, and there is no size yet.
                            // Progress is hidden (PercentCompleted -1) and the status is a
                            // message.
                            FormattedPercentCompleted = "";
                            FormattedPercentCompletedWithSymbol = "";
                            PercentCompletedDividedbyHundred = 0;
                            PercentCompleted = -1;

                            IsDownloaded = false;
                            IsFormattedFilesNumberMessageStatus = true;
                           
                             if (DirectoriesListError)
                            {
                                FormattedFilesNumberStatus = "";
                                FormattedFilesNumberStatus = String.Format(Properties.Resources.FormattedSelectedFilesDownloadedCountSdCardError, FormattedSelectedFilesDownloadedCount);
                            }
                            else if (IsConnected)
                            {
                                // When connected with an empty CommandStatusDescription,
                                // FormattedFilesNumberStatus keeps the text it already had.
                                if (CommandStatusDescription != "")
                                {
                                    FormattedFilesNumberStatus = "";
                                    FormattedFilesNumberStatus = CommandStatusDescription;
                                }
                            }
                            else
                            {
                                UpdateFormattedFilesNumberStatusWhenNotConnected();
                            }
                        }
                        else
                        {
                            FormattedPercentCompleted = "";
                            FormattedPercentCompletedWithSymbol = "";
                            PercentCompletedDividedbyHundred = 0;
                            PercentCompleted = -1;

                            IsDownloaded = false;
                            IsFormattedFilesNumberMessageStatus = false;
                            FormattedFilesNumberStatus = "";
                        }

                        // Remaining time is cleared in every case without a positive size.
                        FormattedTimeRemaining = "";
                        TimeRemaining = TimeSpan.Zero;
                    }
                    else
                    {
                        // With a positive size, the status is the count pair, e.g. "3/10" for 3 of
                        // 10 files downloaded.
                        IsFormattedFilesNumberMessageStatus = false;
                        FormattedFilesNumberStatus = "";
                        FormattedFilesNumberStatus = FormattedSelectedFilesDownloadedCount + "/" + FormattedSelectedFilesCount;

                        // These characters are stripped from the left of the formatted time, which
                        // removes a zero day count and leading zero fields.
                        var ctrChar = new[] { ':', '0' };

                        // Example: 250 of 1000 bytes gives PercentCompleted 25 and
                        // PercentCompletedDividedbyHundred 0.25.
                        PercentCompleted = 100 * (double)SelectedFilesDownloadedSizeInBytes / (double)SelectedFilesSizeInBytes;
                        PercentCompletedDividedbyHundred = (float)SelectedFilesDownloadedSizeInBytes / (float)SelectedFilesSizeInBytes;
                        // At 100 or above the text is exactly "100". Below that it has three
                        // decimals in en-US format whatever the current culture is, e.g. 33.3333
                        // becomes "33.333" and "33.333%".
                        if (PercentCompleted >= 100)
                        {
                            FormattedPercentCompleted = "";
                            FormattedPercentCompleted = "100";
                            FormattedPercentCompletedWithSymbol = "";
                            FormattedPercentCompletedWithSymbol = "100%";
                            IsDownloaded = true;
                        }
                        else
                        {
                            FormattedPercentCompleted = "";
                            FormattedPercentCompleted = PercentCompleted.ToString("N3", new CultureInfo("en-US")) ?? "";
                            FormattedPercentCompletedWithSymbol = "";
                            FormattedPercentCompletedWithSymbol = FormattedPercentCompleted + "%";
                            IsDownloaded = false;
                        }

                        // A known positive speed always produces a time, even when the
                        // not-downloaded size is 0, which trims to "".
                        if (AverageNetworkSpeedInBytesPerSecond > 0)
                        {
                            // Example: 50,000,000 bytes left at 1,000,000 bytes per second gives
                            // 50 seconds.
                            var remaningTimeInSeconds = SelectedFilesNotDownloadedSizeInBytes / (decimal)AverageNetworkSpeedInBytesPerSecond;
                            // The decimal seconds are truncated to whole seconds and then
                            // multiplied by 10,000,000 ticks per second; 50 s gives 500,000,000
                            // ticks. A value too large for long throws OverflowException, which
                            // the catch below handles.
                            var timeRemainingLong = (long)remaningTimeInSeconds * 10000000;
                            TimeRemaining = new TimeSpan(timeRemainingLong);
                            // Example: 50 s formats as "0:00:00:50" and trims to "50"; 3,725 s
                            // gives "0:01:02:05" and trims to "1:02:05".
                            FormattedTimeRemaining = TimeRemaining.ToString(@"d\:hh\:mm\:ss").TrimStart(ctrChar);
                        }
                        else if(SelectedFilesNotDownloadedSizeInBytes <= 0 || !IsCommandInProgress || (downloadSelectedFilesCommandInProgress != null && downloadSelectedFilesCommandInProgress == false))
                        {
                            // With no speed known, the time is cleared when nothing is left, when
                            // no command is running, or when the caller explicitly passes false
                            // (null doesn't count).
                            TimeRemaining = TimeSpan.Zero;
                            FormattedTimeRemaining = "";
                        }
                        else
                        {
                            // Otherwise the time is unknown: the maximum TimeSpan and the "..."
                            // text.
                            TimeRemaining = new TimeSpan(long.MaxValue);
                            FormattedTimeRemaining = MinusOneDescription;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions only go to Trace, and properties assigned before the failure keep
                // their new values.
                Trace.WriteLine("UpdateDownloadProgress: " + ex.Message);
            }
        }

        /// <summary>
        /// Called by LoadChildren for each directory. The as cast gives null for an object that
        /// isn't an AtomDirectory, and that null is handed on to the AtomDirectoryViewModel
        /// constructor.
        /// </summary>
        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            return new AtomDirectoryViewModel(atomObject as AtomDirectory, this, true);
        }

        protected override void ExecuteCancelCommand()
        {
            // Calls ScheduleCommand on the atom with both flags false; it needs a non-null Atom.
            var atom = Atom;
            atom.ScheduleCommand(false, false);
        }

        /// <summary>
        /// A null argument counts as false. As an async void method, it returns nothing the caller
        /// can await, and an exception from the awaited command surfaces on the synchronization
        /// context instead of reaching the caller.
        /// </summary>
        protected override async void ExecuteDirectoriesList(bool? forceDirectoriesList)
        {
            await AtomsCommand.DirectoriesList(Atom, Models.BaseAtomObject.SelectionType.None, forceDirectoriesList != null && (bool)forceDirectoriesList);
        }

        /// <summary>
        /// Same null-as-false handling as ExecuteDirectoriesList. The null TimePeriodCollection is
        /// given an explicit type in the call.
        /// </summary>
        protected override async void ExecuteFilesList(bool? forceFilesList)
        {
            await AtomsCommand.FilesList(Atom, Models.BaseAtomObject.SelectionType.None, forceFilesList != null && (bool)forceFilesList, (TimePeriodCollection)null);
        }

        /// <summary>
        /// Download and delete pass the InvalidDirectories and InvalidFiles selection flags
        /// combined. Most of the other commands pass None, and reset WiFi passes only the atom.
        /// </summary>
        protected override async void ExecuteDownloadFiles()
        {
            await AtomsCommand.DownloadFilesData(Atom, Models.BaseAtomObject.SelectionType.InvalidDirectories | Models.BaseAtomObject.SelectionType.InvalidFiles, (TimePeriodCollection)null);
        }

        /// <summary>
        /// Deletion is sent only when CanDeleteWarning returns true; otherwise nothing happens.
        /// </summary>
        protected override async void ExecuteDeleteDirectories()
        {
            if (CanDeleteWarning())
            {
               await AtomsCommand.DeleteDirectories(Atom, Models.BaseAtomObject.SelectionType.InvalidDirectories | Models.BaseAtomObject.SelectionType.InvalidFiles, (TimePeriodCollection)null);
            }
        }

        protected override async void ExecuteBeep()
        {
            await AtomsCommand.Beep(Atom, Models.BaseAtomObject.SelectionType.None);
        }

        protected override async void ExecutePowerOff()
        {
            await AtomsCommand.PowerOff(Atom, Models.BaseAtomObject.SelectionType.None);
        }

        protected override async void ExecuteResetWifi()
        {
            await AtomsCommand.ResetAtomWifi(Atom);
        }

        /// <summary>
        /// Quick format is gated by the same CanDeleteWarning check as directory deletion.
        /// </summary>
        protected override async void ExecuteQuickFormat()
        {
            if (CanDeleteWarning())
            {
                await AtomsCommand.QuickFormat(Atom, Models.BaseAtomObject.SelectionType.None);
            }
        }

        protected override async void ExecuteStopRecordingData()
        {
            await AtomsCommand.StopRecordingData(Atom, Models.BaseAtomObject.SelectionType.None);
        }

        protected override async void ExecuteStartRecordingData()
        {
            await AtomsCommand.StartRecordingData(Atom, Models.BaseAtomObject.SelectionType.None);
        }

        #region ExecuteCommands
        /// <summary>
        /// Sends a sample-rate change for this atom and, on success, marks it pending on both the
        /// model and the selector. Null and UNDEFINED choices send nothing.
        /// </summary>
        protected override async void ExecuteSetSampleRateCommand(SampleRate sampleRate)
        {
            try
            {
                // Re-entrancy guard: a call made while another is awaiting returns at once and
                // leaves the flag for the first call to reset.
                if (DisableUpdateSampleRate)
                    return;

                if (sampleRate == null)
                    return;

                // Set before the await, so OnUpdateTimerChildren stops overwriting the sample-rate
                // selector while the command is in flight.
                DisableUpdateSampleRate = true;

                LogManager.WriteAll("Executing Sample Rate Command " + sampleRate?.Name + " from AtomViewModel");

                if (sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
                {
                    // Reset here because a return inside the try skips the reset at the end of the
                    // method.
                    DisableUpdateSampleRate = false;
                    return;
                }
                // Only a true result marks the update pending on the model and the selector and
                // writes the new choice into the model's SampleRate; a false result changes
                // nothing.
                if (await AtomsCommand.SetSampleRate(Atom, sampleRate.SampleRatesChoice, Models.BaseAtomObject.SelectionType.None))
                {
                    Atom.SampleRate.PendingUpdate = true;
                    SampleRatesViewModel.PendingUpdate = true;
                    Atom.SampleRate.SampleRatesChoice = sampleRate.SampleRatesChoice;
                }

            }
            catch (Exception ex)
            {
                LogManager.WriteAll("Exception when setting sample rate in AtomViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }

            // Reached after success, a false result or a caught exception, and releases the guard
            // for the timer and for later calls.
            DisableUpdateSampleRate = false;
        }

        /// <summary>
        /// Same guard, flow and reset points as ExecuteSetSampleRateCommand, using
        /// DisableUpdateGain, the gains selector and the model's Gain.
        /// </summary>
        protected override async void ExecuteSetGainCommand(Gain gain)
        {
            try
            {
                if (DisableUpdateGain)
                    return;

                if (gain == null)
                    return;

                DisableUpdateGain = true;

                if (gain.GainsChoice == GainsChoice.UNDEFINED)
                {
                    DisableUpdateGain = false;
                    return;
                }
                if (await AtomsCommand.SetGain(Atom, gain.GainsChoice, Models.BaseAtomObject.SelectionType.None))
                {
                    Atom.Gain.PendingUpdate = true;
                    GainsViewModel.PendingUpdate = true;
                    Atom.Gain.GainsChoice = gain.GainsChoice;
                }

            }
            catch (Exception ex)
            {
                LogManager.WriteAll("Exception when setting gain in AtomViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }

            DisableUpdateGain = false;
        }

        #endregion

        /// <summary>
        /// Empty hook called by the AmountOfDataToDisplayInSeconds, HalfScaleValueInMilliVolt and
        /// GraphHeight setters; an override receives every one of those assignments.
        /// </summary>
        public virtual void UpdateDataPointAndPaint()
        {
            
        }

        #endregion
    }
}
