/*
 * User settings of the atoms data grid columns (ApplicationSettingsBase, user.config); defaults as in
 * 004's AllAtomsDescendantViewModel.
 */

namespace Pritarix.AtomDownloader.WPF.Properties {
    internal sealed partial class AtomsDataGridConfigurationSettings : global::System.Configuration.ApplicationSettingsBase {

        private static AtomsDataGridConfigurationSettings defaultInstance = ((AtomsDataGridConfigurationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AtomsDataGridConfigurationSettings())));

        public static AtomsDataGridConfigurationSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSequenceNumberColumn {
            get {
                return ((bool)(this["ShowSequenceNumberColumn"]));
            }
            set {
                this["ShowSequenceNumberColumn"] = value;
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
        public bool ShowIPColumn {
            get {
                return ((bool)(this["ShowIPColumn"]));
            }
            set {
                this["ShowIPColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowMacAddressColumn {
            get {
                return ((bool)(this["ShowMacAddressColumn"]));
            }
            set {
                this["ShowMacAddressColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowBatteryVoltageColumn {
            get {
                return ((bool)(this["ShowBatteryVoltageColumn"]));
            }
            set {
                this["ShowBatteryVoltageColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowBatteryCurrentColumn {
            get {
                return ((bool)(this["ShowBatteryCurrentColumn"]));
            }
            set {
                this["ShowBatteryCurrentColumn"] = value;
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
        public bool ShowSampleRateColumn {
            get {
                return ((bool)(this["ShowSampleRateColumn"]));
            }
            set {
                this["ShowSampleRateColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowPreampGainColumn {
            get {
                return ((bool)(this["ShowPreampGainColumn"]));
            }
            set {
                this["ShowPreampGainColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowMCFirmwareVersionColumn {
            get {
                return ((bool)(this["ShowMCFirmwareVersionColumn"]));
            }
            set {
                this["ShowMCFirmwareVersionColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTCFirmwareVersionColumn {
            get {
                return ((bool)(this["ShowTCFirmwareVersionColumn"]));
            }
            set {
                this["ShowTCFirmwareVersionColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSGFirmwareVersionColumn {
            get {
                return ((bool)(this["ShowSGFirmwareVersionColumn"]));
            }
            set {
                this["ShowSGFirmwareVersionColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTotalDirectoriesColumn {
            get {
                return ((bool)(this["ShowTotalDirectoriesColumn"]));
            }
            set {
                this["ShowTotalDirectoriesColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTotalFilesColumn {
            get {
                return ((bool)(this["ShowTotalFilesColumn"]));
            }
            set {
                this["ShowTotalFilesColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTotalFilesDownloadedColumn {
            get {
                return ((bool)(this["ShowTotalFilesDownloadedColumn"]));
            }
            set {
                this["ShowTotalFilesDownloadedColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTotalFilesDownloadedErrorsColumn {
            get {
                return ((bool)(this["ShowTotalFilesDownloadedErrorsColumn"]));
            }
            set {
                this["ShowTotalFilesDownloadedErrorsColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTotalFilesSizeColumn {
            get {
                return ((bool)(this["ShowTotalFilesSizeColumn"]));
            }
            set {
                this["ShowTotalFilesSizeColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTotalDownloadedSizeColumn {
            get {
                return ((bool)(this["ShowTotalDownloadedSizeColumn"]));
            }
            set {
                this["ShowTotalDownloadedSizeColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowAverageNetworkSpeedColumn {
            get {
                return ((bool)(this["ShowAverageNetworkSpeedColumn"]));
            }
            set {
                this["ShowAverageNetworkSpeedColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowRealTimeNetworkSpeedColumn {
            get {
                return ((bool)(this["ShowRealTimeNetworkSpeedColumn"]));
            }
            set {
                this["ShowRealTimeNetworkSpeedColumn"] = value;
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
        public bool ShowCommandInProgressColumn {
            get {
                return ((bool)(this["ShowCommandInProgressColumn"]));
            }
            set {
                this["ShowCommandInProgressColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowCommandScheduledColumn {
            get {
                return ((bool)(this["ShowCommandScheduledColumn"]));
            }
            set {
                this["ShowCommandScheduledColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowCommandStatusDescriptionColumn {
            get {
                return ((bool)(this["ShowCommandStatusDescriptionColumn"]));
            }
            set {
                this["ShowCommandStatusDescriptionColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowDiscoveryCommandCountColumn {
            get {
                return ((bool)(this["ShowDiscoveryCommandCountColumn"]));
            }
            set {
                this["ShowDiscoveryCommandCountColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowDiscoveryResponsePacketCountColumn {
            get {
                return ((bool)(this["ShowDiscoveryResponsePacketCountColumn"]));
            }
            set {
                this["ShowDiscoveryResponsePacketCountColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowDiscoveryCommandBroadcastCountColumn {
            get {
                return ((bool)(this["ShowDiscoveryCommandBroadcastCountColumn"]));
            }
            set {
                this["ShowDiscoveryCommandBroadcastCountColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowDiscoveryUnicastCommandCountColumn {
            get {
                return ((bool)(this["ShowDiscoveryUnicastCommandCountColumn"]));
            }
            set {
                this["ShowDiscoveryUnicastCommandCountColumn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowResetAtomsWiFiCommandColumn {
            get {
                return ((bool)(this["ShowResetAtomsWiFiCommandColumn"]));
            }
            set {
                this["ShowResetAtomsWiFiCommandColumn"] = value;
            }
        }
    }
}
