/*
 * Static grid-stepping helpers for GridCastInternal. They treat the grid as unit cells centred on
 * whole-number coordinates, with faces at half-integers. MegaCalc measures, per axis, the distance
 * along the ray to the face ahead; PickSmallestPositiveAboveThreshold chooses the nearest; Move
 * advances the position. GenVectors and RoundVectorToHalfUnits build the per-axis step, normal and
 * offset vectors those calls need, and CalcIterations bounds the number of steps.
 */
using System;
using SeltaVel.Core.Help;
using UnityEngine;

namespace SeltaVel.GridCasts.Internals
{
    public static class Maths
    {
        //This is the number of block edges that a ray passes through before it leaves the Axis Aligned Bounding Box (AABB) of the construct.
        //n.b. it's implicitly assumed that it starts in the AABB.
        public static int CalcIterations(Vector3 rayGridDirection, Vector3 rayGridPosition, Vector3 gridEdgeMin, Vector3 gridEdgeMax)
        {
            float distanceX;
            float distanceY;
            float distanceZ;
            const float threshold = 0.00001f;
            if (rayGridDirection.x > threshold)
            {
                distanceX = Mathf.Abs(gridEdgeMax.x - rayGridPosition.x) / rayGridDirection.x;
            }
            else
            {
                if (rayGridDirection.x < -threshold)
                {
                    distanceX = Mathf.Abs(gridEdgeMin.x - rayGridPosition.x) / -rayGridDirection.x;
                }
                else
                {
                    // A near-zero component gets 10000 so that axis does not decide the minimum.
                    distanceX = 10000f;
                }
            }
            if (rayGridDirection.y > threshold)
            {
                distanceY = Mathf.Abs(gridEdgeMax.y - rayGridPosition.y) / rayGridDirection.y;
            }
            else
            {
                if (rayGridDirection.y < -threshold)
                {
                    distanceY = Mathf.Abs(gridEdgeMin.y - rayGridPosition.y) / -rayGridDirection.y;
                }
                else
                {
                    distanceY = 10000f;
                }
            }
            if (rayGridDirection.z > threshold)
            {
                distanceZ = Mathf.Abs(gridEdgeMax.z - rayGridPosition.z) / rayGridDirection.z;
            }
            else
            {
                if (rayGridDirection.z < -threshold)
                {
                    distanceZ = Mathf.Abs(gridEdgeMin.z - rayGridPosition.z) / -rayGridDirection.z;
                }
                else
                {
                    distanceZ = 10000f;
                }
            }
            // Example: direction (0.6,0.8,0) from the origin to a max edge at 10 gives 16.67, 12.5
            // and 10000. The ceiling of the minimum is 13; 13 times the direction is (7.8,10.4,0),
            // whose absolute sum rounds to 18, and 3 more steps give 21.
            int ceil = Mathf.CeilToInt(Mathf.Min(distanceX, distanceY, distanceZ));
            return AbsSum(rayGridDirection * ceil) + 3;
        }

        private static int AbsSum(Vector3 v)
        {
            return Mathf.RoundToInt(Mathf.Abs(v.x) + Mathf.Abs(v.y) + Mathf.Abs(v.z));
        }

        /// <summary>
        /// A zero divisor gives an infinite or NaN component, and
        /// PickSmallestPositiveAboveThreshold never selects such a component.
        /// </summary>
        public static Vector3 DivideByElements(Vector3 v1, Vector3 v2)
        {
            Vector3 result;
            result.x = v1.x / v2.x;
            result.y = v1.y / v2.y;
            result.z = v1.z / v2.z;
            return result;
        }

        /// <summary>
        /// An infinite or zero distance leaves both the position and the running total unchanged,
        /// which covers the case where no axis was picked.
        /// </summary>
        public static void Move(ref Vector3 position, Vector3 direction, float distance, ref float totalDistance)
        {
            if (distance != float.PositiveInfinity && distance != 0)
            {
                position += (direction * distance);
                totalDistance += distance;
            }
        }

        /// <summary>
        /// Keeps only one axis, set to plus or minus magnitude by the sign of that component, or 0
        /// when the component is 0; e.g. (0.6,-0.8,0), index 1, magnitude 0.5 gives (0,-0.5,0).
        /// </summary>
        public static Vector3 GenVector(Vector3 vIn, int index, float magnitude)
        {
            Vector3 result = Vector3.zero;
            result[index] = vIn[index] > 0
                ? magnitude
                : (vIn[index] == 0 ? 0 : -magnitude);
            return result;
        }

        public static void GenVectors(ref Vector3[] vectors, Vector3 vIn, float magnitude)
        {
            vectors[0] = GenVector(vIn, 0, magnitude);
            vectors[1] = GenVector(vIn, 1, magnitude);
            vectors[2] = GenVector(vIn, 2, magnitude);
        }

        /// <summary>
        /// Ties go to the lower axis because the comparison is strict. If no component passes, it
        /// returns 0 with an infinite distance.
        /// </summary>
        public static int PickSmallestPositiveAboveThreshold(Vector3 v, out float distanceToNextEdge)
        {
            const float threshold = 0.00001f;
            distanceToNextEdge = float.PositiveInfinity;
            int hit = 0;
            if (v.x > threshold && v.x < distanceToNextEdge)
            {
                distanceToNextEdge = v.x;
                hit = 0;
            }
            if (v.y > threshold && v.y < distanceToNextEdge)
            {
                distanceToNextEdge = v.y;
                hit = 1;
            }
            if (v.z > threshold && v.z < distanceToNextEdge)
            {
                distanceToNextEdge = v.z;
                hit = 2;
            }

            return hit;
        }

        /// <summary>
        /// Sign times 0.5 per component; added to a cell centre, it gives the face ahead on each
        /// axis.
        /// </summary>
        public static Vector3 RoundVectorToHalfUnits(Vector3 vIn)
        {
            Vector3 result;
            result.x = vIn.x > 0 ? 0.5f : (vIn.x < 0 ? -0.5f : 0);
            result.y = vIn.y > 0 ? 0.5f : (vIn.y < 0 ? -0.5f : 0);
            result.z = vIn.z > 0 ? 0.5f : (vIn.z < 0 ? -0.5f : 0);
            return result;
        }

        /// <summary>
        /// Test entry point: it throws unless the direction has unit length within 0.0001, then
        /// runs MegaCalc with the rounded direction and picks the nearest axis.
        /// </summary>
        public static int MegaCalcTestingInterface(Vector3 rayGridPosition, Vector3 rayGridDirection,
                                                   out float distanceToNextEdge)
        {
            if (Mathf.Abs(rayGridDirection.magnitude - 1) > 0.0001)
            {
                throw new ArgumentException("The direction was not normalised");
            }
            Vector3 dCubes = MegaCalc(rayGridPosition, rayGridDirection, RoundVectorToHalfUnits(rayGridDirection));
            return PickSmallestPositiveAboveThreshold(dCubes, out distanceToNextEdge);
        }

        //rayGridDirectionRounded should be pre-calculated with RoundVectorToHalfUnits.
        public static Vector3 MegaCalc(Vector3 rayGridPosition, Vector3 rayGridDirection,
                                        Vector3 rayGridDirectionRounded)
        {
            // Example: position (2.5,0.2,0) moving (0.6,0.8,0) is nudged to (2.51,0.2,0) and
            // rounds to the cell centre (3,0,0). Adding (0.5,0.5,0) and subtracting the un-nudged
            // position gives (1,0.3,0); dividing by the direction gives (1.67,0.375,NaN), so the y
            // face is crossed first.
            return DivideByElements(
                                    SeltaVel.Core.Help.Vectors.Round(MoveOffTheEdges(rayGridPosition, rayGridDirectionRounded))
                                    + rayGridDirectionRounded - rayGridPosition, rayGridDirection);
        }

        /// <summary>
        /// A coordinate within 0.00001 of a face is pushed 0.01 in the direction of travel, so
        /// rounding picks the cell being entered; otherwise 2.5 could round back to 2 and that
        /// axis's distance would be 0. A zero direction component gives Math.Sign 0, so no push is
        /// made.
        /// </summary>
        public static Vector3 MoveOffTheEdges(Vector3 p, Vector3 dir)
        {
            const float threshold = 0.00001f;
            if (Math.Abs(Math.IEEERemainder(p.x - 0.5, 1)) < threshold)
            {
                p.x += Math.Sign(dir.x) * 0.01f;
            }
            if (Math.Abs(Math.IEEERemainder(p.y - 0.5, 1)) < threshold)
            {
                p.y += Math.Sign(dir.y) * 0.01f;
            }
            if (Math.Abs(Math.IEEERemainder(p.z - 0.5, 1)) < threshold)
            {
                p.z += Math.Sign(dir.z) * 0.01f;
            }
            return p;
        }
    }
}
