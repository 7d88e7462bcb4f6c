/*
 * Tracks the user's current, previous and last accepted positions and raises events for location,
 * visibility and symbol changes. UpdateUserLocation runs UpdateUserLocationNoEvent, then sends
 * UserLocationUpdated only when the fix is accepted. UpdateUserLocationNoEvent shifts Current into
 * Last on every call and filters the fix against LastUpdatedTimedPosition by time, distance or
 * both. Subclasses override UpdateUserLocation to set LastSymbolType and can call the filter and
 * SendUserLocationEvent separately.
 */
using System;
using Pritarix.Standard.Azure.Location.Events;
using Pritarix.Standard.Azure.Location.ExtensionsUtils;
using static System.Math;

namespace Pritarix.Standard.Azure.Location.UserPositions
{
    public class UserPosition
    {
        private bool _bShowUserLocation = true;

        public TimedPosition CurrentTimedPosition { get; set; }
        public TimedPosition LastTimedPosition { get; set; }
        public TimedPosition LastUpdatedTimedPosition { get; set; }

        /// <summary>
        /// These derived views throw while the underlying timed position is null. For example,
        /// LastPosition throws until two updates have run.
        /// </summary>
        public BasicPosition CurrentPosition => CurrentTimedPosition.ToBasicPosition();

        public BasicPosition LastPosition => LastTimedPosition.ToBasicPosition();
        public BasicPosition LastUpdatedPosition => LastUpdatedTimedPosition.ToBasicPosition();

        public UserLocationSymbolType LastSymbolType { get; set; }

        public bool LastUserShown { get; set; }

        public UserPosition()
        {
            // The field is already true, so the setter sees no change and raises no event during
            // construction.
            ShowUserLocation = true;
            LastUserShown = _bShowUserLocation;
        }

        public bool ShowUserLocation
        {
            get => _bShowUserLocation;
            set
            {
                // Only a real change triggers the display update and its event.
                if (value != _bShowUserLocation)
                {
                    _bShowUserLocation = value;
                    // On met à jour l'affichage du point (il suffit d'appeler la même méthode avec une valeur différente)
                    UpdateUserLocationDisplay(_bShowUserLocation);
                }
            }
        }

        public event EventHandler<UserLocationEventArgs> UserLocationUpdated;

        public event EventHandler<UserLocationEventArgs> UserLocationDisplayUpdated;

        public event EventHandler<UserLocationEventArgs> UserLocationSymbolUpdated;


        public virtual bool UpdateUserLocationDisplay(bool bShowUserLocation)
        {
            LastUserShown = bShowUserLocation;

            // CurrentTimedPosition may still be null here if no location update has run yet.
            UserLocationDisplayUpdated?.Invoke(this, new UserLocationEventArgs(CurrentTimedPosition, LastSymbolType, LastUserShown));
            return (true);
        }

        public virtual bool UpdateUserLocationSymbol(UserLocationSymbolType symbolType)
        {
            LastSymbolType = symbolType;

            UserLocationSymbolUpdated?.Invoke(this, new UserLocationEventArgs(CurrentTimedPosition, LastSymbolType, LastUserShown));
            return (true);
        }
        public virtual bool UpdateUserLocation(TimedPosition position, double minDistanceVariationInMeterForUpdate, double minTimeVariationInSecondForUpdate, UpdateOperationType operation, bool forceUpdate = false)
        {
            if (UpdateUserLocationNoEvent(position, minDistanceVariationInMeterForUpdate, minTimeVariationInSecondForUpdate, operation, forceUpdate))
            {
                SendUserLocationEvent(position);
                return (true);
            }
            return (false);
        }
        public virtual bool UpdateUserLocationNoEvent(TimedPosition position, double minDistanceVariationInMeterForUpdate, double minTimeVariationInSecondForUpdate, UpdateOperationType operation, bool forceUpdate = false)
        {
            // History shifts on every call, whether the fix is accepted or not. Only
            // LastUpdatedTimedPosition records accepted fixes.
            LastTimedPosition = CurrentTimedPosition;
            CurrentTimedPosition = position;

            // The first fix and any forced fix are accepted without checks. UNDEFINED matches
            // neither check, so it is always accepted.
            if (!forceUpdate && LastUpdatedTimedPosition != null)
            {
                bool bTimeError = false, bDistanceError = false;
                if (operation == UpdateOperationType.BY_TIME || operation == UpdateOperationType.BY_TIME_AND_DISTANCE || operation == UpdateOperationType.BY_TIME_OR_DISTANCE)
                {
                    TimeSpan duration = (position.UtcTime - LastUpdatedTimedPosition.UtcTime);
                    // Takes the absolute value, so a fix with an earlier timestamp is judged by
                    // the size of the gap.
                    double secondDuration = Abs(duration.TotalSeconds);
                    // A gap equal to the threshold fails. Example with thresholds 5 s and 10 m: a
                    // fix 3 s and 20 m after the last accepted one is rejected under BY_TIME and
                    // BY_TIME_AND_DISTANCE but accepted under BY_TIME_OR_DISTANCE.
                    if (secondDuration <= minTimeVariationInSecondForUpdate)
                    {
                        // Cas de l'opération ET ou du temps seul
                        if (operation == UpdateOperationType.BY_TIME_AND_DISTANCE || operation == UpdateOperationType.BY_TIME) return (false);
                        // Cas de L'operation OU
                        bTimeError = true;
                    }
                }
                if (operation == UpdateOperationType.BY_DISTANCE || operation == UpdateOperationType.BY_TIME_AND_DISTANCE || operation == UpdateOperationType.BY_TIME_OR_DISTANCE)
                {
                    // Distance from the last accepted fix, checked against the meter threshold; a
                    // distance equal to the threshold counts as too small.
                    double distance = GeoPosition.CalculateDistance(position, LastUpdatedTimedPosition);
                    if (distance <= minDistanceVariationInMeterForUpdate)
                    {
                        // Cas de l'opération ET ou de la distance seule
                        if (operation == UpdateOperationType.BY_TIME_AND_DISTANCE || operation == UpdateOperationType.BY_DISTANCE) return (false);
                        // Cas de L'operation OU
                        bDistanceError = true;
                    }
                }

                // The OR mode rejects only when both time and distance were too small.
                if (operation == UpdateOperationType.BY_TIME_OR_DISTANCE && bTimeError && bDistanceError) return (false);
            }

            // The accepted fix becomes the reference for later filtering.
            LastUpdatedTimedPosition = position;
            return (true);
        }
        public virtual void SendUserLocationEvent(TimedPosition position)
        {
            // Sends the given position together with the current symbol type and visibility flag.
            UserLocationUpdated?.Invoke(this, new UserLocationEventArgs(position, LastSymbolType, LastUserShown));
        }
    }
}
