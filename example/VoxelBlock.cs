using SeltaVel.Core.Types;
using SeltaVel.GridCasts.Interfaces;
using UnityEngine;

namespace SeltaVel.GridCasts.Example
{
    /// <summary>
    /// One block of a construct; a destroyed block stays in its cell with Alive false.
    /// </summary>
    public class VoxelBlock : IElement
    {
        public VoxelBlock(VoxelConstruct construct, Vector3i cell)
        {
            Construct = construct;
            Cell = cell;
        }

        public VoxelConstruct Construct { get; }
        public Vector3i Cell { get; }
        public bool Alive { get; set; } = true;

        public bool IsEmptyOrDead() => !Alive;
        public bool SomethingAlive() => Alive;

        /// <summary>
        /// Adds one hit on the face the ray crossed; the walk sets its exit point and depth on the
        /// next step.
        /// </summary>
        public bool GenerateGridCastHits<T>(IGridHitAdder<T> hits, float totalDistanceTravelled,
                                            Vector3 localNormalOnEdgeOfBlock, Vector3 relativeLocalOrigin,
                                            Vector3 relativeLocalDirection, float speedRatio) where T : IHit
        {
            VoxelHit hit = new VoxelHit
            {
                TotalLengthOfRay = totalDistanceTravelled,
                LocalNormal = localNormalOnEdgeOfBlock,
                InPointLocal = relativeLocalOrigin,
                CellInPointLocal = relativeLocalOrigin,
                RayLocalDirection = relativeLocalDirection,
                RayDirection = hits.Direction,
                LocalVoxelPosition = Cell,
                TransformationTransform = Construct,
                PleaseResetTheLocalOutPoint = OutpointResetType.GenPenDepthAndOutpoint
            };
            hits.AddHit((T) (IHit) hit);
            return true;
        }
    }
}
