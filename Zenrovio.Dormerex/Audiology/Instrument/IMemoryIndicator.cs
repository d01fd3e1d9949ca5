using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Indicator that belongs to a memory.
    /// </summary>
    public interface IMemoryIndicator : IIndicator, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Indicates the indicator type -- and this must equal the indicator type atthe client indicator identifier position.
        /// </summary>
        MemoryIndicatorType MemoryIndicatorType { get; }
    }
}
