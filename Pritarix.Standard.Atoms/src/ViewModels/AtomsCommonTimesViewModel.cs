/*
 * Builds the timeline view model for a set of atoms taken from one node of the device tree: a
 * network interfaces group, a USB interfaces group, a network interface, an atoms group or a
 * single atom. Each constructor calls Init, which reads settings, creates the tick and marker
 * collections, subscribes to events and starts a periodic timer. The typed
 * LoadCommonTimesViewModel overloads record which node is current and clear the other node fields,
 * then pass that node's atoms to the IEnumerable<Atom> overload. That overload rebuilds the
 * per-atom CommonTimesViewModel collection, copies node state and summed file counts into bound
 * properties, and computes the date range on the first load. Static settings and flags are shared
 * by every instance and exposed to bindings through instance wrapper properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System.Collections;
using Itenso.TimePeriod;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Atoms.Services;




namespace Pritarix.Standard.Atoms.ViewModels
{
	public partial class AtomsCommonTimesViewModel : BaseViewModel
    {

        #region Fields

        /// <summary>
        /// Both start at -1, a value that no file or directory count can equal.
        /// </summary>
        private decimal _lastTotalValidFiles = -1;
        private decimal _lastTotalDirectories = -1;
        private bool _isDiskCommandEnabled = true;
        /// <summary>
        /// Period of UpdateTimer. Init passes it with a due time of 0, so the callback runs once
        /// right away and then every 300 ms.
        /// </summary>
        private readonly int _updateIntervalInMS = 300;
           
        /// <summary>
        /// Static, so one markers collection is shared by all instances. Init creates it only while
        /// it is null, so the first instance creates it and later instances reuse the markers
        /// already in it.
        /// </summary>
        private static MarkersCollection _markersRangeCollection;

        #endregion

        #region Fields

        /// <summary>
        /// Init replaces this with a new object for each instance.
        /// </summary>
        private DebuggableObservableObject _debuggableObject;

        /// <summary>
        /// Init creates both collections empty for each instance, unlike the shared static markers
        /// collection above.
        /// </summary>
        private MarkersCollection _minorTimeLineTicksCollection;
        private MarkersCollection _majorTimeLineTicksCollection;

        /// <summary>
        /// LoadCommonTimesViewModel replaces this with a new collection on each load rather than
        /// clearing it, so bindings see a new collection instance.
        /// </summary>
        private ObservableCollection<CommonTimesViewModel> _commonTimesViewModelCollection = null;

        /// <summary>
        /// UTC bounds of the displayed range. Init sets both bounds to the same current instant, so
        /// the range has zero width until ComputeMinMaxDate runs; the local fields hold the same
        /// instants converted with ToLocalTime.
        /// </summary>
        private DateTime _minDate;
        private DateTime _maxDate;
        private DateTime _maxLocalDate;
        private DateTime _minLocalDate;

        /// <summary>
        /// Init sets this to false. The IEnumerable&lt;Atom&gt; load computes the range and ticks
        /// only while this is false and the user has not changed the range.
        /// </summary>
        private bool _dateInitialized;
        private TimeScale _selectedTimeScale;
        private string _baseDate;
        private string _minorDate;

        /// <summary>
        /// Scroll target labels. Init sets each one to an empty string.
        /// </summary>
        private String _scrollLeftSlowDate;
        private String _scrollRightSlowDate;
        private String _scrollLeftNormalDate;
        private String _scrollRightNormalDate;
        private String _scrollFastDate;
        private String _scrollLeftFastDate;
        private String _scrollRightFastDate;

        /// <summary>
        /// Fraction from 0 to 1; 0.5 means 50%.
        /// </summary>
        private double _atomsTimeMatchInPercent = 0.5; //50%

        /// <summary>
        /// Used only in demo mode, where the load creates this many extra view models per atom. For
        /// example, 2 gives three entries for each atom.
        /// </summary>
        private int _additionalAtomsGroups = 0;

        /// <summary>
        /// Atoms passed to the last LoadCommonTimesViewModel call. CopyModelPropertiesToViewModel
        /// sums the selected-file figures over this set.
        /// </summary>
        private IEnumerable<Atom> _atomsSource;

        /// <summary>
        /// Both are copied from AtomObjectNode when that node is set, and otherwise keep their
        /// previous values.
        /// </summary>
        private int _totalConnectedAtoms;
        private int _totalAtoms;

        /// <summary>
        /// Mirror the current node only, while the two fields below mirror the whole
        /// NetworkInterfacesGroup and read false when it is null.
        /// </summary>
        private bool _isCommandScheduled;
        private bool _isCommandInProgress;

        private bool _isAnyAtomsCommandScheduled;
        private bool _isAnyAtomsCommandInProgress;

        /// <summary>
        /// Root network group. Every constructor except the default, the atoms-list and the USB
        /// ones sets it. It feeds the any-command flags and the valid network card check.
        /// </summary>
        private NetworkInterfacesGroup _networkInterfacesGroup;

        /// <summary>
        /// Each typed LoadCommonTimesViewModel overload sets one of these node fields, with
        /// _usbInterfacesGroupMode as the USB one, and sets the others to null. At most one of them
        /// therefore points at the node that is loaded.
        /// </summary>
        private NetworkInterfacesGroup _networkInterfacesGroupNode;
        private UsbInterfacesGroup _usbInterfacesGroup;
        private UsbInterfacesGroup _usbInterfacesGroupMode;

        //These are fields to store changes raised by the service.
        //Receiving a node provides in some cases both children and parents. 
        //This is pretty confusing with only 1 view model per Atom, and it is
        // better to be more explicit so each model can identify precisely what is going on.
        private NetworkInterface _networkInterfaceNode;
        private AtomsGroup _atomsGroupNode;
        private Atom _atomNode;
        // Same but for any types.
        private BaseAtomObject _atomObjectNode;


        private String _filesListRangeCommandDescription;

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _downloadSelectedFilesCommandInProgress = false;

        private int _dirCommandTimerCountToWaitBeforeSending = 0;

        /// <summary>
        /// Delay of 5000 ms, stored as a readonly value.
        /// </summary>
        private readonly int _delayInMsBeforeSendingDirectoryCommand = 5000;

        /// <summary>
        /// Created by Init with a due time of 0 and the 300 ms period, so OnUpdateTimer runs on a
        /// thread-pool thread alongside UI work.
        /// </summary>
        private Timer _updateTimer = null;

        /// <summary>
        /// When true, later loads leave the current date range and ticks untouched.
        /// </summary>
        private bool _timeRangeChangedByUser;

        //Those are the values received by the Service, so should be the same as in the model, even though the model has a bunch of unused decimal's.
        private decimal _selectedFilesCount;
        private decimal _selectedFilesDownloadedCount;
        private decimal _selectedFilesNotDownloadedCount;
        private decimal _selectedFilesSizeInBytes;
        private decimal _selectedFilesDownloadedSizeInBytes;
        private decimal _selectedFilesNotDownloadedSizeInBytes;

        /// <summary>
        /// These start as "0". CopyModelPropertiesToViewModel overwrites them only when the atom
        /// set is non-empty: with empty strings if no atom has sent a file-data command, otherwise
        /// with the formatted totals.
        /// </summary>
        private string _formattedSelectedFilesCount = "0";
        private string _formattedSelectedFilesDownloadedCount = "0";
        private string _formattedSelectedFilesNotDownloadedCount = "0";
        private string _formattedSelectedFilesSize = "0";
        private string _formattedSelectedFilesDownloadedSize = "0";
        private string _formattedSelectedFilesNotDownloadedSize = "0";


        private bool _isAnyMarker;

        private bool _isComputeTimeWindowsAllowed;
        private bool _isClearMarkersAllowed;
        private bool _isMarkCurrentTimeRangeAllowed;

        private bool _selectFilesWhenMarkersUpdated;

        /// <summary>
        /// Copied from AtomObjectNode. They also pick the wording of the list-command descriptions.
        /// </summary>
        private bool _directoriesListCommandCompleted;
        private bool _filesListCommandCompleted;
        private bool _filesDataCommandCompleted;

        private DelegateCommand _cancelCommand;
        /// <summary>
        /// Typed commands take a nullable parameter, so a binding can pass no value.
        /// </summary>
        private DelegateCommand<OperationRange?> _filesListRangeCommand;
        private DelegateCommand _downloadSelectedFilesCommand;
        private DelegateCommand _deleteSelectedDirectoriesCommand;
        private DelegateCommand _computeCommonTimeWindow;
        private DelegateCommand _markCurrentTimeRange;
        private DelegateCommand _importTimeRanges;
        private DelegateCommand<bool?> _directoriesListCommand;
        private DelegateCommand<bool?> _filesListCommand;
        private DelegateCommand _deleteDirectoriesCommand;
        private DelegateCommand _downloadFilesCommand;
        private DelegateCommand _beepCommand;
        private DelegateCommand _powerOffCommand;
        private DelegateCommand _stopRecordingDataCommand;
        private DelegateCommand _startRecordingDataCommand;
        private DelegateCommand _quickFormatCommand;
        private DelegateCommand _resetWifiCommand;
        private DelegateCommand<SampleRate> _setSampleRateCommand;
        private DelegateCommand<Gain> _setGainCommand;
        private DelegateCommand _clearCommonTimeWindow;
        private DelegateCommand<object> _selectDataFolderCommand;

        /// <summary>
        /// Nullable, because the node may report a mixed or unknown state as null.
        /// </summary>
        private bool? _allfilesDownloaded;
        private bool? _filesPartiallyDownloaded;

        /// <summary>
        /// Init sets a first text. CopyModelPropertiesToViewModel replaces it with download or
        /// re-download wording.
        /// </summary>
        private string _filesListCommandDescription;
        private string _directoriesListCommandDescription;

        private bool _userChangingSelection;

        private SampleRatesViewModel _sampleRatesViewModel;
        private GainsViewModel _gainsViewModel;

        /// <summary>
        /// True only when NetworkInterfacesGroup is set and lists at least one interface.
        /// </summary>
        private bool _isAtLeastOneValidNetworkCard;

        /// <summary>
        /// Taken from Interlocked.Increment on the shared counter. The first instance gets 1, and
        /// two threads constructing at once never get the same number.
        /// </summary>
        private readonly int _instanceNumber;

        #endregion

        #region Constructor

        /// <summary>
        /// Loads no atoms, so the collection stays empty and no node is recorded.
        /// </summary>
        public AtomsCommonTimesViewModel()
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel";
            Init(null);
        }

        public AtomsCommonTimesViewModel(IEnumerable<Atom> atoms)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.IEnumerable<Atom>";
            Init(atoms);
        }

        /// <summary>
        /// Init already loads the group's atoms once. The LoadCommonTimesViewModel call then
        /// records the group as the current node and loads the atoms a second time, so node-level
        /// state such as command flags is copied on that second pass.
        /// </summary>
        public AtomsCommonTimesViewModel(NetworkInterfacesGroup networkInterfacesGroup)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.networkInterfacesGroup";
            NetworkInterfacesGroup = networkInterfacesGroup;
            // The property is set before Init, so the first load can already read the any-command
            // flags and the network card count from this group.
            Init(networkInterfacesGroup.GetAllDescendentAtoms());
            LoadCommonTimesViewModel(networkInterfacesGroup);
        }

        public AtomsCommonTimesViewModel(UsbInterfacesGroup usbInterfacesGroup)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.usbInterfacesGroup";
            UsbInterfacesGroup = usbInterfacesGroup;
            Init(usbInterfacesGroup.GetAllDescendentAtoms());
            LoadCommonTimesViewModel(usbInterfacesGroup);
        }

        public AtomsCommonTimesViewModel(NetworkInterface networkInterface)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.networkInterface";
            // The root group comes from the interface itself. If NetworkInterfacesGroup is null
            // here, the network-dependent flags read false.
            NetworkInterfacesGroup = networkInterface.NetworkInterfacesGroup;
            Init(networkInterface.GetAllDescendentAtoms());
            LoadCommonTimesViewModel(networkInterface);
        }

        public AtomsCommonTimesViewModel(AtomsGroup atomsGroup)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.atomsGroup";
            // Walks from the atoms group up to the root group. A null NetworkInterface throws
            // here, before Init runs.
            NetworkInterfacesGroup = atomsGroup.NetworkInterface.NetworkInterfacesGroup;
            Init(atomsGroup.GetAllDescendentAtoms());
            LoadCommonTimesViewModel(atomsGroup);
        }

        public AtomsCommonTimesViewModel(Atom atom)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.Atom";
            NetworkInterfacesGroup = atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup;
            // A single atom is wrapped in a one-element collection so the list-based Init and load
            // paths handle it like any other set.
            IEnumerable<Atom> atoms = new ObservableCollection<Atom>() { atom };
            Init(atoms);
            LoadCommonTimesViewModel(atom);
        }

        /// <summary>
        /// The directory serves only to reach the root network group. All node fields are cleared
        /// and Init gets null, so no per-atom view models are created.
        /// </summary>
        public AtomsCommonTimesViewModel(AtomDirectory atomDir)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.atomDir";
            NetworkInterfacesGroup = atomDir.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup;
            AtomNode = null;
            AtomsGroupNode = null;
            NetworkInterfaceNode = null;
            NetworkInterfacesGroupNode = null;
            UsbInterfacesGroupMode = null;
            Init(null);
        }

        /// <summary>
        /// Same as the directory constructor, reached through the file's directory. The file itself
        /// is not kept.
        /// </summary>
        public AtomsCommonTimesViewModel(AtomFile atomFile)
        {
            _instanceNumber = Interlocked.Increment(ref _instanceCount);
            ItemName = "AtomsCommonTimesViewModel.atomFile";
            NetworkInterfacesGroup = atomFile.AtomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup;
            AtomNode = null;
            AtomsGroupNode = null;
            NetworkInterfaceNode = null;
            NetworkInterfacesGroupNode = null;
            UsbInterfacesGroupMode = null;
            Init(null);
        }

        /// <summary>
        /// Deals the common part of the constructors.
        /// </summary>
        private void Init(IEnumerable<Atom> atoms)
        {

            // While the handlers on this and the other static events below stay attached, the
            // event sources keep this instance referenced.
            ResourceService.CultureChangedEvent += OnCultureChangedEvent;

            DebuggableObject = new DebuggableObservableObject();


            FilesListCommandDescription = "Get List of every Files from all displayed Atoms";
            DirectoriesListCommandDescription = "Get List of every Directories from all displayed Atoms";

            // Each setting falls back to the literal after ?? when AtomsCommonTimesSettings is
            // null. These lines write backing fields directly, so no change notifications are
            // raised and nothing is written back to the settings, unlike the
            // RescaleAutomaticalyWhenDirOrFileTimeChanged setter.
            _rescaleAutomaticalyWhenDirOrFileTimeChanged = AtomsCommonTimesSettings?.RescaleAutomaticalyWhenDirOrFileTimeChanged ?? false;
            _showFilesOrDirectoriesBorder = AtomsCommonTimesSettings?.ShowFilesOrDirectoriesBorder ?? true;
            _showFilesOrDirectoriesName = AtomsCommonTimesSettings?.ShowFilesOrDirectoriesName ?? true;
            // The enum settings are cast through int? so that a null settings object falls back to
            // the underlying value 1.
            _computeTimeWindowsObjectType = (ObjectType)((int?)AtomsCommonTimesSettings?.ComputeTimeWindowsObjectType ?? 1);
            _fileListMode = (OperationRange)((int?)AtomsCommonTimesSettings?.FileListMode ?? 1);
            _computeTimeWindowMode = (OperationRange)((int?)AtomsCommonTimesSettings?.ComputeTimeWindowMode ?? 1);

            _showHeaderColumn = AtomsCommonTimesSettings?.ShowHeaderColumn ?? false;
            _showSerialNumberColumn = AtomsCommonTimesSettings?.ShowSerialNumberColumn ?? false;
            _showCommandButtonsColumn = AtomsCommonTimesSettings?.ShowCommandButtonsColumn ?? false;
            _showPercentageCompletedColumn = AtomsCommonTimesSettings?.ShowPercentageCompletedColumn ?? false;
            _showTimeRemainingColumn = AtomsCommonTimesSettings?.ShowTimeRemainingColumn ?? false;
            _showConnectionColumn = AtomsCommonTimesSettings?.ShowConnectionColumn ?? false;
            _showBatteryChargeColumn = AtomsCommonTimesSettings?.ShowBatteryChargeColumn ?? false;
            _showIgnoreColumn = AtomsCommonTimesSettings?.ShowIgnoreColumn ?? false;
            _showMainNetworkConnectionStatus = AtomsCommonTimesSettings?.ShowMainNetworkConnectionStatus ?? false;
            _showComputeTimeWindowButton = AtomsCommonTimesSettings?.ShowComputeTimeWindowButton ?? false;
            _showImportPeriodsButton = AtomsCommonTimesSettings?.ShowImportPeriodsButton ?? false;
            _showSettingsButton = AtomsCommonTimesSettings?.ShowSettingsButton ?? false;
            _showHelpButton = AtomsCommonTimesSettings?.ShowHelpButton ?? false;
            _showDownloadButton = AtomsCommonTimesSettings?.ShowDownloadButton ?? false;
            _showSelectDataFolderButton = AtomsCommonTimesSettings?.ShowSelectDataFolderButton ?? false;
            _showSelectPeriodButton = AtomsCommonTimesSettings?.ShowSelectPeriodButton ?? false;
            _showAdvancedContextMenu = AtomsCommonTimesSettings?.ShowAdvancedContextMenu ?? false;

            // Uses the property rather than a backing field, so the selection count columns are
            // hidden, with notification, whenever debug mode is off.
            if (!DebuggableObservableObject.DebugEnable)
            {
                ShowSelectionCountColumns = false;
            }

            _dateInitialized = false;

            MinorTimeLineTicksCollection = new MarkersCollection();
            MajorTimeLineTicksCollection = new MarkersCollection();

            // The 90-minute threshold is set only together with the first creation of the shared
            // markers collection. Later instances keep whatever threshold earlier instances or the
            // user left.
            if (MarkersRangeCollection == null)
            {
                MarkersRangeCollection = new MarkersCollection();
                TimeSpanThresholdForFilesView = TimeSpan.FromMinutes(90);
            }

            DebuggableObservableObject.DebugEnableChanged += OnDebugEnableChanged;
            DebuggableObservableObject.DemoEnableChanged += OnDemoEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged += OnUserDiagnosticsEnableChanged;

            ObservableObject.StaticPropertyChanged += OnHandlerPropertyChanged;


            // Min and max start at the same instant; local copies are derived from the UTC value
            // so the two pairs agree.
            _maxDate = DateTime.UtcNow;
            _maxLocalDate = _maxDate.ToLocalTime();
            _minDate = _maxDate;
            _minLocalDate = _maxLocalDate;


            // Date and scroll labels start empty until the range and ticks are computed.
            BaseDate = "";
            MinorDate = "";

            ScrollLeftNormalDate = "";
            ScrollRightNormalDate = "";

            ScrollLeftSlowDate = "";
            ScrollRightSlowDate = "";

            ScrollLeftFastDate = "";
            ScrollRightFastDate = "";





            // Runs before the timer starts, so the first timer callback already sees the
            // collection built for these atoms.
            LoadCommonTimesViewModel(atoms);

            // The timer is kept in UpdateTimer so it stays referenced. Its callback receives this
            // instance as state.
            UpdateTimer = new Timer(OnUpdateTimer, this, 0, _updateIntervalInMS);

            // Handlers for atom additions and removals are attached only after the first load and
            // the timer start.
            AtomsGroup.AtomAdded += OnAtomAdded;
            AtomsGroup.AtomRemoved += OnAtomRemoved;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every typed overload follows the same pattern: set the root group, set AtomObjectNode,
        /// set its own node field and clear the other four, then load the node's descendant atoms.
        /// </summary>
        public void LoadCommonTimesViewModel(NetworkInterfacesGroup networkInterfacesGroup)
        {

            NetworkInterfacesGroup = networkInterfacesGroup;

            AtomObjectNode = networkInterfacesGroup;

            NetworkInterfacesGroupNode = networkInterfacesGroup;
            UsbInterfacesGroupMode = null;
            NetworkInterfaceNode = null;
            AtomsGroupNode = null;
            AtomNode = null;

            LoadCommonTimesViewModel(networkInterfacesGroup.GetAllDescendentAtoms());
        }
        /// <summary>
        /// Sets UsbInterfacesGroup but leaves NetworkInterfacesGroup as it was, so the network-wide
        /// flags still reflect any group set earlier.
        /// </summary>
        public void LoadCommonTimesViewModel(UsbInterfacesGroup usbInterfacesGroup)
        {

            UsbInterfacesGroup = usbInterfacesGroup;

            AtomObjectNode = usbInterfacesGroup;

            UsbInterfacesGroupMode = usbInterfacesGroup;
            NetworkInterfacesGroupNode = null;
            NetworkInterfaceNode = null;
            AtomsGroupNode = null;
            AtomNode = null;

            LoadCommonTimesViewModel(usbInterfacesGroup.GetAllDescendentAtoms());
        }

        public void LoadCommonTimesViewModel(NetworkInterface networkInterface)
        {

            NetworkInterfacesGroup = networkInterface.NetworkInterfacesGroup;

            AtomObjectNode = networkInterface;

            NetworkInterfaceNode = networkInterface;
            NetworkInterfacesGroupNode = null;
            UsbInterfacesGroupMode = null;
            AtomsGroupNode = null;
            AtomNode = null;

            LoadCommonTimesViewModel(networkInterface.GetAllDescendentAtoms());
        }

        /// <summary>
        /// The chain up to the root group is outside any try block, so a null NetworkInterface
        /// throws to the caller.
        /// </summary>
        public void LoadCommonTimesViewModel(AtomsGroup atomsGroup)
        {

            NetworkInterfacesGroup = atomsGroup.NetworkInterface.NetworkInterfacesGroup;
            AtomObjectNode = atomsGroup;

            AtomsGroupNode = atomsGroup;
            NetworkInterfaceNode = null;
            NetworkInterfacesGroupNode = null;
            UsbInterfacesGroupMode = null;
            AtomNode = null;

            LoadCommonTimesViewModel(atomsGroup.GetAllDescendentAtoms()); 
        }

        /// <summary>
        /// A single atom goes through the same path as a list, wrapped in a one-element collection.
        /// </summary>
        public void LoadCommonTimesViewModel(Atom atom)
        {

            NetworkInterfacesGroup = atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup;
            
            AtomObjectNode = atom;

            AtomNode = atom;
            AtomsGroupNode = null;
            NetworkInterfaceNode = null;
            NetworkInterfacesGroupNode = null;
            UsbInterfacesGroupMode = null;

            IEnumerable<Atom> atoms = new ObservableCollection<Atom>() { atom };
            LoadCommonTimesViewModel(atoms); 
        }


        /// <summary>
        /// Rebuilds the per-atom view models for the given atoms and refreshes every derived state.
        /// Each per-atom failure is logged and skipped, so a bad atom never stops the others from
        /// loading.
        /// </summary>
        public void LoadCommonTimesViewModel(IEnumerable<Atom> atoms)
        {
            try
            {
                // Old view models are cleaned before the reference is replaced below.
                CleanCommonTimesViewModelCollection();

                // _atomsSource must be set before the copy so that the file totals are summed over
                // the new atoms.
                _atomsSource = atoms;
                CopyModelPropertiesToViewModel();

                CommonTimesViewModelCollection = new ObservableCollection<CommonTimesViewModel>();

                // Null or empty input creates no view models, but the state update, the demo
                // markers and the first-time range computation below still run.
                if (atoms != null && atoms.Count() > 0)
                {
                    int count = 0;

                    if (DebuggableObservableObject.DemoEnable)
                        count = AdditionalAtomsGroups;

                    // Null atoms are skipped.
                    foreach (Atom atom in atoms.GetList())
                    {
                        if (atom == null)
                            continue;

                        try
                        {
                            #region CommonTimes

                            try
                            {
                                // The collection is new and filled only by this loop, so this
                                // check skips atoms that appear more than once in the input.
                                CommonTimesViewModel timeVM = CommonTimesViewModelCollection?.FirstElement(x => x.Atom.Equals(atom));

                                if (timeVM != null)
                                    continue;
                            }
                            catch (ArgumentNullException)
                            {
                                //Continue...
                            }

                            // Runs count + 1 times. Outside demo mode count is 0, so each atom
                            // gets exactly one view model; in demo mode AdditionalAtomsGroups = 2
                            // gives three.
                            for (int i = 0; i <= count; i++)
                            {
                                // The inner try logs the failing copy and continues with the next
                                // one.
                                try
                                {
                                    CommonTimesViewModel cvm = CreateCommonTimesViewModel(atom);
                                    CommonTimesViewModelCollection.Add(cvm);
                                }
                                catch (Exception ex)
                                {
                                    var message = "Exception while creating CommonTimesViewModel for Atom " + atom?.SerialNumber + ": " + ex.Message;
                                    LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                                }
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            var message = "Exception while creating CommonTimesViewModel for Atom " + atom?.SerialNumber + ": " + ex.Message;
                            LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                        }
                    }
                }

                // States are updated after the collection is filled, so they see every new view
                // model.
                CheckAndUpdateStates();

                AddDemoMarkers();

                // The range and ticks are computed only on the first load, and only if the user
                // has not set a range, so later reloads keep the current view.
                if (!DateInitialized && !TimeRangeChangedByUser)
                {
                    ComputeMinMaxDate();
                    ComputeTimeLineTicks();
                }
            }
            catch (Exception ex)
            {
                var message = "Exception while creating CommonTimesViewModel: " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }

        }

        /// <summary>
        /// Refreshes the bound properties from the current node, the root network group and the
        /// summed per-atom file figures, then updates sample rate and gain.
        /// </summary>
        protected void CopyModelPropertiesToViewModel()
        {
            // The wording uses the completion flags as they stood before this call, because they
            // are refreshed from the node only further down.
            if (FilesListCommandCompleted)
                FilesListCommandDescription = "Re-download the File List from all displayed Atoms";
            else
                FilesListCommandDescription = "Download the File List from all displayed Atoms";

            if (DirectoriesListCommandCompleted)
                DirectoriesListCommandDescription = "Re-download the Folder List from all displayed Atoms";
            else
                DirectoriesListCommandDescription = "Download the Folder List from all displayed Atoms";

            // With no node set, the node-level properties keep their previous values.
            if (AtomObjectNode != null)
            {
                IsDiskCommandEnabled = AtomObjectNode.IsDiskCommandEnabled;
                IsCommandScheduled = AtomObjectNode.IsCommandScheduled;
                IsCommandInProgress = AtomObjectNode.IsCommandInProgress;
                TotalConnectedAtoms = AtomObjectNode.TotalConnectedAtoms;
                TotalAtoms = AtomObjectNode.TotalAtoms;
                DirectoriesListCommandCompleted = AtomObjectNode.DirectoriesListCommandCompleted;
                FilesListCommandCompleted = AtomObjectNode.FilesListCommandCompleted;
                FilesDataCommandCompleted = AtomObjectNode.FilesDataCommandCompleted;
                AllFilesDownloaded = AtomObjectNode.AllFilesDownloaded;
                FilesPartiallyDownloaded = AtomObjectNode.FilesPartiallyDownloaded;
            }

            IsAnyAtomsCommandInProgress = NetworkInterfacesGroup?.IsCommandInProgress ?? false;
            IsAnyAtomsCommandScheduled = NetworkInterfacesGroup?.IsCommandScheduled ?? false;
            IsAtLeastOneValidNetworkCard = NetworkInterfacesGroup != null && NetworkInterfacesGroup.NetworkInterfacesCollection.Count() > 0;

            // Only atoms whose last command was a file-data command contribute. For example, with
            // atom A (sent, 10 files) and atom B (not sent, 5 files), the count is 10.
            if (_atomsSource != null && _atomsSource.Count() > 0)
            {
                decimal filesCount = 0;
                decimal filesSizeInBytes = 0;
                decimal filesDownloadedCount = 0;
                decimal filesNotDownloadedCount = 0;
                decimal filesDownloadedSizeInBytes = 0;
                decimal filesNotDownloadedSizeInBytes = 0;
                bool isAnyFileDataCommandSent = false;

                foreach (Atom atom in _atomsSource.GetList())
                {
                    if (atom != null && atom.IsFileDataLastCommandSent)
                    {
                        isAnyFileDataCommandSent = true;
                        filesCount += atom.SelectedFilesCount;
                        filesSizeInBytes += atom.SelectedFilesSizeInBytes;
                        filesDownloadedCount += atom.SelectedFilesDownloadedCount;
                        filesNotDownloadedCount += atom.SelectedFilesNotDownloadedCount;
                        filesDownloadedSizeInBytes += atom.SelectedFilesDownloadedSizeInBytes;
                        filesNotDownloadedSizeInBytes += atom.SelectedFilesNotDownloadedSizeInBytes;
                    }
                }

                // With no such atom, the formatted strings are cleared but the numeric Selected*
                // values keep their previous totals.
                if (!isAnyFileDataCommandSent)
                {
                    FormattedSelectedFilesCount = "";
                    FormattedSelectedFilesDownloadedCount = "";
                    FormattedSelectedFilesNotDownloadedCount = "";
                    FormattedSelectedFilesSize = "";
                    FormattedSelectedFilesDownloadedSize = "";
                    FormattedSelectedFilesNotDownloadedSize = "";
                }
                else
                {
                    SelectedFilesCount = filesCount;
                    SelectedFilesSizeInBytes = filesSizeInBytes;
                    SelectedFilesDownloadedCount = filesDownloadedCount;
                    SelectedFilesNotDownloadedCount = filesNotDownloadedCount;
                    SelectedFilesDownloadedSizeInBytes = filesDownloadedSizeInBytes;
                    SelectedFilesNotDownloadedSizeInBytes = filesNotDownloadedSizeInBytes;

                    // N0 groups thousands and drops decimals using the current culture; for
                    // example, 12345 becomes "12,345" under en-US.
                    FormattedSelectedFilesCount = SelectedFilesCount.ToString("N0");
                    FormattedSelectedFilesDownloadedCount = SelectedFilesDownloadedCount.ToString("N0");
                    FormattedSelectedFilesNotDownloadedCount = SelectedFilesNotDownloadedCount.ToString("N0");

                    // The size units returned by the formatter are not used after this.
                    ByteUnit filesSizeUnit = default(ByteUnit);
                    ByteUnit filesDownloadedSizeUnit = default(ByteUnit);
                    ByteUnit filesNotDownloadedSizeUnit = default(ByteUnit);
                    // The decimal totals are converted to double for formatting.
                    FormattedSelectedFilesSize = UnitFormat.FormatFilesSize((double)SelectedFilesSizeInBytes, out filesSizeUnit);
                    FormattedSelectedFilesDownloadedSize = UnitFormat.FormatFilesSize((double)SelectedFilesDownloadedSizeInBytes, out filesDownloadedSizeUnit);
                    FormattedSelectedFilesNotDownloadedSize = UnitFormat.FormatFilesSize((double)SelectedFilesNotDownloadedSizeInBytes, out filesNotDownloadedSizeUnit);
                }
            }

            // Runs even when the atom set is empty.
            UpdateSampleRate();
            UpdateGain();
        }

        /// <summary>
        /// Static flag shared by all instances. SetStaticProperty raises the static change
        /// notification that StaticPropertyChanged subscribers receive.
        /// </summary>
        public static bool IsComputeCommonTimeWindowsInProgress
        {
            get
            {
                return _isComputeCommonTimeWindowsInProgress;
            }
            set
            {
                SetStaticProperty<bool>(ref _isComputeCommonTimeWindowsInProgress, value, "IsComputeCommonTimeWindowsInProgress");
            }
        }

        /// <summary>
        /// Instance wrapper so that bindings can reach the shared static flag. Setting it changes
        /// the flag for every instance.
        /// </summary>
        public bool IsComputeCommonTimeWindowsInProgressBinding
        {
            get
            {
                return IsComputeCommonTimeWindowsInProgress;
            }
            set
            {
                IsComputeCommonTimeWindowsInProgress = value;
            }
        }

        /// <summary>
        /// Shared by all instances. Init sets it to 90 minutes only when it creates the shared
        /// markers collection.
        /// </summary>
        public static TimeSpan TimeSpanThresholdForFilesView
        {
            get
            {
                return _timeSpanThresholdForFilesView;
            }
            set
            {
                SetStaticProperty<TimeSpan>(ref _timeSpanThresholdForFilesView, value, "TimeSpanThresholdForFilesView");
            }
        }

        public TimeSpan TimeSpanThresholdForFilesViewBinding
        {
            get
            {
                return TimeSpanThresholdForFilesView;
            }
            set
            {
                TimeSpanThresholdForFilesView = value;
            }
        }

        /// <summary>
        /// The value is written to the settings only when SetStaticProperty returns true and
        /// settings exist. Init reads the setting into the backing field without going through this
        /// setter.
        /// </summary>
        public static bool RescaleAutomaticalyWhenDirOrFileTimeChanged
        {
            get
            {
                return _rescaleAutomaticalyWhenDirOrFileTimeChanged;
            }
            set
            {
                if (SetStaticProperty<bool>(ref _rescaleAutomaticalyWhenDirOrFileTimeChanged, value, "RescaleAutomaticalyWhenDirOrFileTimeChanged"))
                {
                    if (AtomsCommonTimesSettings != null)
                        AtomsCommonTimesSettings.RescaleAutomaticalyWhenDirOrFileTimeChanged = value;
                }
            }
        }

        /// <summary>
        /// Writing through this wrapper changes the shared value and, when settings exist, saves
        /// it.
        /// </summary>
        public bool RescaleAutomaticalyWhenDirOrFileTimeChangedBinding
        {
            get
            {
                return RescaleAutomaticalyWhenDirOrFileTimeChanged;
            }
            set
            {
                RescaleAutomaticalyWhenDirOrFileTimeChanged = value;
            }
        }

        #endregion

    } // End of Class AtomsCommonTimesViewModel

} // End of namespace Atoms.ViewModels
