/*
 * Exposes a set of display and mode options as typed properties over the
 * AtomsCommonTimesConfigurationSettings Default instance. Each property reads and writes that
 * instance directly on every access and keeps no copy in a field. Each setter stores the value and
 * then calls the class's own SaveSettings, which passes the call to the base save only while
 * _advancedModeEnable is true. SetDefaultSimpleMode clears that flag first and then assigns a
 * fixed layout. From that call on, property writes change the in-memory values but no longer reach
 * base.SaveSettings, and nothing in the class sets the flag back to true.
 */
using Pritarix.DotNetFX.Settings;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    /// <summary>
    /// The Default instance handed to the base constructor is the same one every property uses, so
    /// base operations and these properties act on one shared settings object.
    /// </summary>
    public class AtomsCommonTimesSettings : BaseSettings, IAtomsCommonTimesSettings
    {
        /// <summary>
        /// Starts true, so a new instance attempts a save on every property write; only
        /// SetDefaultSimpleMode changes it, and only to false.
        /// </summary>
        bool _advancedModeEnable = true;

        /// <summary>
        /// Passes upgrateSettings to the base constructor unchanged along with the Default
        /// instance; this class never reads the flag itself.
        /// </summary>
        public AtomsCommonTimesSettings(bool upgrateSettings) : base(Properties.AtomsCommonTimesConfigurationSettings.Default, upgrateSettings)
        {
        }

        /// <summary>
        /// Assigns a fixed simple layout: most columns visible, the header, command-buttons and
        /// ignore columns hidden, both range modes at full range, File as the object type, and
        /// configuration buttons and the advanced context menu hidden. Every step is a plain
        /// assignment, so calling it twice gives the same result as calling it once.
        /// </summary>
        public void SetDefaultSimpleMode()
        {
            // The flag must be cleared before the assignments below. Each of them goes through a
            // setter that calls SaveSettings, and with the flag still true every simple-mode value
            // would be sent through base.SaveSettings.
            _advancedModeEnable = false;

            // These go through the public setters like everything that follows: each writes into
            // the Default instance and then calls the gated SaveSettings, which now returns
            // without saving.
            ShowFilesOrDirectoriesBorder = true;
            ShowFilesOrDirectoriesName = true;
            RescaleAutomaticalyWhenDirOrFileTimeChanged = true;

            ComputeTimeWindowsObjectType = ObjectType.File;

            // Both range settings are forced to OperationRange.FullRange, replacing any other
            // range held in the Default instance until a setter changes it again.
            FileListMode = OperationRange.FullRange;
            ComputeTimeWindowMode = OperationRange.FullRange;

            // Of this group, only the header, command-buttons and ignore columns are turned off.
            // ShowMainNetworkConnectionStatus is set with the columns here, although its name does
            // not end in Column.
            ShowHeaderColumn = false;
            ShowSerialNumberColumn = true;
            ShowCommandButtonsColumn = false;
            ShowPercentageCompletedColumn = true;
            ShowTimeRemainingColumn = true;
            ShowConnectionColumn = true;
            ShowBatteryChargeColumn = true;
            ShowMainNetworkConnectionStatus = true;
            ShowIgnoreColumn = false;

            // The compute-time-window, import-periods, settings and help buttons are hidden, while
            // the download, data-folder and period-selection buttons stay visible.
            ShowComputeTimeWindowButton = false;
            ShowImportPeriodsButton = false;
            ShowSettingsButton = false;
            ShowHelpButton = false;
            ShowDownloadButton = true;
            ShowSelectDataFolderButton = true;
            ShowSelectPeriodButton = true;

            ShowAdvancedContextMenu = false;
        }

        /// <summary>
        /// Hides the inherited SaveSettings with new instead of overriding it, and has private
        /// access by default, so only this class's own setters reach it. A call made through a
        /// BaseSettings reference, or from inside BaseSettings, binds to the base method and
        /// bypasses this flag check.
        /// </summary>
        new void SaveSettings()
        {
            // Example: after SetDefaultSimpleMode, setting ShowHelpButton = true puts true into
            // the Default instance. This check then sees false and skips base.SaveSettings, so the
            // change exists only in memory unless other code saves the settings.
            if (_advancedModeEnable)
                base.SaveSettings();
        }

        /// <summary>
        /// Each property below follows the same pattern: the getter returns the same-named entry of
        /// the Default instance, and the setter assigns it and then calls SaveSettings. Nothing is
        /// cached, so a value changed directly on the Default instance shows through the getter at
        /// once, and assigning a value the property already holds still triggers a save attempt.
        /// </summary>
        public bool ShowFilesOrDirectoriesBorder
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowFilesOrDirectoriesBorder;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowFilesOrDirectoriesBorder = value;
                SaveSettings();
            }
        }

        public bool ShowFilesOrDirectoriesName
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowFilesOrDirectoriesName;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowFilesOrDirectoriesName = value;
                SaveSettings();
            }
        }

        public bool RescaleAutomaticalyWhenDirOrFileTimeChanged
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.RescaleAutomaticalyWhenDirOrFileTimeChanged;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.RescaleAutomaticalyWhenDirOrFileTimeChanged = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The property types must match the types of the matching settings entries, here
        /// ObjectType and OperationRange, or the direct assignments will not compile.
        /// </summary>
        public ObjectType ComputeTimeWindowsObjectType
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ComputeTimeWindowsObjectType;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ComputeTimeWindowsObjectType = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The assignment comes before SaveSettings, so if the save throws, the new value is still
        /// held in the Default instance.
        /// </summary>
        public OperationRange FileListMode
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.FileListMode;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.FileListMode = value;
                SaveSettings();
            }
        }

        public OperationRange ComputeTimeWindowMode
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ComputeTimeWindowMode;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ComputeTimeWindowMode = value;
                SaveSettings();
            }
        }

        public bool ShowHeaderColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowHeaderColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowHeaderColumn = value;
                SaveSettings();
            }
        }

        public bool ShowSerialNumberColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSerialNumberColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSerialNumberColumn = value;
                SaveSettings();
            }
        }

        public bool ShowCommandButtonsColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowCommandButtonsColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowCommandButtonsColumn = value;
                SaveSettings();
            }
        }

        public bool ShowPercentageCompletedColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowPercentageCompletedColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowPercentageCompletedColumn = value;
                SaveSettings();
            }
        }

        public bool ShowTimeRemainingColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowTimeRemainingColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowTimeRemainingColumn = value;
                SaveSettings();
            }
        }

        public bool ShowConnectionColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowConnectionColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowConnectionColumn = value;
                SaveSettings();
            }
        }

        public bool ShowBatteryChargeColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowBatteryChargeColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowBatteryChargeColumn = value;
                SaveSettings();
            }
        }

        public bool ShowMainNetworkConnectionStatus
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowMainNetworkConnectionStatus;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowMainNetworkConnectionStatus = value;
                SaveSettings();
            }
        }

        public bool ShowIgnoreColumn
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowIgnoreColumn;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowIgnoreColumn = value;
                SaveSettings();
            }
        }

        public bool ShowComputeTimeWindowButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowComputeTimeWindowButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowComputeTimeWindowButton = value;
                SaveSettings();
            }
        }

        public bool ShowImportPeriodsButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowImportPeriodsButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowImportPeriodsButton = value;
                SaveSettings();
            }
        }

        public bool ShowSettingsButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSettingsButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSettingsButton = value;
                SaveSettings();
            }
        }

        public bool ShowHelpButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowHelpButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowHelpButton = value;
                SaveSettings();
            }
        }

        public bool ShowDownloadButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowDownloadButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowDownloadButton = value;
                SaveSettings();
            }
        }

        public bool ShowSelectDataFolderButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSelectDataFolderButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSelectDataFolderButton = value;
                SaveSettings();
            }
        }

        public bool ShowSelectPeriodButton
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSelectPeriodButton;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowSelectPeriodButton = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Last of the values set by SetDefaultSimpleMode; like the others, writing it while the
        /// flag is false changes only the in-memory value.
        /// </summary>
        public bool ShowAdvancedContextMenu
        {
            get
            {
                return Properties.AtomsCommonTimesConfigurationSettings.Default.ShowAdvancedContextMenu;
            }
            set
            {
                Properties.AtomsCommonTimesConfigurationSettings.Default.ShowAdvancedContextMenu = value;
                SaveSettings();
            }
        }
    }
}
