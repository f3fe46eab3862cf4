using System;
using UnityEngine;

namespace SeltaVel.Core.Intersections
{
    /// <summary>
    /// Tests a ray against an axis-aligned box, one pair of faces at a time.
    /// </summary>
    public class RayCuboidIntersection
    {
        /// <summary>
        /// After a successful check: the distance along the ray to where it enters the box, 0 when
        /// it starts inside.
        /// </summary>
        public float Range { get; private set; }

        /// <summary>
        /// True when the ray meets the box between its origin and range; distances are in units of
        /// the direction's length.
        /// </summary>
        public bool CheckAligned(Vector3 min, Vector3 max, Vector3 origin, Vector3 direction, float range)
        {
            float enter = 0f;
            float exit = range;
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0f)
                {
                    // Parallel to these faces: the ray stays between them or never reaches them.
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float toMin = (min[axis] - origin[axis]) / direction[axis];
                float toMax = (max[axis] - origin[axis]) / direction[axis];
                enter = Math.Max(enter, Math.Min(toMin, toMax));
                exit = Math.Min(exit, Math.Max(toMin, toMax));
                if (enter > exit)
                {
                    return false;
                }
            }
            Range = enter;
            return true;
        }
    }
}
