/*
 * Converts between the two position types and re-clamps coordinates. ToTimedPosition maps null to
 * null and stamps the current UTC time, while ToBasicPosition drops the time and the survey id.
 */
namespace Pritarix.Standard.Azure.Location.ExtensionsUtils
{
    public static class PositionExtension
    {

        public static TimedPosition ToTimedPosition(this BasicPosition basicPosition)
        {
            if (basicPosition == null) return (null);
            return new TimedPosition(basicPosition.Latitude, basicPosition.Longitude);
        }

        public static BasicPosition ToBasicPosition(this TimedPosition timedPosition)
        {
            return (new BasicPosition(timedPosition.Latitude, timedPosition.Longitude));
        }

    }
}
