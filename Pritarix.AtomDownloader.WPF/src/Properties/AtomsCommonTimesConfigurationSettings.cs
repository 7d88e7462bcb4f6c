/*
 * User settings of the common-times view (ApplicationSettingsBase, user.config); defaults as in 004's
 * AtomsCommonTimesViewModel.
 */
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.Properties {
    internal sealed partial class AtomsCommonTimesConfigurationSettings : global::System.Configuration.ApplicationSettingsBase {

        private static AtomsCommonTimesConfigurationSettings defaultInstance = ((AtomsCommonTimesConfigurationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AtomsCommonTimesConfigurationSettings())));

        public static AtomsCommonTimesConfigurationSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RescaleAutomaticalyWhenDirOrFileTimeChanged {
            get {
                return ((bool)(this["RescaleAutomaticalyWhenDirOrFileTimeChanged"]));
            }
            set {
                this["RescaleAutomaticalyWhenDirOrFileTimeChanged"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowFilesOrDirectoriesBorder {
            get {
                return ((bool)(this["ShowFilesOrDirectoriesBorder"]));
            }
            set {
                this["ShowFilesOrDirectoriesBorder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowFilesOrDirectoriesName {
            get {
                return ((bool)(this["ShowFilesOrDirectoriesName"]));
            }
            set {
                this["ShowFilesOrDirectoriesName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Directory")]
        public ObjectType ComputeTimeWindowsObjectType {
            get {
                return ((ObjectType)(this["ComputeTimeWindowsObjectType"]));
            }
            set {
                this["ComputeTimeWindowsObjectType"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DisplayedRange")]
        public OperationRange FileListMode {
            get {
                return ((OperationRange)(this["FileListMode"]));
            }
            set {
                this["FileListMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DisplayedRange")]
        public OperationRange ComputeTimeWindowMode {
            get {
                return ((OperationRange)(this["ComputeTimeWindowMode"]));
            }
            set {
                this["ComputeTimeWindowMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowHeaderColumn {
            get {
                return ((bool)(this["ShowHeaderColumn"]));
            }
            set {
                this["ShowHeaderColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSerialNumberColumn {
            get {
                return ((bool)(this["ShowSerialNumberColumn"]));
            }
            set {
                this["ShowSerialNumberColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowCommandButtonsColumn {
            get {
                return ((bool)(this["ShowCommandButtonsColumn"]));
            }
            set {
                this["ShowCommandButtonsColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowPercentageCompletedColumn {
            get {
                return ((bool)(this["ShowPercentageCompletedColumn"]));
            }
            set {
                this["ShowPercentageCompletedColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTimeRemainingColumn {
            get {
                return ((bool)(this["ShowTimeRemainingColumn"]));
            }
            set {
                this["ShowTimeRemainingColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowConnectionColumn {
            get {
                return ((bool)(this["ShowConnectionColumn"]));
            }
            set {
                this["ShowConnectionColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowBatteryChargeColumn {
            get {
                return ((bool)(this["ShowBatteryChargeColumn"]));
            }
            set {
                this["ShowBatteryChargeColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowIgnoreColumn {
            get {
                return ((bool)(this["ShowIgnoreColumn"]));
            }
            set {
                this["ShowIgnoreColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowMainNetworkConnectionStatus {
            get {
                return ((bool)(this["ShowMainNetworkConnectionStatus"]));
            }
            set {
                this["ShowMainNetworkConnectionStatus"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowComputeTimeWindowButton {
            get {
                return ((bool)(this["ShowComputeTimeWindowButton"]));
            }
            set {
                this["ShowComputeTimeWindowButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowImportPeriodsButton {
            get {
                return ((bool)(this["ShowImportPeriodsButton"]));
            }
            set {
                this["ShowImportPeriodsButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSettingsButton {
            get {
                return ((bool)(this["ShowSettingsButton"]));
            }
            set {
                this["ShowSettingsButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowHelpButton {
            get {
                return ((bool)(this["ShowHelpButton"]));
            }
            set {
                this["ShowHelpButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowDownloadButton {
            get {
                return ((bool)(this["ShowDownloadButton"]));
            }
            set {
                this["ShowDownloadButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSelectDataFolderButton {
            get {
                return ((bool)(this["ShowSelectDataFolderButton"]));
            }
            set {
                this["ShowSelectDataFolderButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSelectPeriodButton {
            get {
                return ((bool)(this["ShowSelectPeriodButton"]));
            }
            set {
                this["ShowSelectPeriodButton"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowAdvancedContextMenu {
            get {
                return ((bool)(this["ShowAdvancedContextMenu"]));
            }
            set {
                this["ShowAdvancedContextMenu"] = value;
            }
        }
    }
}
