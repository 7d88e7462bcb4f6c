/*
 * Wraps one StationInfo record so a view can bind to its fields. Each property reads straight from
 * the wrapped record and writes back whatever SetProperty returns for the old and new value.
 * Replacing the record through Info points every other property at the new instance. The reset and
 * step methods change line and station numbers by assigning through those same properties.
 */
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Mag.Models.Survey;
using Pritarix.Standard.MVVM;
using System;

namespace Pritarix.XF.ViewModels
{
    public class StationInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor so the forwarding properties have a record to read from
        /// before Info is ever assigned.
        /// </summary>
        StationInfo stationInfo;

        public StationInfoViewModel()
        {
            stationInfo = new StationInfo();
        }

        /// <summary>
        /// Only line, station, tablet time and marker type are reset; GPS position, grid offsets
        /// and external sensor time keep their values.
        /// </summary>
        public void ResetPosition()
        { 
            Line            = 0;
            Station         = 0;
            TabletUtcTime   = DateTime.UtcNow;
            StationType     = MarkerType.INTERMEDIATE;
        }

        public void ResetStationNumber() =>
            Station  = 0;

        /// <summary>
        /// Station is cleared along with the line, so numbering on the next line starts again from
        /// zero.
        /// </summary>
        public void ResetLineNumber()
        {
            Line    = 0;
            Station = 0;
        }

        public void IncrementLineNumber() =>
            Line++;

        public void DecrementLineNumber() =>
            Line--;

        /// <summary>
        /// Goes through the Station setter, so a step from 4 to 5 passes through SetProperty rather
        /// than editing the record directly.
        /// </summary>
        public void IncrementStationNumber() =>
            Station++;

        public void DecrementStationNumber() =>
            Station--;    

        public StationInfo Info
        {
            // Uses the ref overload, which swaps the whole record rather than setting one of its
            // fields.
            set =>
                SetProperty(ref stationInfo, value);

            get =>
                stationInfo;
        }

        public int Line
        {
            set =>
                stationInfo.Line = SetProperty(stationInfo.Line, value);

            get =>
                stationInfo.Line;
        }

        public int Station
        {
            set =>
                stationInfo.Station =  SetProperty(stationInfo.Station, value);

            get =>
                stationInfo.Station;
        }
        
        public DateTime? TabletUtcTime
        {
            set =>
                stationInfo.TabletUtcTime = SetProperty(stationInfo.TabletUtcTime, value);

            get =>
                stationInfo.TabletUtcTime;
        }


        public DateTime? ExternalSensorTime
        {
            set =>
                stationInfo.ExternalSensorUtcTime = SetProperty(stationInfo.ExternalSensorUtcTime, value);

            get =>
                stationInfo.ExternalSensorUtcTime;
        }


        public TimedPosition TimedGPSPosition
        {
            set =>
                stationInfo.TimedGPSPosition = SetProperty(stationInfo.TimedGPSPosition, value);

            get=>
                stationInfo.TimedGPSPosition;
        }
        
        public double? GridOffsetXInMeter
        {
            set =>    stationInfo.GridOffsetXInMeter = SetProperty(stationInfo.GridOffsetXInMeter, value);

            get =>  stationInfo.GridOffsetXInMeter;
        }
        public double? GridOffsetYInMeter
        {
            set =>     stationInfo.GridOffsetYInMeter = SetProperty(stationInfo.GridOffsetYInMeter, value);
            get =>     stationInfo.GridOffsetYInMeter;
        }  

        public MarkerType StationType
        {
            set =>  stationInfo.StationType =   SetProperty(stationInfo.StationType, value);
            get =>   stationInfo.StationType;

        }

    }
}
