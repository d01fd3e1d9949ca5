using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for a gesture adjustment
    /// </summary>
    public interface IGestureAdjustment : IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Name shown for the gesture.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// True while a sync operation is running; changes made then may be overwritten by that
        /// sync.
        /// </summary>
        bool InMiddleOfSynchOperation { get; }

        /// <summary>
        /// Property to return the actual position of the gesture without any flip calculation in mind. To
        /// determine if it needs to be flipped, call the <c>IsDirectionIncrease</c> and <c>IsDirectionDecrease</c>
        /// properties.
        /// </summary>
        UserControlGesture GestureType { get; }

        /// <summary>
        /// Gets (and sets) the actual user control function position of the gesture, without any flip calculation in mind.
        /// (To determine if it needs to be flipped, call the <c>IsDirectionIncrease</c>, <c>IsDirectionDecrease</c>,
        /// or <c>InFlipMode</c> properties.)
        /// </summary>
        UserControlFunction PositionAsUserControlFunction { get; set; }

        /// <summary>
        /// Tell whether the raw GestureType and position must be flipped before use.
        /// </summary>
        bool IsDirectionIncrease { get; }

        bool IsDirectionDecrease { get; }

        /// <summary>
        /// The ear-to-ear counterpart; it is only meaningful when IsE2EAdjustmentSet is true.
        /// </summary>
        IGestureE2EAdjustment E2EAdjustment { get; }

        bool IsE2EAdjustmentSet { get; }

        /// <summary>
        /// Capabilities to check before assigning each function to this gesture.
        /// </summary>
        bool SupportsBeingDisabled { get; }
        bool SupportsBeingSetToVolumeControl { get; }
        bool SupportsBeingSetToMemory { get; }
        bool SupportsBeingSetToTinnitusLevelControl { get; }
        bool SupportsBeingSetToBalanceControl { get; }
        bool SupportsBeingSetToMute { get; }
        bool SupportsBeingSetToPowerOff { get; }

        /// <summary>
        /// Enables or disables the user control functions that combine both ears.
        /// </summary>
        void SetEnabledStateOfEarToEarCompositeUserControlFunctions(bool enable);

        /// <summary>
        /// Each returns false when the default assignment could not be made.
        /// </summary>
        bool TrySetToDefaultVolumeControl();
        bool TrySetToDefaultTinnitusLevelControl();
        bool TrySetToDefaultBalanceControl();
    }
}
