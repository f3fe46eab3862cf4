/*
 * What lies on each side of a hit surface, as assigned by HitCollection.Sort.
 */
namespace SeltaVel.GridCasts
{
    public enum BarrierCondition
    {
        Unknown = 0,
        Air     = 1,
        Solid   = 2
    }
}
