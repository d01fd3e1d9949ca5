namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Base class for Non-Linear manufacturers competitor fitting methodologies
    /// </summary>
    internal abstract class NonLinearCompetitorFittingRule : NonLinearFittingRule
    {
    }
}
