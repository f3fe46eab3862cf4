/*
 * Builds a construct at z = 10 with blocks in cells z = 0, 1 and 3. It casts one 50-unit ray from
 * the origin along +z, then prints each hit in distance order and the condition the ray ends in.
 * Because the cells span half a unit each side of their centres, block 0 begins at z = 9.5, block
 * 1 directly follows it, and z = 11.5 to 12.5 is an empty gap.
 */
using System;
using SeltaVel.Core.Types;
using UnityEngine;

namespace SeltaVel.GridCasts.Example
{
    /// <summary>
    /// Casts one ray along a row of blocks with a gap in it and prints the hits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            VoxelConstruct construct = new VoxelConstruct { Position = new Vector3(0f, 0f, 10f) };
            construct.Add(new Vector3i(0, 0, 0));
            construct.Add(new Vector3i(0, 0, 1));
            construct.Add(new Vector3i(0, 0, 3));

            VoxelHitCollection hits = new VoxelHitCollection(Vector3.zero, Vector3.forward, 50f, 10, false);
            VoxelCaster caster = new VoxelCaster(hits);
            caster.OneConstruct(construct);

            Console.WriteLine($"Ray from {hits.Position} towards {hits.Direction}: {hits.HitCount} hits");
            foreach (VoxelHit hit in hits.SortedHits)
            {
                Console.WriteLine($"distance {hit.TotalLengthOfRay:F2}, cell {hit.LocalVoxelPosition}, in {hit.InPointGlobal}, " +
                                  $"out {hit.OutPointGlobal}, depth {hit.PenetrationLengthIntoBlock.Meters:F2} m, " +
                                  $"from {hit.From} into {hit.Into}");
            }
            Console.WriteLine($"Final barrier condition: {hits.FinalBarrierCondition}");
            // Hands the hits back for reuse; the tests expect a later Setup over hits still held
            // to log an error.
            hits.FinishedWithForNow();
        }
    }
}
