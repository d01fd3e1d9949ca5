namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The indicator dependency type determines how to build the indicator when dependencies are
    /// specified.
    /// </summary>
    public enum IndicatorDependencyType
    {
        /// <summary>Should only appear in this context</summary>
        EnablePosition = 0,

        /// <summary>Should only appear in this context</summary>
        AvailableState = 1,

        /// <summary>
        /// The dependent indicator is forced to the value of its parent.
        /// </summary>
        ForceValue = 2,
        // Dependency the Tatra adjustments name (value kept apart from the other additions).
        NewIndicatorLevels = 1200,
    }
}
