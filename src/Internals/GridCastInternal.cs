/*
 * Walks a ray cell by cell through one entity's voxel grid and asks each occupied cell to add
 * hits. The ray is tracked twice in grid space. A relative copy chooses cells and step lengths; a
 * real copy advances by the same steps times SpeedRatio, and its distance is what hits record and
 * what Range limits. Maths supplies the iteration bound, the per-step boundary distances and the
 * per-axis step and normal vectors. Between steps the walk completes exit points that earlier hits
 * flagged, and it stops once enough surfaces were added for this entity or the real range is used
 * up.
 */
using System;
using SeltaVel.Core.Types;
using SeltaVel.Core.Units;
using SeltaVel.GridCasts.Interfaces;
using UnityEngine;

namespace SeltaVel.GridCasts.Internals
{
    public class GridCastInternal
    {
        public void GridCast<T>(HitCollection<T> hits, ICastableEntity entity) where T : IHit
        {
            Vector3 gridRayDirection = entity.SafeGlobalDirectionToLocalDirection(hits.Direction);
            // The walk steps along the relative direction; the grid ray direction and SpeedRatio
            // turn each step into real distance travelled.
            Vector3 relativeRayDirection = entity.SafeGlobalDirectionToLocalDirection(hits.RelativeDirection);
            Vector3 gridRayPosition = entity.SafeGlobalToLocal(hits.Position);
            Vector3 relativeRayPosition = gridRayPosition;
            IElement element = entity.GetElement((Vector3i)gridRayPosition);
            // The starting cell is tested only when CountStartingPoint is set; its hits sit at
            // distance 0, with the normal facing back along the ray.
            if (element != null && !element.IsEmptyOrDead() && hits.CountStartingPoint)
            {
                element.GenerateGridCastHits(hits, 0f, -gridRayDirection, relativeRayPosition, relativeRayDirection, hits.SpeedRatio);
            }
            Vector3 min = (Vector3)entity.GetMin();
            Vector3 max = (Vector3)entity.GetMax();
            // Cells span half a unit around their integer centre, so padding by 1.5 leaves a full
            // empty cell beyond the outer faces of the first and last cells.
            Vector3 aabbMin = new Vector3(min.x - 1.5f, min.y - 1.5f, min.z - 1.5f);
            Vector3 aabbMax = new Vector3(max.x + 1.5f, max.y + 1.5f, max.z + 1.5f);
            float distanceTravelled = 0f;
            float relativeDistanceTravelled = 0f;
            // The padded box is tested with the relative direction and range; a miss ends the cast
            // for this entity.
            if (hits.IntersectionCalculator.CheckAligned(aabbMin, aabbMax, gridRayPosition,
                                                            relativeRayDirection,
                                                            hits.RelativeRange))
            {
                
                // A positive Range from the calculator advances both copies by that relative
                // distance, with the real copy scaled by SpeedRatio, so stepping begins at the
                // box.
                if (hits.IntersectionCalculator.Range > 0f)
                {
                    // Relative distance is scaled by SpeedRatio for the grid position, e.g. a 4
                    // m relative move with ratio 0.5 is 2 m of real travel.
                    Maths.Move(ref relativeRayPosition, relativeRayDirection,
                    hits.IntersectionCalculator.Range, ref relativeDistanceTravelled);
                    Maths.Move(ref gridRayPosition, gridRayDirection,
                    hits.IntersectionCalculator.Range * hits.SpeedRatio, ref distanceTravelled);
                }
            }
            else
            {
                return;
            }
            int iterations = Maths.CalcIterations(relativeRayDirection, relativeRayPosition, aabbMin, aabbMax);
            Vector3 roundedDirection = Maths.RoundVectorToHalfUnits(relativeRayDirection);
            // For direction (0.6,-0.8,0) the moves are (0.5,0,0), (0,-0.5,0) and (0,0,0), and the
            // normals are (-1,0,0), (0,1,0) and (0,0,0), each normal facing back toward the ray.
            Maths.GenVectors(ref _moves, relativeRayDirection, 0.5f);
            Maths.GenVectors(ref _normals, relativeRayDirection, -1f);
            // hContStart marks where the hits from the previous cell begin; hCount is the count
            // before walking, so the limit below counts only hits from this walk.
            int hContStart = 0;
            int hCount = hits.HitCount;
            for (int i = 0; i < iterations; i++)
            {
                // Distance along the relative ray to the next face on each axis; the nearest one
                // decides the step and the axis crossed.
                Vector3 v = Maths.MegaCalc(relativeRayPosition, relativeRayDirection, roundedDirection);
                int index = Maths.PickSmallestPositiveAboveThreshold(v, out var distanceToNextEdge);
                Maths.Move(ref relativeRayPosition, relativeRayDirection, distanceToNextEdge, ref relativeDistanceTravelled);
                Maths.Move(ref gridRayPosition, gridRayDirection, distanceToNextEdge * hits.SpeedRatio, ref distanceTravelled);
                // Half a cell past the crossed face, so the lookup lands inside the entered cell
                // rather than on its boundary.
                Vector3 nextCellPosition = relativeRayPosition + _moves[index];
                element = entity.GetElement((Vector3i)nextCellPosition);
                // Hits from the previous cell receive this step's real length and the ray's
                // current real position, which ResetLocalOutpoint uses to set penetration and the
                // exit point.
                for (int hCont = hContStart; hCont < hits.HitCount; hCont++)
                {
                    if (hits.SortedHits[hCont].PleaseResetTheLocalOutPoint != OutpointResetType.None)
                    {
                        hits.SortedHits[hCont].ResetLocalOutpoint(new Length(distanceToNextEdge * hits.SpeedRatio), gridRayPosition,
                                                                  gridRayDirection);
                    }
                }
                // Checked after the reset pass, so the last cell's hits get completed exit points
                // before returning; hits from the starting cell and from earlier entities do not
                // count toward the limit.
                if (hits.HitCount - hCount >= hits.SurfacesToHit || distanceTravelled >= hits.Range)
                {
                    return;
                }
                // Only hits generated below at this boundary are checked for resets on the next
                // step.
                hContStart = hits.HitCount;
                
                if (element != null && element.SomethingAlive())
                {
                    // The element receives the real distance so far, the normal of the crossed
                    // face, and the relative position and direction.
                    element.GenerateGridCastHits(hits, distanceTravelled, _normals[index], relativeRayPosition, relativeRayDirection, hits.SpeedRatio);
                }
            }
        }

        /// <summary>
        /// Per-axis scratch arrays, overwritten by GenVectors at the start of each cast.
        /// </summary>
        Vector3[] _moves = new Vector3[3];
        Vector3[] _normals = new Vector3[3];
    }
}
