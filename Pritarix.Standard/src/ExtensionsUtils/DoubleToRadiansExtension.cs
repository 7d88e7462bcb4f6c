/*
 * Converts angles by scaling with π/180 or 180/π; for example, 180.0.ToRadians() returns Math.PI.
 */
using System;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class DoubleToRadiansExtension
    {
        //Static Methods
        public static double ToRadians(this double degrees)
        {
            return degrees * Math.PI / 180;
        }

        public static double ToDegrees(this double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
