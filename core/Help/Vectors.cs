using System;
using UnityEngine;

namespace SeltaVel.Core.Help
{
    /// <summary>
    /// Component-wise vector helpers.
    /// </summary>
    public static class Vectors
    {
        /// <summary>
        /// Rounds each component to the nearest whole number, so a point in a cell gives the
        /// cell's centre.
        /// </summary>
        public static Vector3 Round(Vector3 v)
        {
            return new Vector3((float) Math.Round(v.x), (float) Math.Round(v.y), (float) Math.Round(v.z));
        }
    }
}
