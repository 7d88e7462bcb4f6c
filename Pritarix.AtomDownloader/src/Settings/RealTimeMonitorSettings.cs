/*
 * Keeps the live-view preferences in the Plugin.Settings store, with one key per value and a fixed
 * default for each. Every getter reads the store and every setter writes it immediately, so
 * LoadSettings and SaveSettings have nothing to do.
 */
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Settings;
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Pritarix.AtomDownloader.Settings
{
    public class RealTimeMonitorSettings : IRealTimeMonitorSettings
    {
        private const string _amountOfDataToDisplayInSecondsKey = "AmountOfDataToDisplayInSecondsKey";
        /// <summary>
        /// The display window defaults to 5 seconds when the key has never been written.
        /// </summary>
        private static readonly int _amountOfDataToDisplayInSecondsDefault = 5;

        private const string _graphHeightKey = "GraphHeightKey";
        /// <summary>
        /// The graph height defaults to 80 when unset; the type is double, so the store's double
        /// overload is used.
        /// </summary>
        private static readonly double _graphHeightDefault = 80;

        private const string _halfScaleValueInMilliVoltKey = "HalfScaleValueInMilliVoltKey";
        /// <summary>
        /// The half-scale defaults to 0.5 mV. A half-scale of H maps the range from -H to +H onto
        /// the full trace height.
        /// </summary>
        private static readonly double _halfScaleValueInMilliVoltDefault = 0.5;

        private const string _saveRealTimeDataKey = "SaveRealTimeDataKey";
        private static readonly bool _saveRealTimeDataDefault = false;

        private const string _uploadRealTimeDataToServerKey = "UploadRealTimeDataToServerKey";
        private static readonly bool _uploadRealTimeDataToServerDefault = false;

        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// The argument is not read, and the constructor's LoadSettings call returns immediately.
        /// </summary>
        public RealTimeMonitorSettings(bool upgrateSettings)
        {
            LoadSettings();
        }
        public bool SaveRealTimeData
        {
            get => AppSettings.GetValueOrDefault(_saveRealTimeDataKey, _saveRealTimeDataDefault);
            set => AppSettings.AddOrUpdateValue(_saveRealTimeDataKey, value);
        }

        public bool UploadRealTimeDataToServer
        {
            get => AppSettings.GetValueOrDefault(_uploadRealTimeDataToServerKey, _uploadRealTimeDataToServerDefault);
            set => AppSettings.AddOrUpdateValue(_uploadRealTimeDataToServerKey, value);
        }

        public int AmountOfDataToDisplayInSeconds
        {
            // The setter stores any int, including zero or negative values, without a range check.
            get => AppSettings.GetValueOrDefault(_amountOfDataToDisplayInSecondsKey, _amountOfDataToDisplayInSecondsDefault);
            set => AppSettings.AddOrUpdateValue(_amountOfDataToDisplayInSecondsKey, value);
        }

        public double GraphHeight
        {
            get => AppSettings.GetValueOrDefault(_graphHeightKey, _graphHeightDefault);
            set => AppSettings.AddOrUpdateValue(_graphHeightKey, value);
        }

        public double HalfScaleValueInMilliVolt
        {
            get => AppSettings.GetValueOrDefault(_halfScaleValueInMilliVoltKey, _halfScaleValueInMilliVoltDefault);
            // Every read goes back to the store, so a new value takes effect for any caller on its
            // next read, without an event.
            set => AppSettings.AddOrUpdateValue(_halfScaleValueInMilliVoltKey, value);
        }
        public bool UpgradeSettings { get; set; }

        public void LoadSettings()
        {
            return;
        }

        public void SaveSettings()
        {
            return;
        }
    }
}
