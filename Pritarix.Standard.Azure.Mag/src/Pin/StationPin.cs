/*
 * A map pin for one survey station: both constructors hand the position, label and address
 * straight to BasePin, and Info carries the StationInfo record that the pin stands for.
 */
using Pritarix.Standard.Azure.Mag.Models.Survey;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Location.Pin;

namespace Pritarix.Standard.Azure.Mag.Pin
{
    public class StationPin : BasePin
    {
        public StationPin(TimedPosition position, string label = null, string address = null) : base(position, label, address)
        {

        }
        public StationPin(double latitude, double longitude, string label = null, string address = null) : base(latitude, longitude, label, address)
        {

        }

        public StationInfo Info { get; set; }
    }
}
