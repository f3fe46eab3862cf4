/*
 * Runs a grid cast over castable parents and their children and gathers every hit into one
 * collection supplied at construction. The collection carries the ray and the filter flags, and
 * the three properties here just forward to it. Each public entry point casts into the collection
 * and then calls Hits.Sort once, which orders the hits, assigns barrier conditions and trims them
 * to the surface limit. Nothing here empties the collection, so it needs FinishedWithForNow and a
 * new Setup between casts.
 */
using System;
using System.Collections.Generic;
using SeltaVel.Core.Intersections;
using SeltaVel.Core.Logger;
using SeltaVel.GridCasts.Interfaces;
using SeltaVel.GridCasts.Internals;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public abstract class GridCaster<T, TCollection> where T : IHit
                                                   where TCollection : HitCollection<T>
    {
        public TCollection Hits { get; private set; }
        /// <summary>
        /// A single walker reused for every entity this caster visits.
        /// </summary>
        private readonly GridCastInternal _internal = new GridCastInternal();
        private RayCuboidIntersection _intersection = new RayCuboidIntersection();

        protected GridCaster(TCollection hits)
        {
            Hits = hits;
        }

        public bool IgnoreCutAwayBlocks
        {
            get { return Hits.IgnoreCutAwayBlocks; }
            set { Hits.IgnoreCutAwayBlocks = value; }
        }

        public bool ReturnLightBlocks
        {
            get { return Hits.ReturnLightBlocks; }
            set { Hits.ReturnLightBlocks = value; }
        }

        public bool IgnoreMeshes
        {
            get { return Hits.IgnoreMeshes; }
            set { Hits.IgnoreMeshes = value; }
        }
        
        public TCollection AllConstructs(IEnumerable<ICastableParent> parents)
        {
            return AllConstructs(parents, null);
        }

        /// <summary>
        /// Parents that are destroyed or rejected by fnSelect are skipped, and a null selector
        /// accepts all. With relative velocity on, each parent's velocity replaces the relative
        /// direction and range before that parent is cast, and its children reuse those values.
        /// </summary>
        public TCollection AllConstructs(IEnumerable<ICastableParent> parents, Func<ICastableParent, bool> fnSelect)
        {
            foreach (ICastableParent parent in parents)
            {
                if (!parent.Destroyed && (fnSelect == null || fnSelect(parent)))
                {
                    if (Hits.UseRelativeVelocity)
                    {
                        Hits.ApplyConstructVelocity(parent.Velocity);
                    }
                    OneConstructInternal(parent);
                }
            }

            Hits.Sort();
            return Hits;
        }

        /// <summary>
        /// Does not apply the parent's velocity, so the relative direction and range stay as the
        /// collection last set them.
        /// </summary>
        public TCollection OneConstruct(ICastableParent parent)
        {
            OneConstructInternal(parent);
            Hits.Sort();
            return Hits;
        }

        /// <summary>
        /// A coarse test of the relative ray against the parent's AABB. On a miss, neither the
        /// parent's grid nor any of its children is walked. On a hit, the parent's grid is walked
        /// first and then each child recursively.
        /// </summary>
        private void OneConstructInternal(ICastableParent parent)
        {
            if (_intersection.CheckAligned(parent.AABB.m,
                                              parent.AABB.M, Hits.Position, Hits.RelativeDirection, Hits.RelativeRange))
            {
                _internal.GridCast<T>(Hits, parent);

                foreach (ICastableParent child in parent.ChildEntities)
                {
                    OneConstructInternal(child);
                }
            }
        }
    }
}
