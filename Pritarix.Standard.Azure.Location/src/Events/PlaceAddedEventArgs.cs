/*
 * Event payload carrying the PlacePin that was added; the pin is set once at construction.
 */
using Pritarix.Standard.Azure.Location.Pin;
using System;

namespace Pritarix.Standard.Azure.Location.Events
{
    public class PlaceAddedEventArgs : EventArgs
    {
        public PlacePin Pin { get; private set; }

        public PlaceAddedEventArgs(PlacePin pin)
        {
            Pin = pin;
        }
    }
}
