/*
 * Event data carrying the StationPin of a newly added station, with the pin fixed at construction.
 */
using System;
using Pritarix.Standard.Azure.Mag.Pin;
namespace Pritarix.Standard.Azure.Mag.Events
{
    public class StationAddedEventArgs : EventArgs
    {
        public StationPin Pin { get; private set; }

        public StationAddedEventArgs(StationPin pin)
        {
            Pin = pin;
        }

    }
}
