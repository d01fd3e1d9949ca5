namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// The kind of best fit asked for: the full fitting (every variant of the rules), a silent
    /// fit, or a fit that only replaces the average target.
    /// </summary>
    public enum BestFitType
    {
        eSTARLOGIC_ALL_VARIANTS = 0,
        SilientFit = 1,
        ReplaceAverageTarget = 2
    }
}
