using UnityEngine;

namespace SeltaVel.Core.Geometry
{
    /// <summary>
    /// An axis-aligned box in world space.
    /// </summary>
    public interface IAABB
    {
        /// <summary>
        /// The corner with the smallest coordinates.
        /// </summary>
        Vector3 m { get; }

        /// <summary>
        /// The corner with the largest coordinates.
        /// </summary>
        Vector3 M { get; }
    }
}
