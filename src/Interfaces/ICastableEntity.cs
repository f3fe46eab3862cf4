/*
 * A voxel grid a ray can walk: a cell lookup by integer position, conversion of global points and
 * directions into local ones, and integer bounds.
 */
using SeltaVel.Core.Types;
using UnityEngine;

namespace SeltaVel.GridCasts.Interfaces
{
    public interface ICastableEntity
    {
        IElement GetElement(Vector3i position);
        
        Vector3 SafeGlobalDirectionToLocalDirection(Vector3 dir);
        Vector3 SafeGlobalToLocal(Vector3 p);

        Vector3i GetMin();
        Vector3i GetMax();
    }
}
