namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Memory adjustments by kind; the name of a member is the name under which the memory keeps
    /// that adjustment.
    /// </summary>
    public static class AdjustmentTypes
    {
        public enum AutomationAdjustmentType
        {
            ATREnabled,
            AutocoilEnabled,
            TelecoilEnabled,
        }

        public enum ProcessingAdjustmentType
        {
            Directionality,
            DirectionalLowFrequencyRollOff,
        }

        public enum StreamingAdjustmentType
        {
            MemoryChangeBeepTonesLevel,
        }
    }
}
