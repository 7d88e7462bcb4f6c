/*
 * Shows every atom below one BaseAtomObject as a flat list of AtomViewModel children, and sends
 * group-wide commands and display settings down to them. The constructor subscribes to the static
 * AtomsGroup add and remove events and to the static debug, user-diagnostics and demo toggles,
 * loads the saved settings into static fields, and then builds the children; FreeManagedResources
 * must undo those subscriptions. Display options live in static fields shared by every instance
 * and are written back to AtomsDataGridSettings or RealTimeMonitorSettings when a setter reports a
 * change, while each instance exposes a Binding wrapper that OnHandlerPropertyChanged re-notifies.
 * Device commands pick an AtomsCommand overload from the runtime type of BaseAtomObject, and
 * sample-rate and gain changes are then mirrored onto the atoms and three levels of child view
 * models.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// ViewModel for AllAtomsDescendants
    /// </summary>
    public class AllAtomsDescendantViewModel : AtomTreeViewItemViewModel	
    {
        /// <summary>
        /// Column visibility flags for the data grid. Because they are static, one set is shared by
        /// every instance. InitializePropertiesState replaces these initial values, and it sets
        /// each one to false when AtomsDataGridSettings is null.
        /// </summary>
        private static bool _showSequenceNumberColumn = true;
        private static bool _showSerialNumberColumn = true;
        private static bool _showIPColumn = true;
        private static bool _showMacAddressColumn = true;
        private static bool _showBatteryVoltageColumn = true;
        private static bool _showBatteryCurrentColumn = true;
        private static bool _showBatteryChargeColumn = true;
        private static bool _showSampleRateColumn = true;
        private static bool _showPreampGainColumn = true;
        private static bool _showMCFirmwareVersionColumn = true;
        private static bool _showTCFirmwareVersionColumn = true;
        private static bool _showSGFirmwareVersionColumn = true;
        private static bool _showTotalDirectoriesColumn = true;
        private static bool _showTotalFilesColumn = true;
        private static bool _showTotalFilesDownloadedColumn = true;
        private static bool _showTotalFilesDownloadedErrorsColumn = true;
        private static bool _showTotalFilesSizeColumn = true;
        private static bool _showTotalDownloadedSizeColumn = true;
        private static bool _showAverageNetworkSpeedColumn = true;
        private static bool _showRealTimeNetworkSpeedColumn = true;
        private static bool _showConnectionColumn = true;
        private static bool _showCommandInProgressColumn = true;
        private static bool _showCommandScheduledColumn = true;
        private static bool _showCommandStatusDescriptionColumn = true;
        /// <summary>
        /// The four discovery-count columns and the Wi-Fi reset column start hidden. They are
        /// loaded from settings only while debug is on, or, for the Wi-Fi reset column, while user
        /// diagnostics is on.
        /// </summary>
        private static bool _showDiscoveryCommandCountColumn = false;
        private static bool _showDiscoveryResponsePacketCountColumn = false;
        private static bool _showDiscoveryCommandBroadcastCountColumn = false;
        private static bool _showDiscoveryUnicastCommandCountColumn = false;
        private static bool _showResetAtomsWiFiCommandColumn = false;
        /// <summary>
        /// Real-time monitor settings, also static and shared by all instances.
        /// InitializePropertiesState overwrites them from RealTimeMonitorSettings when that store
        /// is present; otherwise these defaults remain.
        /// </summary>
        private static int _amountOfDataToDisplayInSeconds = 10;
        /// <summary>
        /// 0.005 is the entry at index 4 of AmplitudeScaleTableInMilliVolt.
        /// </summary>
        private static double _halfScaleValueInMilliVolt = 0.005;
        private static double _graphHeight = 100.0;
        private static bool _saveRealTimeData = false;
        private static bool _uploadRealTimeDataToServer = false;
        /// <summary>
        /// Root whose descendant atoms become the children; it is set by the constructor and again
        /// by every LoadAtomViewModels call.
        /// </summary>
        private BaseAtomObject _baseAtomObject;
        private DebuggableObservableObject _debuggableObject;
        /// <summary>
        /// Number of extra view model copies made per atom. It is applied only while
        /// DebuggableObservableObject.DemoEnable is on.
        /// </summary>
        private int _additionalAtomsGroups;
        /// <summary>
        /// Slider position, read as an index into AmplitudeScaleTableInMilliVolt. It starts at 0
        /// and is not derived from the half-scale value loaded at construction.
        /// </summary>
        private double _halfScaleSliderValue;
        /// <summary>
        /// -1 means no interval has been set. The setter forwards only non-negative values to
        /// existing children, but SetChildViewModelProperties copies whatever is stored, -1
        /// included, into new ones.
        /// </summary>
        private int _updateChildrenIntervalInMS = -1;
        /// <summary>
        /// Upper bound for AmountOfDataToDisplayInSeconds. It is applied once, by
        /// InitializePropertiesState; later sets of the amount are not checked against it.
        /// </summary>
        private int _maxAmountOfDataToDisplayInSeconds = 30;

        /// <summary>
        /// Persisted store for the column flags. It must be assigned before an instance is built
        /// for saved values to load, and while it is null the column setters change only the
        /// in-memory flag.
        /// </summary>
        public static IAtomsDataGridSettings AtomsDataGridSettings { get; set; }
        /// <summary>
        /// Persisted store for the real-time settings. Like AtomsDataGridSettings it is shared by
        /// all instances, and while it is null the static setters change only the in-memory value.
        /// </summary>
        public static IRealTimeMonitorSettings RealTimeMonitorSettings { get; set; }
        /// <summary>
        /// A change rebuilds all children through LoadAtomViewModels, even when demo mode is off;
        /// in that case the rebuilt list still holds one view model per atom.
        /// </summary>
        public int AdditionalAtomsGroups
        {
            get => _additionalAtomsGroups;
            set
            {
                if (SetProperty(ref _additionalAtomsGroups, value))
                {
                    LoadAtomViewModels(BaseAtomObject);
                }
            }
        }

        /// <summary>
        /// Ascending half-scale steps in millivolts: 57 entries, indices 0 to 56.
        /// HalfScaleSliderValue clamps to the literal 56, so that bound must follow the last index
        /// if entries are added or removed.
        /// </summary>
        public double[] AmplitudeScaleTableInMilliVolt = new double[] {0.001, 0.002, 0.003, 0.004, 0.005, 0.006, 0.007, 0.008, 0.009, 0.010,
            0.02, 0.03, 0.04, 0.05, 0.06, 0.07, 0.08, 0.09, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9,
            1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0,
            20.0, 30.0, 40.0, 50.0, 60.0, 70.0, 80.0, 90.0, 100.0,
            200.0, 300.0, 400.0, 500.0, 600.0, 700.0, 800.0, 900.0, 1000.0, 2000.0, 2500.0};

        /// <summary>
        /// Initializes a new instance of the AllAtomsDescendantViewModel class.
        /// </summary>
        public AllAtomsDescendantViewModel(BaseAtomObject atomObjectType)
            : base(atomObjectType)
        {
            ItemName = $"AllAtomsDescendantViewModel {atomObjectType}";
            // The instance created here is exposed for binding. The toggles this class reads are
            // the static DemoEnable, DebugEnable and UserDiagnosticsEnable members of the type.
            DebuggableObject = new DebuggableObservableObject();
            BaseAtomObject = atomObjectType;

            // These static events fire for atoms anywhere, so the handlers filter with
            // BaseAtomObject.IsAtomExist. The subscriptions keep this instance reachable until
            // FreeManagedResources removes them.
            AtomsGroup.AtomAdded += OnAtomAdded;
            AtomsGroup.AtomRemoved += OnAtomRemoved;

            // Toggle events that hide the debug-only columns or rebuild the demo copies.
            DebuggableObservableObject.DebugEnableChanged += OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged += OnUserDiagnosticsEnableChanged;
            DebuggableObservableObject.DemoEnableChanged += OnDemoEnableChanged;

            // Set before InitializePropertiesState, because that method clamps the loaded display
            // amount against this value.
            MaxAmountOfDataToDisplayInSeconds = 30;
            // Settings are loaded before any child is created, so CreateChildViewModel copies the
            // loaded values into each new AtomViewModel.
            InitializePropertiesState();
            LoadAtomViewModels(atomObjectType);
        }

        public int UpdateChildrenIntervalInMS
        {
            get => _updateChildrenIntervalInMS;
            set
            {
                _updateChildrenIntervalInMS = value;
                // Cast<AtomViewModel> expects every child to be an AtomViewModel, and the loop
                // skips null entries.
                var list = Children.Cast<AtomViewModel>().GetList();
                foreach (AtomViewModel atomViewModel in list)
                {
                    // The test reads the value just stored, so a negative interval such as -1 is
                    // kept here but reaches no child. Setting 500 gives every existing child 500.
                    if ((atomViewModel != null) && (UpdateChildrenIntervalInMS >= 0))
                    {
                        atomViewModel.UpdateIntervalInMS = _updateChildrenIntervalInMS;
                    }
                }
            }
        }

        public DebuggableObservableObject DebuggableObject
        {
            get => _debuggableObject;
            set => SetProperty(ref _debuggableObject, value);
        }

        public BaseAtomObject BaseAtomObject
        {
            get => _baseAtomObject;
            set => SetProperty(ref _baseAtomObject, value);
        }

        public double HalfScaleSliderValue
        {
            get => _halfScaleSliderValue;
            set
            {
                if (SetProperty(ref _halfScaleSliderValue, value))
                {
                    // Adding 0.5 and truncating rounds positive values to the nearest index: 4.6
                    // becomes 5 (0.006) and 4.4 becomes 4 (0.005). Truncation goes toward zero, so
                    // -0.7 becomes 0 and -3 becomes -2, which the next step lifts to 0; 70 is cut
                    // to 56 (2500).
                    var dottedRoundedValue = Math.Min((int)(value + 0.5), 56);
                    dottedRoundedValue = Math.Max(dottedRoundedValue, 0);
                    // Going through the static setter shares the new value with every instance and
                    // writes it to RealTimeMonitorSettings when that store exists.
                    HalfScaleValueInMilliVolt = AmplitudeScaleTableInMilliVolt[dottedRoundedValue];

                    // Only AtomViewModel children receive the value; the pattern test skips other
                    // child types.
                    foreach (TreeViewItemViewModel childTreeViewItemViewModel in Children)
                    {
                        if (childTreeViewItemViewModel is AtomViewModel atomViewModel)
                        {
                            atomViewModel.HalfScaleValueInMilliVolt = HalfScaleValueInMilliVolt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The constructor sets it to 30; within this class only InitializePropertiesState reads
        /// it.
        /// </summary>
        public int MaxAmountOfDataToDisplayInSeconds
        {
            get => _maxAmountOfDataToDisplayInSeconds;
            set => SetProperty(ref _maxAmountOfDataToDisplayInSeconds, value);
        }

        /// <summary>
        /// Instance wrapper for binding to the static AmountOfDataToDisplayInSeconds. Its setter
        /// also copies the value to each AtomViewModel child, which the static setter does not do.
        /// </summary>
        public int AmountOfDataToDisplayInSecondsBinding
        {
            get => AmountOfDataToDisplayInSeconds;
            set
            {
                AmountOfDataToDisplayInSeconds = value;
                foreach (TreeViewItemViewModel childTreeViewItemViewModel in Children)
                {
                    if (childTreeViewItemViewModel is AtomViewModel atomViewModel)
                    {
                        atomViewModel.AmountOfDataToDisplayInSeconds = value;
                    }
                }
            }
        }

        public static int AmountOfDataToDisplayInSeconds
        {
            get => _amountOfDataToDisplayInSeconds;
            set
            {
                // The result of SetStaticProperty gates the write-back, so assigning the current
                // value skips it. With no RealTimeMonitorSettings the change stays in memory only.
                if (SetStaticProperty(ref _amountOfDataToDisplayInSeconds, value) && (RealTimeMonitorSettings != null))
                {
                    RealTimeMonitorSettings.AmountOfDataToDisplayInSeconds = value;
                }
            }
        }

        /// <summary>
        /// Accepts any millivolt value and stores it, then moves the slider to the index of the
        /// nearest table entry.
        /// </summary>
        public double HalfScaleValueInMilliVoltBinding
        {
            get => HalfScaleValueInMilliVolt;
            set
            {
                HalfScaleValueInMilliVolt = value;
                // OrderBy sorts the entries by distance to value and keeps their order on a tie,
                // so an exact tie resolves to the smaller entry. Example: 0.012 is 0.002 from
                // 0.010 (index 9) and 0.008 from 0.02, so the slider becomes 9. If that changes
                // the slider, its setter replaces 0.012 with 0.010 and pushes it to the children;
                // if the slider was already 9, 0.012 stays stored and the children keep their old
                // value.
                HalfScaleSliderValue = Array.IndexOf(AmplitudeScaleTableInMilliVolt, AmplitudeScaleTableInMilliVolt.OrderBy(a => Math.Abs(value - a)).First());
            }
        }

        /// <summary>
        /// The static setter only stores and persists. Children get the value from
        /// HalfScaleSliderValue or SetChildViewModelProperties, not from here.
        /// </summary>
        public static double HalfScaleValueInMilliVolt
        {
            get => _halfScaleValueInMilliVolt;
            set
            {
                if (SetStaticProperty(ref _halfScaleValueInMilliVolt, value) && (RealTimeMonitorSettings != null))
                {
                    RealTimeMonitorSettings.HalfScaleValueInMilliVolt = value;
                }
            }
        }

        /// <summary>
        /// Stores the shared graph height, then copies it to each AtomViewModel child.
        /// </summary>
        public double GraphHeightBinding
        {
            get => GraphHeight;
            set
            {
                GraphHeight = value;
                foreach (TreeViewItemViewModel childTreeViewItemViewModel in Children)
                {
                    if (childTreeViewItemViewModel is AtomViewModel atomViewModel)
                    {
                        atomViewModel.GraphHeight = value;
                    }
                }
            }
        }

        /// <summary>
        /// Shared height, written to RealTimeMonitorSettings when it changes and that store exists.
        /// The Binding wrapper above is the path that also reaches the children.
        /// </summary>
        public static double GraphHeight
        {
            get => _graphHeight;
            set
            {
                if (SetStaticProperty(ref _graphHeight, value) && (RealTimeMonitorSettings != null))
                {
                    RealTimeMonitorSettings.GraphHeight = value;
                }
            }
        }

        /// <summary>
        /// Static flag persisted to RealTimeMonitorSettings. SaveRealTimeDataBinding is the setter
        /// that also copies it into each child.
        /// </summary>
        public static bool SaveRealTimeData
        {
            get => _saveRealTimeData;
            set
            {
                if (SetStaticProperty(ref _saveRealTimeData, value) && (RealTimeMonitorSettings != null))
                {
                    RealTimeMonitorSettings.SaveRealTimeData = value;
                }
            }
        }

        /// <summary>
        /// Stores the shared flag and then applies it to every AtomViewModel child, so children
        /// built later and existing ones agree.
        /// </summary>
        public bool SaveRealTimeDataBinding
        {
            get => SaveRealTimeData;
            set
            {
                SaveRealTimeData = value;
                foreach (TreeViewItemViewModel childTreeViewItemViewModel in Children)
                {
                    if (childTreeViewItemViewModel is AtomViewModel atomViewModel)
                    {
                        atomViewModel.SaveRealTimeData = value;
                    }
                }
            }
        }

        /// <summary>
        /// Static flag persisted like SaveRealTimeData; UploadRealTimeDataToServerBinding also
        /// hands it to the children.
        /// </summary>
        public static bool UploadRealTimeDataToServer
        {
            get => _uploadRealTimeDataToServer;
            set
            {
                if (SetStaticProperty(ref _uploadRealTimeDataToServer, value) && (RealTimeMonitorSettings != null))
                {
                    RealTimeMonitorSettings.UploadRealTimeDataToServer = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as SaveRealTimeDataBinding: store the shared flag, then copy it into each
        /// AtomViewModel child.
        /// </summary>
        public bool UploadRealTimeDataToServerBinding
        {
            get => UploadRealTimeDataToServer;
            set
            {
                UploadRealTimeDataToServer = value;
                foreach (TreeViewItemViewModel childTreeViewItemViewModel in Children)
                {
                    if (childTreeViewItemViewModel is AtomViewModel atomViewModel)
                    {
                        atomViewModel.UploadRealTimeDataToServer = value;
                    }
                }
            }
        }

        /// <summary>
        /// Column wrappers like this one read the static flag and set it through the static setter.
        /// Unlike the real-time wrappers, they touch no children.
        /// </summary>
        public bool ShowSequenceNumberColumnBinding
        {
            get => ShowSequenceNumberColumn;
            set
            {
                ShowSequenceNumberColumn = value;
            }
        }

        /// <summary>
        /// Writes to AtomsDataGridSettings only when SetStaticProperty reports a change, so
        /// assigning the current value does not write back. Every column property below follows
        /// this pattern.
        /// </summary>
        public static bool ShowSequenceNumberColumn
        {
            get => _showSequenceNumberColumn;
            set
            {
                if (SetStaticProperty(ref _showSequenceNumberColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowSequenceNumberColumn = value;
                }
            }
        }

        public bool ShowSerialNumberColumnBinding
        {
            get => ShowSerialNumberColumn;
            set
            {
                ShowSerialNumberColumn = value;
            }
        }

        public static bool ShowSerialNumberColumn
        {
            get => _showSerialNumberColumn;
            set
            {
                if (SetStaticProperty(ref _showSerialNumberColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowSerialNumberColumn = value;
                }
            }
        }

        public bool ShowIPColumnBinding
        {
            get => ShowIPColumn;
            set
            {
                ShowIPColumn = value;
            }
        }

        public static bool ShowIPColumn
        {
            get => _showIPColumn;
            set
            {
                if (SetStaticProperty(ref _showIPColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowIPColumn = value;
                }
            }
        }

        public bool ShowMacAddressColumnBinding
        {
            get => ShowMacAddressColumn;
            set
            {
                ShowMacAddressColumn = value;
            }
        }

        public static bool ShowMacAddressColumn
        {
            get => _showMacAddressColumn;
            set
            {
                if (SetStaticProperty(ref _showMacAddressColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowMacAddressColumn = value;
                }
            }
        }

        public bool ShowBatteryVoltageColumnBinding
        {
            get => ShowBatteryVoltageColumn;
            set
            {
                ShowBatteryVoltageColumn = value;
            }
        }

        public static bool ShowBatteryVoltageColumn
        {
            get => _showBatteryVoltageColumn;
            set
            {
                if (SetStaticProperty(ref _showBatteryVoltageColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowBatteryVoltageColumn = value;
                }
            }
        }

        public bool ShowBatteryCurrentColumnBinding
        {
            get => ShowBatteryCurrentColumn;
            set
            {
                ShowBatteryCurrentColumn = value;
            }
        }

        public static bool ShowBatteryCurrentColumn
        {
            get => _showBatteryCurrentColumn;
            set
            {
                if (SetStaticProperty(ref _showBatteryCurrentColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowBatteryCurrentColumn = value;
                }
            }
        }

        public bool ShowBatteryChargeColumnBinding
        {
            get => ShowBatteryChargeColumn;
            set
            {
                ShowBatteryChargeColumn = value;
            }
        }

        public static bool ShowBatteryChargeColumn
        {
            get => _showBatteryChargeColumn;
            set
            {
                if (SetStaticProperty(ref _showBatteryChargeColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowBatteryChargeColumn = value;
                }
            }
        }

        public bool ShowSampleRateColumnBinding
        {
            get => ShowSampleRateColumn;
            set
            {
                ShowSampleRateColumn = value;
            }
        }

        public static bool ShowSampleRateColumn
        {
            get => _showSampleRateColumn;
            set
            {
                if (SetStaticProperty(ref _showSampleRateColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowSampleRateColumn = value;
                }
            }
        }

        public bool ShowPreampGainColumnBinding
        {
            get => ShowPreampGainColumn;
            set
            {
                ShowPreampGainColumn = value;
            }
        }

        public static bool ShowPreampGainColumn
        {
            get => _showPreampGainColumn;
            set
            {
                if (SetStaticProperty(ref _showPreampGainColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowPreampGainColumn = value;
                }
            }
        }

        public bool ShowMCFirmwareVersionColumnBinding
        {
            get => ShowMCFirmwareVersionColumn;
            set
            {
                ShowMCFirmwareVersionColumn = value;
            }
        }

        public static bool ShowMCFirmwareVersionColumn
        {
            get => _showMCFirmwareVersionColumn;
            set
            {
                if (SetStaticProperty(ref _showMCFirmwareVersionColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowMCFirmwareVersionColumn = value;
                }
            }
        }

        public bool ShowTCFirmwareVersionColumnBinding
        {
            get => ShowTCFirmwareVersionColumn;
            set
            {
                ShowTCFirmwareVersionColumn = value;
            }
        }

        public static bool ShowTCFirmwareVersionColumn
        {
            get => _showTCFirmwareVersionColumn;
            set
            {
                if (SetStaticProperty(ref _showTCFirmwareVersionColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTCFirmwareVersionColumn = value;
                }
            }
        }

        public bool ShowSGFirmwareVersionColumnBinding
        {
            get => ShowSGFirmwareVersionColumn;
            set
            {
                ShowSGFirmwareVersionColumn = value;
            }
        }

        public static bool ShowSGFirmwareVersionColumn
        {
            get => _showSGFirmwareVersionColumn;
            set
            {
                if (SetStaticProperty(ref _showSGFirmwareVersionColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowSGFirmwareVersionColumn = value;
                }
            }
        }

        public bool ShowTotalDirectoriesColumnBinding
        {
            get => ShowTotalDirectoriesColumn;
            set
            {
                ShowTotalDirectoriesColumn = value;
            }
        }

        public static bool ShowTotalDirectoriesColumn
        {
            get => _showTotalDirectoriesColumn;
            set
            {
                if (SetStaticProperty(ref _showTotalDirectoriesColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTotalDirectoriesColumn = value;
                }
            }
        }

        public bool ShowTotalFilesColumnBinding
        {
            get => ShowTotalFilesColumn;
            set
            {
                ShowTotalFilesColumn = value;
            }
        }

        public static bool ShowTotalFilesColumn
        {
            get => _showTotalFilesColumn;
            set
            {
                if (SetStaticProperty(ref _showTotalFilesColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTotalFilesColumn = value;
                }
            }
        }

        public bool ShowTotalFilesDownloadedColumnBinding
        {
            get => ShowTotalFilesDownloadedColumn;
            set
            {
                ShowTotalFilesDownloadedColumn = value;
            }
        }

        public static bool ShowTotalFilesDownloadedColumn
        {
            get => _showTotalFilesDownloadedColumn;
            set
            {
                if (SetStaticProperty(ref _showTotalFilesDownloadedColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTotalFilesDownloadedColumn = value;
                }
            }
        }

        public bool ShowTotalFilesDownloadedErrorsColumnBinding
        {
            get => ShowTotalFilesDownloadedErrorsColumn;
            set
            {
                ShowTotalFilesDownloadedErrorsColumn = value;
            }
        }

        public static bool ShowTotalFilesDownloadedErrorsColumn
        {
            get => _showTotalFilesDownloadedErrorsColumn;
            set
            {
                if (SetStaticProperty(ref _showTotalFilesDownloadedErrorsColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTotalFilesDownloadedErrorsColumn = value;
                }
            }
        }

        public bool ShowTotalFilesSizeColumnBinding
        {
            get => ShowTotalFilesSizeColumn;
            set
            {
                ShowTotalFilesSizeColumn = value;
            }
        }

        public static bool ShowTotalFilesSizeColumn
        {
            get => _showTotalFilesSizeColumn;
            set
            {
                if (SetStaticProperty(ref _showTotalFilesSizeColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTotalFilesSizeColumn = value;
                }
            }
        }

        public bool ShowTotalDownloadedSizeColumnBinding
        {
            get => ShowTotalDownloadedSizeColumn;
            set
            {
                ShowTotalDownloadedSizeColumn = value;
            }
        }

        public static bool ShowTotalDownloadedSizeColumn
        {
            get => _showTotalDownloadedSizeColumn;
            set
            {
                if (SetStaticProperty(ref _showTotalDownloadedSizeColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowTotalDownloadedSizeColumn = value;
                }
            }
        }

        public bool ShowAverageNetworkSpeedColumnBinding
        {
            get => ShowAverageNetworkSpeedColumn;
            set
            {
                ShowAverageNetworkSpeedColumn = value;
            }
        }

        public static bool ShowAverageNetworkSpeedColumn
        {
            get => _showAverageNetworkSpeedColumn;
            set
            {
                if (SetStaticProperty(ref _showAverageNetworkSpeedColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowAverageNetworkSpeedColumn = value;
                }
            }
        }

        public bool ShowRealTimeNetworkSpeedColumnBinding
        {
            get => ShowRealTimeNetworkSpeedColumn;
            set
            {
                ShowRealTimeNetworkSpeedColumn = value;
            }
        }

        public static bool ShowRealTimeNetworkSpeedColumn
        {
            get => _showRealTimeNetworkSpeedColumn;
            set
            {
                if (SetStaticProperty(ref _showRealTimeNetworkSpeedColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowRealTimeNetworkSpeedColumn = value;
                }
            }
        }

        public bool ShowConnectionColumnBinding
        {
            get => ShowConnectionColumn;
            set
            {
                ShowConnectionColumn = value;
            }
        }

        public static bool ShowConnectionColumn
        {
            get => _showConnectionColumn;
            set
            {
                if (SetStaticProperty(ref _showConnectionColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowConnectionColumn = value;
                }
            }
        }

        public bool ShowCommandInProgressColumnBinding
        {
            get => ShowCommandInProgressColumn;
            set
            {
                ShowCommandInProgressColumn = value;
            }
        }

        public static bool ShowCommandInProgressColumn
        {
            get => _showCommandInProgressColumn;
            set
            {
                if (SetStaticProperty(ref _showCommandInProgressColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowCommandInProgressColumn = value;
                }
            }
        }

        public bool ShowCommandScheduledColumnBinding
        {
            get => ShowCommandScheduledColumn;
            set
            {
                ShowCommandScheduledColumn = value;
            }
        }

        public static bool ShowCommandScheduledColumn
        {
            get => _showCommandScheduledColumn;
            set
            {
                if (SetStaticProperty(ref _showCommandScheduledColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowCommandScheduledColumn = value;
                }
            }
        }

        public bool ShowCommandStatusDescriptionColumnBinding
        {
            get => ShowCommandStatusDescriptionColumn;
            set
            {
                ShowCommandStatusDescriptionColumn = value;
            }
        }

        public static bool ShowCommandStatusDescriptionColumn
        {
            get => _showCommandStatusDescriptionColumn;
            set
            {
                if (SetStaticProperty(ref _showCommandStatusDescriptionColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowCommandStatusDescriptionColumn = value;
                }
            }
        }

        public bool ShowDiscoveryCommandCountColumnBinding
        {
            get => ShowDiscoveryCommandCountColumn;
            set
            {
                ShowDiscoveryCommandCountColumn = value;
            }
        }

        /// <summary>
        /// Debug-only column. OnDebugEnableChanged clears it through this setter, which also writes
        /// false to AtomsDataGridSettings; InitializePropertiesState clears only the field and
        /// leaves the stored setting as it was.
        /// </summary>
        public static bool ShowDiscoveryCommandCountColumn
        {
            get => _showDiscoveryCommandCountColumn;
            set
            {
                if (SetStaticProperty(ref _showDiscoveryCommandCountColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowDiscoveryCommandCountColumn = value;
                }
            }
        }

        public bool ShowDiscoveryResponsePacketCountColumnBinding
        {
            get => ShowDiscoveryResponsePacketCountColumn;
            set
            {
                ShowDiscoveryResponsePacketCountColumn = value;
            }
        }

        public static bool ShowDiscoveryResponsePacketCountColumn
        {
            get => _showDiscoveryResponsePacketCountColumn;
            set
            {
                if (SetStaticProperty(ref _showDiscoveryResponsePacketCountColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowDiscoveryResponsePacketCountColumn = value;
                }
            }
        }

        public bool ShowDiscoveryCommandBroadcastCountColumnBinding
        {
            get => ShowDiscoveryCommandBroadcastCountColumn;
            set
            {
                ShowDiscoveryCommandBroadcastCountColumn = value;
            }
        }

        public static bool ShowDiscoveryCommandBroadcastCountColumn
        {
            get => _showDiscoveryCommandBroadcastCountColumn;
            set
            {
                if (SetStaticProperty(ref _showDiscoveryCommandBroadcastCountColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowDiscoveryCommandBroadcastCountColumn = value;
                }
            }
        }

        public bool ShowDiscoveryUnicastCommandCountColumnBinding
        {
            get => ShowDiscoveryUnicastCommandCountColumn;
            set
            {
                ShowDiscoveryUnicastCommandCountColumn = value;
            }
        }

        public static bool ShowDiscoveryUnicastCommandCountColumn
        {
            get => _showDiscoveryUnicastCommandCountColumn;
            set
            {
                if (SetStaticProperty(ref _showDiscoveryUnicastCommandCountColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowDiscoveryUnicastCommandCountColumn = value;
                }
            }
        }

        public bool ShowResetAtomsWiFiCommandColumnBinding
        {
            get => ShowResetAtomsWiFiCommandColumn;
            set
            {
                ShowResetAtomsWiFiCommandColumn = value;
            }
        }

        /// <summary>
        /// Kept while debug or user diagnostics is on. OnDebugEnableChanged or
        /// OnUserDiagnosticsEnableChanged hide it only when both are off.
        /// </summary>
        public static bool ShowResetAtomsWiFiCommandColumn
        {
            get => _showResetAtomsWiFiCommandColumn;
            set
            {
                if (SetStaticProperty(ref _showResetAtomsWiFiCommandColumn, value) && (AtomsDataGridSettings != null))
                {
                    AtomsDataGridSettings.ShowResetAtomsWiFiCommandColumn = value;
                }
            }
        }

        /// <summary>
        /// LoadAtomViewModels for this object
        /// </summary>
        /// <param name="atomObjectType"></param>
        public void LoadAtomViewModels(BaseAtomObject atomObjectType)
        {
            // Existing children are disposed and removed first, so a reload never leaves old view
            // models behind.
            CleanAtomsViewModelsCollection();
            BaseAtomObject = atomObjectType;
            // With demo off there are zero extra copies, which means one view model per atom.
            var numberOfAdditionalAtomsGroups = 0;
            if (DebuggableObservableObject.DemoEnable)
            {
                numberOfAdditionalAtomsGroups = AdditionalAtomsGroups;
            }
            // atomObjectType must not be null: it is dereferenced here, after the old children are
            // already gone.
            var list = BaseAtomObject.GetAllDescendentAtoms().GetList();
            foreach (Atom atom in list)
            {
                if (atom != null)
                {
                    // The inclusive bound makes 1 + N copies per atom. With AdditionalAtomsGroups
                    // at 2 in demo mode and 4 atoms, 12 children are created.
                    for (int i = 0; i <= numberOfAdditionalAtomsGroups; i++)
                    {
                        var viewModel = CreateChildViewModel(atom);
                        Children.Add(viewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes each child and then clears the collection. It runs before every rebuild and on
        /// teardown.
        /// </summary>
        public void CleanAtomsViewModelsCollection()
        {
            Children.DisposeElements();
            Children?.Clear();
        }

        /// <summary>
        /// Loads persisted values straight into the static fields, bypassing the setters, so those
        /// assignments write nothing back; it then subscribes to static property changes. It must
        /// run once per instance, since that subscription is made only here.
        /// </summary>
        private void InitializePropertiesState()
        {
            if (RealTimeMonitorSettings != null)
            {
                // A stored amount at or above the maximum is replaced through the setter, which
                // also writes it back. For example, a saved 45 with the maximum of 30 becomes 30
                // both in memory and in RealTimeMonitorSettings.
                _amountOfDataToDisplayInSeconds = RealTimeMonitorSettings.AmountOfDataToDisplayInSeconds;
                if (_amountOfDataToDisplayInSeconds >= MaxAmountOfDataToDisplayInSeconds)
                {
                    AmountOfDataToDisplayInSeconds = MaxAmountOfDataToDisplayInSeconds;
                }
                _graphHeight = RealTimeMonitorSettings.GraphHeight;
                _halfScaleValueInMilliVolt = RealTimeMonitorSettings.HalfScaleValueInMilliVolt;
                _saveRealTimeData = RealTimeMonitorSettings.SaveRealTimeData;
                _uploadRealTimeDataToServer = RealTimeMonitorSettings.UploadRealTimeDataToServer;
            }

            // A null AtomsDataGridSettings gives false for every column, hiding them all instead
            // of keeping the field defaults.
            _showSequenceNumberColumn = AtomsDataGridSettings?.ShowSequenceNumberColumn ?? false;
            _showSerialNumberColumn = AtomsDataGridSettings?.ShowSerialNumberColumn ?? false;
            _showIPColumn = AtomsDataGridSettings?.ShowIPColumn ?? false;
            _showMacAddressColumn = AtomsDataGridSettings?.ShowMacAddressColumn ?? false;
            _showBatteryVoltageColumn = AtomsDataGridSettings?.ShowBatteryVoltageColumn ?? false;
            _showBatteryCurrentColumn = AtomsDataGridSettings?.ShowBatteryCurrentColumn ?? false;
            _showBatteryChargeColumn = AtomsDataGridSettings?.ShowBatteryChargeColumn ?? false;
            _showSampleRateColumn = AtomsDataGridSettings?.ShowSampleRateColumn ?? false;
            _showPreampGainColumn = AtomsDataGridSettings?.ShowPreampGainColumn ?? false;
            _showMCFirmwareVersionColumn = AtomsDataGridSettings?.ShowMCFirmwareVersionColumn ?? false;
            _showTCFirmwareVersionColumn = AtomsDataGridSettings?.ShowTCFirmwareVersionColumn ?? false;
            _showSGFirmwareVersionColumn = AtomsDataGridSettings?.ShowSGFirmwareVersionColumn ?? false;
            _showTotalDirectoriesColumn = AtomsDataGridSettings?.ShowTotalDirectoriesColumn ?? false;
            _showTotalFilesColumn = AtomsDataGridSettings?.ShowTotalFilesColumn ?? false;
            _showTotalFilesDownloadedColumn = AtomsDataGridSettings?.ShowTotalFilesDownloadedColumn ?? false;
            _showTotalFilesDownloadedErrorsColumn = AtomsDataGridSettings?.ShowTotalFilesDownloadedErrorsColumn ?? false;
            _showTotalFilesSizeColumn = AtomsDataGridSettings?.ShowTotalFilesSizeColumn ?? false;
            _showTotalDownloadedSizeColumn = AtomsDataGridSettings?.ShowTotalDownloadedSizeColumn ?? false;
            _showAverageNetworkSpeedColumn = AtomsDataGridSettings?.ShowAverageNetworkSpeedColumn ?? false;
            _showRealTimeNetworkSpeedColumn = AtomsDataGridSettings?.ShowRealTimeNetworkSpeedColumn ?? false;
            _showConnectionColumn = AtomsDataGridSettings?.ShowConnectionColumn ?? false;
            _showCommandInProgressColumn = AtomsDataGridSettings?.ShowCommandInProgressColumn ?? false;
            _showCommandScheduledColumn = AtomsDataGridSettings?.ShowCommandScheduledColumn ?? false;
            _showCommandStatusDescriptionColumn = AtomsDataGridSettings?.ShowCommandStatusDescriptionColumn ?? false;
            // Discovery columns load from settings only with debug on; otherwise they are forced
            // off, here in memory only.
            if (DebuggableObservableObject.DebugEnable)
            {
                _showDiscoveryCommandCountColumn = AtomsDataGridSettings?.ShowDiscoveryCommandCountColumn ?? false;
                _showDiscoveryResponsePacketCountColumn = AtomsDataGridSettings?.ShowDiscoveryResponsePacketCountColumn ?? false;
                _showDiscoveryCommandBroadcastCountColumn = AtomsDataGridSettings?.ShowDiscoveryCommandBroadcastCountColumn ?? false;
                _showDiscoveryUnicastCommandCountColumn = AtomsDataGridSettings?.ShowDiscoveryUnicastCommandCountColumn ?? false;
                _showResetAtomsWiFiCommandColumn = AtomsDataGridSettings?.ShowResetAtomsWiFiCommandColumn ?? false;
            }
            else
            {
                _showDiscoveryCommandCountColumn = false;
                _showDiscoveryResponsePacketCountColumn = false;
                _showDiscoveryCommandBroadcastCountColumn = false;
                _showDiscoveryUnicastCommandCountColumn = false;
                if (!DebuggableObservableObject.UserDiagnosticsEnable)
                {
                    _showResetAtomsWiFiCommandColumn = false;
                }
            }

            // The Wi-Fi reset column resolves like this: if debug or user diagnostics is on, the
            // stored flag is loaded; if both are off, it is false. Example: with debug off and
            // user diagnostics on, the else branch above leaves it alone and it is loaded here.
            if (DebuggableObservableObject.UserDiagnosticsEnable)
            {
                _showResetAtomsWiFiCommandColumn = AtomsDataGridSettings?.ShowResetAtomsWiFiCommandColumn ?? false;
            }
            else if (!DebuggableObservableObject.DebugEnable)
            {
                _showResetAtomsWiFiCommandColumn = false;
            }

            // Each instance adds its own handler to this static event, so each one relays shared
            // changes to its own Binding properties. FreeManagedResources removes the handler.
            ObservableObject.StaticPropertyChanged += OnHandlerPropertyChanged;
        }

        /// <summary>
        /// Public entry point that forwards to the protected command implementation. It returns
        /// once that method reaches its first await, not when the command has finished.
        /// </summary>
        public async void SetSampleRateCommand(SampleRate sampleRate)
        {
            ExecuteSetSampleRateCommand(sampleRate);
        }

        /// <summary>
        /// Gain counterpart of SetSampleRateCommand, forwarding to ExecuteSetGainCommand in the
        /// same way.
        /// </summary>
        public async void SetGain(Gain gain)
        {
            ExecuteSetGainCommand(gain);
        }

        /// <summary>
        /// Runs its body through Invoker.Invoke. It adds view models for a newly reported atom that
        /// belongs under BaseAtomObject and has none yet. Failures are logged and not passed back
        /// to the event source.
        /// </summary>
        private void OnAtomAdded(object sender, Atom atom)
        {
            Invoker.Invoke(() => 
            {
                try
                {
                    // A null atom is ignored, because nothing can be matched or created for it.
                    if (atom == null)
                    {
                        return;
                    }

                    // Comparing with false lets a null BaseAtomObject through: null == false is
                    // false, so the atom is then added without a membership check.
                    if (BaseAtomObject?.IsAtomExist(atom) == false)
                    {
                        return;
                    }

                    try
                    {
                        // If any view model for this atom already exists, no copies are added. A
                        // repeated event, or an atom already loaded by LoadAtomViewModels, is
                        // therefore not duplicated.
                        var atomViewModel = (Children != null) ? Children.Cast<AtomViewModel>().FirstElement(x => x.Atom.Equals(atom)) : null;
                        if (atomViewModel != null)
                        {
                            return;
                        }
                    }
                    catch (ArgumentNullException)
                    { }

                    try
                    {
                        // Same 1 + N copy rule as LoadAtomViewModels, read when the event arrives
                        // so the current demo state and AdditionalAtomsGroups apply.
                        int numberOfAdditionalAtomsGroups = 0;
                        if (DebuggableObservableObject.DemoEnable)
                        {
                            numberOfAdditionalAtomsGroups = AdditionalAtomsGroups;
                        }
                        for (int i = 0; i <= numberOfAdditionalAtomsGroups; i++)
                        {
                            var viewModel = CreateChildViewModel(atom);
                            Children.Add(viewModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A creation failure is logged with the atom's serial number, and the
                        // outer handler is not reached.
                        var message = $"Exception when creating AtomViewModel for Atom {atom?.SerialNumber}: {ex.Message}";
                        LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                    }
                }
                catch (Exception ex)
                {
                    var message = $"Exception when adding atom {atom?.SerialNumber} to AllAtomsDescendantViewModel: {ex.Message}";
                    LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                }
            });
        }

        /// <summary>
        /// Removes every view model for the atom, which covers the extra demo copies, and disposes
        /// each one after taking it out of Children.
        /// </summary>
        private void OnAtomRemoved(object sender, Atom atom)
        {
            Invoker.Invoke(() =>
            {
                try
                {
                    // Same membership filter as OnAtomAdded; a null BaseAtomObject also passes it
                    // here.
                    if (BaseAtomObject?.IsAtomExist(atom) == false)
                    {
                        return;
                    }

                    List<AtomViewModel> atomViewModelsList;
                    try
                    {
                        // Matching view models are gathered into a list before any removal, and
                        // the loop below removes them from Children one by one.
                        atomViewModelsList = (Children != null) ? Children.Cast<AtomViewModel>().GetList(x => x.Atom.Equals(atom)) : null;
                        if (atomViewModelsList == null)
                        {
                            return;
                        }
                    }
                    catch (ArgumentNullException)
                    {
                        return;
                    }

                    // Nothing is done when no view model matches the atom.
                    if (!(atomViewModelsList?.Count > 0))
                    {
                        return;
                    }

                    foreach (var atomViewModel in atomViewModelsList)
                    {
                        if (atomViewModel != null)
                        {
                            // A failure on one view model is logged, and the loop moves on to the
                            // next.
                            try
                            {
                                Children?.Remove(atomViewModel);
                                atomViewModel?.Dispose();
                            }
                            catch (Exception ex)
                            {
                                var message = $"Exception when removing atom {atom?.SerialNumber} from AtomsViewModelsCollection: {ex.Message}";
                                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures outside the per-view-model step, such as in the membership test,
                    // are logged here with the atom's serial number.
                    var message = $"Exception when removing atom  {atom?.SerialNumber} from AllAtomsDescendantViewModel: {ex.Message}";
                    LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                }
            });
        }

        /// <summary>
        /// Acts only when debug is disabled. The debug-only columns are hidden through their
        /// setters, which also write false to AtomsDataGridSettings, and enabling debug does not
        /// show them again. The Wi-Fi reset column stays visible while user diagnostics is on.
        /// </summary>
        private void OnDebugEnableChanged(object sender, bool enable)
        {
            if (!enable)
            {
                ShowDiscoveryCommandCountColumn = false;
                ShowDiscoveryResponsePacketCountColumn = false;
                ShowDiscoveryCommandBroadcastCountColumn = false;
                ShowDiscoveryUnicastCommandCountColumn = false;
                if (!DebuggableObservableObject.UserDiagnosticsEnable)
                {
                    ShowResetAtomsWiFiCommandColumn = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the children only when extra copies are configured, because with zero copies
        /// the demo toggle does not change the child count. It reloads from the base class's
        /// AtomObject, which LoadAtomViewModels then stores as BaseAtomObject.
        /// </summary>
        private void OnDemoEnableChanged(object sender, bool enable)
        {
            if (AdditionalAtomsGroups != 0)
            {
                LoadAtomViewModels(AtomObject);
            }
        }

        /// <summary>
        /// Hides the Wi-Fi reset column only when user diagnostics turns off while debug is already
        /// off; turning it on does nothing.
        /// </summary>
        private void OnUserDiagnosticsEnableChanged(object sender, bool enable)
        {
            if (!enable && !DebuggableObservableObject.DebugEnable)
            {
                ShowResetAtomsWiFiCommandColumn = false;
            }
        }

        /// <summary>
        /// Maps the name of a changed static property to its Binding wrapper and raises
        /// PropertyChanged for that wrapper on this instance. Names with no branch are ignored, so
        /// a new static property needs a branch here or its Binding will not refresh when the
        /// shared value changes.
        /// </summary>
        private void OnHandlerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ShowSequenceNumberColumn))
            {
                OnPropertyChanged(nameof(ShowSequenceNumberColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowSerialNumberColumn))
            {
                OnPropertyChanged(nameof(ShowSerialNumberColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowIPColumn))
            {
                OnPropertyChanged(nameof(ShowIPColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowMacAddressColumn))
            {
                OnPropertyChanged(nameof(ShowMacAddressColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowBatteryVoltageColumn))
            {
                OnPropertyChanged(nameof(ShowBatteryVoltageColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowBatteryCurrentColumn))
            {
                OnPropertyChanged(nameof(ShowBatteryCurrentColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowBatteryChargeColumn))
            {
                OnPropertyChanged(nameof(ShowBatteryChargeColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowSampleRateColumn))
            {
                OnPropertyChanged(nameof(ShowSampleRateColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowPreampGainColumn))
            {
                OnPropertyChanged(nameof(ShowPreampGainColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowMCFirmwareVersionColumn))
            {
                OnPropertyChanged(nameof(ShowMCFirmwareVersionColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTCFirmwareVersionColumn))
            {
                OnPropertyChanged(nameof(ShowTCFirmwareVersionColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowSGFirmwareVersionColumn))
            {
                OnPropertyChanged(nameof(ShowSGFirmwareVersionColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTotalDirectoriesColumn))
            {
                OnPropertyChanged(nameof(ShowTotalDirectoriesColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTotalFilesColumn))
            {
                OnPropertyChanged(nameof(ShowTotalFilesColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTotalFilesDownloadedColumn))
            {
                OnPropertyChanged(nameof(ShowTotalFilesDownloadedColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTotalFilesDownloadedErrorsColumn))
            {
                OnPropertyChanged(nameof(ShowTotalFilesDownloadedErrorsColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTotalFilesSizeColumn))
            {
                OnPropertyChanged(nameof(ShowTotalFilesSizeColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowTotalDownloadedSizeColumn))
            {
                OnPropertyChanged(nameof(ShowTotalDownloadedSizeColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowAverageNetworkSpeedColumn))
            {
                OnPropertyChanged(nameof(ShowAverageNetworkSpeedColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowRealTimeNetworkSpeedColumn))
            {
                OnPropertyChanged(nameof(ShowRealTimeNetworkSpeedColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowConnectionColumn))
            {
                OnPropertyChanged(nameof(ShowConnectionColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowCommandInProgressColumn))
            {
                OnPropertyChanged(nameof(ShowCommandInProgressColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowCommandScheduledColumn))
            {
                OnPropertyChanged(nameof(ShowCommandScheduledColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowCommandStatusDescriptionColumn))
            {
                OnPropertyChanged(nameof(ShowCommandStatusDescriptionColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowDiscoveryCommandCountColumn))
            {
                OnPropertyChanged(nameof(ShowDiscoveryCommandCountColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowDiscoveryResponsePacketCountColumn))
            {
                OnPropertyChanged(nameof(ShowDiscoveryResponsePacketCountColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowDiscoveryCommandBroadcastCountColumn))
            {
                OnPropertyChanged(nameof(ShowDiscoveryCommandBroadcastCountColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowDiscoveryUnicastCommandCountColumn))
            {
                OnPropertyChanged(nameof(ShowDiscoveryUnicastCommandCountColumnBinding));
            }
            else if (e.PropertyName == nameof(ShowResetAtomsWiFiCommandColumn))
            {
                OnPropertyChanged(nameof(ShowResetAtomsWiFiCommandColumnBinding));
            }
            else if (e.PropertyName == nameof(AmountOfDataToDisplayInSeconds))
            {
                OnPropertyChanged(nameof(AmountOfDataToDisplayInSecondsBinding));
            }
            else if (e.PropertyName == nameof(GraphHeight))
            {
                OnPropertyChanged(nameof(GraphHeightBinding));
            }
            else if (e.PropertyName == nameof(HalfScaleValueInMilliVolt))
            {
                OnPropertyChanged(nameof(HalfScaleValueInMilliVoltBinding));
            }
            else if (e.PropertyName == nameof(SaveRealTimeData))
            {
                OnPropertyChanged(nameof(SaveRealTimeDataBinding));
            }
            else if (e.PropertyName == nameof(UploadRealTimeDataToServer))
            {
                OnPropertyChanged(nameof(UploadRealTimeDataToServerBinding));
            }
        }

        /// <summary>
        /// Runs after the base class's child update. It refreshes the two command descriptions from
        /// the completion flags of BaseAtomObject, then calls UpdateSampleRate and UpdateGain. All
        /// of this is skipped while BaseAtomObject is null.
        /// </summary>
        protected override void OnUpdateTimerChildren()
        {
            base.OnUpdateTimerChildren();

            if (BaseAtomObject == null)
            {
                return;
            }

            // The wording switches to "Re-download" once the files list command has completed; the
            // folder description below follows the same rule with DirectoriesListCommandCompleted.
            if (BaseAtomObject.FilesListCommandCompleted)
            {
                FilesListCommandDescription = "Re-download the File List from every Atom Displayed in Data Grid";
            }
            else
            {
                FilesListCommandDescription = "Download the File List from every Atom Displayed in Data Grid";

            }

            if (BaseAtomObject.DirectoriesListCommandCompleted)
            {
                DirectoriesListCommandDescription = "Re-download the Folder List from every Atom Displayed in Data Grid";
            }
            else
            {
                DirectoriesListCommandDescription = "Download the Folder List from every Atom Displayed in Data Grid";

            }

            UpdateSampleRate();
            UpdateGain();
        }

        /// <summary>
        /// Copies the interval and the shared real-time settings into one child;
        /// CreateChildViewModel calls it for every new AtomViewModel. A null argument is ignored.
        /// </summary>
        public void SetChildViewModelProperties(AtomViewModel atomViewModel)
        {
            if (atomViewModel != null)
            {
                atomViewModel.UpdateIntervalInMS = _updateChildrenIntervalInMS;
                atomViewModel.AmountOfDataToDisplayInSeconds = AmountOfDataToDisplayInSeconds;
                atomViewModel.HalfScaleValueInMilliVolt = HalfScaleValueInMilliVolt;
                atomViewModel.GraphHeight = GraphHeight;
                atomViewModel.SaveRealTimeData = SaveRealTimeData;
                atomViewModel.UploadRealTimeDataToServer = UploadRealTimeDataToServer;
            }
        }

        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            // This instance becomes the parent. The as-cast passes null when atomObject is not an
            // Atom.
            var viewModel = new AtomViewModel(atomObject as Atom, this);
            SetChildViewModelProperties(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Undoes every static subscription made by the constructor and by
        /// InitializePropertiesState, stops the timer, then disposes and clears the children.
        /// Without the unsubscriptions, the static events would keep calling into this instance.
        /// </summary>
        protected override void FreeManagedResources()
        {
            base.FreeManagedResources();

            AtomsGroup.AtomAdded -= OnAtomAdded;
            AtomsGroup.AtomRemoved -= OnAtomRemoved;

            DebuggableObservableObject.DebugEnableChanged -= OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged -= OnUserDiagnosticsEnableChanged;
            DebuggableObservableObject.DemoEnableChanged -= OnDemoEnableChanged;
            ObservableObject.StaticPropertyChanged -= OnHandlerPropertyChanged;

            KillTimer();
            CleanAtomsViewModelsCollection();
        }

        /// <summary>
        /// The command handlers from here on test BaseAtomObject against NetworkInterfacesGroup,
        /// NetworkInterface, AtomsGroup and Atom, in that order, and use the first match. Nothing
        /// is sent when none matches or BaseAtomObject is null. For cancel, groups and interfaces
        /// get ScheduleCommand(false, true) and a single atom gets ScheduleCommand(false).
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                networkInterfacesGroup.ScheduleCommand(false, true);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                networkInterface.ScheduleCommand(false, true);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                atomsGroup.ScheduleCommand(false, true);
            }
            else if (BaseAtomObject is Atom atom)
            {
                atom.ScheduleCommand(false);
            }
        }

        protected override async void ExecuteDirectoriesList(bool? forceDirectoriesList)
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                // forceDirectoriesList == true reads null as false, so only an explicit true
                // forces the request.
                await AtomsCommand.DirectoriesList(networkInterfacesGroup, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.DirectoriesList(networkInterface, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.DirectoriesList(atomsGroup, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.DirectoriesList(atom, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
            }
        }

        /// <summary>
        /// Same dispatch and null handling as ExecuteDirectoriesList, for the files list.
        /// </summary>
        protected override async void ExecuteFilesList(bool? forceFilesList)
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.FilesList(networkInterfacesGroup, BaseAtomObject.SelectionType.None, forceFilesList == true);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.FilesList(networkInterface, BaseAtomObject.SelectionType.None, forceFilesList == true);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.FilesList(atomsGroup, BaseAtomObject.SelectionType.None, forceFilesList == true);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.FilesList(atom, BaseAtomObject.SelectionType.None, forceFilesList == true);
            }
        }

        protected override async void ExecuteDownloadFiles()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                // Every overload gets the combined InvalidDirectories and InvalidFiles selection
                // flags.
                await AtomsCommand.DownloadFilesData(networkInterfacesGroup, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.DownloadFilesData(networkInterface, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.DownloadFilesData(atomsGroup, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.DownloadFilesData(atom, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }

        protected override async void ExecuteDeleteDirectories()
        {
            // Nothing is sent when CanDeleteWarning returns false; otherwise the same selection
            // flags as the download are passed.
            if (!CanDeleteWarning())
            {
                return;
            }
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.DeleteDirectories(networkInterfacesGroup, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.DeleteDirectories(networkInterface, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.DeleteDirectories(atomsGroup, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.DeleteDirectories(atom, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }

        /// <summary>
        /// Same dispatch with SelectionType.None.
        /// </summary>
        protected override async void ExecuteBeep()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.Beep(networkInterfacesGroup, BaseAtomObject.SelectionType.None);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.Beep(networkInterface, BaseAtomObject.SelectionType.None);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.Beep(atomsGroup, BaseAtomObject.SelectionType.None);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.Beep(atom, BaseAtomObject.SelectionType.None);
            }
        }

        /// <summary>
        /// Same dispatch as ExecuteBeep, sending PowerOff with SelectionType.None.
        /// </summary>
        protected override async void ExecutePowerOff()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.PowerOff(networkInterfacesGroup, BaseAtomObject.SelectionType.None);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.PowerOff(networkInterface, BaseAtomObject.SelectionType.None);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.PowerOff(atomsGroup, BaseAtomObject.SelectionType.None);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.PowerOff(atom, BaseAtomObject.SelectionType.None);
            }
        }

        /// <summary>
        /// Reset Wi-Fi, quick format and the two recording commands call overloads that take no
        /// selection argument.
        /// </summary>
        protected override async void ExecuteResetWifi()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.ResetAtomWifi(networkInterfacesGroup);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.ResetAtomWifi(networkInterface);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.ResetAtomWifi(atomsGroup);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.ResetAtomWifi(atom);
            }
        }

        protected override async void ExecuteQuickFormat()
        {
            // Guarded by CanDeleteWarning, like ExecuteDeleteDirectories.
            if (!CanDeleteWarning())
            {
                return;
            }
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.QuickFormat(networkInterfacesGroup);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.QuickFormat(networkInterface);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.QuickFormat(atomsGroup);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.QuickFormat(atom);
            }
        }

        /// <summary>
        /// Same four-way dispatch, with no selection argument.
        /// </summary>
        protected override async void ExecuteStopRecordingData()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.StopRecordingData(networkInterfacesGroup);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.StopRecordingData(networkInterface);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.StopRecordingData(atomsGroup);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.StopRecordingData(atom);
            }
        }

        /// <summary>
        /// Same four-way dispatch as ExecuteStopRecordingData.
        /// </summary>
        protected override async void ExecuteStartRecordingData()
        {
            if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
            {
                await AtomsCommand.StartRecordingData(networkInterfacesGroup);
            }
            else if (BaseAtomObject is NetworkInterface networkInterface)
            {
                await AtomsCommand.StartRecordingData(networkInterface);
            }
            else if (BaseAtomObject is AtomsGroup atomsGroup)
            {
                await AtomsCommand.StartRecordingData(atomsGroup);
            }
            else if (BaseAtomObject is Atom atom)
            {
                await AtomsCommand.StartRecordingData(atom);
            }
        }

        /// <summary>
        /// Sends a sample rate to BaseAtomObject. If the command succeeds, the rate is marked
        /// pending on every descendant atom; it is marked on three levels of child view models
        /// whatever the outcome. DisableUpdateSampleRate is held from just before the await until
        /// the end, so a second call during that time returns at once.
        /// </summary>
        protected override async void ExecuteSetSampleRateCommand(SampleRate sampleRate)
        {
            try
            {
                // Returning here leaves the flag set, because another call holds it.
                if (DisableUpdateSampleRate)
                {
                    return;
                }
                // A null rate returns before the flag is taken.
                if (sampleRate == null)
                {
                    return;
                }
                DisableUpdateSampleRate = true;
                // UNDEFINED is never sent, and the flag is released before returning.
                if (sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
                {
                    DisableUpdateSampleRate = false;
                    return;
                }
                // Stays false when BaseAtomObject matches none of the four types, so the atoms are
                // then not updated.
                bool result = false;
                if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
                {
                    result = await AtomsCommand.SetSampleRate(networkInterfacesGroup, sampleRate.SampleRatesChoice, BaseAtomObject.SelectionType.None);
                }
                else if (BaseAtomObject is NetworkInterface networkInterface)
                {
                    result = await AtomsCommand.SetSampleRate(networkInterface, sampleRate.SampleRatesChoice, BaseAtomObject.SelectionType.None);
                }
                else if (BaseAtomObject is AtomsGroup atomsGroup)
                {
                    result = await AtomsCommand.SetSampleRate(atomsGroup, sampleRate.SampleRatesChoice, BaseAtomObject.SelectionType.None);
                }
                else if (BaseAtomObject is Atom atom)
                {
                    result = await AtomsCommand.SetSampleRate(atom, sampleRate.SampleRatesChoice, BaseAtomObject.SelectionType.None);
                }
                try
                {
                    // On success, every descendant atom is marked pending with the new choice.
                    if (result)
                    {
                        var list1 = BaseAtomObject.GetAllDescendentAtoms().GetList();
                        foreach (var atom in list1)
                        {
                            if (atom != null)
                            {
                                atom.SampleRate.PendingUpdate = true;
                                atom.SampleRate.SampleRatesChoice = sampleRate.SampleRatesChoice;
                            }
                        }
                    }

                    // The view-model side runs whether or not the command succeeded. A null
                    // Children releases the flag and stops here.
                    var list2 = (Children != null) ? Children.GetList() : null;
                    if (list2 == null)
                    {
                        DisableUpdateSampleRate = false;
                        return;
                    }
                    foreach (var child in list2)
                    {
                        if (child != null)
                        {
                            // The direct cast expects every child to be an AtomViewModel; if one
                            // is not, the exception ends this inner block and is discarded.
                            AtomViewModel atomViewModel = (AtomViewModel)child;
                            atomViewModel.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                            atomViewModel.SampleRatesViewModel.PendingUpdate = true;
                            // Walks the AtomViewModel, its ChildrenViewModel items and their
                            // ChildrenViewModel items, so three levels get the selected rate and
                            // PendingUpdate.
                            foreach (var item in atomViewModel.ChildrenViewModel.GetList())
                            {
                                if (item != null)
                                {
                                    item.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                                    item.SampleRatesViewModel.PendingUpdate = true;

                                    foreach (var item2 in item.ChildrenViewModel.GetList())
                                    {
                                        if (item2 != null)
                                        {
                                            item2.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                                            item2.SampleRatesViewModel.PendingUpdate = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                // After a logged exception, execution continues to the flag release below.
                var message = $"Exception when setting sample rate in AllAtomsDescendantViewModel: {ex.Message}";
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            // Reached after success, a failed command, a discarded propagation exception or a
            // logged exception. The early returns above either release the flag themselves or
            // never took it.
            DisableUpdateSampleRate = false;
        }

        /// <summary>
        /// Same flow as ExecuteSetSampleRateCommand, applied to gain and guarded by
        /// DisableUpdateGain.
        /// </summary>
        protected override async void ExecuteSetGainCommand(Gain gain)
        {            
            try
            {
                // As with sample rate, a held flag makes the call return without releasing it.
                if (DisableUpdateGain)
                {
                    return;
                }
                if (gain == null)
                {
                    return;
                }
                DisableUpdateGain = true;
                // UNDEFINED gain is never sent, and the flag is released first.
                if (gain.GainsChoice == GainsChoice.UNDEFINED)
                {
                    DisableUpdateGain = false;
                    return;
                }
                bool result = false;
                if (BaseAtomObject is NetworkInterfacesGroup networkInterfacesGroup)
                {
                    result = await AtomsCommand.SetGain(networkInterfacesGroup, gain.GainsChoice, BaseAtomObject.SelectionType.None);
                }
                else if (BaseAtomObject is NetworkInterface networkInterface)
                {
                    result = await AtomsCommand.SetGain(networkInterface, gain.GainsChoice, BaseAtomObject.SelectionType.None);
                }
                else if (BaseAtomObject is AtomsGroup atomsGroup)
                {
                    result = await AtomsCommand.SetGain(atomsGroup, gain.GainsChoice, BaseAtomObject.SelectionType.None);
                }
                else if (BaseAtomObject is Atom atom)
                {
                    result = await AtomsCommand.SetGain(atom, gain.GainsChoice, BaseAtomObject.SelectionType.None);
                }
                try
                {
                    // On success, every descendant atom's gain is marked pending with the new
                    // choice.
                    if (result)
                    {
                        var list1 = BaseAtomObject.GetAllDescendentAtoms().GetList();
                        foreach (var atom in list1)
                        {
                            if (atom != null)
                            {
                                atom.Gain.PendingUpdate = true;
                                atom.Gain.GainsChoice = gain.GainsChoice;
                            }
                        }
                    }

                    // Applied to the view models whether or not the command succeeded.
                    var list2 = (Children != null) ? Children.GetList() : null;
                    if (list2 == null)
                    {
                        DisableUpdateGain = false;
                        return;
                    }
                    foreach (var child in list2)
                    {
                        if (child != null)
                        {
                            // A child that is not an AtomViewModel throws here, and the inner
                            // catch discards it.
                            AtomViewModel atomViewModel = (AtomViewModel)child;
                            atomViewModel.GainsViewModel.SelectedGain = gain;
                            atomViewModel.GainsViewModel.PendingUpdate = true;
                            foreach (var item in atomViewModel.ChildrenViewModel.GetList())
                            {
                                if (item != null)
                                {
                                    item.GainsViewModel.SelectedGain = gain;
                                    item.GainsViewModel.PendingUpdate = true;

                                    foreach (var item2 in item.ChildrenViewModel.GetList())
                                    {
                                        if (item2 != null)
                                        {
                                            item2.GainsViewModel.SelectedGain = gain;
                                            item2.GainsViewModel.PendingUpdate = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                var message = $"Exception when setting gain in AllAtomsDescendantViewModel: {ex.Message}";
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            // Released on every path that took the flag and did not return early.
            DisableUpdateGain = false;
        }
    }
}
