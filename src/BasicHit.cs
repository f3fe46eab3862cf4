/*
 * Holds one surface crossing found by a grid cast. The hit is stored in entity-local coordinates,
 * and its global values are worked out when first asked for. Global points and normals are cached
 * in fields that treat Vector3.zero as "not yet computed" and are filled through
 * TransformationTransform on first read. Setup marks the hit in use and seeds those caches;
 * Recycle clears them and drops the transformer, so a pooled instance starts fresh. During a walk,
 * ResetLocalOutpoint completes a pending exit point, and the collection later fills From and Into.
 */
using System;
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Types;
using SeltaVel.Core.Units;
using SeltaVel.Core.UniverseRepresentation;
using UnityEngine;

namespace SeltaVel.GridCasts
{
    public abstract class BasicHit : IHit
    {
        #region Internal code for Hits

        public abstract void CheckHit();

        /// <summary>
        /// Set to true by Setup and to false by Recycle; nothing else in this class reads it.
        /// </summary>
        public bool InUse = false;

        public Vector3 LocalNormal { get; set; } = Vector3.up;

        /// <summary>
        /// Feeds only GlobalNormalOutHole; the particle rotations below use the negated
        /// GlobalNormal instead.
        /// </summary>
        public Vector3 LocalNormalOutHole = Vector3.forward;

        /// <summary>
        /// A zero in any of these caches means the getter derives the value again from its local
        /// counterpart, so a result that is exactly zero is recomputed on every read.
        /// </summary>
        protected Vector3 _inPointGlobal = Vector3.zero;
        protected Vector3 _outPointGlobal = Vector3.zero;
        protected Vector3 _globalNormal = Vector3.zero;
        protected Vector3 _globalNormalOutHole = Vector3.zero;

        protected BasicHit()
        {
        }

        /// <summary>
        /// Seeding the caches means the getters return these values instead of transforming the
        /// local ones; a zero argument still leaves that value to be derived later.
        /// </summary>
        protected void Setup(Vector3 inPointGlobal, Vector3 outPointGlobal, Vector3 normalGlobal, Vector3 normalGlobalOutHole)
        {
            InUse = true;
            _inPointGlobal = inPointGlobal;
            _outPointGlobal = outPointGlobal;
            _globalNormal = normalGlobal;
            _globalNormalOutHole = normalGlobalOutHole;
        }

        /// <summary>
        /// Clears the caches and the transformer but leaves local points, normals, distances and
        /// reset flags as they were; the calledProperly argument is not read here.
        /// </summary>
        public virtual void Recycle(bool calledProperly = true)
        {
            InUse = false;
            TransformationTransform = null;
            _inPointGlobal = Vector3.zero;
            _outPointGlobal = Vector3.zero;
            _globalNormal = Vector3.zero;
            _globalNormalOutHole = Vector3.zero;
        }
        
        
        #endregion
        #region Collider Representation API
        
        public float TotalLengthOfRay { get; set; }


        public Length PenetrationLengthIntoBlock { get; set; }

        /// <summary>
        /// Ray distance at which the material is left again, e.g. entry at 12 with a penetration of
        /// 0.1 m gives 12.1; HitCollection.Sort compares these to decide whether consecutive
        /// surfaces touch.
        /// </summary>
        public float DistanceToFreeSurface => TotalLengthOfRay + (float) PenetrationLengthIntoBlock.Meters;
        
        public Vector3i LocalVoxelPosition { get; set; }
        public BarrierCondition From { get; set; }
        public BarrierCondition Into { get; set; }

        public ITransformer TransformationTransform { get; set; }
        public Vector3 RayDirection { get; set; }
        
        public Vector3 RayLocalDirection { get; set; }

        /// <summary>
        /// Turns the forward axis onto the global normal, so an effect spawned with it points out
        /// of the entry face.
        /// </summary>
        public Quaternion ParticleEffectRotation => Quaternion.FromToRotation(Vector3.forward, GlobalNormal);
        public Quaternion ParticleEffectRotationOutHole => Quaternion.FromToRotation(Vector3.forward, -GlobalNormal);

        public Vector3 CellInPointLocal { get; set; }
        public Vector3 InPointLocal { get; set; }
        public Vector3 OutPointLocal { get; set; }
		
		/// <summary>
		/// Derived from InPointLocal on first read and then kept until Recycle or the setter
		/// replaces it, so later changes to InPointLocal do not reach a cached value.
		/// </summary>
		public Vector3 InPointGlobal
        {
            get
            {
                if (_inPointGlobal == Vector3.zero)
                {
                    _inPointGlobal = L2G(TransformationTransform, InPointLocal);
                }
                return _inPointGlobal;
            }
            set => _inPointGlobal = value;
        }

        public Vector3 OutPointGlobal
        {
            get
            {
                if (_outPointGlobal == Vector3.zero)
                {
                    _outPointGlobal = L2G(TransformationTransform, OutPointLocal);
                }
                return _outPointGlobal;
            }
            set => _outPointGlobal = value;
        }

        /// <summary>
        /// Uses the transformer's safe position and rotation; with no transformer it logs an error
        /// and returns the local point unchanged, so callers still get a value.
        /// </summary>
        public static Vector3 L2G(ITransformer T, Vector3 local)
        {
            if (T == null)
            {
                AdvLogger.LogError("The transformer was null in the position transform.", LogOptions.ConsoleLog | LogOptions.LogToFile);
                return local;
            }
            return Transforms.LocalToGlobal(local, T.SafePosition, T.SafeRotation);
        }

        /// <summary>
        /// Direction counterpart of L2G with the same null handling: an error is logged and the
        /// input is returned as is.
        /// </summary>
        public static Vector3 L2GD(ITransformer T, Vector3 local)
        {
            if (T == null)
            {
                AdvLogger.LogError("The transformer was null in the direction transform.", LogOptions.ConsoleLog | LogOptions.LogToFile);
                return local;
            }
            return T.SafeLocalDirectionToGlobalDirection(local);
        }

        /// <summary>
        /// Cached like the points; Setup or the setter can seed it, otherwise LocalNormal is
        /// transformed on first read.
        /// </summary>
        public Vector3 GlobalNormal
        {
            get
            {
                if (_globalNormal == Vector3.zero)
                {
                    _globalNormal = L2GD(TransformationTransform, LocalNormal);
                }
                return _globalNormal;
            }
            set => _globalNormal = value;
        }

        /// <summary>
        /// Has no setter, so only Setup can seed it; otherwise it is derived from
        /// LocalNormalOutHole.
        /// </summary>
        public Vector3 GlobalNormalOutHole
        {
            get
            {
                if (_globalNormalOutHole == Vector3.zero)
                {
                    _globalNormalOutHole = L2GD(TransformationTransform, LocalNormalOutHole);
                }
                return _globalNormalOutHole;
            }
        }

        /// <summary>
        /// Mirrors the velocity about the global entry normal.
        /// </summary>
        public Vector3 Ricochet(Vector3 velocityVector)
        {
            return Vector3.Reflect(velocityVector, GlobalNormal);
        }


        /// <summary>
        /// Steps 0.1 back along the local ray from the cell entry point, giving a point just before
        /// the ray reaches that cell.
        /// </summary>
        public Vector3 JustPriorToCellInPointLocal => CellInPointLocal - RayLocalDirection * 0.1f;
        /// <summary>
        /// Returns a delegate rather than a vector, so the transformer's pose is read each time it
        /// is invoked, not when the hit was made.
        /// </summary>
        public Func<Vector3> DynamicJustPriorToCellInPointGlobal => () => L2G(TransformationTransform, JustPriorToCellInPointLocal);


        public OutpointResetType PleaseResetTheLocalOutPoint { get; set; }
        
        /// <summary>
        /// Completes an exit point that was left pending when the hit was created; GridCastInternal
        /// calls it on the next step with that step's real length and the ray's current grid
        /// position.
        /// </summary>
        public void ResetLocalOutpoint(Length distanceToNextEdge, Vector3 rayGridPosition, Vector3 rayGridDirection)
        {
                // Clamp mode, e.g. with thickness 0.1, penetration 0.3 and next edge at 0.05: the
                // penetration becomes 0.1 and then 0.05, and the exit is placed 0.05 along the ray
                // from the entry point.
                if (PleaseResetTheLocalOutPoint == OutpointResetType.ClampPenDepthAndPullOutpointBackIn)
                {
                Length maxLength = GetMaximumMaterialThickness();
                PenetrationLengthIntoBlock = Length.Min(maxLength, PenetrationLengthIntoBlock);
                if (PenetrationLengthIntoBlock > distanceToNextEdge)
                    {
                        PenetrationLengthIntoBlock = distanceToNextEdge;
                        OutPointLocal = InPointLocal + rayGridDirection * (float) distanceToNextEdge.Meters;
                    }
                    //No Changes are neccessary otherwise.
                }
                else if (PleaseResetTheLocalOutPoint == OutpointResetType.GenPenDepthAndOutpoint)
                {
                    // Generate mode sets the penetration to the smaller of thickness and step
                    // length, and puts the exit at the ray's current grid position.
                    Length maxLength = GetMaximumMaterialThickness();
                    PenetrationLengthIntoBlock = Length.Min(maxLength, distanceToNextEdge);
                    OutPointLocal = rayGridPosition;
                }
            // Cleared in every case, so each request is served once.
            PleaseResetTheLocalOutPoint = OutpointResetType.None;
        }

        /// <summary>
        /// Default limit on how deep a hit may reach into its cell; subclasses can override it to
        /// allow thicker material.
        /// </summary>
        public virtual Length GetMaximumMaterialThickness()
        {
            return new Length(0.1);
        }

        /// <summary>
        /// Angle between the normal and the reversed velocity: 0 for a head-on hit and 90 for a
        /// grazing one.
        /// </summary>
        public Angle IncidenceAngle(Vector3 velocityVector)
        {
            float f = Vector3.Angle(GlobalNormal, -velocityVector);
            // Above 90 the velocity runs along the normal rather than against it; the value is
            // logged and folded, e.g. 120 becomes 60, so the result stays between 0 and 90.
            if (f > 90)
            {
                        UnityEngine.Debug.Log(
                                              $"Angle of incidence was {f} with a global normal of {GlobalNormal}, local normal of {LocalNormal} and a velocity vector of {velocityVector}. Transformer is {(TransformationTransform == null ? "null" : "OKAY")}.");
                        f = Mathf.Abs(f - 180);
                    }
                    return new Angle(f);
                }
            #endregion
        }
}
