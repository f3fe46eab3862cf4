using UnityEngine;

namespace SeltaVel.Core.UniverseRepresentation
{
    /// <summary>
    /// A frame in the world: where it is, how it is turned, and how its directions map to the
    /// world's.
    /// </summary>
    public interface ITransformer
    {
        Vector3 SafePosition { get; }
        Quaternion SafeRotation { get; }
        Vector3 SafeLocalDirectionToGlobalDirection(Vector3 localDirection);
    }
}
