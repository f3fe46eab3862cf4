using UnityEngine;

namespace SeltaVel.Core.Help
{
    /// <summary>
    /// Moves points between a frame's local space and world space.
    /// </summary>
    public static class Transforms
    {
        /// <summary>
        /// Rotates the local point by the frame's rotation, then moves it by the frame's position.
        /// </summary>
        public static Vector3 LocalToGlobal(Vector3 local, Vector3 position, Quaternion rotation)
        {
            return position + rotation * local;
        }
    }
}
