/*
 * Holds one ray's settings and the hits found along it, and turns the raw hits into an ordered,
 * classified result. A constructor or Setup stores the start, the normalized direction, the range
 * and the surface limit. ApplyConstructVelocity can restate the ray relative to a moving
 * construct. Hits arrive through AddHit or AddAndSort while GridCastInternal walks each entity.
 * Sort then orders them, labels what lies on each side of every surface and trims the list to
 * SurfacesToHit. FinishedWithForNow recycles the hits and is expected before the next Setup.
 */
using System.Collections.Generic;
using SeltaVel.Core.Intersections;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Units;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public abstract class HitCollection<T> : IHitCollection<T> where T : IHit
    {
        public bool ReturnLightBlocks { get; set; }
        public bool IgnoreMeshes { get; set; }
        /// <summary>
        /// Sort uses it only as the From of a first hit at ray distance 0, i.e. one in the starting
        /// cell.
        /// </summary>
        public BarrierCondition InitialBarrierCondition { get; set; }
        /// <summary>
        /// Written only by Sort: Air when there are no hits, otherwise depending on whether the
        /// deepest exit reaches the end of the range.
        /// </summary>
        public BarrierCondition FinalBarrierCondition { get; private set; }
        public RayCuboidIntersection IntersectionCalculator { get; } = new RayCuboidIntersection();

        public List<T> SortedHits { get; } = new List<T>();
        public Vector3 Position { get; private set; }
        public Vector3 Direction {get; set;}
        public float Range { get; private set; }
        public int SurfacesToHit { get; private set; }
        public bool CountStartingPoint { get; set; }
        public bool IgnoreCutAwayBlocks { get; set; }
        
        public bool UseRelativeVelocity { get; set; }
        public Vector3 ProjectileVelocity { get; set; }
        public Vector3 RelativeDirection { get; set; }
        /// <summary>
        /// Projectile speed divided by speed relative to the construct; it stays 1 until
        /// ApplyConstructVelocity runs. GridCastInternal multiplies relative step lengths by it to
        /// get real distances.
        /// </summary>
        public float SpeedRatio { get; private set; }
        public float RelativeRange { get; private set; }
        
        /// <summary>
        /// Same as the plain constructor, but it also turns on relative velocity with the given
        /// projectile velocity.
        /// </summary>
        protected HitCollection(Vector3 p, Vector3 d, float r, int surfacesToHit, bool countStartingPoint, Vector3 projectileVelocity) : this (p, d, r, surfacesToHit, countStartingPoint)
        {
            UseRelativeVelocity = true;
            ProjectileVelocity = projectileVelocity;
        }

        protected HitCollection(Vector3 p, Vector3 d, float r, int surfacesToHit, bool countStartingPoint)
        {
            ReturnLightBlocks = false;
            SortedHits.Clear();
            SurfacesToHit = surfacesToHit;
            CountStartingPoint = countStartingPoint;
            Position = p;
            Direction = d.normalized;
            Range = r;
            RelativeDirection = Direction;
            SpeedRatio = 1;
            RelativeRange = Range;
        }

        /// <summary>
        /// Leaves every property at its default, for collections that are configured later through
        /// Setup.
        /// </summary>
        protected HitCollection()
        {
        }
        
        public void Setup(Vector3 p, Vector3 d, float r, int surfacesToHit, bool countStartingPoint,
                          Vector3 projectileVelocity)
        {
            Setup(p, d, r, surfacesToHit, countStartingPoint);
            UseRelativeVelocity = true;
            ProjectileVelocity = projectileVelocity;
        }
        
        /// <summary>
        /// Resets the ray and the derived relative values. Hits still present mean
        /// FinishedWithForNow was not called; they are logged and then cleared.
        /// </summary>
        public void Setup(Vector3 p, Vector3 d, float r, int surfacesToHit, bool countStartingPoint)
        {
            ReturnLightBlocks = false;
            if (SortedHits.Count != 0)
            {
                AdvLogger.LogError("The collection was not finished with- so it's still got entries in it now", LogOptions.ConsoleLog | LogOptions.LogToFile);
            }
            SortedHits.Clear();
            SurfacesToHit = surfacesToHit;
            CountStartingPoint = countStartingPoint;
            Position = p;
            Direction = d.normalized;
            Range = r;
            RelativeDirection = Direction;
            SpeedRatio = 1;
            RelativeRange = Range;
        }

        /// <summary>
        /// Example: projectile (100,0,0) and construct (50,0,0) give relative (50,0,0), direction
        /// (1,0,0), SpeedRatio 2 and, for Range 1000, RelativeRange 500, which the walk turns back
        /// into 1000 real units. Range rather than RelativeRange is divided, so repeated calls do
        /// not compound.
        /// </summary>
        public void ApplyConstructVelocity(Vector3 constructVelocity)
        {
            Vector3 relativeVelocity = ProjectileVelocity - constructVelocity;
            float magnitude = relativeVelocity.magnitude;
            RelativeDirection = relativeVelocity / magnitude;
            SpeedRatio = ProjectileVelocity.magnitude / magnitude;
            RelativeRange = Range / SpeedRatio;
        }
        
        /// <summary>
        /// Recycles every hit and then empties the list, which lets the next Setup run without
        /// logging an error.
        /// </summary>
        public void FinishedWithForNow()
        {
            for (int i = SortedHits.Count - 1; i >= 0; i--)
            {
                SortedHits[i].Recycle();
            }
            SortedHits.Clear();
        }
        #region Interface code

        public int HitCount => SortedHits.Count;
        public bool HitSomething => HitCount > 0;
        /// <summary>
        /// Indexing an empty List throws, so check HitSomething first.
        /// </summary>
        public T FirstHit => SortedHits[0];
        IHit IHitCollectionUntyped.FirstHit => FirstHit;
     
        /// <summary>
        /// Appends without ordering, since Sort orders later, and calls CheckHit once the hit is in
        /// the list.
        /// </summary>
        public void AddHit(T newHit)
        {
            SortedHits.Add(newHit);
            newHit.CheckHit();
        }

        /// <summary>
        /// Inserts before the first hit that is strictly further, so a hit at an equal distance
        /// goes after the existing ones; unlike AddHit it does not call CheckHit.
        /// </summary>
        public void AddAndSort(T newHit)
        {
            for (int i = 0; i < HitCount; i++)
            {
                if (SortedHits[i].TotalLengthOfRay > newHit.TotalLengthOfRay)
                {
                    SortedHits.Insert(i, newHit);
                    return;
                }
            }
            SortedHits.Add(newHit);

        }
        
        #endregion
        
        /// <summary>
        /// Orders hits by ray distance and sets From and Into on each, then sets
        /// FinalBarrierCondition, then drops hits beyond SurfacesToHit.
        /// </summary>
        public void Sort()
        {
            // Two surfaces closer than this count as touching, e.g. an exit at 10.1 and the next
            // entry at 10.103 are treated as solid to solid, while an entry at 10.2 is reached
            // through air.
            const float tolerance = 0.005f;

            if (HitCount <= 0)
            {
                FinalBarrierCondition = BarrierCondition.Air;
            }
            else
            {
                // List.Sort is not stable, so hits at equal distances may come out in any order.
                if (HitCount > 1)
                {
                    //Sort the hits from closest to furthest distance.
                    SortedHits.Sort((x, y) => x.TotalLengthOfRay.CompareTo(y.TotalLengthOfRay));
                }

                IHit previous = SortedHits[0];
                // A hit at distance 0 lies at the ray's start, so it is entered from the caller's
                // initial condition rather than from air.
                if (previous.TotalLengthOfRay == 0)
                {
                    previous.From = InitialBarrierCondition;
                }
                else
                {
                    previous.From = BarrierCondition.Air;
                }

                // The furthest exit seen so far, so a thin block inside a thicker one does not end
                // the solid run: hits at 10 (exit 10.5), 10.2 (exit 10.3) and 10.4 make the third
                // hit Solid even though the second exits at 10.3.
                float prevMaxDist = SortedHits[0].DistanceToFreeSurface;
                for (int i = 1; i < HitCount; i++)
                {
                    IHit current = SortedHits[i];
                    if (current.TotalLengthOfRay <= prevMaxDist + tolerance)
                    {
                        current.From = BarrierCondition.Solid;
                        previous.Into = BarrierCondition.Solid;
                    }
                    else
                    {
                        current.From = BarrierCondition.Air;
                        previous.Into = BarrierCondition.Air;
                    }

                    prevMaxDist = Mathf.Max(prevMaxDist, current.DistanceToFreeSurface);
                    previous = current;
                }

                
                // If an earlier exit lies beyond the last hit's own exit, the last surface leads
                // back into that material.
                if (previous.DistanceToFreeSurface < prevMaxDist)
                {
                    previous.Into = BarrierCondition.Solid;
                }
                else
                {
                    previous.Into = BarrierCondition.Air;
                }
               
                // The deepest exit reaching the end of the range means the ray ends inside material.
                if (prevMaxDist >= Range - tolerance)
                {
                    FinalBarrierCondition = BarrierCondition.Solid;
                }
                else
                {
                    FinalBarrierCondition = BarrierCondition.Air;
                }
            }
            
            // Trimming happens after classification, so the kept hits' From and Into still reflect
            // the dropped ones; dropped hits are recycled first, and a limit of 0 removes them
            // all.
            if (HitCount > SurfacesToHit)
            {
                for (int i = SurfacesToHit; i < HitCount; i++)
                {
                    SortedHits[i].Recycle();
                }
                SortedHits.RemoveRange(SurfacesToHit, HitCount - SurfacesToHit);
            }
        }
    }
}
