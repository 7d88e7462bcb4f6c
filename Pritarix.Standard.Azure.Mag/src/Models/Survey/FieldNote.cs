/*
 * A free-text note taken during a survey, with an optional tablet clock reading, an optional
 * magnetometer clock reading and a timed GPS position. Both times are nullable, so either clock
 * may be missing from a note.
 */
using System;
using Pritarix.Standard.Azure.Location;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    public class FieldNote
    {
        /// <summary>
        /// LocalTime used by the tablet computer .
        /// </summary>
        /// <value>The tablet time.</value>
        public DateTime? TabletTime { get; set; }

        /// <summary>
        /// LocalTime used by the magnetometer clock.
        /// </summary>
        /// <value>The external sensor time.</value>
        public DateTime? ExternalSensorTime { get; set; }

        public TimedPosition TimedGPSPosition { get; set; }

        public string Note { get; set; }

        public FieldNote(TimedPosition position, string note = null)
        {
            TimedGPSPosition = position;
            Note = note;
        }
        public FieldNote(double latitude, double longitude, string note = null)
        {
            TimedGPSPosition = new TimedPosition(latitude, longitude);
            Note = note;
        }
    }
}
