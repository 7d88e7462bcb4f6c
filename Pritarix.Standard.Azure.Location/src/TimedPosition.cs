/*
 * A latitude/longitude pair with a UTC timestamp and a survey id, compared by position and time.
 * Constructors that take coordinates clamp them to [-90, 90] and [-180, 180]. Constructors without
 * an explicit time stamp DateTime.UtcNow. The copy constructor does not copy SurveyInfoId, and
 * Equals does not compare it.
 */
using Pritarix.Standard.Azure.Models;
using Newtonsoft.Json;
using System;

namespace Pritarix.Standard.Azure.Location
{
    /// <summary>
    /// GPS position values (Latitude, Longitude, DateTime)
    /// </summary>
    public class TimedPosition : AzureObservableObject
    {
        #region Constructor
        /// <summary>
        /// Throws on a null position. The values are copied directly, so no clamping is applied.
        /// </summary>
        public TimedPosition(TimedPosition position)
        {
            UtcTime = position.UtcTime;
            Latitude = position.Latitude;
            Longitude = position.Longitude;
        }

        /// <summary>
        /// Coordinates stay at 0. No constructor is marked for Json.NET, so it uses this one, and
        /// deserialized coordinates are set through the properties without clamping.
        /// </summary>
        public TimedPosition()
        {
            UtcTime = DateTime.UtcNow;
        }

        public TimedPosition(double latitude, double longitude)
        {
            UtcTime = DateTime.UtcNow;
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public TimedPosition(double latitude, double longitude, DateTime time)
        {
            UtcTime = time;
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        #endregion

        #region Properties

        [JsonProperty] public double Latitude { get; set; }

        [JsonProperty] public double Longitude { get; set; }
        [JsonProperty] public string SurveyInfoId { get; set; }

        [JsonProperty] public DateTime UtcTime { get; set; }

        #endregion

        #region Basic method

        public override bool Equals(object obj)
        {
            // Uses as, so subclasses compare too. DateTime equality compares ticks only, so values
            // with different Kind but equal ticks are equal.
            var timePos = obj as TimedPosition;
            if (timePos == null)
            {
                return false;
            }

            // Comparaison par la position GPS et le temps d'acquisition
            return Longitude == timePos.Longitude
                   && Latitude == timePos.Latitude
                   && UtcTime == timePos.UtcTime;

        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal instances get equal hash
            // codes.
            int hashCode = UtcTime.GetHashCode();
            hashCode = (hashCode * 397) ^ Latitude.GetHashCode();
            hashCode = (hashCode * 397) ^ Longitude.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(TimedPosition left, TimedPosition right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TimedPosition left, TimedPosition right)
        {
            return !Equals(left, right);
        }
        #endregion

    }
}
