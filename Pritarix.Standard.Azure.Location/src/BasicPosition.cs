/*
 * Holds a latitude/longitude pair in degrees with value equality: two positions are equal when
 * both coordinates match exactly, and subclasses pass the type check. The two-argument constructor
 * clamps latitude to [-90, 90] and longitude to [-180, 180], and Json.NET uses it when
 * deserializing. The parameterless constructor, the copy constructor and the property setters do
 * not clamp.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Pritarix.Standard.Azure.Location
{
    /// <summary>
    /// Basic position values (Latitude,Longitude)
    /// </summary>
    public class BasicPosition
    {
        #region Constructor

        public BasicPosition()
        {
            Latitude = 0;
            Longitude = 0;
        }

        [JsonConstructor]
        public BasicPosition(double latitude, double longitude)
        {
            // Out-of-range input is pinned, not wrapped: for example, (95, -200) becomes (90,
            // -180).
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public BasicPosition(BasicPosition position)
        {
            Latitude = position.Latitude;
            Longitude = position.Longitude;
        }
        #endregion

        #region Properties

        [JsonProperty] public double Latitude { get; set; }

        [JsonProperty] public double Longitude { get; set; }


        #endregion

        #region Basic method

        public static bool IsSameOrSubclass(Type baseClass, Type derivedClass)
        {
            // True when derivedClass is baseClass itself or derives from it, so any BasicPosition
            // subclass passes the type check in IsSameLocation and Equals.
            return IntrospectionExtensions.GetTypeInfo(baseClass).IsAssignableFrom(IntrospectionExtensions.GetTypeInfo(derivedClass));

        }

        public virtual bool IsSameLocation(BasicPosition otherPosition)
        {
            return (otherPosition != null && IsSameOrSubclass(typeof(BasicPosition), otherPosition.GetType())
               && Latitude == otherPosition.Latitude && Longitude == otherPosition.Longitude);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !IsSameOrSubclass(typeof(BasicPosition), obj.GetType()))
                return false;

            var timePos = (BasicPosition)obj;
            return Latitude == timePos.Latitude
                   && Longitude == timePos.Longitude;
        }

        public override int GetHashCode()
        {
            int hashCode = Latitude.GetHashCode();
            // Combines only the fields that Equals compares, so equal positions always get equal
            // hash codes.
            hashCode = (hashCode * 397) ^ Longitude.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(BasicPosition left, BasicPosition right)
        {
            // This resolves to the static object.Equals, which handles nulls and identical
            // references before calling the instance Equals, so it does not recurse into this
            // operator.
            return Equals(left, right);
        }

        public static bool operator !=(BasicPosition left, BasicPosition right)
        {
            return !Equals(left, right);
        }
        #endregion

    }
}
