namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The type of Diagnostics completed
    /// </summary>
    public enum DiagnosticsCompletedState
    {
        /// <summary>
        /// None is 0, so it is the default value of this enum.
        /// </summary>
        None,
        Default,
        Cached,
        Actual,
        NotCompleted = None,
        BaselineCompleted = 5101,
        BaselineNotCompleted = 5102,
        Unknown = 5103,
    }
}
