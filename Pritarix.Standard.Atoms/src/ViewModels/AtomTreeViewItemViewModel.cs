/*
 * Mirrors a BaseAtomObject model into bindable properties for one node of a tree view, and exposes
 * commands whose actions subclasses supply. Each instance owns a one-shot System.Threading.Timer.
 * Every tick hands UpdateDataContext to Invoker.Invoke; that method copies counters, download
 * flags and clamped network speeds from AtomObject, then re-arms the timer, so the next tick is
 * only scheduled once a refresh has run. Child nodes follow the model's collection-changed events
 * through the Add/Remove helpers, which build children with the overridable CreateChildViewModel
 * and dispose the ones they drop. Sample rate and gain selections are derived from all descendant
 * atoms and are suppressed by static flags read by every instance. FreeManagedResources stops the
 * timer and disposes the children.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// On its own the base class polls the model but creates no children and runs no command
    /// action. Subclasses fill in the empty Execute* hooks, OnUpdateTimerChildren and
    /// CreateChildViewModel.
    /// </summary>
    public class AtomTreeViewItemViewModel : TreeViewItemViewModel
    {
        #region Private Members



        /// <summary>
        /// Created with period Timeout.Infinite, so it fires once per arming. UpdateDataContext
        /// re-arms it at its end, which turns it into a repeating poll whose gap runs from the end
        /// of one refresh to the next tick.
        /// </summary>
        private Timer _updateTimer;
        private BaseAtomObject _atomObject;
        private bool _isCommandScheduled;
        private bool _isCommandInProgress;

        /// <summary>
        /// Raw values copied from AtomObject on each refresh. They are stored in the model's units,
        /// with byte counts and speeds in bytes or bytes per second.
        /// </summary>
        private int _totalAtomGroups;
        private int _totalAtoms;
        private int _totalDirectories;
        private decimal _totalFiles;
        /// <summary>
        /// These protected fields can be written by subclasses directly, which skips the property
        /// setters and so also skips change notification and the formatted-string update those
        /// setters do.
        /// </summary>
        protected decimal _totalFilesSizeInBytes;
        protected decimal _totalBytesDownloaded;
        protected decimal _totalFilesDownloadedErrors;
        protected decimal _totalFilesDownloaded;
        protected decimal _totalBytesNotDownloaded;
        protected decimal _totalFilesNotDownloaded;
        /// <summary>
        /// Speeds in bytes per second after clamping; the *NetworkSpeed fields further down hold
        /// the same values converted to NetworkSpeedUnit.
        /// </summary>
        private double _averageNetworkSpeedInBytesPerSecond;
        private double _realTimeNetworkSpeedInBytesPerSecond;
        private double _minNetworkSpeedInBytesPerSecond;
        private decimal _averageBytesReceived;
        private decimal _realTimeBytesReceived;

        /// <summary>
        /// Display strings produced by UnitFormat from the byte-count and speed setters; they are
        /// rebuilt whenever the matching raw value is assigned.
        /// </summary>
        private string _formattedTotalFilesSize;
        private string _formattedTotalDownloadedSize;
        /// <summary>
        /// Backs FormattedTotalNotDownloadedSize despite its name.
        /// </summary>
        private string _formattedTotalBytesToDownload;

        private string _formattedAverageNetworkSpeed;

        private string _formattedRealTimeNetworkSpeed;

        private int _totalConnectedAtoms;

        /// <summary>
        /// Converted copies of the byte-per-second speeds, written only by the NetworkSpeedUnit
        /// setter, so they always share the unit shown in NetworkSpeedUnitString.
        /// </summary>
        private double _averageNetworkSpeed;
        private double _realTimeNetworkSpeed;
        private double _minNetworkSpeed;



        /// <summary>
        /// Failure flags and counts mirrored from the model each tick; nothing in this class
        /// computes them.
        /// </summary>
        private bool _isDataDownloadFailure;

        private int _totalFilesWithDataDownloadFailure;

        private int _totalDirectoriesWithDataDownloadFailure;

        private int _totalAtomsWithDataDownloadFailure;

        private int _totalAtomsGroupsWithDataDownloadFailure;

        private int _totalNetworkInterfacesWithDataDownloadFailure;

        /// <summary>
        /// Static, so one instance is shared by every node of every tree.
        /// </summary>
        private static AtomsCommonTimesViewModel _atomsCommonTimesViewModel;

        private static AllAtomsDescendantViewModel _allAtomsDescendantViewModel;

        #endregion        

        #region Public Attributes

        public string ItemName { get; set; } = "AtomTreeViewItemViewModel";

        /// <summary>
        /// Two-entry chart source: index 0 is the downloaded count and index 1 the not-downloaded
        /// count. Only the constructor taking a parent creates it, so it stays null on root nodes
        /// built with the single-argument constructor.
        /// </summary>
        public ObservableCollection<QuantityItem> NumberOfFiles { get; private set; }

        /// <summary>
        /// Command state copied from the model on each refresh; the view reads these to show
        /// progress and errors of the listing commands.
        /// </summary>
        private bool _directoriesListCommandCompleted;

        private bool _filesListCommandCompleted;

        private bool _filesDataCommandCompleted;

        private bool _directoriesListError;

        private bool _filesListError;

        private string _filesListCommandDescription;

        private string _directoriesListCommandDescription;

        /// <summary>
        /// Commands are created on the first read of their property and cached here, so every
        /// binding gets the same instance.
        /// </summary>
        private DelegateCommand _cancelCommand;

        private DelegateCommand<bool?> _directoriesListCommand;

        private DelegateCommand<bool?> _filesListCommand;

        private DelegateCommand _deleteDirectoriesCommand;

        private DelegateCommand _deleteFilesCommand;

        private DelegateCommand _downloadFilesCommand;

        private DelegateCommand _beepCommand;

        private DelegateCommand _powerOffCommand;

        private DelegateCommand _stopRecordingDataCommand;
        private DelegateCommand _startRecordingDataCommand;

        private DelegateCommand _quickFormatCommand;

        private DelegateCommand _resetWifiCommand;

        private DelegateCommand<SampleRate> _setSampleRateCommand;

        private DelegateCommand<Gain> _setGainCommand;

        /// <summary>
        /// Nullable so the view can show an undetermined state as well as yes and no; the value
        /// comes from AtomObject on each refresh.
        /// </summary>
        private bool? _allfilesDownloaded;

        private bool? _filesPartiallyDownloaded;

        /// <summary>
        /// Delay before each tick. It is read when the timer is created in a constructor and again
        /// every time the timer is re-armed.
        /// </summary>
        private int _updateIntervalInMS = 300;

        /// <summary>
        /// When true, Add notifications go through AddAtomTreeViewItemViewModelsWithExpansion
        /// instead of AddAtomTreeViewItemViewModels.
        /// </summary>
        private bool _autoExpand = true;

        private bool _isDiskCommandEnabled = true;

        /// <summary>
        /// 153600 is 150 × 1024, matching the 150 of _maxNetworkSpeed given in KBytes. Both values
        /// only hold until the first refresh overwrites them from the model.
        /// </summary>
        private double _maxNetworkSpeedInBytesPerSecond = 153600;

        private double _maxNetworkSpeed = 150;

        /// <summary>
        /// Starts consistent with _networkSpeedUnit; the NetworkSpeedUnit setter keeps the two in
        /// step afterwards.
        /// </summary>
        private string _networkSpeedUnitString = "KBytes/s";
        private ByteUnit _networkSpeedUnit = ByteUnit.KBytes;
        private SampleRatesViewModel _sampleRatesViewModel;
        private GainsViewModel _gainsViewModel;
        private bool _userChangingSelection;



        #endregion

        #region PublicAttributes
        /// <summary>
        /// Calling Change restarts the countdown from now. With a 300 ms interval, setting 1000 at
        /// 200 ms into the wait makes the next tick fire 1000 ms after the set rather than 100 ms
        /// later. The ?. skips this once KillTimer has cleared the timer.
        /// </summary>
        public int UpdateIntervalInMS
        {
            get => _updateIntervalInMS;
            set
            {
                SetProperty(ref _updateIntervalInMS, value);
                UpdateTimer?.Change(_updateIntervalInMS, Timeout.Infinite);
            }
        }


        public int TotalAtomGroups
        {
            get => _totalAtomGroups;
            set => SetProperty(ref _totalAtomGroups, value);
        }


        public int TotalAtoms
        {
            get => _totalAtoms;
            set => SetProperty(ref _totalAtoms, value);
        }


        public int TotalDirectories
        {
            get => _totalDirectories;
            set => SetProperty(ref _totalDirectories, value);
        }


        public decimal TotalFiles
        {
            get => _totalFiles;
            set => SetProperty(ref _totalFiles, value);
        }
        public decimal TotalFilesDownloaded
        {
            get => _totalFilesDownloaded;
            set => SetProperty(ref _totalFilesDownloaded, value);
        }
        public decimal TotalFilesNotDownloaded
        {
            get => _totalFilesNotDownloaded;
            set => SetProperty(ref _totalFilesNotDownloaded, value);
        }


        /// <summary>
        /// The formatted text is recomputed on every set, even when SetProperty reports no change.
        /// The decimal is narrowed to double for formatting, and the unit chosen by FormatFilesSize
        /// is discarded.
        /// </summary>
        public decimal TotalFilesSizeInBytes
        {
            get => _totalFilesSizeInBytes;
            set
            {
                SetProperty(ref _totalFilesSizeInBytes, value);

                FormattedTotalFilesSize = UnitFormat.FormatFilesSize((double)_totalFilesSizeInBytes,
                                                                        out ByteUnit byteUnit);
            }
        }

        /// <summary>
        /// Same pattern as TotalFilesSizeInBytes: each assignment also rebuilds
        /// FormattedTotalDownloadedSize.
        /// </summary>
        public decimal TotalBytesDownloaded
        {
            get => _totalBytesDownloaded;
            set
            {
                SetProperty(ref _totalBytesDownloaded, value);

                FormattedTotalDownloadedSize = UnitFormat.FormatFilesSize((double)_totalBytesDownloaded,
                                                                        out ByteUnit byteUnit);
            }
        }

        /// <summary>
        /// Each assignment also rebuilds FormattedTotalNotDownloadedSize from the new byte count.
        /// </summary>
        public decimal TotalBytesNotDownloaded
        {
            get => _totalBytesNotDownloaded;
            set
            {
                SetProperty(ref _totalBytesNotDownloaded, value);

                FormattedTotalNotDownloadedSize =
                        UnitFormat.FormatFilesSize((double)_totalBytesNotDownloaded,
                                                                        out ByteUnit byteUnit);
            }
        }
        public bool IsCommandScheduled
        {
            get => _isCommandScheduled;
            set => SetProperty(ref _isCommandScheduled, value);
        }
        public bool IsDiskCommandEnabled
        {
            get => _isDiskCommandEnabled;
            set => SetProperty(ref _isDiskCommandEnabled, value);
        }

        public bool IsDataDownloadFailure
        {
            get => _isDataDownloadFailure;
            set => SetProperty(ref _isDataDownloadFailure, value);
        }


        public int TotalFilesWithDataDownloadFailure
        {
            get => _totalFilesWithDataDownloadFailure;
            set => SetProperty(ref _totalFilesWithDataDownloadFailure, value);
        }


        public int TotalDirectoriesWithDataDownloadFailure
        {
            get => _totalDirectoriesWithDataDownloadFailure;
            set => SetProperty(ref _totalDirectoriesWithDataDownloadFailure, value);
        }


        public int TotalAtomsWithDataDownloadFailure
        {
            get => _totalAtomsWithDataDownloadFailure;
            set => SetProperty(ref _totalAtomsWithDataDownloadFailure, value);
        }


        public int TotalAtomsGroupsWithDataDownloadFailure
        {
            get => _totalAtomsGroupsWithDataDownloadFailure;
            set => SetProperty(ref _totalAtomsGroupsWithDataDownloadFailure, value);
        }


        public int TotalNetworkInterfacesWithDataDownloadFailure
        {
            get => _totalNetworkInterfacesWithDataDownloadFailure;
            set => SetProperty(ref _totalNetworkInterfacesWithDataDownloadFailure, value);
        }


        public decimal TotalFilesDownloadedErrors
        {
            get => _totalFilesDownloadedErrors;
            set => SetProperty(ref _totalFilesDownloadedErrors, value);
        }

        /// <summary>
        /// Also rebuilds FormattedAverageNetworkSpeed; UpdateDataContext assigns the clamped value
        /// here, not the model's raw one.
        /// </summary>
        public double AverageNetworkSpeedInBytesPerSecond
        {
            get => _averageNetworkSpeedInBytesPerSecond;
            set
            {
                SetProperty(ref _averageNetworkSpeedInBytesPerSecond, value);

                FormattedAverageNetworkSpeed = UnitFormat.FormatNetworkSpeed(_averageNetworkSpeedInBytesPerSecond);
            }
        }

        /// <summary>
        /// Also rebuilds FormattedRealTimeNetworkSpeed from the clamped value.
        /// </summary>
        public double RealTimeNetworkSpeedInBytesPerSecond
        {
            get => _realTimeNetworkSpeedInBytesPerSecond;
            set
            {
                SetProperty(ref _realTimeNetworkSpeedInBytesPerSecond, value);
                FormattedRealTimeNetworkSpeed = UnitFormat.FormatNetworkSpeed(_realTimeNetworkSpeedInBytesPerSecond);
            }

        }

        /// <summary>
        /// Unlike the average and real-time speeds, the minimum has no formatted string; its
        /// converted form is MinNetworkSpeed.
        /// </summary>
        public double MinNetworkSpeedInBytesPerSecond
        {
            get => _minNetworkSpeedInBytesPerSecond;
            set => SetProperty(ref _minNetworkSpeedInBytesPerSecond, value);
        }

        public double MaxNetworkSpeedInBytesPerSecond
        {
            get => _maxNetworkSpeedInBytesPerSecond;
            set => SetProperty(ref _maxNetworkSpeedInBytesPerSecond, value);
        }
        /// <summary>
        /// Only the NetworkSpeedUnit setter writes this, hence the private setter.
        /// </summary>
        public double AverageNetworkSpeed
        {
            get => _averageNetworkSpeed;
            private set
            {
                SetProperty(ref _averageNetworkSpeed, value);
            }
        }
        public string NetworkSpeedUnitString
        {
            get => _networkSpeedUnitString;
            private set
            {
                SetProperty(ref _networkSpeedUnitString, value);
            }
        }
        /// <summary>
        /// The body below runs whether or not SetProperty saw a change, so every assignment
        /// re-converts all four speeds. UpdateDataContext depends on this to refresh the converted
        /// values each tick even when the unit stays the same. It reads the byte-per-second fields,
        /// so those must be set before this property. A ByteUnit outside the five cases leaves the
        /// unit string unchanged.
        /// </summary>
        public ByteUnit NetworkSpeedUnit
        {
            get => _networkSpeedUnit;
            set
            {
                SetProperty(ref _networkSpeedUnit, value);

                switch (value)
                {
                    case ByteUnit.Bytes:
                        NetworkSpeedUnitString = "Bytes/s";
                        break;
                    case ByteUnit.KBytes:
                        NetworkSpeedUnitString = "KBytes/s";
                        break;
                    case ByteUnit.MBytes:
                        NetworkSpeedUnitString = "MBytes/s";
                        break;
                    case ByteUnit.GBytes:
                        NetworkSpeedUnitString = "GBytes/s";
                        break;
                    case ByteUnit.TBytes:
                        NetworkSpeedUnitString = "TBytes/s";
                        break;
                }

                // Every converted speed uses the single unit picked from the maximum, so gauge
                // minimum, maximum and readings stay on one scale.
                MinNetworkSpeed =
                                UnitFormat.ConvertBytesToUnit(_minNetworkSpeedInBytesPerSecond, _networkSpeedUnit);
                MaxNetworkSpeed =
                                UnitFormat.ConvertBytesToUnit(_maxNetworkSpeedInBytesPerSecond, _networkSpeedUnit);
                AverageNetworkSpeed =
                    UnitFormat.ConvertBytesToUnit(_averageNetworkSpeedInBytesPerSecond, _networkSpeedUnit);
                RealTimeNetworkSpeed =
                    UnitFormat.ConvertBytesToUnit(_realTimeNetworkSpeedInBytesPerSecond, _networkSpeedUnit);
            }
        }
        /// <summary>
        /// Holds the real-time speed in NetworkSpeedUnit; it is written by the NetworkSpeedUnit
        /// setter each tick.
        /// </summary>
        public double RealTimeNetworkSpeed
        {
            get => _realTimeNetworkSpeed;
            set
            {
                SetProperty(ref _realTimeNetworkSpeed, value);
            }
        }
        public double MinNetworkSpeed
        {
            get => _minNetworkSpeed;
            set => SetProperty(ref _minNetworkSpeed, value);
        }

        public double MaxNetworkSpeed
        {
            get => _maxNetworkSpeed;
            set => SetProperty(ref _maxNetworkSpeed, value);

        }


        public decimal AverageBytesReceived
        {
            get => _averageBytesReceived;
            set => SetProperty(ref _averageBytesReceived, value);

        }

        public decimal RealTimeBytesReceived
        {
            get => _realTimeBytesReceived;
            set => SetProperty(ref _realTimeBytesReceived, value);
        }

        public bool IsCommandInProgress
        {
            get => _isCommandInProgress;
            set => SetProperty(ref _isCommandInProgress, value);
        }

        public string FormattedTotalFilesSize
        {
            get => _formattedTotalFilesSize;
            set => SetProperty(ref _formattedTotalFilesSize, value);
        }

        public string FormattedTotalDownloadedSize
        {
            get => _formattedTotalDownloadedSize;
            private set => SetProperty(ref _formattedTotalDownloadedSize, value);
        }
        public string FormattedTotalNotDownloadedSize
        {
            get => _formattedTotalBytesToDownload;
            set => SetProperty(ref _formattedTotalBytesToDownload, value);
        }

        public string FormattedAverageNetworkSpeed
        {
            get => _formattedAverageNetworkSpeed;
            set => SetProperty(ref _formattedAverageNetworkSpeed, value);
        }

        public string FormattedRealTimeNetworkSpeed
        {
            get => _formattedRealTimeNetworkSpeed;
            set => SetProperty(ref _formattedRealTimeNetworkSpeed, value);
        }

        public int TotalConnectedAtoms
        {
            get => _totalConnectedAtoms;
            set => SetProperty(ref _totalConnectedAtoms, value);
        }


        /// <summary>
        /// Plain field access without change notification. KillTimer sets it to null, and the other
        /// users reach it through ?. so they do nothing afterwards.
        /// </summary>
        public Timer UpdateTimer
        {
            get => _updateTimer;

            set => _updateTimer = value;
        }



        /// <summary>
        /// These mirror the model's listing flags; UpdateDataContext overwrites them each tick, so
        /// values set from elsewhere last only until the next refresh.
        /// </summary>
        public bool DirectoriesListCommandCompleted
        {
            get => _directoriesListCommandCompleted;
            set => SetProperty(ref _directoriesListCommandCompleted, value);
        }

        public bool DirectoriesListError
        {
            get => _directoriesListError;
            set => SetProperty(ref _directoriesListError, value);
        }
        public bool FilesListError
        {
            get => _filesListError;
            set => SetProperty(ref _filesListError, value);
        }
        public bool FilesListCommandCompleted
        {
            get => _filesListCommandCompleted;
            set => SetProperty(ref _filesListCommandCompleted, value);
        }

        public bool FilesDataCommandCompleted
        {
            get => _filesDataCommandCompleted;
            set => SetProperty(ref _filesDataCommandCompleted, value);
        }

        public string FilesListCommandDescription
        {
            get => _filesListCommandDescription;
            set => SetProperty(ref _filesListCommandDescription, value);
        }

        public string DirectoriesListCommandDescription
        {
            get => _directoriesListCommandDescription;
            set => SetProperty(ref _directoriesListCommandDescription, value);
        }
        public bool? AllFilesDownloaded
        {
            get => _allfilesDownloaded;
            set => SetProperty(ref _allfilesDownloaded, value);
        }


        public bool? FilesPartiallyDownloaded
        {
            get => _filesPartiallyDownloaded;
            set => SetProperty(ref _filesPartiallyDownloaded, value);
        }

        public bool AutoExpand
        {
            get => _autoExpand;
            set => SetProperty(ref _autoExpand, value);
        }



        /// <summary>
        /// The getter creates a view model when the field is null. The setter replaces it and
        /// raises change notification.
        /// </summary>
        public SampleRatesViewModel SampleRatesViewModel
        {
            get
            {
                if (_sampleRatesViewModel == null)
                {
                    _sampleRatesViewModel = new SampleRatesViewModel();
                }
                return _sampleRatesViewModel;
            }
            set => SetProperty(ref _sampleRatesViewModel, value);
        }



        /// <summary>
        /// Same lazy creation as SampleRatesViewModel.
        /// </summary>
        public GainsViewModel GainsViewModel
        {
            get
            {
                if (_gainsViewModel == null)
                {
                    _gainsViewModel = new GainsViewModel();
                }
                return _gainsViewModel;
            }
            set => SetProperty(ref _gainsViewModel, value);
        }
        /// <summary>
        /// Also copies the value into the static UserChangingParameterSelection. A selection in
        /// progress on one node therefore pauses UpdateSampleRate and UpdateGain on every node, and
        /// setting false on any node clears it for all.
        /// </summary>
        public bool UserChangingSelection
        {
            get => _userChangingSelection;
            set
            {
                SetProperty(ref _userChangingSelection, value);
                UserChangingParameterSelection = value;
            }
        }
        public static bool UserChangingParameterSelection { get; set; } = false;

        /// <summary>
        /// Static switches checked first by UpdateSampleRate and UpdateGain; while set, those
        /// methods return without touching the selections.
        /// </summary>
        public static bool DisableUpdateSampleRate { get; set; }
        public static bool DisableUpdateGain { get; set; }

        /// <summary>
        /// Null while HasDummyChild is true. Cast is lazy, so a child of another type throws
        /// InvalidCastException only when the sequence is enumerated.
        /// </summary>
        public IEnumerable<AtomTreeViewItemViewModel> ChildrenViewModel =>
            HasDummyChild ? null : Children?.Cast<AtomTreeViewItemViewModel>();

        /// <summary>
        /// No change notification and no null check. UpdateDataContext dereferences it on every
        /// refresh of a visible node.
        /// </summary>
        public BaseAtomObject AtomObject { get => _atomObject; set => _atomObject = value; }


        /// <summary>
        /// Each command property below wraps one protected virtual Execute* method. All of those
        /// are empty here, so a command does nothing unless a subclass overrides its method.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(ExecuteCancelCommand);
                }
                return _cancelCommand;
            }
        }

        /// <summary>
        /// The bool? argument is passed straight to ExecuteDirectoriesList; FilesListCommand does
        /// the same for ExecuteFilesList.
        /// </summary>
        public ICommand DirectoriesListCommand
        {
            get
            {
                if (_directoriesListCommand == null)
                {
                    _directoriesListCommand = new DelegateCommand<bool?>(ExecuteDirectoriesList);
                }
                return _directoriesListCommand;
            }
        }


        public ICommand FilesListCommand
        {
            get
            {
                if (_filesListCommand == null)
                {
                    _filesListCommand = new DelegateCommand<bool?>(ExecuteFilesList);
                }
                return _filesListCommand;
            }
        }


        public ICommand DownloadFilesCommand
        {
            get
            {
                if (_downloadFilesCommand == null)
                {
                    _downloadFilesCommand = new DelegateCommand(ExecuteDownloadFiles);
                }
                return _downloadFilesCommand;
            }
        }


        public ICommand DeleteDirectoriesCommand
        {
            get
            {
                if (_deleteDirectoriesCommand == null)
                {
                    _deleteDirectoriesCommand = new DelegateCommand(ExecuteDeleteDirectories);
                }
                return _deleteDirectoriesCommand;
            }
        }


        public ICommand DeleteFilesCommand
        {
            get
            {
                if (_deleteFilesCommand == null)
                {
                    _deleteFilesCommand = new DelegateCommand(ExecuteDeleteFiles);
                }
                return _deleteFilesCommand;
            }
        }

        public ICommand BeepCommand
        {
            get
            {
                if (_beepCommand == null)
                {
                    _beepCommand = new DelegateCommand(ExecuteBeep);
                }
                return _beepCommand;
            }
        }

        public ICommand PowerOffCommand
        {
            get
            {
                if (_powerOffCommand == null)
                {
                    _powerOffCommand = new DelegateCommand(ExecutePowerOff);
                }
                return _powerOffCommand;
            }
        }

        public ICommand ResetWifiCommand
        {
            get
            {
                if (_resetWifiCommand == null)
                {
                    _resetWifiCommand = new DelegateCommand(ExecuteResetWifi);
                }
                return _resetWifiCommand;
            }
        }

        public ICommand QuickFormatCommand
        {
            get
            {
                if (_quickFormatCommand == null)
                {
                    _quickFormatCommand = new DelegateCommand(ExecuteQuickFormat);
                }
                return _quickFormatCommand;
            }
        }

        public ICommand StopRecordingDataCommand
        {
            get
            {
                if (_stopRecordingDataCommand == null)
                {
                    _stopRecordingDataCommand = new DelegateCommand(ExecuteStopRecordingData);
                }
                return _stopRecordingDataCommand;
            }
        }

        public ICommand StartRecordingDataCommand
        {
            get
            {
                if (_startRecordingDataCommand == null)
                {
                    _startRecordingDataCommand = new DelegateCommand(ExecuteStartRecordingData);
                }
                return _startRecordingDataCommand;
            }
        }


        public ICommand SetSampleRateCommand
        {
            get
            {
                if (_setSampleRateCommand == null)
                {
                    _setSampleRateCommand = new DelegateCommand<SampleRate>(ExecuteSetSampleRateCommand);
                }
                return _setSampleRateCommand;
            }
        }
        public ICommand SetGainCommand
        {
            get
            {
                if (_setGainCommand == null)
                {
                    _setGainCommand = new DelegateCommand<Gain>(ExecuteSetGainCommand);
                }
                return _setGainCommand;
            }
        }


        /// <summary>
        /// Static properties go through SetStaticProperty rather than SetProperty because there is
        /// no instance to raise a notification on.
        /// </summary>
        public static AtomsCommonTimesViewModel AtomsCommonTimesViewModel
        {
            get => _atomsCommonTimesViewModel;
            set => SetStaticProperty(ref _atomsCommonTimesViewModel, value);
        }


        public static AllAtomsDescendantViewModel AllAtomsDescendantViewModel
        {
            get => _allAtomsDescendantViewModel;
            set => SetStaticProperty(ref _allAtomsDescendantViewModel, value);
        }
        #endregion

        /// <summary>
        /// Root-node constructor. With no parent, UpdateDataContext always refreshes this node.
        /// NumberOfFiles is left null. The timer starts here, so the first tick comes 300 ms later,
        /// using the field's initial value, and may run before a subclass constructor has finished.
        /// </summary>
        public AtomTreeViewItemViewModel(BaseAtomObject atomObject)
        {
            _cleaning = false;
            AtomObject = atomObject;
            IsExpanded = true;
            UpdateTimer = new Timer(OnUpdateTimer, this, _updateIntervalInMS, Timeout.Infinite);
        }

        /// <summary>
        /// Child-node constructor. The parent and lazyLoadChildren go to the base, and
        /// UpdateDataContext later reads them to decide whether this node refreshes.
        /// </summary>
        public AtomTreeViewItemViewModel(BaseAtomObject atomObject,
                                            TreeViewItemViewModel parent,
                                            bool lazyLoadChildren = true)
                        : base(parent, lazyLoadChildren)
        {
            _cleaning = false;
            AtomObject = atomObject;
            // Both slice sizes start at zero because the counters hold their default until the
            // first refresh; UpdateDataContext then keeps them equal to TotalFilesDownloaded and
            // TotalFilesNotDownloaded.
            NumberOfFiles = new ObservableCollection<QuantityItem>()
            {
                new QuantityItem()
                {
                    DisplayName = "Downloaded",
                    Size = TotalFilesDownloaded,
                    IsExploded = true
                },

                new QuantityItem()
                {
                    DisplayName = "Not Downloaded",
                    Size = TotalFilesNotDownloaded,
                    IsExploded = true
                }
            };
            var times = AtomsCommonTimesViewModel;

            // The timer is started last so the node is fully set up before the first tick is
            // scheduled.
            UpdateTimer = new Timer(OnUpdateTimer, this, _updateIntervalInMS, Timeout.Infinite);
        }

        /// <summary>
        /// Stops polling. The method is async void, so in the waiting mode the caller resumes at
        /// the first await, before the timer is cleared. Exceptions cannot reach the caller and are
        /// logged. Without waiting, disposal and clearing finish before it returns.
        /// </summary>
        public async void KillTimer(bool waitForTimerToExit = false, int iTimeoutInMilliseconds = 4000)
        {
            if (UpdateTimer == null)
            {
                return;
            }

            try
            {
                if (waitForTimerToExit)
                {
                    // Timer.Dispose(WaitHandle) signals the handle once callbacks have finished,
                    // and WaitOneAsync waits for that signal for up to iTimeoutInMilliseconds.
                    var handle = new AutoResetEvent(false);
                    UpdateTimer.Dispose(handle);
                    // The handle is disposed only when it was signalled in time. On timeout it is
                    // left alone, since the timer may still signal it later.
                    if (await handle.WaitOneAsync(iTimeoutInMilliseconds))
                    {
                        handle.Dispose();
                    }
                }
                else
                {
                    UpdateTimer.Dispose();
                }

                // Cleared only after disposal succeeds, so a throwing Dispose leaves the old
                // reference in place for a later attempt.
                UpdateTimer = null;
            }
            catch (Exception e)
            {

                var msg = "AtomTreeViewItemViewModel:KillTimer: Exception error " + e.Message;
                LogManager.WriteAll(msg, e.StackTrace);
            }
        }

        /// <summary>
        /// Shows one sample rate for the whole subtree when every descendant atom agrees, and
        /// UNDEFINED otherwise. It then marks PendingUpdate if any atom still has a change pending.
        /// </summary>
        public void UpdateSampleRate()
        {
            if (DisableUpdateSampleRate)
            {
                return;
            }

            // Skipped while any node reports a user selection in progress, so a refresh can't
            // overwrite a choice being made.
            if (UserChangingParameterSelection)
            {
                return;
            }
            if (SampleRatesViewModel == null)
            {
                return;
            }

            IEnumerable<Atom> atoms = null;

            try
            {

                atoms = AtomObject?.GetAllDescendentAtoms();
                if (atoms == null)
                {
                    // The three no-data cases (no atom list, no first atom, first atom without a
                    // rate) each reset to UNDEFINED and clear PendingUpdate, but only when not
                    // already undefined, so repeated calls raise no fresh notifications. All three
                    // return before the pending scan at the end.
                    if (!SampleRatesViewModel.IsUndefinedSampleRate)
                    {
                        SampleRatesViewModel.SelectedSampleRate = new SampleRate
                        {
                            SampleRatesChoice = SampleRatesChoice.UNDEFINED
                        };
                        SampleRatesViewModel.PendingUpdate = false;
                    }
                    return;
                }
                var firstAtom = atoms.FirstElement();
                if (firstAtom == null)
                {
                    if (!SampleRatesViewModel.IsUndefinedSampleRate)
                    {
                        SampleRatesViewModel.SelectedSampleRate = new SampleRate
                        {
                            SampleRatesChoice = SampleRatesChoice.UNDEFINED
                        };
                        SampleRatesViewModel.PendingUpdate = false;
                    }
                    return;
                }
                var firstAtomSampleRate = firstAtom.SampleRate;
                if (firstAtomSampleRate == null)
                {
                    if (!SampleRatesViewModel.IsUndefinedSampleRate)
                    {
                        SampleRatesViewModel.SelectedSampleRate = new SampleRate
                        {
                            SampleRatesChoice = SampleRatesChoice.UNDEFINED
                        };
                        SampleRatesViewModel.PendingUpdate = false;
                    }
                    return;
                }

                // Only the choice is compared. For atoms with choices A, A, B the result is false.
                // An atom whose SampleRate is null yields null, which never equals the first
                // choice, so it also makes the result false.
                var same = atoms.AllElements(atom => atom?.SampleRate?.SampleRatesChoice == firstAtomSampleRate.SampleRatesChoice);

                if (same)
                {
                    // Assigning only when the choice differs keeps the selection object, and its
                    // bindings, stable while the atoms stay unchanged.
                    if (SampleRatesViewModel.SelectedSampleRate.SampleRatesChoice != firstAtomSampleRate.SampleRatesChoice)
                    {
                        SampleRatesViewModel.SelectedSampleRate = firstAtomSampleRate;
                    }
                }
                else
                {
                    // Atoms disagree, so the shared selection becomes UNDEFINED; PendingUpdate is
                    // still recomputed below.
                    if (!SampleRatesViewModel.IsUndefinedSampleRate)
                    {
                        SampleRatesViewModel.SelectedSampleRate = new SampleRate
                        {
                            SampleRatesChoice = SampleRatesChoice.UNDEFINED
                        };
                    }

                }
            }
            catch
            {

                // Any exception while reading the atoms falls back to UNDEFINED. Execution then
                // continues to the pending scan.
                if (!SampleRatesViewModel.IsUndefinedSampleRate)
                {
                    SampleRatesViewModel.SelectedSampleRate = new SampleRate
                    {
                        SampleRatesChoice = SampleRatesChoice.UNDEFINED
                    };
                }
            }

            // True when at least one atom reports a pending sample-rate update, regardless of
            // whether the atoms agree.
            var pendingUpdate = atoms.AnyElements(atom => atom?.SampleRate?.PendingUpdate ==  true);

            SampleRatesViewModel.PendingUpdate = pendingUpdate;
        }

        /// <summary>
        /// Same flow as UpdateSampleRate, applied to Gain, GainsChoice and GainsViewModel:
        /// agreement selects the first atom's gain, disagreement or missing data gives UNDEFINED,
        /// and PendingUpdate reflects any atom with a pending gain.
        /// </summary>
        public void UpdateGain()
        {
            if (DisableUpdateGain)
            {
                return;
            }

            if (UserChangingParameterSelection)
            {
                return;
            }
            if (GainsViewModel == null)
            {
                return;
            }

            IEnumerable<Atom> atoms = null;

            try
            {

                atoms = AtomObject?.GetAllDescendentAtoms();
                if (atoms == null)
                {
                    if (!GainsViewModel.IsUndefinedGain)
                    {
                        GainsViewModel.SelectedGain = new Gain
                        {
                            GainsChoice = GainsChoice.UNDEFINED
                        };
                        GainsViewModel.PendingUpdate = false;

                    }
                    return;
                }
                var firstAtom = atoms.FirstElement();
                if (firstAtom == null)
                {
                    if (!GainsViewModel.IsUndefinedGain)
                    {
                        GainsViewModel.SelectedGain = new Gain
                        {
                            GainsChoice = GainsChoice.UNDEFINED
                        };
                        GainsViewModel.PendingUpdate = false;
                    }

                    return;
                }
                var firstAtomGain = firstAtom.Gain;
                if (firstAtomGain == null)
                {
                    if (!GainsViewModel.IsUndefinedGain)
                    {
                        GainsViewModel.SelectedGain = new Gain
                        {
                            GainsChoice = GainsChoice.UNDEFINED
                        };
                        GainsViewModel.PendingUpdate = false;
                    }

                    return;
                }

                // Atoms without a Gain compare as null, so one such atom makes the gains count as
                // differing.
                var same = atoms.AllElements(atom => atom?.Gain?.GainsChoice == firstAtomGain.GainsChoice);

                if (same)
                {
                    if (GainsViewModel.SelectedGain.GainsChoice != firstAtomGain.GainsChoice)
                    {
                        GainsViewModel.SelectedGain = firstAtomGain;
                    }
                }
                else
                {
                    if (!GainsViewModel.IsUndefinedGain)
                    {
                        GainsViewModel.SelectedGain = new Gain
                        {
                            GainsChoice = GainsChoice.UNDEFINED
                        };
                    }

                }
            }
            catch
            {

                // Exceptions while reading atoms fall back to UNDEFINED before the pending scan.
                if (!GainsViewModel.IsUndefinedGain)
                {
                    GainsViewModel.SelectedGain = new Gain
                    {
                        GainsChoice = GainsChoice.UNDEFINED
                    };
                }
            }

            var pendingUpdate = atoms.AnyElements(atom => atom?.Gain?.PendingUpdate == true);

            GainsViewModel.PendingUpdate = pendingUpdate;

        }



        /// <summary>
        /// Set at the start of FreeManagedResources, so it is true from the moment cleanup begins.
        /// </summary>
        protected bool _cleaning;

        /// <summary>
        /// Timer callback. The state argument is ignored; the work runs through Invoker.Invoke with
        /// true.
        /// </summary>
        public void OnUpdateTimer(object state)
        {
            Invoker.Invoke(UpdateDataContext, true);
        }

        /// <summary>
        /// Copies the model into the bindable properties. The copy happens only when the node is a
        /// root, its parent is expanded, or its parent loads children eagerly, so nodes hidden
        /// under a collapsed lazy parent are skipped. In every case the timer is re-armed at the
        /// end.
        /// </summary>
        void UpdateDataContext()
        {
            if (Parent == null ||
                (Parent != null &&
                 (Parent.IsExpanded || !Parent.LazyLoadChildren)))
            {
                IsDiskCommandEnabled = AtomObject.IsDiskCommandEnabled;
                IsCommandScheduled = AtomObject.IsCommandScheduled;
                TotalConnectedAtoms = AtomObject.TotalConnectedAtoms;
                IsCommandInProgress = AtomObject.IsCommandInProgress;
                TotalAtomGroups = AtomObject.TotalAtomGroups;
                TotalAtoms = AtomObject.TotalAtoms;
                TotalDirectories = AtomObject.TotalDirectories;
                TotalFiles = AtomObject.TotalFiles;
                // These byte-count setters also rebuild their formatted strings.
                TotalFilesSizeInBytes = AtomObject.TotalFilesSizeInBytes;
                TotalBytesDownloaded = AtomObject.TotalBytesDownloaded;

                TotalFilesDownloaded = AtomObject.TotalFilesDownloaded;

                TotalFilesDownloadedErrors = AtomObject.TotalFilesDownloadedErrors;


                IsDataDownloadFailure = AtomObject.IsDataDownloadFailure;

                TotalFilesWithDataDownloadFailure = AtomObject.TotalFilesWithDataDownloadFailure;

                TotalDirectoriesWithDataDownloadFailure = AtomObject.TotalDirectoriesWithDataDownloadFailure;

                TotalAtomsWithDataDownloadFailure = AtomObject.TotalAtomsWithDataDownloadFailure;

                TotalAtomsGroupsWithDataDownloadFailure = AtomObject.TotalAtomsGroupsWithDataDownloadFailure;

                TotalNetworkInterfacesWithDataDownloadFailure = AtomObject.TotalNetworkInterfacesWithDataDownloadFailure;

                // Clamps the model's average speed into [Min, Max] for the gauge. With Min 1024
                // and Max 153600: 200000 becomes 153600, 500 becomes 1024, and 80000 passes
                // through. Max is tested first, so if Min exceeds Max, any value at or above Max
                // becomes Max.
                double averageNetworkSpeedInBytesPerSecond = 0;


                if (AtomObject.AverageNetworkSpeedInBytesPerSecond >= AtomObject.MaxNetworkSpeedInBytesPerSecond)
                {
                    averageNetworkSpeedInBytesPerSecond = AtomObject.MaxNetworkSpeedInBytesPerSecond;
                }
                else if (AtomObject.AverageNetworkSpeedInBytesPerSecond <= AtomObject.MinNetworkSpeedInBytesPerSecond)
                {
                    averageNetworkSpeedInBytesPerSecond = AtomObject.MinNetworkSpeedInBytesPerSecond;
                }
                else
                {
                    averageNetworkSpeedInBytesPerSecond = AtomObject.AverageNetworkSpeedInBytesPerSecond;
                }


                // Same clamp as above, applied to the real-time speed.
                double realTimeNetworkSpeedInBytesPerSecond = 0;


                if (AtomObject.RealTimeNetworkSpeedInBytesPerSecond >= AtomObject.MaxNetworkSpeedInBytesPerSecond)
                {
                    realTimeNetworkSpeedInBytesPerSecond = AtomObject.MaxNetworkSpeedInBytesPerSecond;
                }
                else if (AtomObject.RealTimeNetworkSpeedInBytesPerSecond <= AtomObject.MinNetworkSpeedInBytesPerSecond)
                {
                    realTimeNetworkSpeedInBytesPerSecond = AtomObject.MinNetworkSpeedInBytesPerSecond;
                }
                else
                {
                    realTimeNetworkSpeedInBytesPerSecond = AtomObject.RealTimeNetworkSpeedInBytesPerSecond;
                }




                // The four byte-per-second values must be assigned before NetworkSpeedUnit,
                // because its setter converts them from these fields.
                MinNetworkSpeedInBytesPerSecond = AtomObject.MinNetworkSpeedInBytesPerSecond;

                MaxNetworkSpeedInBytesPerSecond = AtomObject.MaxNetworkSpeedInBytesPerSecond;

                AverageNetworkSpeedInBytesPerSecond = averageNetworkSpeedInBytesPerSecond;
                RealTimeNetworkSpeedInBytesPerSecond = realTimeNetworkSpeedInBytesPerSecond;

                // The unit is chosen from the maximum, so the whole scale shares one unit. Only
                // the out value of GetBestUnitFormat is used.
                UnitFormat.GetBestUnitFormat(MaxNetworkSpeedInBytesPerSecond, out ByteUnit byteUnit);

                NetworkSpeedUnit = byteUnit;



                TotalBytesNotDownloaded = AtomObject.TotalBytesNotDownloaded;
                TotalFilesNotDownloaded = AtomObject.TotalFilesNotDownloaded;
                // The > 1 test is false when NumberOfFiles is null, as on root nodes, and when the
                // list is short, so the indexes are only used when both slices exist.
                if (NumberOfFiles?.Count > 1)
                {
                    NumberOfFiles[0].Size = TotalFilesDownloaded;
                    NumberOfFiles[1].Size = TotalFilesNotDownloaded;
                }
                AverageBytesReceived = AtomObject.AverageBytesReceived;
                RealTimeBytesReceived = AtomObject.RealTimeBytesReceived;

                DirectoriesListCommandCompleted = AtomObject.DirectoriesListCommandCompleted;
                FilesListCommandCompleted = AtomObject.FilesListCommandCompleted;

                FilesDataCommandCompleted = AtomObject.FilesDataCommandCompleted;

                DirectoriesListError = AtomObject.DirectoriesListError;

                FilesListError = AtomObject.FilesListError;

                // Subclass hook. It runs after the listing flags are copied but before
                // AllFilesDownloaded and FilesPartiallyDownloaded, so an override still sees the
                // previous tick's values of those two.
                OnUpdateTimerChildren();

                AllFilesDownloaded = AtomObject.AllFilesDownloaded;

                FilesPartiallyDownloaded = AtomObject.FilesPartiallyDownloaded;
            }

            // Outside the visibility check, so hidden nodes keep polling and resume refreshing
            // once shown. The ?. skips re-arming after KillTimer.
            UpdateTimer?.Change(UpdateIntervalInMS, Timeout.Infinite);
        }

        /// <summary>
        /// The Obsolete attribute with true makes any call a compile error. The rules below only
        /// document the old mapping.
        /// </summary>
        [Obsolete("This method is obsolete. AllFilesDownloaded and FilesPartiallyDownloaded is now computed in Model whenever TotalFilesDownloaded, TotalFiles, FilesListCommandCompleted is changed ",
                        true)]
        protected virtual void UpdateDownloadStatus()
        {
            // File list not complete: some downloads give partial (true) and all (false), and no
            // downloads leave both null as unknown.
            if (!FilesListCommandCompleted)
            {
                if (AtomObject.TotalFilesDownloaded > 0)
                {
                    AllFilesDownloaded = false;
                    FilesPartiallyDownloaded = true;
                }
                else
                {
                    AllFilesDownloaded = null;
                    FilesPartiallyDownloaded = null;
                }

                return;
            }


            // A completed list with no files counts as fully downloaded.
            if (TotalFiles <= 0)
            {
                FilesPartiallyDownloaded = false;
                AllFilesDownloaded = true;
                return;
            }

            // Example with TotalFiles 10: 4 downloaded gives partial, 10 gives all, 0 gives both
            // false.
            if (AtomObject.TotalFilesDownloaded > 0)
            {
                if (AtomObject.TotalFilesDownloaded >= AtomObject.TotalFiles)
                {
                    FilesPartiallyDownloaded = false;
                    AllFilesDownloaded = true;
                }
                else
                {
                    AllFilesDownloaded = false;
                    FilesPartiallyDownloaded = true;
                }
            }
            else
            {
                FilesPartiallyDownloaded = false;
                AllFilesDownloaded = false;
            }
        }

        /// <summary>
        /// Default returns false; subclasses may override it.
        /// </summary>
        protected virtual bool CanDeleteWarning()
        {
            return false;
        }

        /// <summary>
        /// Called from UpdateDataContext on every refresh of a visible node; empty here.
        /// </summary>
        protected virtual void OnUpdateTimerChildren()
        {
        }

        /// <summary>
        /// Empty command actions; each runs only through its cached command property above.
        /// </summary>
        protected virtual void ExecuteCancelCommand()
        {
        }



        protected virtual void ExecuteDirectoriesList(bool? forceDirectoriesList)
        {
        }

        protected virtual void ExecuteFilesList(bool? forceFilesList)
        {
        }

        protected virtual void ExecuteDownloadFiles()
        {
        }

        protected virtual void ExecuteDeleteDirectories()
        {
        }

        protected virtual void ExecuteDeleteFiles()
        {
        }

        protected virtual void ExecuteBeep()
        {
        }

        protected virtual void ExecutePowerOff()
        {
        }

        protected virtual void ExecuteResetWifi()
        {
        }

        protected virtual void ExecuteQuickFormat()
        {
        }

        protected virtual void ExecuteStopRecordingData()
        {
        }
        protected virtual void ExecuteStartRecordingData()
        {
        }

        protected virtual void ExecuteSetSampleRateCommand(SampleRate sampleRate)
        {
        }

        protected virtual void ExecuteSetGainCommand(Gain gain)
        {
        }

        /// <summary>
        /// Removes and disposes every child whose AtomObject equals the given model.
        /// </summary>
        protected virtual void RemoveAtomTreeViewItemViewModel(BaseAtomObject atomObject)
        {
            try
            {
                List<AtomTreeViewItemViewModel> list = null;
                try
                {
                    // The matches are copied into a list first, so removing from Children does not
                    // alter the sequence being enumerated. An ArgumentNullException from building
                    // the list ends the method with nothing removed.
                    list = ChildrenViewModel?.GetList(x => x.AtomObject.Equals(atomObject));
                }
                catch (ArgumentNullException)
                {
                    return;
                }
                // Null or empty match lists leave the children untouched.
                if (!(list?.Count > 0))
                {
                    return;
                }


                foreach (var atomTreeViewItemViewModel in list.Where(atomTreeViewItemViewModel => atomTreeViewItemViewModel != null))
                {
                    try
                    {
                        // Each child is removed, then disposed, in its own try, so one failure is
                        // logged and the rest are still processed.
                        Children?.Remove(atomTreeViewItemViewModel);
                        atomTreeViewItemViewModel?.Dispose();
                    }
                    catch (Exception ex)
                    {
                        var msg =
                            "Exception when removing AtomTreeViewItemViewModel item from collection of AtomTreeViewItemViewModel: " +
                            ex.Message;
                        LogManager.WriteAll(msg, ex.StackTrace);
                    }
                }


            }
            catch (Exception e)
            {
                var msg = "Exception when removing Atom from AtomTreeViewItemViewModel: " +
                          e.Message;
                LogManager.WriteAll(msg, e.StackTrace);
            }
        }

        /// <summary>
        /// The foreach casts each old item to BaseAtomObject, so an item of another type throws
        /// InvalidCastException here. Null items are skipped.
        /// </summary>
        protected virtual void RemoveAtomTreeViewItemViewModels(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (BaseAtomObject atomObject in e.OldItems)
                {
                    if (atomObject == null)
                    {
                        continue;
                    }


                    RemoveAtomTreeViewItemViewModel(atomObject);
                }
            }
        }

        /// <summary>
        /// Removes and disposes all children, using a snapshot list for the same reason as
        /// RemoveAtomTreeViewItemViewModel, and logging per-item failures.
        /// </summary>
        protected virtual void RemoveAllAtomTreeViewItemsViewModels()
        {
            try
            {
                List<AtomTreeViewItemViewModel> list = null;
                try
                {
                    list = ChildrenViewModel?.GetList();
                }
                catch (ArgumentNullException)
                {
                    return;
                }
                if (!(list?.Count > 0))
                {
                    return;
                }
                foreach (var atomTreeViewItemViewModel in list.Where(atomTreeViewItemViewModel => atomTreeViewItemViewModel !=  null))
                {
                    try
                    {
                        Children?.Remove(atomTreeViewItemViewModel);
                        atomTreeViewItemViewModel?.Dispose();
                    }
                    catch (Exception ex)
                    {
                        var msg =
                            "Exception when removing AtomTreeViewItemViewModel item from collection of AtomTreeViewItemViewModel: " +
                            ex.Message;
                        LogManager.WriteAll(msg, ex.StackTrace);
                    }
                }


            }
            catch (Exception e)
            {
                var msg = "Exception when removing atom from AtomTreeViewItemViewModel: " +
                          e.Message;
                LogManager.WriteAll(msg, e.StackTrace);
            }
        }


        /// <summary>
        /// Adds a child for each new model that has no child yet. When the parent loads eagerly it
        /// also expands this node. Unlike AddAtomTreeViewItemViewModels, exceptions here are not
        /// caught.
        /// </summary>
        protected virtual void AddAtomTreeViewItemViewModelsWithExpansion(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BaseAtomObject atomObject in e.NewItems)
                {
                    if (atomObject == null)
                    {
                        continue;
                    }

                    AtomTreeViewItemViewModel atomTreeViewItemViewModel = null;

                    // While HasDummyChild is true no duplicate search is made, so a child is
                    // created for every new item.
                    if (!HasDummyChild)
                    {
                        atomTreeViewItemViewModel = Children?.Cast<AtomTreeViewItemViewModel>()
                            .FirstElement(x => x.AtomObject.Equals(atomObject));
                    }

                    if (atomTreeViewItemViewModel != null)
                    {
                        continue;
                    }

                    var item = CreateChildViewModel(atomObject);
                    Children?.Add(item);
                    // Eager-loading nodes expand as soon as a child arrives; lazy ones keep their
                    // current expansion.
                    if (!LazyLoadChildren)
                    {
                        IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a child for each new model not already shown, logging failures per item. Items that
        /// arrive while HasDummyChild is true are not added here.
        /// </summary>
        protected virtual void AddAtomTreeViewItemViewModels(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.NewItems != null && !HasDummyChild)
                {
                    foreach (BaseAtomObject atomObject in e.NewItems)
                    {
                        if (atomObject == null)
                        {
                            continue;
                        }

                        AtomTreeViewItemViewModel atomTreeViewItemViewModel = null;

                        atomTreeViewItemViewModel = Children?.Cast<AtomTreeViewItemViewModel>()
                            .FirstElement(x => x.AtomObject.Equals(atomObject));

                        if (atomTreeViewItemViewModel == null)

                        {
                            try
                            {
                                var item = CreateChildViewModel(atomObject);
                                Children?.Add(item);
                            }
                            catch (Exception ex)
                            {
                                var msg =
                                    "Exception while adding new AtomTreeViewItemViewModel: " +
                                    ex.Message;
                                LogManager.WriteAll(msg, ex.StackTrace);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "Exception while adding new AtomTreeViewItemViewModel: " +
                          ex.Message;
                LogManager.WriteAll(msg, ex.StackTrace);
            }
        }


        /// <summary>
        /// Handler for the model's collection-changed event. A null argument is ignored, and the
        /// work itself goes through Invoker.Invoke with true.
        /// </summary>
        protected virtual void OnAtomObjectsCollectionChanged(object sender,
                                                              NotifyCollectionChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            Invoker.Invoke(() =>
                {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // AutoExpand selects which add path handles new models.
                        if (AutoExpand)
                        {
                            AddAtomTreeViewItemViewModelsWithExpansion(e);
                        }
                        else
                        {
                            AddAtomTreeViewItemViewModels(e);
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        RemoveAtomTreeViewItemViewModels(e);
                        break;
                    // Reset disposes every child view model, then calls Reset on the base class.
                    case NotifyCollectionChangedAction.Reset:
                        RemoveAllAtomTreeViewItemsViewModels();
                        Reset();
                        break;
                    // Move and Replace notifications leave the children unchanged.
                    default:
                        break;
                }
            }, true
                );
        }

        /// <summary>
        /// Factory for child nodes. The base returns null, so subclasses that show children must
        /// override it.
        /// </summary>
        public virtual TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            return null;
        }

        /// <summary>
        /// Marks cleaning, runs the base cleanup, stops the timer without waiting, then disposes
        /// and removes all children before calling Reset.
        /// </summary>
        protected override void FreeManagedResources()
        {
            _cleaning = true;
            base.FreeManagedResources();

            // The non-waiting form returns only after the timer is disposed and cleared, so a
            // later ?. use skips it.
            KillTimer();

            RemoveAllAtomTreeViewItemsViewModels();
            Reset();
        }
    }
}
