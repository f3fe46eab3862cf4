/*
 * Unit tests that fix the expected behaviour of an axis-aligned ray and box intersection, of
 * rounding a Vector3 to an integer cell, and of the grid-stepping helpers in Maths. Each test
 * builds its own inputs and asserts exact or tolerance-bounded results, with only the read-only
 * box corners shared.
 */
using System;
using SeltaVel.Core.Intersections;
using SeltaVel.Core.Types;
using SeltaVel.GridCasts.Internals;
using UnityEngine;
using Xunit;

namespace SeltaVel.GridCasts.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// A cube of side 2 centred on the origin, used by both intersection tests.
        /// </summary>
        private static readonly Vector3 BoxMin = new Vector3(-1f, -1f, -1f);
        private static readonly Vector3 BoxMax = new Vector3(1f, 1f, 1f);

        [Fact]
        public void RayCuboidIntersection_GivesEntryDistanceFromOutsideAndZeroFromInside()
        {
            RayCuboidIntersection intersection = new RayCuboidIntersection();

            Assert.True(intersection.CheckAligned(BoxMin, BoxMax, new Vector3(0.5f, 0f, -5f), Vector3.forward, 10f));
            // Range is read after CheckAligned and is expected to hold its result: the ray starts
            // at z = -5 and meets the face at z = -1, so the entry distance is 4.
            Assert.Equal(4f, intersection.Range, 4);

            Assert.True(intersection.CheckAligned(BoxMin, BoxMax, new Vector3(0.2f, 0.3f, 0f), new Vector3(-1f, 0f, 0f), 10f));
            // The origin lies inside the box, so the entry distance is 0 whatever the direction.
            Assert.Equal(0f, intersection.Range);
        }

        [Fact]
        public void RayCuboidIntersection_RefusesMissesAndBoxesBeyondRange()
        {
            RayCuboidIntersection intersection = new RayCuboidIntersection();

            // x = 2 lies outside the box's x span of -1 to 1, so the ray misses.
            Assert.False(intersection.CheckAligned(BoxMin, BoxMax, new Vector3(2f, 0f, -5f), Vector3.forward, 10f));
            // The box is behind the origin, so this ray points away from it.
            Assert.False(intersection.CheckAligned(BoxMin, BoxMax, new Vector3(0f, 0f, -5f), -Vector3.forward, 10f));
            // The entry distance of 4 exceeds the 3.9 range, so the hit is refused.
            Assert.False(intersection.CheckAligned(BoxMin, BoxMax, new Vector3(0f, 0f, -5f), Vector3.forward, 3.9f));
        }

        [Fact]
        public void Vector3i_RoundsNegativeValuesToTheNearestCell()
        {
            // Rounding to nearest gives 0, -1, -1, whereas truncation would give 0, 0, -1 and
            // floor would give -1, -1, -2.
            Vector3i cell = (Vector3i) new Vector3(-0.3f, -0.6f, -1.4f);

            Assert.Equal(new Vector3i(0, -1, -1), cell);
        }

        [Fact]
        public void MegaCalcTestingInterface_FindsTheNextEdgeAndRefusesUnnormalisedDirections()
        {
            int axis = Maths.MegaCalcTestingInterface(new Vector3(0.2f, 0f, 0f), new Vector3(1f, 0f, 0f), out float distance);

            Assert.Equal(0, axis);
            // Starting at 0.2 along +x, the next edge at 0.5 is 0.3 away, and axis 0 is x.
            Assert.Equal(0.3f, distance, 5);
            // Drifted to just below the boundary at 1.5: the next edge is 2.5, a cell on.
            Maths.MegaCalcTestingInterface(new Vector3(1.4999999f, 0f, 0f), new Vector3(1f, 0f, 0f), out distance);
            Assert.Equal(1f, distance, 4);
            // A direction of length 2 is not normalised, so the call must throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Maths.MegaCalcTestingInterface(Vector3.zero, new Vector3(2f, 0f, 0f), out _));
        }

        [Fact]
        public void CalcIterations_CountsTheEdgesToTheFarSideOfTheBox()
        {
            Vector3 min = new Vector3(-1.5f, -1.5f, -1.5f);
            Vector3 max = new Vector3(4.5f, 1.5f, 1.5f);

            Assert.Equal(9, Maths.CalcIterations(new Vector3(1f, 0f, 0f), min, min, max));
            Assert.Equal(6, Maths.CalcIterations(new Vector3(-0.6f, 0.8f, 0f), new Vector3(0f, 0f, 0f), min, max));
        }
    }
}
