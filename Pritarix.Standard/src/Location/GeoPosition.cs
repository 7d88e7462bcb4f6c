/*
 * Spherical-earth geometry on latitudes and longitudes in degrees, using a fixed radius in meters.
 * CalculateDistance calls ComputeDistanceBetween, which converts to radians, gets the central
 * angle from the haversine helpers and scales it by the radius. CalculateDistance then converts
 * that result to the requested unit. CalculateDerivedPosition steps forward along a great circle
 * and ComputeOffsetOrigin steps back. GetRectRange builds a bounding box from four derived points,
 * and Interpolate moves a fraction of the way along the arc. All members are static and share no
 * mutable state.
 */
using System;

namespace Pritarix.Standard.Location
{
    /// <summary>
    /// GeoPosition: Based off of the Haversine Formula. In other words, Spherical Distance.
    /// </summary>
    public static class GeoPosition
    {

        public const double DEGREES_TO_RADIANS = (Math.PI / 180.0);
        public const double RADIANS_TO_DEGREES = (180.0 / Math.PI);
        /// <summary>
        /// Every distance and range in this class is in meters scaled by this radius, so all
        /// results depend on it directly.
        /// </summary>
        public const double EARTH_RADIUS_IN_METER = 6378137.0f;// in meter
                                                               // miles to kilometers
        public const double MILE_TO_KILOMETER = 1.609344;
        // kilometers to miles
        public const double KILOMETER_TO_MILE = 0.621371192237334;

        public const double METER_TO_MILE = 0.0006213711922373339;

        public const double MILE_TO_NAUTICAL_MILE = 0.8684;
        public const double NAUTICAL_MILE_TO_MILE = 1.1515430677107323;
        public const double NAUTICAL_MILE_TO_METER = 1852;
        public const double METER_TO_NAUTICAL_MILE = 0.0005399568034557236;
        public const double NAUTICAL_MILE_TO_KILOMETER = 1.852;
        public const double KILOMETER_TO_NAUTICAL_MILE = 0.5399568034557235;

        /// <summary>
        /// Calculates the distance.
        /// </summary>
        /// <returns>The distance.</returns>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="longitude1">Longitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="longitude2">Longitude2.</param>
        /// <param name="distanceUnit">Distance unit.</param>
        public static double CalculateDistance(double latitude1, double longitude1, double latitude2, double longitude2, DistanceUnit distanceUnit = DistanceUnit.METER)
        {
            // The distance is computed in meters first, and the switch only rescales it. Example:
            // 1609.344 m requested in MILE gives about 1.0.
            double distance = ComputeDistanceBetween(latitude1, longitude1, latitude2, longitude2);

            switch (distanceUnit)
            {
                case DistanceUnit.METER:
                    return distance;
                case DistanceUnit.KILOMETER:
                    return distance / 1000;
                case DistanceUnit.MILE:
                    return distance * METER_TO_MILE;
                case DistanceUnit.NAUTIC_MILE:
                    return distance * METER_TO_NAUTICAL_MILE;
                // Any other value, including a cast that is not a defined unit, returns meters
                // unchanged.
                default:
                    return distance;
            }

        }

        /// <summary>
        /// Deg2s the rad.
        /// </summary>
        /// <returns>The rad.</returns>
        /// <param name="degrees">Degrees.</param>
        public static double Deg2Rad(double degrees)
        {
            return (double)(degrees * Math.PI / 180.0);
        }


        /// <summary>
        /// Rad2s the deg.
        /// </summary>
        /// <returns>The deg.</returns>
        /// <param name="radian">Radian.</param>
        public static double Rad2Deg(double radian)
        {
            return (double)(radian / Math.PI * 180.0);
        }



        /// <summary>
        /// Wraps around the longitude.
        /// </summary>
        /// <returns>The longitude.</returns>
        /// <param name="longitude">Longitude.</param>
        public static double WrapAroundLongitude(double longitude)
        {
            // Shifts the value by at most one turn, so it expects input between -540 and 540.
            // Example: 190 becomes -170. Exactly 180 and -180 are left as they are.
            if (longitude > 180)
            {
                longitude -= 360;
            }

            if (longitude < -180)
            {
                longitude += 360;
            }
            return longitude;
        }


        /// <summary>
        /// Wraps around the longitude.
        /// </summary>
        /// <param name="longitude">Longitude.</param>
        public static void WrapAroundLongitude(ref double longitude)
        {
            // Same rule as above, applied to the caller's variable in place.
            if (longitude > 180)
            {
                longitude = longitude - 360;
            }

            if (longitude < -180)
            {
                longitude = longitude + 360;
            }
        }


        /// <summary>
        /// Wraps around.
        /// </summary>
        /// <returns><c>true</c>, if around was wrapped, <c>false</c> otherwise.</returns>
        /// <param name="latitude">Latitude.</param>
        /// <param name="longitude">Longitude.</param>
        public static bool WrapAround(ref double latitude, ref double longitude)
        {
            WrapAroundLongitude(ref longitude);

            // Longitude is normalized in every case. The method returns true only when the
            // latitude went past a pole and was reflected: 100 becomes 80, and -100 becomes -80.
            if (latitude > 90)
            {
                latitude = 180 - latitude;
                longitude += 180;
                WrapAroundLongitude(ref longitude);
                return true;
            }
            else if (latitude < -90)
            {
                latitude = -180 - latitude;
                WrapAroundLongitude(ref longitude);
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Calculates the derived position.
        /// </summary>
        /// <param name="latitudeSource">Latitude source.</param>
        /// <param name="longitudeSource">Longitude source.</param>
        /// <param name="range">Range.</param>
        /// <param name="bearing">Bearing.</param>
        /// <param name="latitudeDestination">Latitude destination.</param>
        /// <param name="longitudeDestination">Longitude destination.</param>
        public static void CalculateDerivedPosition(double latitudeSource, double longitudeSource, double range, double bearing, out double latitudeDestination, out double longitudeDestination)
        {
            // Uses the destination-point formula. Dividing the range in meters by the radius gives
            // the angle at the earth's centre: 1,000 km gives about 0.1568 radians.
            double latA = latitudeSource * DEGREES_TO_RADIANS;
            double lonA = longitudeSource * DEGREES_TO_RADIANS;
            double angularDistance = range / EARTH_RADIUS_IN_METER;
            double trueCourse = bearing * DEGREES_TO_RADIANS;

            // The new latitude follows from the spherical law of cosines along the course, where
            // bearing 0 is north and 90 is east.
            double lat = Math.Asin(
                Math.Sin(latA) * Math.Cos(angularDistance) +
                Math.Cos(latA) * Math.Sin(angularDistance) * Math.Cos(trueCourse));

            double dlon = Math.Atan2(
                Math.Sin(trueCourse) * Math.Sin(angularDistance) * Math.Cos(latA),
                Math.Cos(angularDistance) - Math.Sin(latA) * Math.Sin(lat));

            // Shifts by π, takes the remainder over a full turn and shifts back, so a positive
            // overshoot past π wraps to the negative side. Example: a result of 190° comes out as
            // -170°.
            double lon = Mod(lonA + dlon + Math.PI, Math.PI * 2) - Math.PI;

            latitudeDestination = lat * RADIANS_TO_DEGREES;
            longitudeDestination = lon * RADIANS_TO_DEGREES;
        }


        /// <summary>
        /// Gets the rectangle range.
        /// </summary>
        /// <param name="latitudeCenter">Latitude center.</param>
        /// <param name="longitudeCenter">Longitude center.</param>
        /// <param name="distance">Distance.</param>
        /// <param name="maxLatitude">Max latitude.</param>
        /// <param name="minLatitude">Minimum latitude.</param>
        /// <param name="maxLongitude">Max longitude.</param>
        /// <param name="minLongitude">Minimum longitude.</param>
        public static void GetRectRange(double latitudeCenter, double longitudeCenter, double distance, out double maxLatitude, out double minLatitude, out double maxLongitude, out double minLongitude)
        {
            double dummyLon;
            // North (0) and south (180) give the latitude bounds, and east (90) and west (-90)
            // give the longitude bounds, while the other coordinate of each point is discarded.
            // Example: a 1,000 km distance at the equator gives about ±8.98° of latitude.
            CalculateDerivedPosition(latitudeCenter, longitudeCenter, distance, 0, out maxLatitude, out dummyLon);
            CalculateDerivedPosition(latitudeCenter, longitudeCenter, distance, 180, out minLatitude, out dummyLon);
            CalculateDerivedPosition(latitudeCenter, longitudeCenter, distance, 90, out dummyLon, out maxLongitude);
            CalculateDerivedPosition(latitudeCenter, longitudeCenter, distance, -90, out dummyLon, out minLongitude);
        }

        /// <summary>
        /// Calculates the bearing.
        /// </summary>
        /// <returns>The bearing.</returns>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="longitude1">Longitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="longitude2">Longitude2.</param>
        public static double CalculateBearing(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            // The initial bearing from point 1 to point 2 is the atan2 of the east and north
            // components, in degrees within [-180, 180). Example: from (0,0) to (10,0), y is 0 and
            // x is positive, which gives 0, due north.
            double lat1 = latitude1 * DEGREES_TO_RADIANS;
            double lng1 = longitude1 * DEGREES_TO_RADIANS;
            double lat2 = latitude2 * DEGREES_TO_RADIANS;
            double lng2 = longitude2 * DEGREES_TO_RADIANS;
            double dlng = lng2 - lng1;
            double y = Math.Cos(lat2) * Math.Sin(dlng);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dlng);

            // When both components are exactly 0, 0 is returned directly instead of being passed to Atan2.
            if (x != 0 || y != 0)
            {
                double bearing = RADIANS_TO_DEGREES * Math.Atan2(y, x);
                // Atan2 already gives -180 to 180, so Wrap only turns exactly 180 into -180.
                return Wrap(bearing, -180, 180);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Distances the radians.
        /// </summary>
        /// <returns>The radians.</returns>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="longitude1">Longitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="longitude2">Longitude2.</param>
        public static double DistanceRadians(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            // The inputs must already be in radians. The haversine of the central angle is built
            // from the latitude and longitude differences and then turned back into the angle.
            return ArcHaverSine(HaverSineDistance(latitude1, latitude2, longitude1 - longitude2));
        }

        /// <summary>
        /// Computes the angle between.
        /// </summary>
        /// <returns>The angle between.</returns>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="longitude1">Longitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="longitude2">Longitude2.</param>
        public static double ComputeAngleBetween(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            // The degree entry point for DistanceRadians, returning the central angle in radians.
            // Example: (0,0) to (0,90) gives π/2.
            return DistanceRadians(DEGREES_TO_RADIANS * latitude1, DEGREES_TO_RADIANS * longitude1, DEGREES_TO_RADIANS * latitude2, DEGREES_TO_RADIANS * longitude2);
        }

        /// <summary>
        /// Computes the distance between.
        /// </summary>
        /// <returns>The distance between.</returns>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="longitude1">Longitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="longitude2">Longitude2.</param>
        public static double ComputeDistanceBetween(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            // The arc length is the angle in radians times the radius in meters. Example: π/2
            // times 6378137 is about 10,018,754 m.
            return ComputeAngleBetween(latitude1, longitude1, latitude2, longitude2) * EARTH_RADIUS_IN_METER;
        }

        /// <summary>
        /// Computes the offset origin.
        /// </summary>
        /// <returns><c>true</c>, if offset origin was computed, <c>false</c> otherwise.</returns>
        /// <param name="latitudeDestination">Latitude destination.</param>
        /// <param name="longitudeDestination">Longitude destination.</param>
        /// <param name="distance">Distance.</param>
        /// <param name="heading">Heading.</param>
        /// <param name="latitudeSource">Latitude source.</param>
        /// <param name="longitudeSource">Longitude source.</param>
        public static bool ComputeOffsetOrigin(double latitudeDestination, double longitudeDestination, double distance, double heading, out double latitudeSource, out double longitudeSource)
        {
            // Works as the inverse of CalculateDerivedPosition: it finds the start point that
            // reaches the given destination after travelling the given distance in meters on the
            // given heading. heading and distance are converted in place to radians and to an
            // angle.
            heading *= DEGREES_TO_RADIANS;
            distance /= EARTH_RADIUS_IN_METER;

            // n4 is the sine of the destination latitude. The source latitude's cosine solves a
            // quadratic built from these terms. A negative discriminant means no start point
            // exists, and the destination is returned with false.
            double n1 = Math.Cos(distance), n2 = Math.Sin(distance) * Math.Cos(heading),
                n3 = Math.Sin(distance) * Math.Sin(heading), n4 = Math.Sin(DEGREES_TO_RADIANS * latitudeDestination),
                discriminant = n2 * n2 * n1 * n1 + n1 * n1 * n1 * n1 - n1 * n1 * n4 * n4;

            if (discriminant < 0)
            {
                latitudeSource = latitudeDestination;
                longitudeSource = longitudeDestination;
                return false;
            }

            // The root with +√ is tried first. If its latitude lies outside ±90°, the −√ root is
            // tried, and if that also fails, the method returns false with the destination copied
            // out.
            double m1 = (n2 * n4 + Math.Sqrt(discriminant)) / (n1 * n1 + n2 * n2);

            // n5 is the matching sine of the source latitude, found by solving the
            // destination-latitude equation for it.
            double n5 = (n4 - n2 * m1) / n1;

            double latA = Math.Atan2(n5, m1);

            if (latA < -Math.PI / 2 || latA > Math.PI / 2)
            {
                m1 = (n2 * n4 - Math.Sqrt(discriminant)) / (n1 * n1 + n2 * n2);

                latA = Math.Atan2(n5, m1);
            }

            if (latA < -Math.PI / 2 || latA > Math.PI / 2)
            {
                latitudeSource = latitudeDestination;
                longitudeSource = longitudeDestination;
                return false;
            }

            // The longitude is the destination longitude minus the longitude change along the
            // course. It is returned without being wrapped into ±180°.
            double lonA = DEGREES_TO_RADIANS * longitudeDestination - Math.Atan2(n3, n1 * Math.Cos(latA) - n2 * Math.Sin(latA));

            latitudeSource = RADIANS_TO_DEGREES * latA;
            longitudeSource = RADIANS_TO_DEGREES * lonA;

            return true;
        }


        /// <summary>
        /// Interpolate the specified latitude1, longitude1, latitude2, longitude2, fraction, latitudeDestination and longitudeDestination.
        /// </summary>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="longitude1">Longitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="longitude2">Longitude2.</param>
        /// <param name="fraction">Fraction.</param>
        /// <param name="latitudeDestination">Latitude destination.</param>
        /// <param name="longitudeDestination">Longitude destination.</param>
        public static void Interpolate(double latitude1, double longitude1, double latitude2, double longitude2, double fraction, out double latitudeDestination, out double longitudeDestination)
        {
            // Uses spherical linear interpolation. Fraction 0 returns point 1, fraction 1 returns
            // point 2, and 0.5 returns the midpoint of the shorter arc. The two unit vectors are
            // weighted by a and b, and the sum is turned back into latitude and longitude.
            double lat1 = DEGREES_TO_RADIANS * latitude1;
            double lng1 = DEGREES_TO_RADIANS * longitude1;
            double lat2 = DEGREES_TO_RADIANS * latitude2;
            double lng2 = DEGREES_TO_RADIANS * longitude2;

            double cosLat1 = Math.Cos(lat1);
            double cosLat2 = Math.Cos(lat2);
            double angle = ComputeAngleBetween(latitude1, longitude1, latitude2, longitude2);
            double sinAngle = Math.Sin(angle);

            // Points closer than about 1e-6 radians, roughly 6 m at this radius, return point 1,
            // which avoids dividing by a near-zero sine. Identical points land here, and so do
            // antipodal points, because sin π is nearly 0.
            if (sinAngle < 1E-6)
            {
                latitudeDestination = latitude1;
                longitudeDestination = longitude1;
                return;
            }

            // Example: fraction 0.5 over a 90° arc gives a = b = sin 45° / sin 90°, about 0.7071.
            double a = Math.Sin((1.0 - fraction) * angle) / sinAngle;
            double b = Math.Sin(fraction * angle) / sinAngle;

            double x = a * cosLat1 * Math.Cos(lng1) + b * cosLat2 * Math.Cos(lng2);
            double y = a * cosLat1 * Math.Sin(lng1) + b * cosLat2 * Math.Sin(lng2);
            double z = a * Math.Sin(lat1) + b * Math.Sin(lat2);

            // Latitude comes from z over the equatorial component and longitude from atan2(y, x),
            // so the longitude is always within -180 to 180.
            latitudeDestination = Math.Atan2(z, Math.Sqrt(x * x + y * y));
            longitudeDestination = Math.Atan2(y, x);

            latitudeDestination *= RADIANS_TO_DEGREES;
            longitudeDestination *= RADIANS_TO_DEGREES;
        }

        /// <summary>
        /// Havers the sine.
        /// </summary>
        /// <returns>The sine.</returns>
        /// <param name="x">The x coordinate.</param>
        public static double HaverSine(double x)
        {
            // hav(x) = sin²(x/2). For example, hav(π) = 1 and hav(π/2) = 0.5.
            double halveSine = Math.Sin(x * 0.5);
            return halveSine * halveSine;
        }


        /// <summary>
        /// Archaves the sine.
        /// </summary>
        /// <returns>The sine.</returns>
        /// <param name="x">The x coordinate.</param>
        public static double ArcHaverSine(double x)
        {
            // This inverts HaverSine for inputs in [0, 1]. Values outside that range give NaN from
            // Sqrt or Asin.
            return 2.0 * Math.Asin(Math.Sqrt(x));
        }

        /// <summary>
        /// Sinfs the have sine.
        /// </summary>
        /// <returns>The fs have sine.</returns>
        /// <param name="haversine">Haversine.</param>
        public static double SinFromHaverSine(double haversine)
        {
            // Gives sin x from h = hav(x), using sin x = 2·√(h(1−h)). It always returns the
            // non-negative root: h = 0.5 gives 1.
            return 2.0 * Math.Sqrt(haversine * (1.0 - haversine));
        }

        /// <summary>
        /// Havers the fs sine.
        /// </summary>
        /// <returns>The fs sine.</returns>
        /// <param name="x">The x coordinate.</param>
        public static double HaverSineFromSin(double x)
        {
            double xSquared = x * x;
            // Inverts SinFromHaverSine for the smaller angle. It is written as x²/(1+√(1−x²))/2
            // rather than (1−√(1−x²))/2 to avoid cancellation when x is small. Example: x = 1
            // gives 0.5.
            return xSquared / (1.0 + Math.Sqrt(1.0 - xSquared)) * 0.5;
        }


        /// <summary>
        /// Sins the sum fs have sine.
        /// </summary>
        /// <returns>The sum fs have sine.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public static double SinSumFromHaverSine(double x, double y)
        {
            double out1 = Math.Sqrt(x * (1.0 - x));
            double out2 = Math.Sqrt(y * (1.0 - y));
            // Gives the sine of the sum of two angles from their haversines. With s = √(h(1−h))
            // for each angle, sin(a+b) = 2(s1 + s2 − 2(s1·h2 + s2·h1)). Example: both inputs 0.5,
            // two right angles, give 0.
            return 2.0 * (out1 + out2 - 2.0 * (out1 * y + out2 * x));
        }

        /// <summary>
        /// Havers the sine distance.
        /// </summary>
        /// <returns>The sine distance.</returns>
        /// <param name="latitude1">Latitude1.</param>
        /// <param name="latitude2">Latitude2.</param>
        /// <param name="dLng">D lng.</param>
        public static double HaverSineDistance(double latitude1, double latitude2, double dLng)
        {
            // The haversine formula in radians: hav(Δlat) + cos lat1 · cos lat2 · hav(Δlng). It
            // gives the haversine of the central angle, from 0 for equal points to 1 for
            // antipodes.
            return HaverSine(latitude1 - latitude2) + HaverSine(dLng) * Math.Cos(latitude1) * Math.Cos(latitude2);
        }

        /// <summary>
        /// Clamp the specified x, low and high.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="low">Low.</param>
        /// <param name="high">High.</param>
        public static double Clamp(double x, double low, double high)
        {
            // Assumes low ≤ high, and the low test runs first.
            if (x < low)
            {
                return low;
            }
            if (x > high)
            {
                return high;
            }
            return x;
        }


        /// <summary>
        /// Mod the specified x and y.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public static double Mod(double x, double y)
        {
            // The result takes the divisor's sign, unlike C#'s %: Mod(-30, 360) = 330, while -30 %
            // 360 = -30.
            return ((x % y) + y) % y;
        }

        /// <summary>
        /// Wrap the specified value, min and max.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="min">Minimum.</param>
        /// <param name="max">Max.</param>
        public static double Wrap(double value, double min, double max)
        {
            // Values already in [min, max) are returned as they are, and others are shifted by
            // whole periods of max − min. Example: Wrap(190, -180, 180) = Mod(370, 360) − 180 =
            // -170.
            if (value >= min && value < max)
            {
                return value;
            }

            return GeoPosition.Mod(value - min, max - min) + min;
        }

        /// <summary>
        /// The distance unit.
        /// </summary>
        public enum DistanceUnit
        {
            /// <summary>
            /// These are the units that CalculateDistance can convert meters into.
            /// </summary>
            METER,
            KILOMETER,
            MILE,
            NAUTIC_MILE
        }

        /// <summary>
        /// The speed unit.
        /// </summary>
        public enum SpeedUnit
        {
            KILOMETERS_PER_HOUR,
            MILES_PER_HOUR,
            KNOT
        }
    }
}
