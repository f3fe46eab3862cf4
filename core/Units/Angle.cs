namespace SeltaVel.Core.Units
{
    /// <summary>
    /// An angle in degrees.
    /// </summary>
    public struct Angle
    {
        public Angle(float degrees)
        {
            Degrees = degrees;
        }

        public float Degrees { get; }
    }
}
