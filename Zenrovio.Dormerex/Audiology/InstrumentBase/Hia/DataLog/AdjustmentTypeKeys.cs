namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Names under which a memory keeps the adjustments the data log recommendations read and set.
    /// </summary>
    public static class AdjustmentTypeKeys
    {
        public const string Directionality = "Directionality";
        public const string Expansion = "Expansion";
        public const string MachineNoiseGainReduction = "MachineNoiseGainReduction";
        public const string NoiseManagement = "NoiseManagement";
        public const string NoiseOnlyGainReduction = "NoiseOnlyGainReduction";
        public const string OtherSpeechGainReduction = "OtherSpeechGainReduction";
        public const string QuietGainReduction = "QuietGainReduction";
    }
}
