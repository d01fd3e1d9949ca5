namespace Zenrovio.Framework
{
    /// <summary>
    /// Which method should be used to construct music transfer curves?
    /// </summary>
    public enum InterpolationMethod
    {
        PiecewiseLinear,
        /// <summary>
        /// Values are implicit, 0 and 1.
        /// </summary>
        AkimaSpline,
        Akima = AkimaSpline
    }
}
