/*
 * Base map pin holding a TimedPosition plus a label and an address; a null label or address
 * becomes an empty string. Position builds a new BasicPosition on each read, so editing the result
 * does not change the pin. Position throws while TimedPosition is null, as it is after the
 * parameterless constructor.
 */
using Pritarix.Standard.Azure.Location.ExtensionsUtils;

namespace Pritarix.Standard.Azure.Location.Pin
{
    public class BasePin
    {
        public BasePin()
        {
            CreateDefaultPin();
        }

        public BasePin(TimedPosition position, string label = null, string address = null)
        {
            CreateDefaultPin(position, label, address);
        }

        public BasePin(double latitude, double longitude, string label = null, string address = null)
        {
            CreateDefaultPin(new TimedPosition(latitude, longitude), label, address);
        }

        public TimedPosition TimedPosition { get; set; }

        public BasicPosition Position => TimedPosition.ToBasicPosition();

        public string Label { get; set; }

        public string Address { get; set; }

        void CreateDefaultPin()
        {
            Label = "";
            Address = "";
        }
        void CreateDefaultPin(TimedPosition position, string label = null, string address = null)
        {
            TimedPosition = position;
            Label = label ?? "";
            Address = address ?? "";
        }
    }
}
