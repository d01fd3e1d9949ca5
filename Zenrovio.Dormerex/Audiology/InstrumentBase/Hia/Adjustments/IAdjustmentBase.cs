using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// What every HIA adjustment tells about itself, whatever it belongs to (instrument, memory
    /// or channel).
    /// </summary>
    public interface IAdjustmentBase
    {
        /// <summary>
        /// The instrument the adjustment belongs to; null while no parent is set.
        /// </summary>
        IAudiologyInstrument ParentInstrument { get; }
    }
}
