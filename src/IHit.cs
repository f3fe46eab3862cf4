/*
 * The contract for one hit record as BasicHit implements it. It covers entry and exit points in
 * local and global space, normals, penetration, the conditions on each side, the pending
 * exit-point reset and the recycle hook used by pooling collections. HitCollection sorts and
 * classifies through it, and GridCastInternal calls ResetLocalOutpoint on it.
 */
using SeltaVel.Core.Types;
using SeltaVel.Core.Units;
using SeltaVel.Core.UniverseRepresentation;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public interface IHit
    {
        float DistanceToFreeSurface { get; }
        BarrierCondition From { get; set; }
        BarrierCondition Into { get; set; }
        Vector3 GlobalNormal { get; }
        Vector3 GlobalNormalOutHole { get; }
        Vector3 InPointGlobal { get; }
        Vector3 InPointLocal { get; set; }
        Vector3 LocalNormal { get; set; }
        Vector3i LocalVoxelPosition { get; set; }
        Vector3 OutPointGlobal { get; }
        Vector3 OutPointLocal { get; set; }
        Quaternion ParticleEffectRotation { get; }
        Quaternion ParticleEffectRotationOutHole { get; }
        Length PenetrationLengthIntoBlock { get; set; }
        OutpointResetType PleaseResetTheLocalOutPoint { get; set; }
        Vector3 RayDirection { get; set; }
        Vector3 RayLocalDirection { get; set; }
        float TotalLengthOfRay { get; set; }
        ITransformer TransformationTransform { get; set; }
        Angle IncidenceAngle(Vector3 velocityVector);
        void ResetLocalOutpoint(Length distanceToNextEdge, Vector3 rayGridPosition, Vector3 rayGridDirection);
        Vector3 Ricochet(Vector3 velocityVector);
        void CheckHit();
        void Recycle(bool calledProperly = true);
    }
}
