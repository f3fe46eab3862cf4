using UnityEngine;

namespace SeltaVel.GridCasts.Interfaces
{
    // An Element is something that can be castable if it's in a castable entity
    // e.g. a Block in a Construct
    public interface IElement
    {
        bool IsEmptyOrDead();
        bool SomethingAlive();


        /// <summary>
        /// Called with the entry distance and the face normal the ray crossed; at the start point
        /// the normal is the reversed direction.
        /// </summary>
        bool GenerateGridCastHits<T>(IGridHitAdder<T> hits, float totalDistanceTravelled,
                                     Vector3 localNormalOnEdgeOfBlock, Vector3 relativeLocalOrigin,
                                     Vector3 relativeLocalDirection, float speedRatio) where T : IHit;
    }
}
