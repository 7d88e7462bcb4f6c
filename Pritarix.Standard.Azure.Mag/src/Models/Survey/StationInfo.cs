/*
 * One surveyed station as stored in the cloud database: its line and station numbers, optional
 * grid offsets in metres, tablet and sensor UTC times, a GPS fix, and the ids that link it to its
 * survey and its acquisition settings. The GPS fix is kept as one TimedPosition object that JSON
 * skips. Three flat properties read and write its time, latitude and longitude instead, so the
 * stored document holds plain fields. The marker type is likewise stored as an int.
 */
using System;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Models;
using Newtonsoft.Json;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class StationInfo : AzureObservableObject
    {
        [JsonProperty(PropertyName = "GridOffsetXInMeter")]
        public double? GridOffsetXInMeter { get; set; }

        [JsonProperty(PropertyName = "GridOffsetYInMeter")]
        public double? GridOffsetYInMeter { get; set; }

        [JsonProperty(PropertyName = "Line")]
        public int Line { get; set; }

        [JsonProperty(PropertyName = "Station")]
        public int Station { get; set; }

        [JsonProperty(PropertyName = "TabletUtcTime")]
        public DateTime? TabletUtcTime { get; set; }

        [JsonProperty(PropertyName = "ExternalSensorUtcTime")]
        public DateTime? ExternalSensorUtcTime { get; set; }


        /// <summary>
        /// The GPSPosition properties below are the JSON form of this object. It may be null, and
        /// the first of those accessors to run creates an empty TimedPosition.
        /// </summary>
        [JsonIgnore]
        public TimedPosition TimedGPSPosition { get; set; }

        [JsonProperty(PropertyName = "GPSPositionUtcTime")]
        public DateTime GPSPositionUtcTime
        {
            get
            {
                // Reading a flat GPS field creates the position when it is missing, so serializing
                // a station with no fix writes the values of a new TimedPosition and leaves this
                // property non-null afterwards.
                if (TimedGPSPosition == null)
                {
                    TimedGPSPosition = new TimedPosition();

                }
                return TimedGPSPosition.UtcTime;

            }
            set
            {
                if (TimedGPSPosition == null)
                {
                    // During deserialization any of the three setters may run first, so each one
                    // creates the position before it assigns its own part.
                    TimedGPSPosition = new TimedPosition();

                }
                TimedGPSPosition.UtcTime = value;
            }
        }


        [JsonProperty(PropertyName = "GPSPositionLatitude")]
        public double GPSPositionLatitude
        {
            get
            {
                if (TimedGPSPosition == null)
                {
                    TimedGPSPosition = new TimedPosition();

                }
                return TimedGPSPosition.Latitude;
            }
            set
            {
                if (TimedGPSPosition == null)
                {
                    TimedGPSPosition = new TimedPosition();

                }
                TimedGPSPosition.Latitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>The longitude.</value>
        [JsonProperty(PropertyName = "GPSPositionLongitude")]
        public double GPSPositionLongitude
        {
            get
            {
                if (TimedGPSPosition == null)
                {
                    TimedGPSPosition = new TimedPosition();

                }
                return TimedGPSPosition.Longitude;
            }
            set
            {
                if (TimedGPSPosition == null)
                {
                    TimedGPSPosition = new TimedPosition();

                }
                TimedGPSPosition.Longitude = value;
            }
        }

        /// <summary>
        /// The enum is stored as its integer: START 0, INTERMEDIATE 1, END 2. A value read from
        /// JSON is cast without a check, so 7 becomes a MarkerType with no name.
        /// </summary>
        [JsonProperty(PropertyName = "StationType")]
        public int StationTypeInt
        {
            get
            {
                return ((int)StationType);
            }
            set
            {
                StationType = ((MarkerType)value);
            }
        }
        [JsonIgnore]
        public MarkerType StationType { get; set; }

        [JsonProperty(PropertyName = "SurveyInfoId")]
        public string SurveyInfoId { get; set; }

        [JsonProperty(PropertyName = "MagSurveyAcquisitionParametersId")]
        public string MagSurveyAcquisitionParametersId { get; set; }

        public StationInfo()
        {
            GridOffsetXInMeter = null;
            GridOffsetYInMeter = null;
            Line = 0;
            Station = 0;
            // Set to the moment of construction. When a station is deserialized, a stored
            // TabletUtcTime, null included, replaces this value.
            TabletUtcTime = DateTime.UtcNow;
            ExternalSensorUtcTime = null;
            TimedGPSPosition = null;
            // New stations default to INTERMEDIATE, and a StationType field read from JSON
            // overrides this.
            StationType = MarkerType.INTERMEDIATE;
        }
    }
}
