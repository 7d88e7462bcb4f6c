/*
 * Simulates a receiver moving back and forth along parallel lines. A System.Threading timer fires
 * every sampling interval and hops to the main thread. Each tick moves a shared static position
 * along UserBearing by a distance derived from a random speed and the time since the last fix,
 * then raises GPSPositionAdded. Speeds are clamped in layers: the absolute minimum and maximum
 * bound a user range, and the current speed must sit inside both. Key events shape the pattern:
 * End steps sideways by the across-line interval and holds forward motion, and Pause resumes
 * motion and, unless the bearing was changed meanwhile, reverses direction.
 */
using System;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Location.Events;
using Pritarix.Standard.Azure.Mag.Models.Hardware.Events;
using System.Threading;
using Pritarix.Standard.MVVM;

namespace Pritarix.XF.ViewModels
{
    public class GPSSimulatorViewModel : BaseViewModel
    {
        /// <summary>
        /// Clamped to no more than the absolute maximum; the user range and current speed are not
        /// pushed back inside.
        /// </summary>
        public double MinimumSpeedInKilometersPerHour
        {
            set
            {
                if (value > _maxSpeedInKilometersPerHour)
                {
                    value = _maxSpeedInKilometersPerHour;
                }
                SetProperty( ref _minSpeedInKilometersPerHour, value);
            }
            get
            {
                return _minSpeedInKilometersPerHour;
            }
        }
        /// <summary>
        /// Clamped to no less than the absolute minimum, again without adjusting the user range or
        /// current speed.
        /// </summary>
        public double MaximumSpeedInKilometersPerHour
        {
            set
            {
                if (value < _minSpeedInKilometersPerHour)
                {
                    value = _minSpeedInKilometersPerHour;
                }
                SetProperty(ref _maxSpeedInKilometersPerHour, value);
            }
            get
            {
                return _maxSpeedInKilometersPerHour;
            }
        }

        /// <summary>
        /// Clamped between the absolute minimum and the user maximum, with the absolute maximum
        /// checked last. For example, with minimum 0, user maximum 5 and maximum 200, setting 8
        /// stores 5.
        /// </summary>
        public double UserMinimumSpeedInKilometersPerHour {
            set
            {
                if (value < _minSpeedInKilometersPerHour)
                {
                    value = _minSpeedInKilometersPerHour;
                }
                if (value > _userMaximumSpeedInKilometersPerHour)
                {
                    value = _userMaximumSpeedInKilometersPerHour;
                }
                if (value > _maxSpeedInKilometersPerHour)
                {
                    value = _maxSpeedInKilometersPerHour;
                }
                SetProperty(ref _userMinimumSpeedInKilometersPerHour, value);
            }
            get
            {
                return _userMinimumSpeedInKilometersPerHour;
            }
        }

        /// <summary>
        /// Clamped the other way: absolute maximum first, then user minimum, then absolute minimum,
        /// so the lower bounds win when bounds conflict. For example, with user minimum 3, setting
        /// 1 stores 3.
        /// </summary>
        public double UserMaximumSpeedInKilometersPerHour
        {
            set
            {
                if (value > _maxSpeedInKilometersPerHour)
                {
                    value = _maxSpeedInKilometersPerHour;
                }
                if (value < _userMinimumSpeedInKilometersPerHour)
                {
                    value = _userMinimumSpeedInKilometersPerHour;
                }
                if (value < _minSpeedInKilometersPerHour)
                {
                    value = _minSpeedInKilometersPerHour;
                }
                SetProperty(ref _userMaximumSpeedInKilometersPerHour, value);
            }
            get
            {
                return _userMaximumSpeedInKilometersPerHour;
            }
        }

        /// <summary>
        /// Clamped into the user range and then the absolute range, with upper bounds applied last.
        /// With the default user maximum of 5, a requested speed of 30 is stored as 5.
        /// </summary>
        public double CurrentSpeedInKilometersPerHour {

            set
            {
                if (value < _userMinimumSpeedInKilometersPerHour)
                {
                    value = _userMinimumSpeedInKilometersPerHour;
                }
                if (value < _minSpeedInKilometersPerHour)
                {
                    value = _minSpeedInKilometersPerHour;
                }
                if (value > _userMaximumSpeedInKilometersPerHour)
                {
                    value = _userMaximumSpeedInKilometersPerHour;
                }
                if (value > _maxSpeedInKilometersPerHour)
                {
                    value = _maxSpeedInKilometersPerHour;
                }
                if (SetProperty(ref _currentSpeedInKilometersPerHour, value))
                {
                    // Gives the distance covered in one sample: km/h times milliseconds divided by
                    // 3600 gives metres, because 1 km/h is 1000 m per 3,600,000 ms. At 5 km/h and
                    // 500 ms this is about 0.69 m.
                    InLineGPSIntervalInMeter = _currentSpeedInKilometersPerHour * _userGPSSamplingRateInMilliSecond / 3600.0;
                    // A zero live interval means an End key is holding the position, so it stays
                    // zero until Pause restores it.
                    if (_currentInLineIntervalInMeter != 0.0)
                    {
                        _currentInLineIntervalInMeter = InLineGPSIntervalInMeter;
                    }
                }
            }
            get
            {
                return _currentSpeedInKilometersPerHour;
            }
        }
        public double InLineGPSIntervalInMeter
        {
            get
            {
                return _inLineGPSIntervalInMeter;
            }
            // Clamps between MinInLineGpsIntervalInMeter and MaxInLineGpsIntervalInMeter and
            // raises no change notification.
            private set
            {
                if (value < _minInLineGpsIntervalInMeter)
                {
                    value = _minInLineGpsIntervalInMeter;
                }
                if (value >= _maxInLineGpsIntervalInMeter)
                {
                    value = _maxInLineGpsIntervalInMeter;
                }
                _inLineGPSIntervalInMeter = value;
            }
        }
        /// <summary>
        /// Sideways step taken when an End key event moves to the next line; it is not clamped.
        /// </summary>
        public double UserAcrossLineGPSIntervalInMeter
        {
            set
            {
                SetProperty(ref _userAcrossLineGPSIntervalInMeter, value);
            }
            get
            {
                return _userAcrossLineGPSIntervalInMeter;
            }
        }
        public double UserBearing {
            set
            {
                // The bearing is wrapped into the -180 to 180 range by the Standard GeoPosition
                // helper. A change made while an End key holds the line cancels the automatic
                // reversal on the next Pause.
                value = Pritarix.Standard.Location.GeoPosition.Wrap(value, -180.0, 180.0);
                SetProperty(ref _userBearing, value);
                if (_endOfLineReached)
                {
                    _reverseDirectionCanceled = true;
                }

            }
            get
            {
                return _userBearing;
            }
        }
        public double UserGPSSamplingRateInMilliSecond { 
            
            set
            {
                // Rates below 100 ms are raised to 100. A changed rate recomputes the per-sample
                // distance and, while running, reschedules through Start, which fires at once and
                // then at the new interval.
                if (value < 100)
                {
                    value = 100;
                }
                if (SetProperty(ref _userGPSSamplingRateInMilliSecond, value))
                {
                    InLineGPSIntervalInMeter = _currentSpeedInKilometersPerHour * _userGPSSamplingRateInMilliSecond / 3600.0;
                    if (_currentInLineIntervalInMeter != 0.0)
                    {
                        _currentInLineIntervalInMeter = InLineGPSIntervalInMeter;
                    }
                    if (_started)
                    {
                        Start();
                    }
                }
            }
            get
            {
                return _userGPSSamplingRateInMilliSecond;
            }
        }

        /// <summary>
        /// Previous emitted fix; it stays null until the first tick, so the first move skips the
        /// speed and elapsed-time recomputation.
        /// </summary>
        public TimedPosition LastPosition { get; set; }

        /// <summary>
        /// Distance moved on each tick, where zero means holding still. It starts at zero, so the
        /// position does not advance until a Pause key event copies InLineGPSIntervalInMeter into
        /// it.
        /// </summary>
        double _currentInLineIntervalInMeter;
        double _userMinimumSpeedInKilometersPerHour;
        double _userBearing =45;
        double _inLineGPSIntervalInMeter = 10;
        double _userAcrossLineGPSIntervalInMeter = 5;
        /// <summary>
        /// Defaults in effect before the constructors run their setters: 500 ms sampling, 5 km/h
        /// current and user maximum speed, and a 45 degree bearing.
        /// </summary>
        double _userGPSSamplingRateInMilliSecond = 500;
        double _currentSpeedInKilometersPerHour = 5;
        double _userMaximumSpeedInKilometersPerHour = 5;

        /// <summary>
        /// These two bounds clamp both the nominal and the live per-tick distance, and they can be
        /// set without notification.
        /// </summary>
        double _maxInLineGpsIntervalInMeter = 6378137.0;
        public double MaxInLineGpsIntervalInMeter
        {
            get
            {
                return  _maxInLineGpsIntervalInMeter;
            }
            set
            {
                _maxInLineGpsIntervalInMeter = value;
            }
        }

        double _minInLineGpsIntervalInMeter = 0.001;
        public double MinInLineGpsIntervalInMeter
        {
            get
            {
                return _minInLineGpsIntervalInMeter;
            }
            set
            {
                _minInLineGpsIntervalInMeter = value;
            }
        }

        /// <summary>
        /// Absolute speed ceiling; the absolute floor below defaults to zero.
        /// </summary>
        double _maxSpeedInKilometersPerHour = 200;
        public GPSSimulatorViewModel()
        {           
            randomSpeed = new Random();
            UserGPSSamplingRateInMilliSecond = 500;
            CurrentSpeedInKilometersPerHour = 5;
            UserBearing = 45;
            UserAcrossLineGPSIntervalInMeter = 10;
            // Each instance subscribes to Key.KeyEvent, so key presses steer the simulated path.
            Key.KeyEvent += OnKeyEvent;
        }
		/// <summary>
		/// The arguments pass through the same clamping setters, so the speed is capped by the
		/// default user maximum of 5 km/h and a rate below 100 ms becomes 100.
		/// </summary>
		public GPSSimulatorViewModel(double speedInKilometersPerHour, double acrossLineGPSIntervalInMeter, double gpsSamplingRateInMilliSecond, double bearing)
		{
            randomSpeed = new Random();
            UserGPSSamplingRateInMilliSecond = gpsSamplingRateInMilliSecond;
            CurrentSpeedInKilometersPerHour = speedInKilometersPerHour;
            UserBearing = bearing;
            UserAcrossLineGPSIntervalInMeter = acrossLineGPSIntervalInMeter;
            Key.KeyEvent += OnKeyEvent;        
        }
        Timer timer;
        /// <summary>
        /// The first call creates a timer that fires immediately and then every sampling interval;
        /// later calls reuse it and only reschedule it. The interval is truncated to whole
        /// milliseconds.
        /// </summary>
        public void Start()
        {
            if (timer == null)
            {
                timer = new Timer(OnTimerTick, this, 0, (int)_userGPSSamplingRateInMilliSecond);
            }
            else
            {
                timer.Change(0, (int)_userGPSSamplingRateInMilliSecond);
            }
            _started = true;
        }
        /// <summary>
        /// System.Threading.Timer callbacks run on a thread-pool thread, so the work is posted to
        /// the main thread, where the bound properties and the shared position change.
        /// </summary>
        void OnTimerTick(object state)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                OnTimerTick();
            });
        }
        /// <summary>
        /// Disposing and clearing the timer makes the next Start build a new one. A tick already
        /// queued to the main thread sees the cleared flag and does nothing.
        /// </summary>
        public void Stop()
        {
            _started = false;
            timer?.Dispose();
            timer = null;
        }
        /// <summary>
        /// Shared by all instances: every simulator moves the same static _position, which starts
        /// at this fix.
        /// </summary>
        public static TimedPosition pritarixPosition = new TimedPosition(37.4001539, -121.8916261);
        public static TimedPosition _position = pritarixPosition;
        private void OnKeyEvent(object sender, KeydEventArgs e)
        {
            switch (e.KeyType)
            {
                case KeyType.Mark:
                    break;

                case KeyType.End:
                    // Turns 90 degrees away from the line: a bearing of 45 gives 135 and -45 gives
                    // -135. The sidestep is therefore to the right for non-negative bearings and
                    // to the left for negative ones.
                    double turnRightBearing = UserBearing;
                    if (turnRightBearing >= 0)
                    {
                        turnRightBearing += 90;
                    }
                    else
                    {
                        turnRightBearing -= 90;
                    }
                    _position = GeoPosition.CalculateDerivedPosition(_position, _userAcrossLineGPSIntervalInMeter, turnRightBearing);
                    // Zeroing the live interval holds the position still on later ticks. The flag
                    // suppresses the automatic reversal in OnTimerTick and lets a bearing change
                    // cancel the reversal on Pause.
                    _currentInLineIntervalInMeter = 0.0;
                    _endOfLineReached = true;
                    break;

                case KeyType.Pause:
                    // A Pause after End reverses the bearing unless the user changed it meanwhile,
                    // then resets both flags. In every case it restores forward motion at the
                    // nominal per-sample distance.
                    if (_endOfLineReached)
                    {
                        _endOfLineReached = false;
                        if (!_reverseDirectionCanceled)
                        {
                            ReverseDirection();
                        }
                        _reverseDirectionCanceled = false;
                    }
                    _currentInLineIntervalInMeter = InLineGPSIntervalInMeter;
                    break;
            }
        }
        bool _started;
        public void ReverseDirection()
        {
            // Adds 180 degrees; for example 45 gives 225, which Wrap brings back into the -180 to
            // 180 range.
            double reverseBearing = UserBearing + 180;
            UserBearing = Pritarix.Standard.Location.GeoPosition.Wrap(reverseBearing, -180, 180);
        }
        bool _endOfLineReached;
        bool _reverseDirectionCanceled;
        private bool OnTimerTick()
        {
            if (!_started)
            {
                return false;
            }
            DateTime currentTime = DateTime.UtcNow;
            if (LastPosition != null)
            {
                // While moving, the step is recomputed from a fresh random whole speed in the user
                // range and the real time since the last fix, not the nominal sampling rate. A
                // non-positive elapsed time is treated as 1 ms.
                if (_currentInLineIntervalInMeter != 0.0)
                {
                    TimeSpan elapse = currentTime - LastPosition.UtcTime;
                    double elaspedTimeInMilliSeconds = elapse.TotalMilliseconds;
                    if (elaspedTimeInMilliSeconds <= 0)
                    {
                        elaspedTimeInMilliSeconds = 1;
                    }
                    // Random.Next excludes its upper bound, hence the + 1; with a user range of 0
                    // to 5 it yields a whole number from 0 to 5 km/h. Both bounds are truncated to
                    // whole numbers first.
                    CurrentSpeedInKilometersPerHour = randomSpeed.Next((int)UserMinimumSpeedInKilometersPerHour, (int)UserMaximumSpeedInKilometersPerHour + 1);
                    // Same conversion as the nominal interval: 4 km/h over 600 ms gives about 0.67
                    // m, then the result is clamped to the configured bounds.
                    _currentInLineIntervalInMeter = CurrentSpeedInKilometersPerHour * elaspedTimeInMilliSeconds / 3600;
                    if (_currentInLineIntervalInMeter < MinInLineGpsIntervalInMeter)
                    {
                        _currentInLineIntervalInMeter = MinInLineGpsIntervalInMeter;
                    }
                    if (_currentInLineIntervalInMeter >= MaxInLineGpsIntervalInMeter)
                    {
                        _currentInLineIntervalInMeter = MaxInLineGpsIntervalInMeter;
                    }
                }

            }

            // With a zero step the position stays where it is, but a new fix is still emitted
            // below.
            _position = GeoPosition.CalculateDerivedPosition(_position, _currentInLineIntervalInMeter, UserBearing);

            if (LastPosition != null)
            {
                // If the latitude moved against the bearing's north or south component, the
                // bearing is reversed, unless an End key is holding the line. Bearings of exactly
                // 90 or -90 fall in neither range and are never checked.
                bool crossTopEnd = UserBearing > -90 && UserBearing < 90;
                if (crossTopEnd)
                {
                    if ((_position.Latitude < LastPosition.Latitude) && !_endOfLineReached)
                    {
                        ReverseDirection();
                    }
                }
                bool crossBottomEnd = (UserBearing < -90 && UserBearing >= -180) || (UserBearing > 90 && UserBearing <= 180);
                if (crossBottomEnd)
                {
                    if ((_position.Latitude > LastPosition.Latitude) && !_endOfLineReached)
                    {
                        ReverseDirection();
                    }
                }
            }
            // The timestamp goes on the new fix after the move, so the next tick measures elapsed
            // time from here.
            _position.UtcTime = currentTime;
            LastPosition = _position;

            // Handlers run on the main thread because the tick was posted there.
            GPSPositionAdded?.Invoke(this, new GPSPositionAddedEventArgs(LastPosition));
            return _started;
        }

        Random randomSpeed;
        double _minSpeedInKilometersPerHour;

        public event EventHandler<GPSPositionAddedEventArgs> GPSPositionAdded;

        /// <summary>
        /// Wraps a timer state object for handlers of the TimerEventHandler shape.
        /// </summary>
        public class TimerEventArgs : EventArgs {
            public TimerEventArgs(object state)
            {
                State = state;
            }
            public object State { get; private set; }
        }
        public delegate bool TimerEventHandler(object sender, TimerEventArgs e);
    }
    
}
