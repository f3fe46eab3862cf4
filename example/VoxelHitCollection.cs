using UnityEngine;

namespace SeltaVel.GridCasts.Example
{
    /// <summary>
    /// The hits of one ray through voxel constructs.
    /// </summary>
    public class VoxelHitCollection : HitCollection<VoxelHit>
    {
        public VoxelHitCollection(Vector3 p, Vector3 d, float r, int surfacesToHit, bool countStartingPoint)
            : base(p, d, r, surfacesToHit, countStartingPoint)
        {
        }
    }
}
