/*
 * Obsolete volume-only form of the user-control adjustment contract, which also adds memory and
 * ear-level flags.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [Obsolete("Use IUserControlEnabledAdjustment instead.")]
    public interface IVolumeControlEnabledAdjustment : IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        bool IsVolumeControlEnabled { get; }
    }
}
