/*
 * Fine-tuning adjustment contract: a stepped position with min/max measurement and tooltips, plus
 * position bounds that leave volume control unaffected and a hook for a neighbouring channel's
 * constraint.
 */
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IFineTuningAdjustment : IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        int MaxPositionWithoutAffectingVolumeControl { get; }
        int MinPositionWithoutAffectingVolumeControl { get; }
        void ForcePositionRecalculation();

        void ApplyAdjacentChannelConstraint(int constrainingPosition);
    }
}
