using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Answers questions about user controls that are typically related to parts list lookups
    /// in other parts of the system.
    /// </summary>
    /// <remarks>
    /// All of these methods have matching fields in the legacy AquariusUserControls class. It 
    /// might be advantageous to deprecate that in favor of this interface since this provides
    /// nearly all of the information needed to determine user controls. This class does include
    /// additional property values for properties defined directly below in the default partslist configuration.
    /// and device configuration.
    /// </remarks>
    public interface IUserControlManager
    {
        /// <summary>
        /// Raised when a gesture tries to move an adjustment position.
        /// </summary>
        event AdjustmentPositionChangeAttemptedEventHandler GestureAdjustmentPositionChangeAttempted;
        
        /// <summary>
        /// Raised when SidesLinkedForE2ETinnitusControl changes.
        /// </summary>
        event EventHandler SidesLinkedForE2ETinnitusControlChanged;

        /// <summary>
        /// Raised when SidesLinkedForE2EVolumeControl changes.
        /// </summary>
        event EventHandler SidesLinkedForE2EVolumeControlChanged;

        /// <summary>
        /// Raised when SidesLinkedForE2EMemoryControl changes.
        /// </summary>
        event EventHandler SidesLinkedForE2EMemoryControlChanged;

        #region Availability Properties

        /// <summary>
        /// All user controls (e.g. volume control, tinnitus control, memory button)
        /// are disabled when in single memory only mode. This method
        /// acts a gateway property to check this condition.
        /// </summary>
        /// <returns> A Boolean to indicate the single memory mode condition.</returns>
        bool IsUserControlDisabled { get; }

        /// <summary>
        /// False whenever IsUserControlDisabled is true, since single memory mode disables all user
        /// controls.
        /// </summary>
        bool IsMemoryChangeEnabled { get; }

        /// <summary>
        /// Any volume control, on the device or elsewhere; the properties below narrow it by
        /// physical type.
        /// </summary>
        bool IsVolumeControlEnabled { get; }

        /// <summary>
        /// Volume control on the device itself.
        /// </summary>
        bool IsOnDeviceVolumeControlEnabled { get; }

        bool IsCapSwitchVolumeControlEnabled { get; }

        /// <summary>
        /// Covers rotary controls; the analog and digital properties below split this by type.
        /// </summary>
        bool IsRotaryVolumeControlEnabled { get; }

        bool IsAnalogRotaryVolumeControlEnabled { get; }

        bool IsDigitalRotaryVolumeControlEnabled { get; }

        /// <summary>
        /// Rotary control acting on tinnitus level instead of volume.
        /// </summary>
        bool IsRotaryTinnitusEnabled { get; }

        bool IsDigitalRotaryTinnitusEnabled { get; }

        /// <summary>
        /// Any tinnitus level control; the next property limits it to the device itself.
        /// </summary>
        bool IsTinnitusLevelControlEnabled { get; }

        bool IsOnDeviceTinnitusLevelControlEnabled { get; }

        bool IsBalanceControlEnabled { get; }

        bool IsAccessoryStreamEnabled { get; }

        bool IsMuteToggleEnabled { get; }

        bool IsPowerOffEnabled { get; }

        /// <summary>
        /// The E2E properties tell whether a control acts on both ears together; the matching
        /// SidesLinkedForE2E setters below choose whether that linking is applied.
        /// </summary>
        bool IsE2EVolumeControlEnabled { get; }
        
        bool IsE2ETinnitusControlEnabled { get; }
        
        bool IsE2EMemoryEnabled { get; }

        bool IsE2EAccessoryStreamEnabled { get; } 
        
        bool IsE2EMuteEnabled { get; }

        /// <summary>
        /// Gets or sets a boolean indicating wether or not the Volume Control is respecting end to end behavior. 
        /// For instance, if you set this value to <c>true</c> an adjustment such as LeftVCUp.
        /// will move the right ear volume control in the opposite direction of LeftVCUp.
        /// </summary>
        bool SidesLinkedForE2EVolumeControl { get; set; }

        /// <summary>
        /// Gets or sets a boolean indicating wether or not the Memory Control is respecting end to end behavior. 
        /// For instance, if you set this value to <c>true</c> an adjustment such as LeftVCUp.
        /// will move the right ear volume control in the opposite direction of LeftVCUp.
        /// </summary>
        bool SidesLinkedForE2EMemoryControl { get; set; }

        /// <summary>
        /// Gets or sets a boolean indicating wether or not the Tinnitus Control is respecting end to end behavior. 
        /// For instance, if you set this value to <c>true</c> an adjustment such as LeftTinnitusUp.
        /// will move the right ear volume control in the opposite direction of LeftTinnitusUp.
        /// </summary>
        bool SidesLinkedForE2ETinnitusControl { get; set; }
        
        /// <summary>
        /// Gets or sets a boolean indicating wether or not the accessory streaming control is respecting end to end behavior. 
        /// </summary> 
        bool SidesLinkedForE2EAccessoryStream { get; set; }

        /// <summary>
        /// Gets or sets a boolean indicating wether or not the mute control is respecting end 
        /// to end behavior. 
        /// </summary>
        bool SidesLinkedForE2EMuteControl { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not the tinnitus control could be enabled with some device setting.
        /// This is intended to be used mostly for toggling the visual display of the panel. It does not take into account
        /// the visibility of the panel (which may or may not be governed by this property). This property is not intended
        /// to be used for adjustment functionality.
        /// </summary>
        bool CouldTinnitusLevelControlBeEnabled { get; }

        /// <summary>
        /// True when any volume control function is enabled, whatever its physical form.
        /// </summary>
        bool IsAnyVolumeControlIntentEnabled { get; }

        /// <summary>
        /// Narrower than the property above: only the volume intents that also play indicator
        /// tones.
        /// </summary>
        bool IsAnyVolumeControlIntentEnabledThatTriggersIndicators { get; }

        /// <summary>
        /// Tinnitus level intents that play indicator tones.
        /// </summary>
        bool IsAnyTinnitusLevelControlEnabledThatTriggersIndicators { get; }

        /// <summary>
        /// Tells whether some device setting could enable a volume control on the ear, not whether
        /// one is enabled now.
        /// </summary>
        bool CouldVolumeControlBeEnabledOnEar { get; }

        #endregion

        /// <summary>
        /// Applies IUserControlFunctionLikeDRVC.FunctionLikeDRVC to each gesture user control.
        /// </summary>
        void SetUserControlGesturesToFunctionLikeDRVC(bool enable);

        /// <summary>
        /// Returns false when mute could not be set, so callers should check the result.
        /// </summary>
        bool TrySetMute(bool enable);

        IEnumerable<IGestureAdjustment> GestureAdjustments { get; }

        /// <summary>
        /// Tells whether the hardware has the control; the Enable methods below turn it on or off.
        /// </summary>
        bool DeviceHasAnalogRotaryVolumeControl { get; }
        bool DeviceHasDigitalRotaryVolumeControl { get; }

        /// <summary>
        /// Omitting the argument enables; pass false to disable.
        /// </summary>
        void EnableAnalogRotaryVolumeControl(bool enable = true);
        void EnableDigitalRotaryVolumeControl(bool enable = true);
    }
}
