namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Names under which the HIA instruments and memories keep their device adjustments.
    /// </summary>
    public static class HiaBaseDeviceAdjustments
    {
        public const string AudioStreamingEnabled = "AudioStreamingEnabled";
        public const string AudioStreamingMicrophoneEnabledPerMemory = "AudioStreamingMicrophoneEnabledPerMemory";
        public const string AudioStreamingMode = "AudioStreamingMode";
        public const string AudioStreamingOverrideEnabled = "AudioStreamingOverrideEnabled";
        public const string AutoStreamingEnabled = "AutoStreamingEnabled";
        public const string OverallMaxOutput = "OverallMaxOutput";
    }
}
