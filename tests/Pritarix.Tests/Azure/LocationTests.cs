using System;
using System.Collections.Generic;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Location.UserPositions;
using Xunit;

namespace Pritarix.Tests.Azure
{
    public class LocationTests
    {
        [Fact]
        public void DerivedPositionLiesAtTheGivenRangeAndBearing()
        {
            var start = new TimedPosition(45.0, 5.0);
            var end = start.CalculateDerivedPosition(1000, 90);

            Assert.Equal(1000, GeoPosition.CalculateDistance(start, end), 1);
            Assert.Equal(90, GeoPosition.CalculateBearing(start, end), 0);
        }

        [Fact]
        public void PathLengthIsTheSumOfItsLegs()
        {
            var a = new TimedPosition(45.0, 5.0);
            var b = new TimedPosition(45.01, 5.0);
            var c = new TimedPosition(45.01, 5.02);

            var expected = GeoPosition.CalculateDistance(a, b) + GeoPosition.CalculateDistance(b, c);
            Assert.Equal(expected, GeoPosition.ComputePathLength(new List<TimedPosition> { a, b, c }), 1);
        }

        [Fact]
        public void CircleIsRedrawnOnlyWhenItMoves()
        {
            // Callers set the radius first, as CircleUserPosition does.
            var circle = new GeoCircle { RadiusInMeter = 100 };
            Assert.True(circle.UpdateCircle(new BasicPosition(45.0, 5.0), circle.RadiusInMeter));
            Assert.Equal(361, circle.CirconferencePositions.Count);
            Assert.All(circle.CirconferencePositions, p => Assert.Equal(100, GeoPosition.CalculateDistance(circle.Center, p), 1));
            Assert.False(circle.UpdateCircle(new BasicPosition(45.0, 5.0), circle.RadiusInMeter));
        }

        [Fact]
        public void CircleBuiltAroundACenterIsNotRedrawnThere()
        {
            var circle = new GeoCircle(new BasicPosition(45.0, 5.0), 100);

            Assert.Equal(100, circle.RadiusInMeter);
            Assert.False(circle.UpdateCircle(new BasicPosition(45.0, 5.0), 100));
        }

        [Fact]
        public void NewUserPositionReportsTheUserShown()
        {
            var user = new UserPosition();
            var shown = false;
            user.UserLocationUpdated += (s, e) => shown = e.ShowUserLocation;

            user.UpdateUserLocation(new TimedPosition(45.0, 5.0), 10, 5, UpdateOperationType.BY_TIME);

            Assert.True(shown);
        }

        [Fact]
        public void UserPositionSkipsFixesTooSoonAndTooNear()
        {
            var user = new CircleUserPosition();
            var events = 0;
            user.UserLocationUpdated += (s, e) => events++;
            var t0 = new DateTime(2024, 6, 1, 10, 0, 0, DateTimeKind.Utc);

            Assert.True(user.UpdateUserLocation(new TimedPosition(45.0, 5.0, t0), 10, 5, UpdateOperationType.BY_TIME_AND_DISTANCE));
            Assert.False(user.UpdateUserLocation(new TimedPosition(45.001, 5.0, t0.AddSeconds(2)), 10, 5, UpdateOperationType.BY_TIME_AND_DISTANCE));
            Assert.True(user.UpdateUserLocation(new TimedPosition(45.001, 5.0, t0.AddSeconds(30)), 10, 5, UpdateOperationType.BY_TIME_AND_DISTANCE));
            Assert.Equal(2, events);
        }
    }
}
