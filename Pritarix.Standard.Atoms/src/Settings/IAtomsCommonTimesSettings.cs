/*
 * Declares user-interface switches for a time view: border and name display for files or
 * directories, automatic rescaling when their times change, the object type and ranges that drive
 * time-window computation and the file list, and visibility flags for columns, buttons and the
 * advanced context menu. SetDefaultSimpleMode is left to implementations.
 */
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller targeting only the app and not the the library or service.
    /// </summary>
    public interface IAtomsCommonTimesSettings : IBaseSettings {
        #region properties

        bool ShowFilesOrDirectoriesBorder { get; set; }
        bool ShowFilesOrDirectoriesName { get; set; }
        bool RescaleAutomaticalyWhenDirOrFileTimeChanged { get; set; }
        /// <summary>
        /// ObjectType picks files or directories; the two OperationRange members pick the full,
        /// displayed or markers range.
        /// </summary>
        ObjectType ComputeTimeWindowsObjectType { get; set; }
        OperationRange FileListMode { get; set; }
        OperationRange ComputeTimeWindowMode { get; set; }

        bool ShowHeaderColumn { get; set; }
        bool ShowSerialNumberColumn { get; set; }
        bool ShowCommandButtonsColumn { get; set; }
        bool ShowPercentageCompletedColumn { get; set; }
        bool ShowTimeRemainingColumn { get; set; }
        bool ShowConnectionColumn { get; set; }
        bool ShowBatteryChargeColumn { get; set; }
        bool ShowIgnoreColumn { get; set; }
        bool ShowMainNetworkConnectionStatus { get; set; }
        bool ShowComputeTimeWindowButton { get; set; }
        bool ShowImportPeriodsButton { get; set; }
        bool ShowSettingsButton { get; set; }
        bool ShowHelpButton { get; set; }
        bool ShowDownloadButton { get; set; }
        bool ShowSelectDataFolderButton { get; set; }
        bool ShowSelectPeriodButton { get; set; }
        bool ShowAdvancedContextMenu { get; set; }

        #endregion properties
        void SetDefaultSimpleMode();
    }
}
