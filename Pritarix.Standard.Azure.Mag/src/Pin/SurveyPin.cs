/*
 * A map pin for a whole survey that adds nothing to BasePin; both constructors forward either a
 * timed position or a latitude and longitude, with an optional label and address.
 */
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Location.Pin;

namespace Pritarix.Standard.Azure.Mag.Pin
{
    public class SurveyPin : BasePin
    {
        public SurveyPin(TimedPosition position, string label = null, string address = null) : base(position, label, address)
        {

        }
        public SurveyPin(double latitude, double longitude, string label = null, string address = null) : base(latitude, longitude, label, address)
        {

        }
    }
}
