/*
 * Wraps a distance in meters, with a minimum and strict comparisons that work on the meters alone.
 */
using System;

namespace SeltaVel.Core.Units
{
    /// <summary>
    /// A distance in meters.
    /// </summary>
    public struct Length
    {
        public Length(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Length Min(Length a, Length b)
        {
            // When both are equal, the first argument is returned.
            return a.Meters <= b.Meters ? a : b;
        }

        public static bool operator >(Length a, Length b) => a.Meters > b.Meters;
        public static bool operator <(Length a, Length b) => a.Meters < b.Meters;
    }
}
