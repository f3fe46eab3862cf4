/*
 * A read-only summary of a cast's result that needs no knowledge of the hit type.
 */
using SeltaVel.Core.Intersections;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public interface IHitCollectionUntyped
    {
        IHit FirstHit { get; }
        int HitCount { get; }
        bool HitSomething { get; }
    }
}
