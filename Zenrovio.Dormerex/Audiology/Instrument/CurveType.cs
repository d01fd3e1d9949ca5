namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Types of curve display
    /// </summary>
    public enum CurveType
    {
        /// <summary>
        /// Static, meaning no dynamic indicator is shown on the curve
        /// </summary>
        Static,
        /// <summary>
        /// Dynamic, meaning there is an indicator on the curve
        /// </summary>
        Dynamic
    }
}
