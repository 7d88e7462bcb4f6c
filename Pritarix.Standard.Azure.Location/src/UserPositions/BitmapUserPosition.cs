/*
 * Marks the user symbol as a bitmap before running the base filter and event, so the symbol type
 * changes even when the update is rejected.
 */
using Pritarix.Standard.Azure.Location.Events;

namespace Pritarix.Standard.Azure.Location.UserPositions
{
    public class BitmapUserPosition : UserPosition
    {
        public override bool UpdateUserLocation(TimedPosition position, double minDistanceVariationInMeterForUpdate, double minTimeVariationInSecondForUpdate, UpdateOperationType operation, bool forceUpdate = false)
        {
            LastSymbolType = UserLocationSymbolType.BITMAP;
            return base.UpdateUserLocation(position, minDistanceVariationInMeterForUpdate, minTimeVariationInSecondForUpdate, operation, forceUpdate);
        }
    }
}
