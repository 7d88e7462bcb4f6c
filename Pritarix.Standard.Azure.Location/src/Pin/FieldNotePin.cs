/*
 * Pin subtype for field notes that adds nothing to BasePin; both constructors forward their
 * arguments unchanged.
 */
namespace Pritarix.Standard.Azure.Location.Pin
{
    public class FieldNotePin : BasePin
    {
        public FieldNotePin(TimedPosition position, string label = null, string address = null) :
            base(position, label, address)
        {
        }

        public FieldNotePin(double latitude, double longitude, string label = null, string address = null) :
            base(latitude, longitude, label, address)
        {
        }

    }
}
