/*
 * Combines the adjustment, min/max, position, up/down and tooltip contracts with flags for volume,
 * memory and ear-level control.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IUserControlEnabledAdjustment : IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        bool IsVolumeControlEnabled { get; }

        bool IsMemoryEnabled { get; }

        bool IsEarLevelControl { get; }
    }
}
