namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Values of the integer TargetInputs.TransformType: how the thresholds are carried to the ear
    /// canal before DSL[i/o] runs. NoTransform (0) leaves the choice to the engine's defaults.
    /// </summary>
    internal static class TransformationType
    {
        internal const int NoTransform = 0;
    }
}
