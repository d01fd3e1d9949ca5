/*
 * Full stepped-adjustment contract for instrument-level settings, with a link back to the owning
 * instrument.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IInstrumentAdjustment : IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        IAudiologyInstrument ParentInstrument { get; }
    }
}
