/*
 * Builds and caches a ring of positions around a center for a given radius in meters. The
 * constructor and UpdateCircle both copy the center and regenerate the points through
 * GenerateCircleCoordinates. UpdateCircle skips regeneration and returns false when the center and
 * radius are unchanged. The parameterless constructor leaves Center and the point list null.
 */
using System.Collections.Generic;
using Pritarix.Standard.ExtensionsUtils;
using static System.Math;

namespace Pritarix.Standard.Azure.Location
{

    public class GeoCircle
    {
        public GeoCircle()
        {
            RadiusInMeter = 1;
        }

        public GeoCircle(BasicPosition center, double radiusInMeter)
        {
            Center = new BasicPosition(center);
            RadiusInMeter = radiusInMeter;
            CirconferencePositions = new List<BasicPosition>();
            CirconferencePositions = GenerateCircleCoordinates(center, radiusInMeter);
        }


        public BasicPosition Center { get; set; }

        public double RadiusInMeter { get; set; }

        public List<BasicPosition> CirconferencePositions { get; set; }
        public bool UpdateCircle(BasicPosition center, double radiusInMeter)
        {
            // A null center argument throws NullReferenceException on every branch. The unchanged
            // test uses exact equality of doubles.
            if (Center == null) Center = new BasicPosition(center);
            else if (Center.Latitude == center.Latitude && Center.Longitude == center.Longitude &&
                     RadiusInMeter == radiusInMeter) return false;
            else Center = new BasicPosition(center);
            RadiusInMeter = radiusInMeter;

            CirconferencePositions = GenerateCircleCoordinates(center, radiusInMeter);
            return true;

        }
        public static List<BasicPosition> GenerateCircleCoordinates(BasicPosition center, double radiusInMeter)
        {
            // convert coordinates to radians
            double radLat = center.Latitude.ToRadians();
            double radLong = center.Longitude.ToRadians();
            // Converts the radius in meters to an angular distance on a sphere of radius 6378137
            // m; for example, 2 m gives about 3.1e-7 rad.
            double RadiusInRadians = radiusInMeter / 6378137;

            List<BasicPosition> circleCoordinates = new List<BasicPosition>();

            // loop through each degree of the circle and compute the matching point
            for (int i = 0; i <= 360; i++)
            {
                double Radial = ((double)i).ToRadians();

                // Spherical destination-point formula: the latitude reached from the center after
                // travelling the angular radius along bearing Radial. The longitude is an offset
                // from the center's longitude.
                double latitude = Asin(Sin(radLat) * Cos(RadiusInRadians) + Cos(radLat) * Sin(RadiusInRadians) * Cos(Radial));
                double longitude = radLong + Atan2(Sin(Radial) * Sin(RadiusInRadians) * Cos(radLat), Cos(RadiusInRadians) - Sin(radLat) * Sin(latitude));

                // pass the converted coordinates into a basic location position
                var basicPosition = new BasicPosition(latitude.ToDegrees(), longitude.ToDegrees());

                // add the coordinate to the collection
                circleCoordinates.Add(basicPosition);
            }
            return circleCoordinates;

        }

    }
}
