/*
 * Declares one read-write visibility flag per column of an atom data grid, so each column can bind
 * its visibility to one property. The columns cover identity, battery, acquisition settings,
 * firmware versions, file and download totals, network speed, connection, command state and
 * discovery counters.
 */
using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller targeting only the app and not the the library or service.
    /// </summary>
    public interface IAtomsDataGridSettings : IBaseSettings {
        #region properties

        bool ShowSequenceNumberColumn { get; set; }
        /// <summary>
        /// ShowSerialNumberColumn, ShowBatteryChargeColumn and ShowConnectionColumn share their
        /// names with IAtomsCommonTimesSettings members, so a class implementing both interfaces
        /// with one public property serves both unless it uses explicit interface implementation.
        /// </summary>
        bool ShowSerialNumberColumn { get; set; }
        bool ShowIPColumn { get; set; }
        bool ShowMacAddressColumn { get; set; }
        bool ShowBatteryVoltageColumn { get; set; }
        bool ShowBatteryCurrentColumn { get; set; }
        bool ShowBatteryChargeColumn { get; set; }
        bool ShowSampleRateColumn { get; set; }
        bool ShowPreampGainColumn { get; set; }
        bool ShowMCFirmwareVersionColumn { get; set; }
        bool ShowTCFirmwareVersionColumn { get; set; }
        bool ShowSGFirmwareVersionColumn { get; set; }
        bool ShowTotalDirectoriesColumn { get; set; }
        bool ShowTotalFilesColumn { get; set; }
        bool ShowTotalFilesDownloadedColumn { get; set; }
        bool ShowTotalFilesDownloadedErrorsColumn { get; set; }
        bool ShowTotalFilesSizeColumn { get; set; }
        bool ShowTotalDownloadedSizeColumn { get; set; }
        bool ShowAverageNetworkSpeedColumn { get; set; }
        bool ShowRealTimeNetworkSpeedColumn { get; set; }
        bool ShowConnectionColumn { get; set; }
        bool ShowCommandInProgressColumn { get; set; }
        bool ShowCommandScheduledColumn { get; set; }
        bool ShowCommandStatusDescriptionColumn { get; set; }
        bool ShowDiscoveryCommandCountColumn { get; set; }
        bool ShowDiscoveryResponsePacketCountColumn { get; set; }
        bool ShowDiscoveryCommandBroadcastCountColumn { get; set; }
        bool ShowDiscoveryUnicastCommandCountColumn { get; set; }
        bool ShowResetAtomsWiFiCommandColumn { get; set; }

        #endregion properties
    }
}
