/*
 * Pin subtype for places that forwards its constructors to BasePin and adds a Url. No constructor
 * sets Url, so it starts null.
 */
namespace Pritarix.Standard.Azure.Location.Pin
{
    public class PlacePin : BasePin
    {
        public PlacePin(TimedPosition position, string label = null, string address = null) :
            base(position, label, address)
        {
        }

        public PlacePin(double latitude, double longitude, string label = null, string address = null) :
            base(latitude, longitude, label, address)
        {
        }

        public string Url { get; set; }
    }
}
