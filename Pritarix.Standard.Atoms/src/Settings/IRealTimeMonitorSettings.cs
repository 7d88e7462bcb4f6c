/*
 * Declares real-time monitor options: seconds of data displayed, graph height, half-scale value in
 * millivolts, and whether data is saved or uploaded.
 */
using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    public interface IRealTimeMonitorSettings : IBaseSettings {
        #region properties

        int AmountOfDataToDisplayInSeconds { get; set; }
        double GraphHeight { get; set; }
        double HalfScaleValueInMilliVolt { get; set; }
        bool SaveRealTimeData { get; set; }
        bool UploadRealTimeDataToServer { get; set; }

        #endregion properties
    }
}
