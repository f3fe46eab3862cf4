using System.Collections.Generic;
using SeltaVel.Core.Geometry;
using UnityEngine;

namespace SeltaVel.GridCasts.Interfaces
{
    // A CastableParent contains castable children, and is itself castable
    public interface ICastableParent : ICastableEntity
    {
        /// <summary>
        /// Tested first; when missed, neither this entity nor its children are walked.
        /// </summary>
        IAABB AABB { get; }
        IEnumerable<ICastableParent> ChildEntities { get; }
        bool Destroyed { get; }
        /// <summary>
        /// Subtracted from the projectile velocity when relative velocity is in use.
        /// </summary>
        Vector3 Velocity { get; }
    }
}
