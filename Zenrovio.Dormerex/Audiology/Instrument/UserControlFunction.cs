namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the various user control functions supported by the platform.
    /// </summary>
    public enum UserControlFunction
    {
        /// <summary>User controls are disabled</summary>
        Disabled = 0,

        /// <summary>Memory increase is enabled</summary>
        MemoryIncrease,

        /// <summary>Volume increase/decrease is enabled</summary>
        Volume,

        /// <summary>Volume as a sprinkler decreasing is enabled</summary>
        VolumeSprinklerDecrease,

        /// <summary>Volume as a sprinkler increasing is enabled</summary>
        VolumeSprinklerIncrease,

        /// <summary>Volume as a rocker volume control raising is enabled</summary>
        VolumeRightRaiseLeftLower,

        /// <summary>Volume as a rocker volume control lowering is enabled</summary>
        VolumeLeftRaiseRightLower,

        /// <summary>Volume as a rocker volume control raising left and lowering right is enabled</summary>
        VolumeUpDown,

        /// <summary>Volume as a rocker volume control raising right and lowering left is enabled</summary>
        VolumeDownUp,

        /// <summary>Tinnitus level increase/decrease is enabled</summary>
        TinnitusLevel,

        /// <summary>Tinnitus level as a sprinkler decreasing is enabled</summary>
        TinnitusLevelSprinklerDecrease,

        /// <summary>Tinnitus level as a sprinkler increasing is enabled</summary>
        TinnitusLevelSprinklerIncrease,

        /// <summary>Tinnitus level as a rocker level control raising is enabled</summary>
        TinnitusRightRaiseLeftLower,

        /// <summary>Tinnitus level as a rocker level control lowering is enabled</summary>
        TinnitusLeftRaiseRightLower,

        /// <summary>
        /// Tinnitus level rocker raising with up and lowering with down.
        /// </summary>
        TinnitusUpDown,

        /// <summary>
        /// Tinnitus level rocker in the reverse direction of TinnitusUpDown.
        /// </summary>
        TinnitusDownUp,

        /// <summary>Balance is enabled</summary>
        Balance,

        /// <summary>Balance is enabled for right to left cros streaming.</summary>
        BalanceSprinklerDecrease,

        /// <summary>Balance is enabled for right to left streaming from BTE to ITC device.</summary> 
        BalanceTransmitterRaiseReceiverLower,

        /// <summary>Balance is enabled for right to left streaming from ITC to BTE device.</summary> 
        BalanceReceiverRaiseTransmitterLower,

        /// <summary>Mute is enabled</summary>
        Mute,

        /// <summary>PowerOff functionality</summary>
        PowerOff,

        /// <summary>
        /// Accessory Streaming is enabled.  This is currently defined to be for accessory
        /// streaming only but could extend to include requests to turn on streaming for
        /// paired devices, etc.
        /// </summary>
        AccessoryStream,
        Front,
        // The members go on without values of their own: the user control tapers and their
        // enabled states are indexed by a member's value (UserControlTaper), so the values stay
        // consecutive from 0.
        BalanceControlLEFT,
        BalanceControlRIGHT,
        Bicros,
        Bicros2,
        DecreaseVolumeBilateral,
        DecreaseVolumeDevice1,
        DecreaseVolumeDevice1NextMemoryDevice2,
        DecreaseVolumeDevice2,
        DecreaseVolumeDevice2NextMemoryDevice1,
        IncreaseAndDecreaseVolumeBilateral,
        IncreaseAndDecreaseVolumeDevice2,
        IncreaseVolumeBilateral,
        IncreaseVolumeDevice1,
        IncreaseVolumeDevice1DecreaseVolumeDevice2,
        IncreaseVolumeDevice1NextMemoryDevice2,
        IncreaseVolumeDevice2,
        IncreaseVolumeDevice2NextMemoryDevice1,
        TinnitusLevelControlDOWN,
        TinnitusLevelControlUP,
        VolumeControlDOWN,
        VolumeControlUP,

        /// <summary>
        /// Functions the Tatra user controls and taper lookup name. Values stay contiguous: a taper position is the value.
        /// </summary>
        MotionSensorHighSensitivity,
        MotionSensorLowSensitivity,
        MotionSensorMediumSensitivity,
        PushPhoneD4,
        PushPhoneD5,
        PushPhoneD6,
        RockerSwitchMemoryChange,
        RockerSwitchMemoryDecrementBoth,
        RockerSwitchMemoryIncrementBoth,
        RockerSwitchVolumeChange,
        TapLeftPhoneD3,
        TapPhoneCP900,
        TapPhoneD3,
        TapPhoneD4,
        TapPhoneD5,
        TapPhoneD6,
        TinnitusFixedDecrement,
        TinnitusFixedIncrement,
        TinnitusSprinklerDecrement,
        TinnitusSprinklerIncrement,
        /// <summary>
        /// Memory change to the previous memory (rocker switch).
        /// </summary>
        MemoryDecrease,
    }
}
