namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Names under which a memory keeps its adjustments. Adjustment lookups depend on these exact strings.
    /// </summary>
    public static class MemoryAdjustment
    {
        public const string AudioStreamingMicrophoneEnabledPerMemory = "AudioStreamingMicrophoneEnabledPerMemory";
        public const string E2EDynamicDirectionalityEnabled = "E2EDynamicDirectionalityEnabled";
        public const string E2EPhoneStreamingMode = "E2EPhoneStreamingMode";
    }
}
