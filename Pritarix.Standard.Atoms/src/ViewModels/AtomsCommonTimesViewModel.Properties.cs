/*
 * Holds the bindable state of the common-times view model. Display toggles are static fields, so
 * one value is shared by every instance. Per-instance properties cover the timeline range, tick
 * and marker collections, scroll labels, command flags, and the counts and sizes of selected
 * files. Each static toggle has an instance wrapper ending in Binding that forwards to it. When
 * SetStaticProperty returns true and AtomsCommonTimesSettings exists, the new value is also copied
 * into that settings object. MinDate and MaxDate clamp against each other and, when changed,
 * refresh their local-time copies and the timeline ticks; changing AdditionalAtomsGroups rebuilds
 * the common times view models.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.MVVM;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Pritarix.Standard.Atoms.ViewModels
{
    public partial class AtomsCommonTimesViewModel : BaseViewModel
    {
        #region Properties bound to the UI, static ones saved in settings

        /// <summary>
        /// Static, so the flag is shared by every instance of this view model in the process.
        /// ShowFilesOrDirectoriesBorderBinding below lets a view reach it through an instance.
        /// </summary>
        public static bool ShowFilesOrDirectoriesBorder
        {
            get
            {
                return _showFilesOrDirectoriesBorder;
            }
            set
            {
                // The settings copy is written only when SetStaticProperty returns true and
                // AtomsCommonTimesSettings isn't null. When the settings object is null, the new
                // value is kept in the static field alone.
                if (SetStaticProperty(ref _showFilesOrDirectoriesBorder, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowFilesOrDirectoriesBorder = value;
                }
            }
        }
        /// <summary>
        /// Holds no state of its own. Both accessors go through the static property, so writing
        /// here also runs the settings update above, and every other instance then reads the new
        /// value.
        /// </summary>
        public bool ShowFilesOrDirectoriesBorderBinding
        {
            get
            {
                return ShowFilesOrDirectoriesBorder;
            }
            set
            {
                ShowFilesOrDirectoriesBorder = value;
            }
        }

        public static bool ShowFilesOrDirectoriesName
        {
            get
            {
                return _showFilesOrDirectoriesName;
            }
            set
            {
                if (SetStaticProperty(ref _showFilesOrDirectoriesName, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowFilesOrDirectoriesName = value;
                }
            }
        }
        public bool ShowFilesOrDirectoriesNameBinding
        {
            get
            {
                return ShowFilesOrDirectoriesName;
            }
            set
            {
                ShowFilesOrDirectoriesName = value;
            }
        }

        /// <summary>
        /// An ObjectType value rather than a flag, but it is stored and copied to
        /// AtomsCommonTimesSettings.ComputeTimeWindowsObjectType under the same rule as the boolean
        /// toggles.
        /// </summary>
        public static ObjectType ComputeTimeWindowsObjectType
        {
            get
            {
                return _computeTimeWindowsObjectType;
            }
            set
            {
                if (SetStaticProperty(ref _computeTimeWindowsObjectType, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ComputeTimeWindowsObjectType = value;
                }
            }
        }
        public ObjectType ComputeTimeWindowsObjectTypeBinding
        {
            get
            {
                return ComputeTimeWindowsObjectType;
            }
            set
            {
                ComputeTimeWindowsObjectType = value;
            }
        }

        /// <summary>
        /// FileListMode and ComputeTimeWindowMode share the OperationRange type but have separate
        /// fields and settings members, so changing one leaves the other as it was.
        /// </summary>
        public static OperationRange FileListMode
        {
            get
            {
                return _fileListMode;
            }
            set
            {
                if (SetStaticProperty(ref _fileListMode, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.FileListMode = value;
                }
            }
        }
        public OperationRange FileListModeBinding
        {
            get
            {
                return FileListMode;
            }
            set
            {
                FileListMode = value;
            }
        }

        /// <summary>
        /// Kept apart from FileListMode on purpose of storage only: both are static, so a change
        /// made from any instance applies to all of them.
        /// </summary>
        public static OperationRange ComputeTimeWindowMode
        {
            get
            {
                return _computeTimeWindowMode;
            }
            set
            {
                if (SetStaticProperty(ref _computeTimeWindowMode, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ComputeTimeWindowMode = value;
                }
            }
        }
        public OperationRange ComputeTimeWindowModeBinding
        {
            get
            {
                return ComputeTimeWindowMode;
            }
            set
            {
                ComputeTimeWindowMode = value;
            }
        }

        /// <summary>
        /// Unlike the other static toggles here, the setter ignores the result of SetStaticProperty
        /// and writes nothing to AtomsCommonTimesSettings, so this flag is held only in the static
        /// field.
        /// </summary>
        public static bool ShowSelectionCountColumns
        {
            get
            {
                return _showSelectionCountColumns;
            }
            set
            {
                SetStaticProperty(ref _showSelectionCountColumns, value);
            }
        }
        public bool ShowSelectionCountColumnsBinding
        {
            get
            {
                return ShowSelectionCountColumns;
            }
            set
            {
                ShowSelectionCountColumns = value;
            }
        }

        /// <summary>
        /// Column toggles from here to ShowIgnoreColumn each mirror into the settings member of the
        /// same name. Adding another column toggle means adding a backing field, a matching
        /// AtomsCommonTimesSettings member and an instance Binding wrapper, as each of these has.
        /// </summary>
        public static bool ShowHeaderColumn
        {
            get
            {
                return _showHeaderColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showHeaderColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowHeaderColumn = value;
                }
            }
        }
        public bool ShowHeaderColumnBinding
        {
            get
            {
                return ShowHeaderColumn;
            }
            set
            {
                ShowHeaderColumn = value;
            }
        }

        public static bool ShowSerialNumberColumn
        {
            get
            {
                return _showSerialNumberColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showSerialNumberColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowSerialNumberColumn = value;
                }
            }
        }
        public bool ShowSerialNumberColumnBinding
        {
            get
            {
                return ShowSerialNumberColumn;
            }
            set
            {
                ShowSerialNumberColumn = value;
            }
        }

        public static bool ShowCommandButtonsColumn
        {
            get
            {
                return _showCommandButtonsColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showCommandButtonsColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowCommandButtonsColumn = value;
                }
            }
        }
        public bool ShowCommandButtonsColumnBinding
        {
            get
            {
                return ShowCommandButtonsColumn;
            }
            set
            {
                ShowCommandButtonsColumn = value;
            }
        }

        public static bool ShowPercentageCompletedColumn
        {
            get
            {
                return _showPercentageCompletedColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showPercentageCompletedColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowPercentageCompletedColumn = value;
                }
            }
        }
        public bool ShowPercentageCompletedColumnBinding
        {
            get
            {
                return ShowPercentageCompletedColumn;
            }
            set
            {
                ShowPercentageCompletedColumn = value;
            }
        }

        public static bool ShowTimeRemainingColumn
        {
            get
            {
                return _showTimeRemainingColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showTimeRemainingColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowTimeRemainingColumn = value;
                }
            }
        }
        public bool ShowTimeRemainingColumnBinding
        {
            get
            {
                return ShowTimeRemainingColumn;
            }
            set
            {
                ShowTimeRemainingColumn = value;
            }
        }

        public static bool ShowConnectionColumn
        {
            get
            {
                return _showConnectionColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showConnectionColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowConnectionColumn = value;
                }
            }
        }
        public bool ShowConnectionColumnBinding
        {
            get
            {
                return ShowConnectionColumn;
            }
            set
            {
                ShowConnectionColumn = value;
            }
        }

        public static bool ShowBatteryChargeColumn
        {
            get
            {
                return _showBatteryChargeColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showBatteryChargeColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowBatteryChargeColumn = value;
                }
            }
        }
        public bool ShowBatteryChargeColumnBinding
        {
            get
            {
                return ShowBatteryChargeColumn;
            }
            set
            {
                ShowBatteryChargeColumn = value;
            }
        }

        public static bool ShowIgnoreColumn
        {
            get
            {
                return _showIgnoreColumn;
            }
            set
            {
                if (SetStaticProperty(ref _showIgnoreColumn, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowIgnoreColumn = value;
                }
            }
        }
        public bool ShowIgnoreColumnBinding
        {
            get
            {
                return ShowIgnoreColumn;
            }
            set
            {
                ShowIgnoreColumn = value;
            }
        }

        /// <summary>
        /// Status, button and context-menu toggles from here to ShowAdvancedContextMenu use the
        /// same pattern. Each Binding wrapper changes state that all instances share, not just the
        /// instance the view is bound to.
        /// </summary>
        public static bool ShowMainNetworkConnectionStatus
        {
            get
            {
                return _showMainNetworkConnectionStatus;
            }
            set
            {
                if (SetStaticProperty(ref _showMainNetworkConnectionStatus, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowMainNetworkConnectionStatus = value;
                }
            }
        }
        public bool ShowMainNetworkConnectionStatusBinding
        {
            get
            {
                return ShowMainNetworkConnectionStatus;
            }
            set
            {
                ShowMainNetworkConnectionStatus = value;
            }
        }

        public static bool ShowComputeTimeWindowButton
        {
            get
            {
                return _showComputeTimeWindowButton;
            }
            set
            {
                if (SetStaticProperty(ref _showComputeTimeWindowButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowComputeTimeWindowButton = value;
                }
            }
        }
        public bool ShowComputeTimeWindowButtonBinding
        {
            get
            {
                return ShowComputeTimeWindowButton;
            }
            set
            {
                ShowComputeTimeWindowButton = value;
            }
        }

        public static bool ShowImportPeriodsButton
        {
            get
            {
                return _showImportPeriodsButton;
            }
            set
            {
                if (SetStaticProperty(ref _showImportPeriodsButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowImportPeriodsButton = value;
                }
            }
        }
        public bool ShowImportPeriodsButtonBinding
        {
            get
            {
                return ShowImportPeriodsButton;
            }
            set
            {
                ShowImportPeriodsButton = value;
            }
        }

        public static bool ShowSettingsButton
        {
            get
            {
                return _showSettingsButton;
            }
            set
            {
                if (SetStaticProperty(ref _showSettingsButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowSettingsButton = value;
                }
            }
        }
        public bool ShowSettingsButtonBinding
        {
            get
            {
                return ShowSettingsButton;
            }
            set
            {
                ShowSettingsButton = value;
            }
        }

        public static bool ShowHelpButton
        {
            get
            {
                return _showHelpButton;
            }
            set
            {
                if (SetStaticProperty(ref _showHelpButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowHelpButton = value;
                }
            }
        }
        public bool ShowHelpButtonBinding
        {
            get
            {
                return ShowHelpButton;
            }
            set
            {
                ShowHelpButton = value;
            }
        }

        public static bool ShowDownloadButton
        {
            get
            {
                return _showDownloadButton;
            }
            set
            {
                if (SetStaticProperty(ref _showDownloadButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowDownloadButton = value;
                }
            }
        }
        public bool ShowDownloadButtonBinding
        {
            get
            {
                return ShowDownloadButton;
            }
            set
            {
                ShowDownloadButton = value;
            }
        }

        public static bool ShowSelectDataFolderButton
        {
            get
            {
                return _showSelectDataFolderButton;
            }
            set
            {
                if (SetStaticProperty(ref _showSelectDataFolderButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowSelectDataFolderButton = value;
                }
            }
        }
        public bool ShowSelectDataFolderButtonBinding
        {
            get
            {
                return ShowSelectDataFolderButton;
            }
            set
            {
                ShowSelectDataFolderButton = value;
            }
        }

        public static bool ShowSelectPeriodButton
        {
            get
            {
                return _showSelectPeriodButton;
            }
            set
            {
                if (SetStaticProperty(ref _showSelectPeriodButton, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowSelectPeriodButton = value;
                }
            }
        }
        public bool ShowSelectPeriodButtonBinding
        {
            get
            {
                return ShowSelectPeriodButton;
            }
            set
            {
                ShowSelectPeriodButton = value;
            }
        }

        public static bool ShowAdvancedContextMenu
        {
            get
            {
                return _showAdvancedContextMenu;
            }
            set
            {
                if (SetStaticProperty(ref _showAdvancedContextMenu, value) && AtomsCommonTimesSettings != null)
                {
                    AtomsCommonTimesSettings.ShowAdvancedContextMenu = value;
                }
            }
        }
        public bool ShowAdvancedContextMenuBinding
        {
            get
            {
                return ShowAdvancedContextMenu;
            }
            set
            {
                ShowAdvancedContextMenu = value;
            }
        }

        #endregion Properties bound to the UI, static ones saved in settings

        #region Properties bound to the UI

        /// <summary>
        /// Instance state from here on: each value below belongs to one view model and is not
        /// copied to settings.
        /// </summary>
        public string DirectoriesListCommandDescription
        {
            get
            {
                return _directoriesListCommandDescription;
            }
            set
            {
                SetProperty(ref _directoriesListCommandDescription, value);
            }
        }

        public string FilesListCommandDescription
        {
            get
            {
                return _filesListCommandDescription;
            }
            set
            {
                SetProperty(ref _filesListCommandDescription, value);
            }
        }

        /// <summary>
        /// Nullable, so besides true and false a third state, null, can be stored and bound. The
        /// code here gives null no special handling.
        /// </summary>
        public bool? FilesPartiallyDownloaded
        {
            get
            {
                return _filesPartiallyDownloaded;
            }
            set
            {
                SetProperty(ref _filesPartiallyDownloaded, value);
            }
        }

        public DebuggableObservableObject DebuggableObject
        {
            get
            {
                return _debuggableObject;
            }
            set
            {
                SetProperty(ref _debuggableObject, value);
            }
        }

        /// <summary>
        /// NetworkInterfacesGroup and UsbInterfacesGroup are separate fields from
        /// NetworkInterfacesGroupNode and UsbInterfacesGroupMode below, even though the types
        /// match, so assigning one pair does not update the other.
        /// </summary>
        public NetworkInterfacesGroup NetworkInterfacesGroup
        {
            get
            {
                return _networkInterfacesGroup;
            }
            set
            {
                SetProperty(ref _networkInterfacesGroup, value);
            }
        }

        public UsbInterfacesGroup UsbInterfacesGroup
        {
            get
            {
                return _usbInterfacesGroup;
            }
            set
            {
                SetProperty(ref _usbInterfacesGroup, value);
            }
        }

        public NetworkInterfacesGroup NetworkInterfacesGroupNode
        {
            get
            {
                return _networkInterfacesGroupNode;
            }
            set
            {
                SetProperty(ref _networkInterfacesGroupNode, value);
            }
        }

        public UsbInterfacesGroup UsbInterfacesGroupMode
        {
            get
            {
                return _usbInterfacesGroupMode;
            }
            set
            {
                SetProperty(ref _usbInterfacesGroupMode, value);
            }
        }

        /// <summary>
        /// NetworkInterfaceNode, AtomsGroupNode and AtomNode each store one reference for the view.
        /// Nothing in these accessors keeps them consistent with one another or with the group
        /// properties above.
        /// </summary>
        public NetworkInterface NetworkInterfaceNode
        {
            get
            {
                return _networkInterfaceNode;
            }
            set
            {
                SetProperty(ref _networkInterfaceNode, value);
            }
        }

        public AtomsGroup AtomsGroupNode
        {
            get
            {
                return _atomsGroupNode;
            }
            set
            {
                SetProperty(ref _atomsGroupNode, value);
            }
        }

        public Atom AtomNode
        {
            get
            {
                return _atomNode;
            }
            set
            {
                SetProperty(ref _atomNode, value);
            }
        }

        public BaseAtomObject AtomObjectNode
        {
            get
            {
                return _atomObjectNode;
            }
            // Writes the field directly, bypassing SetProperty, so a view bound to AtomObjectNode
            // is not told of the change and shows the new value only when it reads the property
            // again.
            set
            {
                // setter not called intentionally
                _atomObjectNode = value;
            }
        }


        /// <summary>
        /// Replacing the whole collection goes through SetProperty. Adding or removing items inside
        /// it is reported by ObservableCollection's own CollectionChanged event instead.
        /// </summary>
        public ObservableCollection<CommonTimesViewModel> CommonTimesViewModelCollection
        {
            get
            {
                return _commonTimesViewModelCollection;
            }
            set
            {
                SetProperty(ref _commonTimesViewModelCollection, value);
            }
        }
        /// <summary>
        /// Clamped from above by the current MaxDate, so the range can shrink to zero length but
        /// never invert.
        /// </summary>
        public DateTime MinDate
        {
            get
            {
                return _minDate;
            }
            set
            {
                // Order of assignment matters. With a range of 08:00 to 10:00, setting MinDate to
                // 12:00 stores 10:00. To move the range to 12:00–14:00, set MaxDate to 14:00 first
                // and MinDate to 12:00 second.
                if (value > _maxDate)
                {
                    value = _maxDate;
                }
                // MinLocalDate and the ticks are refreshed only when SetProperty returns true.
                // DateTime.ToLocalTime treats a value of Kind Unspecified as UTC and returns a
                // Local value unchanged, so the Kind of the assigned date decides the local
                // result.
                if (SetProperty(ref _minDate, value))
                {
                    // we need to set the local date to the computed min date, then compute the time line ticks
                    MinLocalDate = value.ToLocalTime();
                    ComputeTimeLineTicks();
                }
            }
        }

        /// <summary>
        /// Mirror of MinDate, clamped from below. With a range of 08:00 to 10:00, setting MaxDate
        /// to 06:00 stores 08:00, giving a zero-length range at 08:00.
        /// </summary>
        public DateTime MaxDate
        {
            get
            {
                return _maxDate;
            }
            set
            {
                if (value < _minDate)
                {
                    value = _minDate;
                }
                // Same guard as MinDate: MaxLocalDate and the ticks change only when SetProperty
                // returns true.
                if (SetProperty(ref _maxDate, value))
                {
                    // we need to set the local date to the computed max date, then compute the time line ticks
                    MaxLocalDate = value.ToLocalTime();

                    ComputeTimeLineTicks();
                }
            }
        }

        /// <summary>
        /// The setter is private, and within this file it is written only by the MaxDate setter. It
        /// therefore holds the local-time form of the last MaxDate actually stored.
        /// </summary>
        public DateTime MaxLocalDate
        {
            get
            {
                return _maxLocalDate;
            }
            private set
            {
                SetProperty(ref _maxLocalDate, value);
            }
        }

        /// <summary>
        /// Likewise written here only by the MinDate setter, so it follows MinDate rather than
        /// being set on its own.
        /// </summary>
        public DateTime MinLocalDate
        {
            get
            {
                return _minLocalDate;
            }
            private set
            {
                SetProperty(ref _minLocalDate, value);
            }
        }

        /// <summary>
        /// Plain field assignment with no change notification. The accessors neither start, stop
        /// nor dispose the System.Threading.Timer, so assigning a new one leaves the previous timer
        /// as it was.
        /// </summary>
        public System.Threading.Timer UpdateTimer
        {
            get
            {
                return _updateTimer;
            }
            set
            {
                _updateTimer = value;
            }
        }

        /// <summary>
        /// Minor and major tick collections are per-instance MarkersCollection objects held in
        /// separate fields, unlike MarkersRangeCollection below, which is static.
        /// </summary>
        public MarkersCollection MinorTimeLineTicksCollection
        {
            get
            {
                return _minorTimeLineTicksCollection;
            }
            set
            {
                SetProperty(ref _minorTimeLineTicksCollection, value);
            }
        }

        public MarkersCollection MajorTimeLineTicksCollection
        {
            get
            {
                return _majorTimeLineTicksCollection;
            }
            set
            {
                SetProperty(ref _majorTimeLineTicksCollection, value);
            }
        }

        /// <summary>
        /// SlowTimeScale derives its value from this on every read, so changing the selected scale
        /// also changes what SlowTimeScale returns.
        /// </summary>
        public TimeScale SelectedTimeScale
        {
            get
            {
                return _selectedTimeScale;
            }
            set
            {
                SetProperty(ref _selectedTimeScale, value);
            }
        }

        /// <summary>
        /// Static, so every instance reads and writes one shared marker collection. Unlike the
        /// static display toggles, it is never copied to AtomsCommonTimesSettings.
        /// </summary>
        public static MarkersCollection MarkersRangeCollection
        {
            get
            {
                return _markersRangeCollection;
            }
            set
            {
                SetStaticProperty(ref _markersRangeCollection, value);
            }
        }

        /// <summary>
        /// BaseDate and MinorDate are stored as display strings. Nothing here parses them back into
        /// DateTime values or links them to MinDate and MaxDate.
        /// </summary>
        public string BaseDate
        {
            get
            {
                return _baseDate;
            }
            set
            {
                SetProperty(ref _baseDate, value);
            }
        }

        public string MinorDate
        {
            get
            {
                return _minorDate;
            }
            set
            {
                SetProperty(ref _minorDate, value);
            }
        }

        /// <summary>
        /// The six scroll labels come in fast, slow and normal pairs for left and right. Each is an
        /// independent string, so updating one leaves the other five unchanged.
        /// </summary>
        public string ScrollLeftFastDate
        {
            get
            {
                return _scrollLeftFastDate;
            }
            set
            {
                SetProperty(ref _scrollLeftFastDate, value);
            }
        }

        public string ScrollRightFastDate
        {
            get
            {
                return _scrollRightFastDate;
            }
            set
            {
                SetProperty(ref _scrollRightFastDate, value);
            }
        }

        public string ScrollLeftSlowDate
        {
            get
            {
                return _scrollLeftSlowDate;
            }
            set
            {
                SetProperty(ref _scrollLeftSlowDate, value);
            }
        }

        public string ScrollRightSlowDate
        {
            get
            {
                return _scrollRightSlowDate;
            }
            set
            {
                SetProperty(ref _scrollRightSlowDate, value);
            }
        }

        public string ScrollLeftNormalDate
        {
            get
            {
                return _scrollLeftNormalDate;
            }
            set
            {
                SetProperty(ref _scrollLeftNormalDate, value);
            }
        }

        public string ScrollRightNormalDate
        {
            get
            {
                return _scrollRightNormalDate;
            }
            set
            {
                SetProperty(ref _scrollRightNormalDate, value);
            }
        }

        /// <summary>
        /// TotalConnectedAtoms and TotalAtoms are separate counters. Nothing in these setters keeps
        /// the connected count at or below the total.
        /// </summary>
        public int TotalConnectedAtoms
        {
            get
            {
                return _totalConnectedAtoms;
            }
            set
            {
                SetProperty(ref _totalConnectedAtoms, value);
            }
        }

        public int TotalAtoms
        {
            get
            {
                return _totalAtoms;
            }
            set
            {
                SetProperty(ref _totalAtoms, value);
            }
        }

        /// <summary>
        /// IsCommandInProgress, IsCommandScheduled and IsDiskCommandEnabled are stored
        /// independently of the IsAnyAtoms pair below. Setting any one of these flags never changes
        /// another.
        /// </summary>
        public bool IsCommandInProgress
        {
            get
            {
                return _isCommandInProgress;
            }
            set
            {
                SetProperty(ref _isCommandInProgress, value);
            }
        }

        public bool IsCommandScheduled
        {
            get
            {
                return _isCommandScheduled;
            }
            set
            {
                SetProperty(ref _isCommandScheduled, value);
            }
        }

        public bool IsDiskCommandEnabled
        {
            get
            {
                return _isDiskCommandEnabled;
            }
            set
            {
                SetProperty(ref _isDiskCommandEnabled, value);
            }
        }

        public bool IsAnyAtomsCommandInProgress
        {
            get
            {
                return _isAnyAtomsCommandInProgress;
            }
            set
            {
                SetProperty(ref _isAnyAtomsCommandInProgress, value);
            }
        }

        public bool IsAnyAtomsCommandScheduled
        {
            get
            {
                return _isAnyAtomsCommandScheduled;
            }
            set
            {
                SetProperty(ref _isAnyAtomsCommandScheduled, value);
            }
        }

        public bool DateInitialized
        {
            get
            {
                return _dateInitialized;
            }
            // Like AtomObjectNode, it is written directly with no notification, so a binding to
            // DateInitialized keeps showing its old value until the property is read again.
            set
            {
                // setter not called intentionally
                _dateInitialized = value;
            }
        }

        /// <summary>
        /// Counts are decimal, and each has a Formatted string beside it. The pairs are independent
        /// properties, so code that sets a count must also set its formatted text, or the two will
        /// disagree.
        /// </summary>
        public decimal SelectedFilesCount
        {
            get
            {
                return _selectedFilesCount;
            }
            set
            {
                SetProperty(ref _selectedFilesCount, value);
            }
        }

        public string FormattedSelectedFilesCount
        {
            get
            {
                return _formattedSelectedFilesCount;
            }
            set
            {
                SetProperty(ref _formattedSelectedFilesCount, value);
            }
        }

        /// <summary>
        /// Downloaded and not-downloaded counts are stored as given. Nothing here checks that they
        /// add up to SelectedFilesCount.
        /// </summary>
        public decimal SelectedFilesDownloadedCount
        {
            get
            {
                return _selectedFilesDownloadedCount;
            }
            set
            {
                SetProperty(ref _selectedFilesDownloadedCount, value);
            }
        }

        public string FormattedSelectedFilesDownloadedCount
        {
            get
            {
                return _formattedSelectedFilesDownloadedCount;
            }
            set
            {
                SetProperty(ref _formattedSelectedFilesDownloadedCount, value);
            }
        }

        public decimal SelectedFilesNotDownloadedCount
        {
            get
            {
                return _selectedFilesNotDownloadedCount;
            }
            set
            {
                SetProperty(ref _selectedFilesNotDownloadedCount, value);
            }
        }

        public string FormattedSelectedFilesNotDownloadedCount
        {
            get
            {
                return _formattedSelectedFilesNotDownloadedCount;
            }
            set
            {
                SetProperty(ref _formattedSelectedFilesNotDownloadedCount, value);
            }
        }

        /// <summary>
        /// Sizes are held in bytes as decimal. Their Formatted counterparts are separate strings,
        /// kept in step only by whatever assigns them.
        /// </summary>
        public decimal SelectedFilesSizeInBytes
        {
            get
            {
                return _selectedFilesSizeInBytes;
            }
            set
            {
                SetProperty(ref _selectedFilesSizeInBytes, value);
            }
        }

        public string FormattedSelectedFilesSize
        {
            get
            {
                return _formattedSelectedFilesSize;
            }
            set
            {
                SetProperty(ref _formattedSelectedFilesSize, value);
            }
        }

        public decimal SelectedFilesDownloadedSizeInBytes
        {
            get
            {
                return _selectedFilesDownloadedSizeInBytes;
            }
            set
            {
                SetProperty(ref _selectedFilesDownloadedSizeInBytes, value);
            }
        }

        public string FormattedSelectedFilesDownloadedSize
        {
            get
            {
                return _formattedSelectedFilesDownloadedSize;
            }
            set
            {
                SetProperty(ref _formattedSelectedFilesDownloadedSize, value);
            }
        }

        public decimal SelectedFilesNotDownloadedSizeInBytes
        {
            get
            {
                return _selectedFilesNotDownloadedSizeInBytes;
            }
            set
            {
                SetProperty(ref _selectedFilesNotDownloadedSizeInBytes, value);
            }
        }

        public string FormattedSelectedFilesNotDownloadedSize
        {
            get
            {
                return _formattedSelectedFilesNotDownloadedSize;
            }
            set
            {
                SetProperty(ref _formattedSelectedFilesNotDownloadedSize, value);
            }
        }

        /// <summary>
        /// The setter stores any double as given, with no clamping to a range.
        /// </summary>
        public double AtomsTimeMatchInPercent
        {
            get
            {
                return _atomsTimeMatchInPercent;
            }
            set
            {
                SetProperty(ref _atomsTimeMatchInPercent, value);
            }
        }

        /// <summary>
        /// Unlike the other counters, a change here has a side effect: the common times view models
        /// are rebuilt from _atomsSource.
        /// </summary>
        public int AdditionalAtomsGroups
        {
            get
            {
                return _additionalAtomsGroups;
            }
            set
            {
                // LoadCommonTimesViewModel runs only when SetProperty returns true, so assigning
                // the current count again does not trigger a reload.
                if (SetProperty(ref _additionalAtomsGroups, value))
                {
                    LoadCommonTimesViewModel(_atomsSource);
                }
            }
        }

        /// <summary>
        /// Computed on every read from SelectedTimeScale, with no backing field. It steps one unit
        /// finer: Hours gives Minutes, and DaysOfMonths gives Hours.
        /// </summary>
        public TimeScale SlowTimeScale
        {
            get
            {
                switch (SelectedTimeScale)
                {
                    case TimeScale.Years:
                        return TimeScale.Months;
                    case TimeScale.Months:
                        return TimeScale.DaysOfMonths;
                    case TimeScale.DaysOfMonths:
                        return TimeScale.Hours;
                    case TimeScale.Hours:
                        return TimeScale.Minutes;
                    case TimeScale.Minutes:
                        return TimeScale.Seconds;
                    case TimeScale.Seconds:
                        return TimeScale.MilliSeconds;
                    // MilliSeconds is the finest scale, so it maps to itself, and any value not
                    // listed also falls back to MilliSeconds.
                    case TimeScale.MilliSeconds:
                        return TimeScale.MilliSeconds;
                    default:
                        return TimeScale.MilliSeconds;
                }
            }
        }

        /// <summary>
        /// Stored flag only. The MinDate and MaxDate setters never touch it, so it changes only
        /// when assigned directly.
        /// </summary>
        public bool TimeRangeChangedByUser
        {
            get
            {
                return _timeRangeChangedByUser;
            }
            set
            {
                SetProperty(ref _timeRangeChangedByUser, value);
            }
        }

        /// <summary>
        /// IsAnyMarker and the three Allowed flags below are stored independently. None is derived
        /// from MarkersRangeCollection here, so each keeps its last assigned value even when the
        /// markers change.
        /// </summary>
        public bool IsAnyMarker
        {
            get
            {
                return _isAnyMarker;
            }
            set
            {
                SetProperty(ref _isAnyMarker, value);
            }
        }

        public bool IsComputeTimeWindowsAllowed
        {
            get
            {
                return _isComputeTimeWindowsAllowed;
            }
            set
            {
                SetProperty(ref _isComputeTimeWindowsAllowed, value);
            }
        }

        public bool IsClearMarkersAllowed
        {
            get
            {
                return _isClearMarkersAllowed;
            }
            set
            {
                SetProperty(ref _isClearMarkersAllowed, value);
            }
        }

        public bool IsMarkCurrentTimeRangeAllowed
        {
            get
            {
                return _isMarkCurrentTimeRangeAllowed;
            }
            set
            {
                SetProperty(ref _isMarkCurrentTimeRangeAllowed, value);
            }
        }


        /// <summary>
        /// Stored flag only: setting it triggers no file selection by itself.
        /// </summary>
        public bool SelectFilesWhenMarkersUpdated
        {
            get
            {
                return _selectFilesWhenMarkersUpdated;
            }
            set
            {
                SetProperty(ref _selectFilesWhenMarkersUpdated, value);
            }
        }

        /// <summary>
        /// Stored flag only: setting it runs nothing and does not change
        /// DirectoriesListCommandDescription.
        /// </summary>
        public bool DirectoriesListCommandCompleted
        {
            get
            {
                return _directoriesListCommandCompleted;
            }
            set
            {
                SetProperty(ref _directoriesListCommandCompleted, value);
            }
        }

        #endregion Properties bound to the UI
    }
}
