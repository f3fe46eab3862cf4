using SeltaVel.Core.Units;
using UnityEngine;

namespace SeltaVel.GridCasts.Example
{
    /// <summary>
    /// A hit on a voxel block, as deep as one cell at most.
    /// </summary>
    public class VoxelHit : BasicHit
    {
        /// <summary>
        /// Marks the hit in use; its world-space values are computed on first read.
        /// </summary>
        public override void CheckHit()
        {
            Setup(Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero);
        }

        public override Length GetMaximumMaterialThickness()
        {
            return new Length(1);
        }
    }
}
