namespace SeltaVel.GridCasts.Example
{
    /// <summary>
    /// Casts the rays of a VoxelHitCollection through voxel constructs.
    /// </summary>
    public class VoxelCaster : GridCaster<VoxelHit, VoxelHitCollection>
    {
        public VoxelCaster(VoxelHitCollection hits) : base(hits)
        {
        }
    }
}
