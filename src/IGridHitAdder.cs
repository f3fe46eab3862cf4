/*
 * The narrow view of a collection that elements get while generating hits: the ray direction, the
 * filter flags, the current count, and AddHit.
 */
using SeltaVel.Core.Intersections;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public interface IGridHitAdder<T> where T : IHit
    {
        bool ReturnLightBlocks { get; set; }
        void AddHit(T newHit);
        Vector3 Direction{get;}
        bool IgnoreCutAwayBlocks { get; }
        int HitCount { get; }
        bool IgnoreMeshes { get; }
    }
}
