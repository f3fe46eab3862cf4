/*
 * A pending exit-point request a hit carries until the walk's next step resolves it through
 * ResetLocalOutpoint.
 */
namespace SeltaVel.GridCasts
{
    public enum OutpointResetType
    {
        None = 0,
        ClampPenDepthAndPullOutpointBackIn = 1,
        GenPenDepthAndOutpoint = 2
    }
}
