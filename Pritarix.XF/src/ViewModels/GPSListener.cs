/*
 * Relays GPS fixes to subscribers through two events, one for single positions and one for lists.
 * Built with GPSMode.SIMULATOR, it attaches a GPSSimulatorViewModel and starts it, but forwards
 * the simulator's positions only after Start has set the started flag. Stop halts the simulator
 * and clears the flag. Positions passed directly to ReceiveGPSPosition or ReceiveGPSPositions are
 * raised regardless of the flag.
 */
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Location.Events;
using System;
using System.Collections.Generic;

namespace Pritarix.XF.ViewModels
{
    public class GPSListener : IGPSListener, IDisposable
    {
        public event EventHandler<GPSPositionsAddedEventArgs> GPSPositionsReceived;
        public event EventHandler<GPSPositionAddedEventArgs> GPSPositionReceived;

        public void ReceiveGPSPositions(List<TimedPosition> gpsPositions)
        {
            GPSPositionsReceived?.Invoke(this, new GPSPositionsAddedEventArgs(gpsPositions));
        }
        public void ReceiveGPSPosition(TimedPosition gpsPosition)
        {
            GPSPositionReceived?.Invoke(this, new GPSPositionAddedEventArgs(gpsPosition));
        }

        GPSSimulatorViewModel _gpsSimulator;
        public void AttachGPSSimulator(GPSSimulatorViewModel simulator)
        {
            // Detaching first stops and unsubscribes any earlier simulator, so a listener holds at
            // most one and no handler stays attached twice.
            DetachGPSSimulator();
            _gpsSimulator = simulator;
            _gpsSimulator.GPSPositionAdded += OnGpsPositionAdded;
            _gpsSimulator?.Start();
        }
        public void DetachGPSSimulator( )
        {
            if (_gpsSimulator == null)
            {
                return; 
            }
            _gpsSimulator.Stop();
            _gpsSimulator.GPSPositionAdded -= OnGpsPositionAdded;
            _gpsSimulator = null;
        }
		public GPSListener()
		{
		}
        public GPSListener (GPSMode mode)
		{
            if (mode == GPSMode.SIMULATOR)            
            {
                AttachGPSSimulator(new GPSSimulatorViewModel());
            }
		}
        bool _started;
        public void Start()
        {
            _started = true;
        }
        public void Stop()
        {
            // Stop leaves the simulator attached. Start only sets the flag and does not restart
            // the simulator's timer, so positions resume only after the simulator's own Start is
            // called.
            _gpsSimulator?.Stop();
            _started = false;
        }

        void OnGpsPositionAdded(object sender, GPSPositionAddedEventArgs e)
        {
            if (!_started)
            {
                return;
            }
            var gpsPosition = e.GPSPosition;
            ReceiveGPSPosition(gpsPosition);
        }
        void OnGpsPositionsAdded(object sender, GPSPositionsAddedEventArgs e)
        {
            if (!_started)
            {
                return;
            }
            var GPSPositions = e.GPSPositions;
            ReceiveGPSPositions(GPSPositions);
        }
        /// <summary>
        /// Unlike DetachGPSSimulator, Dispose stops and unsubscribes but keeps the simulator
        /// reference.
        /// </summary>
        public void Dispose()
        {
            if (_gpsSimulator != null)
            {
                _gpsSimulator.Stop();
                _gpsSimulator.GPSPositionAdded -= OnGpsPositionAdded;
            }
        }
    }
}
