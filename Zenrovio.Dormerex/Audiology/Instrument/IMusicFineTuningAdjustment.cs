/*
 * Fine-tuning adjustment for music that also reports a gain target and an average gain response.
 */
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IMusicFineTuningAdjustment : IFineTuningAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        double GainTarget { get; }

        double AverageGainResponse { get; }
    }
}
