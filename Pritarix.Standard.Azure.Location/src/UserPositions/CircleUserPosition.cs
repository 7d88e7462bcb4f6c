/*
 * Keeps a 2 m circle around the user. An accepted fix recenters the circle, and the update event
 * fires only when the circle actually changed.
 */
using Pritarix.Standard.Azure.Location.Events;
using Pritarix.Standard.Azure.Location.ExtensionsUtils;

namespace Pritarix.Standard.Azure.Location.UserPositions
{
    public class CircleUserPosition : UserPosition
    {
        private readonly double _radius = 2;
        public GeoCircle Circle { get; set; }


        public override bool UpdateUserLocation(TimedPosition position, double minDistanceVariationInMeterForUpdate, double minTimeVariationInSecondForUpdate, UpdateOperationType operation, bool forceUpdate = false)
        {
            if (!UpdateUserLocationNoEvent(position, minDistanceVariationInMeterForUpdate, minTimeVariationInSecondForUpdate, operation, forceUpdate)) return (false);

            if (Circle == null) Circle = new GeoCircle();
            // Forces the radius to 2 m on each accepted update, overriding any radius set on
            // Circle.
            Circle.RadiusInMeter = _radius;

            LastSymbolType = UserLocationSymbolType.CIRCLE;

            // Returns false without an event when the accepted fix has the same coordinates as the
            // current center, for example a forced update at the same spot.
            if (Circle.UpdateCircle(position.ToBasicPosition(), Circle.RadiusInMeter))
            {
                SendUserLocationEvent(position);
                return (true);
            }

            return (false);
        }


    }
}
