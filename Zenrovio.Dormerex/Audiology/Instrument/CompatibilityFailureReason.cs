namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Why two instruments cannot be fitted as a binaural pair
    /// (see AudiologyInstrumentBuilder.BinauralFittingCompatibility).
    /// </summary>
    public enum CompatibilityFailureReason
    {
        NoFailure,
        Incompatible,
        CircuitFeaturePackagesIncompatible,
        CrosDevicesMustBeDifferent,
        StylesMustBeTheSame,
        MustSupportTheSameAssistiveListeningProtocol
    }
}
