/*
 * Exposes one boolean per data-grid column as properties over the
 * AtomsDataGridConfigurationSettings Default instance. Each getter reads the same-named entry on
 * that instance. Each setter writes the entry and then calls the inherited SaveSettings directly,
 * with no flag or condition in between, so every assignment triggers a save. The class holds no
 * state of its own: the Default instance passed to the base constructor is the one every property
 * reads and writes.
 */
using Pritarix.DotNetFX.Settings;
using Pritarix.Standard.Atoms.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    /// <summary>
    /// Declared internal, so code outside this assembly can only reach an instance through
    /// IAtomsDataGridSettings or BaseSettings.
    /// </summary>
    internal class AtomsDataGridSettings : BaseSettings, IAtomsDataGridSettings
    {

        /// <summary>
        /// Passes the Default instance and the unchanged upgrateSettings flag to BaseSettings.
        /// Nothing else is set up here, because every property reads its value when it is called.
        /// </summary>
        public AtomsDataGridSettings(bool upgrateSettings) : base(Properties.AtomsDataGridConfigurationSettings.Default, upgrateSettings)
        {
        }

        /// <summary>
        /// Unlike AtomsCommonTimesSettings, this class has no simple-mode gate: SaveSettings here
        /// is the inherited method. Setting ShowSequenceNumberColumn = false writes false into the
        /// Default instance and then calls the base save straight away.
        /// </summary>
        public bool ShowSequenceNumberColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowSequenceNumberColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowSequenceNumberColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Has the same name as ShowSerialNumberColumn in AtomsCommonTimesSettings but reads a
        /// different settings object, so changing one leaves the other as it was.
        /// </summary>
        public bool ShowSerialNumberColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowSerialNumberColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowSerialNumberColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Each column flag is saved separately. Hiding the IP and MAC address columns one after
        /// the other makes one SaveSettings call per assignment, two in that case.
        /// </summary>
        public bool ShowIPColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowIPColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowIPColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Assigning the value the entry already holds still writes it and still calls
        /// SaveSettings; no comparison with the old value is made.
        /// </summary>
        public bool ShowMacAddressColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowMacAddressColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowMacAddressColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The battery voltage, current and charge flags are three separate entries, so each column
        /// can be shown or hidden on its own.
        /// </summary>
        public bool ShowBatteryVoltageColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowBatteryVoltageColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowBatteryVoltageColumn = value;
                SaveSettings();
            }
        }

        public bool ShowBatteryCurrentColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowBatteryCurrentColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowBatteryCurrentColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Independent of ShowBatteryChargeColumn in AtomsCommonTimesSettings, which is backed by a
        /// different settings object.
        /// </summary>
        public bool ShowBatteryChargeColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowBatteryChargeColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowBatteryChargeColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The getter returns whatever the Default instance holds at the moment of the call,
        /// including changes other code made directly on that instance.
        /// </summary>
        public bool ShowSampleRateColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowSampleRateColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowSampleRateColumn = value;
                SaveSettings();
            }
        }

        public bool ShowPreampGainColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowPreampGainColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowPreampGainColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The three firmware-version flags are separate entries that follow the same
        /// read-then-save pattern, so toggling one leaves the other two unchanged.
        /// </summary>
        public bool ShowMCFirmwareVersionColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowMCFirmwareVersionColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowMCFirmwareVersionColumn = value;
                SaveSettings();
            }
        }

        public bool ShowTCFirmwareVersionColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTCFirmwareVersionColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTCFirmwareVersionColumn = value;
                SaveSettings();
            }
        }

        public bool ShowSGFirmwareVersionColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowSGFirmwareVersionColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowSGFirmwareVersionColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The directory, file, download-error and size total flags from here down to
        /// ShowTotalDownloadedSizeColumn each map to their own entry of the same name.
        /// </summary>
        public bool ShowTotalDirectoriesColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalDirectoriesColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalDirectoriesColumn = value;
                SaveSettings();
            }
        }

        public bool ShowTotalFilesColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The value is written before the save is called, so if SaveSettings throws, the new value
        /// is still held in memory.
        /// </summary>
        public bool ShowTotalFilesDownloadedColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesDownloadedColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesDownloadedColumn = value;
                SaveSettings();
            }
        }

        public bool ShowTotalFilesDownloadedErrorsColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesDownloadedErrorsColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesDownloadedErrorsColumn = value;
                SaveSettings();
            }
        }

        public bool ShowTotalFilesSizeColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesSizeColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalFilesSizeColumn = value;
                SaveSettings();
            }
        }

        public bool ShowTotalDownloadedSizeColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalDownloadedSizeColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowTotalDownloadedSizeColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The average and real-time network speed columns are controlled by two separate flags, so
        /// either, both or neither can be visible.
        /// </summary>
        public bool ShowAverageNetworkSpeedColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowAverageNetworkSpeedColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowAverageNetworkSpeedColumn = value;
                SaveSettings();
            }
        }

        public bool ShowRealTimeNetworkSpeedColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowRealTimeNetworkSpeedColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowRealTimeNetworkSpeedColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Shares its name with ShowConnectionColumn in AtomsCommonTimesSettings but is backed by
        /// the data-grid settings object, so the two values can differ.
        /// </summary>
        public bool ShowConnectionColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowConnectionColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowConnectionColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The command in-progress, scheduled and status-description flags are independent entries;
        /// showing one does not show the others.
        /// </summary>
        public bool ShowCommandInProgressColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowCommandInProgressColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowCommandInProgressColumn = value;
                SaveSettings();
            }
        }

        public bool ShowCommandScheduledColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowCommandScheduledColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowCommandScheduledColumn = value;
                SaveSettings();
            }
        }

        public bool ShowCommandStatusDescriptionColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowCommandStatusDescriptionColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowCommandStatusDescriptionColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// The four discovery counter flags each save on their own, so changing all four makes four
        /// SaveSettings calls.
        /// </summary>
        public bool ShowDiscoveryCommandCountColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryCommandCountColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryCommandCountColumn = value;
                SaveSettings();
            }
        }

        public bool ShowDiscoveryResponsePacketCountColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryResponsePacketCountColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryResponsePacketCountColumn = value;
                SaveSettings();
            }
        }

        public bool ShowDiscoveryCommandBroadcastCountColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryCommandBroadcastCountColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryCommandBroadcastCountColumn = value;
                SaveSettings();
            }
        }

        public bool ShowDiscoveryUnicastCommandCountColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryUnicastCommandCountColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowDiscoveryUnicastCommandCountColumn = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Last property. Renaming it, or any other property here, also means renaming the matching
        /// settings entry and interface member, because the accessors refer to both by the same
        /// name.
        /// </summary>
        public bool ShowResetAtomsWiFiCommandColumn
        {
            get
            {
                return Properties.AtomsDataGridConfigurationSettings.Default.ShowResetAtomsWiFiCommandColumn;
            }
            set
            {
                Properties.AtomsDataGridConfigurationSettings.Default.ShowResetAtomsWiFiCommandColumn = value;
                SaveSettings();
            }
        }
    }
}
