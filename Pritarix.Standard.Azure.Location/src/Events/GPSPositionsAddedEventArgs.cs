/*
 * Event payload holding a list of TimedPosition values; it stores the caller's list reference
 * rather than a copy.
 */
using System;
using System.Collections.Generic;

namespace Pritarix.Standard.Azure.Location.Events
{
    public class GPSPositionsAddedEventArgs : EventArgs
    {
        public List<TimedPosition> GPSPositions { get; private set; }

        public GPSPositionsAddedEventArgs(List<TimedPosition> positions)
        {
            GPSPositions = positions;
        }
    }
}
