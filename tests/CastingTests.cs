/*
 * Checks voxel casting end to end, mostly with rays along +x through a row of unit blocks that has
 * a gap in it, and checks hit collections and single hits on their own. Most tests build
 * constructs, cast through them and compare the sorted distances, cells, exit points, depths and
 * Air/Solid transitions with values worked out from cell edges at half-unit offsets. The rest
 * build hits by hand to test sorting, trimming, reuse, world-space conversion through a rotated
 * frame, and the out-point reset modes.
 */
using System;
using System.IO;
using System.Linq;
using SeltaVel.Core.Types;
using SeltaVel.Core.Units;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.GridCasts.Example;
using UnityEngine;
using Xunit;

namespace SeltaVel.GridCasts.Tests
{
    public class CastingTests
    {
        /// <summary>
        /// Every ray here runs along +x except in the velocity test, which uses +z.
        /// </summary>
        private static readonly Vector3 Right = new Vector3(1f, 0f, 0f);

        /// <summary>
        /// Blocks at x = 0, 1 and 3 of a construct at the world's origin.
        /// </summary>
        private static VoxelConstruct RowWithGap()
        {
            // At Position zero the blocks span x -0.5 to 0.5, 0.5 to 1.5 and 2.5 to 3.5, leaving
            // 1.5 to 2.5 empty.
            VoxelConstruct construct = new VoxelConstruct();
            construct.Add(new Vector3i(0, 0, 0));
            construct.Add(new Vector3i(1, 0, 0));
            construct.Add(new Vector3i(3, 0, 0));
            return construct;
        }

        /// <summary>
        /// Casts along +x without counting the start; the defaults of 10 surfaces and 20 units
        /// cover the whole row unless a test lowers them.
        /// </summary>
        private static VoxelHitCollection Cast(VoxelConstruct construct, Vector3 start, int surfacesToHit = 10, float range = 20f)
        {
            VoxelHitCollection hits = new VoxelHitCollection(start, Right, range, surfacesToHit, false);
            return new VoxelCaster(hits).OneConstruct(construct);
        }

        private static VoxelHit MadeHit(float distance, double depth)
        {
            // CheckHit marks the hit in use, so hand-made hits can be sorted and trimmed like cast
            // ones.
            VoxelHit hit = new VoxelHit { TotalLengthOfRay = distance, PenetrationLengthIntoBlock = new Length(depth) };
            hit.CheckHit();
            return hit;
        }

        [Fact]
        public void OneConstruct_WalksARowWithAGap()
        {
            // From x = -5 the ray meets faces at -0.5, 0.5 and 2.5, giving distances 4.5, 5.5 and
            // 7.5; each block is left one unit later, at 0.5, 1.5 and 3.5.
            VoxelHitCollection hits = Cast(RowWithGap(), new Vector3(-5f, 0f, 0f));

            Assert.Equal(new[] { 4.5f, 5.5f, 7.5f }, hits.SortedHits.Select(h => h.TotalLengthOfRay));
            Assert.Equal(new[] { 0, 1, 3 }, hits.SortedHits.Select(h => h.LocalVoxelPosition.x));
            Assert.Equal(new[] { 0.5f, 1.5f, 3.5f }, hits.SortedHits.Select(h => h.OutPointGlobal.x));
            Assert.All(hits.SortedHits, h => Assert.Equal(1.0, h.PenetrationLengthIntoBlock.Meters, 5));
            // From is what the ray was in before the hit, and Into is what it meets on leaving the
            // block: block 0 exits straight into block 1, block 1 into the gap, and block 3 into
            // open air.
            Assert.Equal(new[] { BarrierCondition.Air, BarrierCondition.Solid, BarrierCondition.Air }, hits.SortedHits.Select(h => h.From));
            Assert.Equal(new[] { BarrierCondition.Solid, BarrierCondition.Air, BarrierCondition.Air }, hits.SortedHits.Select(h => h.Into));
            Assert.Equal(BarrierCondition.Air, hits.FinalBarrierCondition);
            // The first face crossed faces back along the ray, so its normal is -x.
            Assert.Equal(-Right, hits.FirstHit.GlobalNormal);
        }

        [Fact]
        public void OneConstruct_StopsAtTheRangeAndTrimsToSurfacesToHit()
        {
            VoxelConstruct parent = RowWithGap();
            VoxelConstruct child = new VoxelConstruct { Position = new Vector3(-2f, 0f, 0f) };
            child.Add(new Vector3i(0, 0, 0));
            parent.Children.Add(child);

            // The child's cell spans -2.5 to -1.5, so it is met 2.5 from the start; with only 2
            // surfaces allowed, just that hit and the parent's first at 4.5 remain.
            VoxelHitCollection hits = Cast(parent, new Vector3(-5f, 0f, 0f), 2);
            // A range of 5 stops the ray at x = 0, inside block 0: only the 4.5 hit falls within
            // it, and its depth is expected to stay a whole unit.
            VoxelHitCollection shortRay = Cast(RowWithGap(), new Vector3(-5f, 0f, 0f), 10, 5f);

            Assert.Equal(new[] { 2.5f, 4.5f }, hits.SortedHits.Select(h => h.TotalLengthOfRay));
            // The child's block is left at -1.5, into the air before the parent's first face at
            // -0.5.
            Assert.Equal(BarrierCondition.Air, hits.SortedHits[0].Into);
            Assert.Equal(new[] { 4.5f }, shortRay.SortedHits.Select(h => h.TotalLengthOfRay));
            Assert.Equal(1.0, shortRay.FirstHit.PenetrationLengthIntoBlock.Meters, 5);
        }

        [Fact]
        public void OneConstruct_CountsAStartInsideABlockOnlyWhenAsked()
        {
            // Starting at 0.2 inside block 0, the nearer faces counted are block 1's at 0.5, which
            // is 0.3 away, and block 3's at 2.5, which is 2.3 away.
            VoxelHitCollection without = Cast(RowWithGap(), new Vector3(0.2f, 0f, 0f));
            // Counting the start adds a hit at distance 0 for the block the ray begins in; its
            // depth of 0.3 runs to that block's far face, and because it exits into block 1 it
            // goes Solid to Solid.
            VoxelHitCollection with = new VoxelHitCollection(new Vector3(0.2f, 0f, 0f), Right, 20f, 10, true)
            {
                InitialBarrierCondition = BarrierCondition.Solid
            };
            new VoxelCaster(with).OneConstruct(RowWithGap());

            Assert.Equal(new[] { 0.3f, 2.3f }, without.SortedHits.Select(h => h.TotalLengthOfRay));
            Assert.Equal(new[] { 0f, 0.3f, 2.3f }, with.SortedHits.Select(h => h.TotalLengthOfRay));
            Assert.Equal(0.3, with.FirstHit.PenetrationLengthIntoBlock.Meters, 5);
            Assert.Equal(BarrierCondition.Solid, with.FirstHit.From);
            Assert.Equal(BarrierCondition.Solid, with.FirstHit.Into);
        }

        [Fact]
        public void OneConstruct_PassesThroughDeadBlocks()
        {
            // Block 1 stays in its cell with Alive false, so the lookup still finds it and the ray
            // must treat it as passable.
            VoxelConstruct construct = RowWithGap();
            ((VoxelBlock) construct.GetElement(new Vector3i(1, 0, 0))).Alive = false;

            VoxelHitCollection hits = Cast(construct, new Vector3(-5f, 0f, 0f));

            Assert.Equal(new[] { 0, 3 }, hits.SortedHits.Select(h => h.LocalVoxelPosition.x));
            // Block 0 now exits into the dead block, which counts as Air.
            Assert.Equal(BarrierCondition.Air, hits.FirstHit.Into);
        }

        [Fact]
        public void OneConstruct_WalksAChildOnlyWhereTheRayMeetsTheParentsBox()
        {
            VoxelConstruct parent = RowWithGap();
            VoxelConstruct child = new VoxelConstruct { Position = new Vector3(10f, 0f, 0f) };
            child.Add(new Vector3i(0, 0, 0));
            parent.Children.Add(child);

            // Along y = 0 the ray crosses the parent's box, so the child at x = 10 is walked too;
            // its face at 9.5 is 14.5 from the start.
            VoxelHitCollection across = Cast(parent, new Vector3(-5f, 0f, 0f));
            // At y = 3 the child lies on the new ray's path, but that ray misses the parent's box,
            // which spans y -0.5 to 0.5, so no hit is expected.
            child.Position = new Vector3(10f, 3f, 0f);
            VoxelHitCollection onlyTheChild = Cast(parent, new Vector3(-5f, 3f, 0f));

            Assert.Equal(new[] { 0, 1, 3, 0 }, across.SortedHits.Select(h => h.LocalVoxelPosition.x));
            Assert.Equal(14.5f, across.SortedHits[3].TotalLengthOfRay);
            Assert.False(onlyTheChild.HitSomething);
        }

        [Fact]
        public void AllConstructs_SkipsDestroyedAndRefusedParents()
        {
            VoxelConstruct destroyed = RowWithGap();
            destroyed.Destroyed = true;
            VoxelConstruct refused = RowWithGap();
            VoxelConstruct cast = new VoxelConstruct { Position = new Vector3(5f, 0f, 0f) };
            cast.Add(new Vector3i(0, 0, 0));
            VoxelCaster caster = new VoxelCaster(new VoxelHitCollection(new Vector3(-5f, 0f, 0f), Right, 20f, 10, false));

            // The filter refuses the second row and the first is skipped as Destroyed, leaving
            // only the block at x = 5, whose face at 4.5 is 9.5 from the start.
            VoxelHitCollection hits = caster.AllConstructs(new[] { destroyed, refused, cast }, c => c != refused);

            Assert.Equal(new[] { 9.5f }, hits.SortedHits.Select(h => h.TotalLengthOfRay));
        }

        [Fact]
        public void AllConstructs_ScalesDistancesByTheVelocityRelativeToEachConstruct()
        {
            VoxelConstruct still = new VoxelConstruct { Position = new Vector3(0f, 0f, 5f) };
            still.Add(new Vector3i(0, 0, 0));
            VoxelConstruct moving = new VoxelConstruct { Position = new Vector3(0f, 0f, 5f), Velocity = Vector3.forward * 50f };
            moving.Add(new Vector3i(0, 0, 0));
            VoxelHitCollection hits = new VoxelHitCollection(Vector3.zero, Vector3.forward, 50f, 10, false);
            VoxelCaster caster = new VoxelCaster(hits);

            // The last argument is the projectile's velocity, 100 along +z; the construct's face
            // sits at z = 4.5.
            hits.Setup(Vector3.zero, Vector3.forward, 50f, 10, false, Vector3.forward * 100f);
            float stillDistance = caster.AllConstructs(new[] { still }).FirstHit.TotalLengthOfRay;
            // Each cast is finished with before the next Setup, since a Setup over hits still held
            // logs an error.
            hits.FinishedWithForNow();
            hits.Setup(Vector3.zero, Vector3.forward, 50f, 10, false, Vector3.forward * 100f);
            // Moving away at 50 cuts the closing speed to 50 of 100, so the expected distance
            // doubles from 4.5 to 9.
            float movingDistance = caster.AllConstructs(new[] { moving }).FirstHit.TotalLengthOfRay;

            hits.FinishedWithForNow();
            // Beyond the range, but closing in at the projectile's speed: met after half the way.
            VoxelConstruct oncoming = new VoxelConstruct { Position = new Vector3(0f, 0f, 80f), Velocity = Vector3.forward * -100f };
            oncoming.Add(new Vector3i(0, 0, 0));
            hits.Setup(Vector3.zero, Vector3.forward, 50f, 10, false, Vector3.forward * 100f);
            // The face at 79.5 closes at 100 + 100 = 200, twice the projectile's speed, so 79.5 /
            // 2 = 39.75, within the 50 range.
            float oncomingDistance = caster.AllConstructs(new[] { oncoming }).FirstHit.TotalLengthOfRay;

            Assert.Equal(4.5f, stillDistance, 4);
            Assert.Equal(2 * stillDistance, movingDistance, 4);
            Assert.Equal(39.75f, oncomingDistance, 4);
        }

        [Fact]
        public void SortAndAddAndSort_OrderMarkAndTrimTheHits()
        {
            VoxelHitCollection hits = new VoxelHitCollection(Vector3.zero, Right, 6f, 2, false);
            VoxelHit near = MadeHit(1f, 1);
            VoxelHit inside = MadeHit(2f, 0.5);
            VoxelHit far = MadeHit(5f, 1);

            // AddAndSort is expected to keep distance order whatever the order of the calls.
            hits.AddAndSort(far);
            hits.AddAndSort(near);
            hits.AddAndSort(inside);
            Assert.Equal(new[] { near, inside, far }, hits.SortedHits);

            // With 2 surfaces allowed, far is dropped and no longer in use. Near reaches from 1 to
            // 2, exactly where inside begins, so it goes Air to Solid; inside is 0.5 deep and ends
            // at 2.5 in Air.
            hits.Sort();

            Assert.Equal(new[] { near, inside }, hits.SortedHits);
            Assert.Equal((BarrierCondition.Air, BarrierCondition.Solid), (near.From, near.Into));
            Assert.Equal((BarrierCondition.Solid, BarrierCondition.Air), (inside.From, inside.Into));
            Assert.Equal(BarrierCondition.Solid, hits.FinalBarrierCondition);
            Assert.False(far.InUse);
            Assert.True(near.InUse);

            // A thin last hit inside a block that reaches past the range still ends in solid.
            VoxelHitCollection nested = new VoxelHitCollection(Vector3.zero, Right, 6f, 2, false);
            // The first block runs from 1 to 11, past the range of 6, and the second lies wholly
            // inside it, from 2 to 2.5.
            nested.AddHit(MadeHit(1f, 10));
            nested.AddHit(MadeHit(2f, 0.5));
            nested.Sort();
            Assert.Equal(BarrierCondition.Solid, nested.FinalBarrierCondition);
        }

        [Fact]
        public void Reuse_RecyclesEveryHitAndLogsASetupOverHitsStillHeld()
        {
            VoxelHitCollection hits = Cast(RowWithGap(), new Vector3(-5f, 0f, 0f));
            VoxelHit[] used = hits.SortedHits.ToArray();
            // Finishing empties the collection and frees every hit it held.
            hits.FinishedWithForNow();

            Assert.Empty(hits.SortedHits);
            Assert.All(used, h => Assert.False(h.InUse));

            // This cast is left unfinished, so the Setup below finds hits still held.
            new VoxelCaster(hits).OneConstruct(RowWithGap());
            // The message is expected on standard error, so that stream is swapped for a
            // StringWriter during the call and restored even if Setup throws.
            TextWriter standardError = Console.Error;
            StringWriter captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                hits.Setup(new Vector3(-5f, 0f, 0f), Right, 20f, 10, false);
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.Contains("not finished with", captured.ToString());
            // After logging, Setup still starts an empty collection.
            Assert.False(hits.HitSomething);

            // A miss after a cast that ended in solid ends in air.
            hits = Cast(RowWithGap(), new Vector3(-5f, 0f, 0f), 10, 5f);
            // The 5-unit ray ends inside block 0; the next ray at y = 5 passes well above the
            // row's box, which reaches y = 0.5.
            Assert.Equal(BarrierCondition.Solid, hits.FinalBarrierCondition);
            hits.FinishedWithForNow();
            hits.Setup(new Vector3(-5f, 5f, 0f), Right, 20f, 10, false);
            Assert.Equal(BarrierCondition.Air, new VoxelCaster(hits).OneConstruct(RowWithGap()).FinalBarrierCondition);
        }

        /// <summary>
        /// A frame at x = 10 whose rotation turns local +z into world +x and leaves y alone; local
        /// (0,1,2) becomes (10,0,0) + (2,1,0) = (12,1,0).
        /// </summary>
        private class TurnedFrame : ITransformer
        {
            public Vector3 SafePosition => new Vector3(10f, 0f, 0f);
            public Quaternion SafeRotation => Quaternion.FromToRotation(Vector3.forward, Right);
            public Vector3 SafeLocalDirectionToGlobalDirection(Vector3 localDirection) => SafeRotation * localDirection;
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // The tolerance absorbs float error from the quaternion rotation.
            Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void Hit_GivesWorldSpaceValuesThroughItsTransformer()
        {
            VoxelHit hit = new VoxelHit
            {
                TransformationTransform = new TurnedFrame(),
                InPointLocal = new Vector3(0f, 1f, 2f),
                OutPointLocal = new Vector3(0f, 1f, 3f),
                LocalNormal = -Vector3.forward
            };
            VoxelHit facingAway = new VoxelHit { TransformationTransform = new TurnedFrame(), LocalNormal = Vector3.forward };
            VoxelHit untransformed = new VoxelHit { InPointLocal = new Vector3(1f, 2f, 3f) };
            Vector3 velocity = new Vector3(1f, -1f, 0f);

            // The out point (0,1,3) maps the same way to (13,1,0), and the local normal -z turns
            // into world -x.
            AssertNear(new Vector3(12f, 1f, 0f), hit.InPointGlobal);
            AssertNear(new Vector3(13f, 1f, 0f), hit.OutPointGlobal);
            AssertNear(-Right, hit.GlobalNormal);
            // Reflecting (1,-1,0) in the -x normal flips only x, giving (-1,-1,0).
            AssertNear(new Vector3(-1f, -1f, 0f), hit.Ricochet(velocity));
            // Both hits expect 45 degrees, whichever way the normal faces.
            Assert.Equal(45f, hit.IncidenceAngle(velocity).Degrees, 3);
            Assert.Equal(45f, facingAway.IncidenceAngle(velocity).Degrees, 3);
            // With no transformer, the local in point is expected back unchanged as the world
            // point.
            Assert.Equal(new Vector3(1f, 2f, 3f), untransformed.InPointGlobal);
        }

        [Fact]
        public void ResetLocalOutpoint_ClampsOrGeneratesTheDepthAndExit()
        {
            VoxelHit deep = new VoxelHit
            {
                InPointLocal = Vector3.zero,
                OutPointLocal = new Vector3(0.5f, 0f, 0f),
                PenetrationLengthIntoBlock = new Length(0.5),
                PleaseResetTheLocalOutPoint = OutpointResetType.ClampPenDepthAndPullOutpointBackIn
            };
            VoxelHit shallow = new VoxelHit
            {
                OutPointLocal = new Vector3(0.5f, 0f, 0f),
                PenetrationLengthIntoBlock = new Length(0.5),
                PleaseResetTheLocalOutPoint = OutpointResetType.ClampPenDepthAndPullOutpointBackIn
            };
            VoxelHit generated = new VoxelHit { PleaseResetTheLocalOutPoint = OutpointResetType.GenPenDepthAndOutpoint };

            // Clamp mode: a depth of 0.5 over the 0.3 limit is cut to 0.3 and the exit pulled back
            // to the in point plus 0.3 along Right; the (9,9,9) point is expected to be ignored.
            deep.ResetLocalOutpoint(new Length(0.3), new Vector3(9f, 9f, 9f), Right);
            // Under the 0.8 limit, depth and exit are expected to stay as they were.
            shallow.ResetLocalOutpoint(new Length(0.8), new Vector3(9f, 9f, 9f), Right);
            // Generate mode takes (2,0,0) as the exit; the expected depth is 1, VoxelHit's maximum
            // material thickness, not the 2 passed.
            generated.ResetLocalOutpoint(new Length(2), new Vector3(2f, 0f, 0f), Right);

            Assert.Equal(0.3, deep.PenetrationLengthIntoBlock.Meters, 5);
            AssertNear(new Vector3(0.3f, 0f, 0f), deep.OutPointLocal);
            Assert.Equal(0.5, shallow.PenetrationLengthIntoBlock.Meters, 5);
            Assert.Equal(new Vector3(0.5f, 0f, 0f), shallow.OutPointLocal);
            Assert.Equal(1.0, generated.PenetrationLengthIntoBlock.Meters, 5);
            Assert.Equal(new Vector3(2f, 0f, 0f), generated.OutPointLocal);
            // All three modes are expected to clear the request back to None.
            Assert.All(new[] { deep, shallow, generated }, h => Assert.Equal(OutpointResetType.None, h.PleaseResetTheLocalOutPoint));
        }
    }
}
