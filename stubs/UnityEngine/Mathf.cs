// Stands in for the Unity engine's Mathf: only the members that this project calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float helpers.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static int CeilToInt(float f) => (int) Math.Ceiling(f);

        /// <summary>
        /// Halves round to the even whole number.
        /// </summary>
        public static int RoundToInt(float f) => (int) Math.Round(f);

        public static float Min(params float[] values)
        {
            float result = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                result = Math.Min(result, values[i]);
            }
            return result;
        }

        public static float Max(float a, float b) => Math.Max(a, b);
    }
}
