/*
 * The full typed collection contract, joining the untyped read view and the hit-adding view with
 * the ray start, range, barrier conditions, surface limit and sorting.
 */
using System.Collections.Generic;
using SeltaVel.Core.Intersections;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public interface IHitCollection<T> : IHitCollectionUntyped, IGridHitAdder<T> where T : IHit
    {
        bool CountStartingPoint { get; set; }
        List<T> SortedHits { get; }
        Vector3 Position {get;}
        //Direction inherits
        float Range { get; }
        BarrierCondition InitialBarrierCondition { get; set; }
        BarrierCondition FinalBarrierCondition { get; }
        int SurfacesToHit { get; }
        void AddAndSort(T newHit);
        void Sort();
        int HitCount { get; }
    }
}
