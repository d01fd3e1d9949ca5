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
        ExtrapolateEndPointsWithLimits
    }
}
