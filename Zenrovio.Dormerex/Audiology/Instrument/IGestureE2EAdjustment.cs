using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Ear-to-ear side of a gesture; GestureAdjustment links it back to the owning gesture.
    /// </summary>
    public interface IGestureE2EAdjustment : IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// True when an ear-to-ear function is assigned.
        /// </summary>
        bool IsSet { get; }
        IGestureAdjustment GestureAdjustment { get; }

        /// <summary>
        /// Recomputes the enabled state from the current settings.
        /// </summary>
        void UpdateEnabledState();

        /// <summary>
        /// Sets the position from the owning gesture, writing the adjustment's own parameters.
        /// </summary>
        void SetPositionInternally(int newPosition);
    }
}
