/*
 * Event payload carrying one TimedPosition, which is set once at construction.
 */
using System;

namespace Pritarix.Standard.Azure.Location.Events
{
    public class GPSPositionAddedEventArgs : EventArgs
    {
        public TimedPosition GPSPosition { get; private set; }

        public GPSPositionAddedEventArgs(TimedPosition position)
        {
            GPSPosition = position;
        }
    }
}
