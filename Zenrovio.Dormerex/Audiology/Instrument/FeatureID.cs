namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Identifies an instrument feature (see Feature, which maps each one to its FeatureType).
    /// </summary>
    public enum FeatureID
    {
        BassCutFilterSwitch,
        TrebleCutFilterSwitch,
        DFSLow,
        DFSMedium,
        DFSHigh,
        WindActive,
        WindLow,
        WindHigh,
        WindLevel,
        TBDRedWDRLow,
        TBDRedWDRHigh
    }
}
