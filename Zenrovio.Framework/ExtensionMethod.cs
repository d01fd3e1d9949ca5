namespace Zenrovio.Framework
{
    /// <summary>
    /// Refers to the extension for a 1D function.
    ///
    /// Flat
    /// Extrapolate end points
    /// Extrapolate along slope of end points limited to maximum values
    /// </summary>
    public enum ExtensionMethod
    {
        /// <summary>
        /// Order matches the summary above: flat, extrapolate, extrapolate with limits.
        /// </summary>
        HorizontalExtension,
        ExtrapolateEndPoints,
        ExtrapolateEndPointsWithLimits,

        /// <summary>
        /// Other names callers use: the flat end value (no slope carried past the last point) ...
        /// </summary>
        Constant = HorizontalExtension,
        Zeroth = HorizontalExtension,
        NearestNeighbor = HorizontalExtension,
        None = HorizontalExtension,
        NoExtrapolation = HorizontalExtension,
        ExtrapolateNone = HorizontalExtension,

        /// <summary>
        /// ... and the end segment's slope in log frequency carried on past the last point.
        /// </summary>
        Linear = ExtrapolateEndPoints,
        Linearly = ExtrapolateEndPoints,
        LogLinear = ExtrapolateEndPoints,
        Log10Extrapolation = ExtrapolateEndPoints,
        ExtrapolateAlways = ExtrapolateEndPoints,
        ExtrapolateIfNecessary = ExtrapolateEndPoints
    }
}
