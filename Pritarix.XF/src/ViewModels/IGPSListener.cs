using System;
using Pritarix.Standard.Azure.Location.Events;

namespace Pritarix.XF.ViewModels
{
    /// <summary>
    /// A source of GPS positions that can be started and stopped.
    /// </summary>
    public interface IGPSListener
    {
        event EventHandler<GPSPositionsAddedEventArgs> GPSPositionsReceived;
        event EventHandler<GPSPositionAddedEventArgs> GPSPositionReceived;

        void Start();
        void Stop();
    }
}
