namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Level at which auto acclimatization starts, stored in one bit of the fitting MDA. An unset
    /// field (0) starts at the current level.
    /// </summary>
    public enum AutoAcclimatizationStartLevel
    {
        Current = 0,
        Initial = 1
    }
}
