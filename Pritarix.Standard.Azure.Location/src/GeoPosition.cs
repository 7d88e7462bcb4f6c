/*
 * Adapts BasicPosition and TimedPosition to the coordinate-based helpers in
 * Pritarix.Standard.Location.GeoPosition by unpacking Latitude and Longitude and forwarding them
 * with the chosen unit. Distance and speed return 0.0 when either position is null, and speed also
 * divides by the gap between the two positions' UtcTime values. Path length walks a list in order,
 * sums the radian distances between consecutive non-null points and scales the total to meters
 * only at the end.
 */
using Pritarix.Standard.Location;
using System;
using System.Collections.Generic;


namespace Pritarix.Standard.Azure.Location
{
    public static class GeoPosition
    {
        /// <summary>
        /// A null on either side yields 0.0, so the caller cannot tell a missing position from two
        /// identical ones; the unit defaults to meters.
        /// </summary>
        public static double CalculateDistance(BasicPosition position1, BasicPosition position2, Pritarix.Standard.Location.GeoPosition.DistanceUnit distanceUnit = Pritarix.Standard.Location.GeoPosition.DistanceUnit.METER)
        {
            if (position1 == null || position2 == null) return (0.0);
            return Pritarix.Standard.Location.GeoPosition.CalculateDistance(
                   position1.Latitude, position1.Longitude, position2.Latitude, position2.Longitude, distanceUnit);
        }

        public static double CalculateDistance(TimedPosition position1, TimedPosition position2, Pritarix.Standard.Location.GeoPosition.DistanceUnit distanceUnit = Pritarix.Standard.Location.GeoPosition.DistanceUnit.METER)
        {
            if (position1 == null || position2 == null) return (0.0);
            return Pritarix.Standard.Location.GeoPosition.CalculateDistance(
                   position1.Latitude, position1.Longitude, position2.Latitude, position2.Longitude, distanceUnit);
        }


        public static double CalculateSpeed(TimedPosition position1, TimedPosition position2, Pritarix.Standard.Location.GeoPosition.SpeedUnit speedUnit = Pritarix.Standard.Location.GeoPosition.SpeedUnit.KILOMETERS_PER_HOUR)
        {
            if (position1 == null || position2 == null)
                return (0.0);

            // KILOMETER is the fallback, so any speed unit not matched below is computed as km/h.
            Pritarix.Standard.Location.GeoPosition.DistanceUnit distanceUnit = Pritarix.Standard.Location.GeoPosition.DistanceUnit.KILOMETER;
            switch (speedUnit)
            {
                // Kmh, à priori le cas par défaut
                case Pritarix.Standard.Location.GeoPosition.SpeedUnit.KILOMETERS_PER_HOUR:
                    distanceUnit = Pritarix.Standard.Location.GeoPosition.DistanceUnit.KILOMETER;
                    break;
                // Knot
                case Pritarix.Standard.Location.GeoPosition.SpeedUnit.KNOT:
                    distanceUnit = Pritarix.Standard.Location.GeoPosition.DistanceUnit.NAUTIC_MILE;
                    break;
                // Mph
                case Pritarix.Standard.Location.GeoPosition.SpeedUnit.MILES_PER_HOUR:
                    distanceUnit = Pritarix.Standard.Location.GeoPosition.DistanceUnit.MILE;
                    break;
            }

            // En kilomètres, miles ou miles marins
            double distance = Pritarix.Standard.Location.GeoPosition.CalculateDistance(
                   position1.Latitude, position1.Longitude, position2.Latitude, position2.Longitude, distanceUnit);

            // Order matters: position2 must be later than position1, otherwise the duration is
            // zero or negative and the speed is 0.0 rather than a negated value.
            TimeSpan duration = position2.UtcTime - position1.UtcTime;
            // Distance per millisecond times 3,600,000 ms per hour gives units per hour; e.g. 1.5
            // km covered in 90,000 ms gives 1.5 × 3,600,000 / 90,000 = 60 km/h.
            double totalMilliseconds = duration.TotalMilliseconds;
            if (totalMilliseconds <= 0.0)
                return (0.0);

            // On transforme le résultat en unité par heure
            return ((distance * 3600000) / totalMilliseconds);
        }


        /// <summary>
        /// Only the derived latitude and longitude go into the new TimedPosition, and nothing else
        /// from source is passed on; range and bearing are forwarded unchanged, so their units are
        /// those of the underlying helper.
        /// </summary>
        public static TimedPosition CalculateDerivedPosition(this TimedPosition source, double range, double bearing)
        {
            Pritarix.Standard.Location.GeoPosition.CalculateDerivedPosition(source.Latitude, source.Longitude, range, bearing, out double latitude, out double longitude);
            return new TimedPosition(latitude, longitude);
        }

        public static BasicPosition CalculateDerivedPosition(this BasicPosition source, double range, double bearing)
        {
            Pritarix.Standard.Location.GeoPosition.CalculateDerivedPosition(source.Latitude, source.Longitude, range, bearing, out double latitude, out double longitude);
            return new BasicPosition(latitude, longitude);
        }

        /// <summary>
        /// The bounding limits come straight from the coordinate overload through the out
        /// parameters.
        /// </summary>
        public static void GetRectRange(TimedPosition center, double distance, out double maxLatitude, out double minLatitude, out double maxLongitude, out double minLongitude)
        {
            Pritarix.Standard.Location.GeoPosition.GetRectRange(center.Latitude, center.Longitude, distance, out maxLatitude, out minLatitude, out maxLongitude, out minLongitude);
        }
        public static void GetRectRange(BasicPosition center, double distance, out double maxLatitude, out double minLatitude, out double maxLongitude, out double minLongitude)
        {
            Pritarix.Standard.Location.GeoPosition.GetRectRange(center.Latitude, center.Longitude, distance, out maxLatitude, out minLatitude, out maxLongitude, out minLongitude);
        }


        public static double CalculateBearing(TimedPosition position1, TimedPosition position2)
        {
            return (Pritarix.Standard.Location.GeoPosition.CalculateBearing(position1.Latitude, position1.Longitude, position2.Latitude, position2.Longitude));
        }

        public static double CalculateBearing(BasicPosition position1, BasicPosition position2)
        {
            return (Pritarix.Standard.Location.GeoPosition.CalculateBearing(position1.Latitude, position1.Longitude, position2.Latitude, position2.Longitude));
        }

        /// <summary>
        /// Calcul de la longueur totale d'un chemin (en mètres)
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static double ComputePathLength(IList<TimedPosition> path)
        {
            // With fewer than two entries there is no segment to measure, so the length is 0.
            if (path.Count < 2)
            {
                return 0;
            }
            double length = 0;
            TimedPosition prevPos = path[0];
            // 0.01745329… is π/180, converting degrees to radians; because the previous point
            // starts as path[0], the first loop pass measures path[0] against itself.
            double prevLatRad = 0.017453292519943295769236907684886 * prevPos.Latitude;
            double prevLngRad = 0.017453292519943295769236907684886 * prevPos.Longitude;
            foreach (TimedPosition pos in path)
            {
                // A null entry is skipped without updating the previous point, so the next
                // non-null point is measured from the last valid one; for A, null, B only A to B
                // is added.
                if (pos == null)
                {
                    continue;
                }
                double latRad = 0.017453292519943295769236907684886 * pos.Latitude;
                double lngRad = 0.017453292519943295769236907684886 * pos.Longitude;
                length += Pritarix.Standard.Location.GeoPosition.DistanceRadians(prevLatRad, prevLngRad, latRad, lngRad);
                prevLatRad = latRad;
                prevLngRad = lngRad;
            }
            // The sum is a central angle in radians; multiplying by 6378137 turns it into the
            // meters the summary promises.
            return length * 6378137;
        }
    }
}
