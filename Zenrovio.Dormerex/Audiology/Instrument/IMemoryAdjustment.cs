namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for base memory adjustments
    /// </summary>
    public interface IMemoryAdjustment : IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Indicates the memory containing the indicator
        /// </summary>
        IMemory ParentMemory { get; }
    }
}
