using System;
using UnityEngine;

namespace SeltaVel.Core.Types
{
    /// <summary>
    /// The whole-number position of a cell in a voxel grid.
    /// </summary>
    public struct Vector3i
    {
        public int x;
        public int y;
        public int z;

        public Vector3i(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The cell that holds the point: cell n reaches from n - 0.5 up to n + 0.5.
        /// </summary>
        public static explicit operator Vector3i(Vector3 v)
        {
            return new Vector3i(ToCell(v.x), ToCell(v.y), ToCell(v.z));
        }

        public static explicit operator Vector3(Vector3i v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        private static int ToCell(float f)
        {
            return (int) Math.Floor(f + 0.5f);
        }

        public override string ToString()
        {
            return $"({x}, {y}, {z})";
        }
    }
}
