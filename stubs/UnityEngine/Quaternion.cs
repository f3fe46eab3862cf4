// Stands in for the Unity engine's Quaternion: only the members that this project calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A rotation held as a unit quaternion.
    /// </summary>
    public struct Quaternion
    {
        private readonly float _x;
        private readonly float _y;
        private readonly float _z;
        private readonly float _w;

        private Quaternion(float x, float y, float z, float w)
        {
            float length = (float) Math.Sqrt(x * x + y * y + z * z + w * w);
            _x = x / length;
            _y = y / length;
            _z = z / length;
            _w = w / length;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// The shortest rotation that turns fromDirection into toDirection; opposite directions
        /// turn half a circle about an axis at right angles to them.
        /// </summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized;
            Vector3 to = toDirection.normalized;
            if (from == Vector3.zero || to == Vector3.zero)
            {
                return identity;
            }
            float cosine = Vector3.Dot(from, to);
            if (cosine < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(new Vector3(1f, 0f, 0f), from);
                if (axis.magnitude < 1e-3f)
                {
                    axis = Vector3.Cross(new Vector3(0f, 1f, 0f), from);
                }
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 cross = Vector3.Cross(from, to);
            return new Quaternion(cross.x, cross.y, cross.z, 1f + cosine);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation._x, rotation._y, rotation._z);
            Vector3 twice = Vector3.Cross(axis, point) * 2f;
            return point + twice * rotation._w + Vector3.Cross(axis, twice);
        }
    }
}
