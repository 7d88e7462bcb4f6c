using System;

namespace Pritarix.Standard.Azure.Location.Events
{
    public enum UserLocationSymbolType
    {
        CIRCLE = 0,
        SQUARE = 1,
        BITMAP = 2
    };
}
namespace Pritarix.Standard.Azure.Location
{
    public enum GPSMode : byte
    {
        UNDEFINED = 0xFF,
        NONE = 0,      // Computer Mode
        TABLET = 1,    // Direct connected GPS to USB device.
        MFAM = 2,      // Multi-function acquisition module.
        EXTERNAL = 3,   // External to this device
        SIMULATOR = 4,  // GPS Simulator
        OTHER = 5
    }

    public enum TimeMode : byte
    {
        UNDEFINED = 0xFF,
        NONE = 0,      // Computer Mode
        TABLET = 1,    // Direct connected GPS to USB device.
        MFAM = 2,      // Multi-function acquisition module.
        EXTERNAL = 3,   // External to this device
        OTHER = 4
    }
}
namespace Pritarix.Standard.Azure.Location.Events
{
    public class UserLocationEventArgs : EventArgs
    {
        public bool ShowUserLocation { get; set; }

        public TimedPosition UserLocation { get; set; }

        public UserLocationSymbolType DisplayType { get; set; }


        public UserLocationEventArgs(TimedPosition position, UserLocationSymbolType symbolType, bool bShowUserLocation)
        {
            UserLocation = position;
            DisplayType = symbolType;
            ShowUserLocation = bShowUserLocation;
        }
    }
}
