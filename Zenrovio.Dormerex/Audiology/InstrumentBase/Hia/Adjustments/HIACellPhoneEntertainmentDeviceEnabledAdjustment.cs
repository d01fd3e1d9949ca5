namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments

{
    /// <summary>
    ///     Audiology Gesture adjustment that will be enabled the CellPhoneEntertainmentDevice UserControlFunction.
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.HIAInstrumentAdjustmentBase" />
    /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.IExternalUserControl" />
    /// <remarks>
    ///     You can enable a UserControlFunction, but this is the only way to cause the PWws to change behavior based on if
    ///     the CellPhoneEntertainmentDevice UserControlFunction is enabled.
    /// </remarks>
    public abstract class HIACellPhoneEntertainmentDeviceEnabledAdjustment : 
        HIAInstrumentAdjustmentBase,
        Instrument.IExternalUserControl
    {
        #region Members
        /// <summary>
        /// Gets a value indicating whether the volume control is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the volume control is enabled, otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This member determines if the inherited adjustment is as volume control.
        /// Navigator will look at the position of this child adjustment and then decide if the volume enabled bit should be on or off.
        /// This will not work if the parent adjustment has both volume control and memory enabled.
        /// </remarks>
        public abstract bool IsVolumeControlEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the memory is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the memory is enabled; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        ///     This member determines if the inherited adjustment is an enabled memory.
        ///     Navigator will look at the position of this child adjustment and then decide if the memory enabled bit should be on or off.
        ///     This will not work if the parent adjustment has both volume control and memory enabled.
        /// </remarks>
        public abstract bool IsMemoryEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether [is ear level control].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is ear level control]; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        ///     This member determines if the inherited adjustment is for an ear level gesture (flick).
        ///     Navigator will look at the position of this child adjustment and then decide if the ear level enabled bit should be on or off.
        /// </remarks>
        public abstract bool IsEarLevelControl { get; }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        /// <value>
        /// The prefix.
        /// </value>
        /// <remarks>
        ///     This value is used to match the inherited adjustment with the
        ///     correct pairing address.
        /// </remarks>
        public abstract string Prefix { get; }
        
        /// <summary>
        /// Gets a value indicating whether this instance is tinnitus level control enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is tinnitus level control enabled; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsTinnitusLevelControlEnabled { get; }
        
        /// <summary>
        /// Gets a value indicating whether this instance is balance control enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is balance control enabled; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsBalanceControlEnabled { get; }
        
        /// <summary>
        /// Gets a value indicating whether this instance is mute toggle enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is mute toggle enabled; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsMuteToggleEnabled { get; }

        /// <summary>
        /// Determines if there is a reason the tinnitus level control could be enabled 
        /// </summary>
        /// <value>
        /// <c>true</c> if it could be enabled; otherwise, <c>false</c>.
        /// </value>
        public abstract bool CouldTinnitusLevelControlBeEnabled { get; }
        
        /// <summary>
        /// Gets a value indicating whether [triggers volume indicators].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [triggers volume indicators]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool TriggersVolumeIndicators { get; }        

        #endregion
    }
}
