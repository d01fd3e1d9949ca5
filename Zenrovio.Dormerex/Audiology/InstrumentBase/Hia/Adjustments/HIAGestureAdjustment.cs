using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Represents a PWw control gesture
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.HIAInstrumentAdjustmentBase" />
    /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.IGestureAdjustment" />
    public abstract class HIAGestureAdjustment : HIAInstrumentAdjustmentBase,
        Instrument.IGestureAdjustment
    {
        /// <summary>
        /// Gets the type of the gesture.
        /// </summary>
        /// <value>
        /// The type of the gesture.
        /// </value>
        public abstract UserControlGesture GestureType { get; }

        #region Private Data Members

        /// <summary>
        /// The display name
        /// </summary>
        private readonly string _displayName;

        #endregion

        #region Protected Data Members

        /// <summary>
        /// Whether the DRVC is enabled.
        /// </summary>
        protected bool drvcEnabled;

        /// <summary>
        /// Whether the digital rotary tinnitus control is enabled.
        /// </summary>
        protected bool digitalRotaryTinnitusEnabled;

        #endregion

        #region Properties and Members

        /// <summary>
        /// Gets the display name of this gesture.
        /// </summary>
        /// <value>
        /// The name of the display.
        /// </value>
        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Gets a value indicating whether [in middle of synch operation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [in middle of synch operation]; otherwise, <c>false</c>.
        /// </value>
        public bool InMiddleOfSynchOperation { get; protected set; }

        /// <summary>
        /// Protected function 
        /// </summary>
        /// <value>
        /// The adjustment name for taper.
        /// </value>
        protected virtual string AdjustmentNameForTaper
        {
            // Derived gestures override this so several gestures can share one taper while keeping
            // distinct names.
            get { return base.Name; }
        }

        /// <summary>
        /// Gets the type of the adjustment.
        /// </summary>
        /// <value>
        /// The type of the adjustment.
        /// </value>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Gesture; }
        }

        /// <summary>
        /// Gets or sets the position (value) of this UserControlFunction.
        /// </summary>
        /// <value>
        /// The position as user control function.
        /// </value>
        /// <remarks>
        /// This is a convenience property that sets and returns the value of <see cref="Position"/>.
        /// The integer position value of this property represents a value of the <see cref="UserControlFunction"/> enum.
        /// </remarks>
        public UserControlFunction PositionAsUserControlFunction
        {
            // Positions are taper indices that equal UserControlFunction enum values, so changing
            // enum numbering breaks every gesture taper.
            get { return (UserControlFunction) Position; }
            // The setter goes through Position, so it runs the full external set path.
            set { Position = (int) value; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is direction increase.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is direction increase; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Base class return false since gestures by default
        /// control their effect(s) on the PW when increasing
        /// First, they change their LI memory adjustment,
        /// and next, the gesture's parameter(s) get set to appropriate values.<br />
        /// However, with the Capacative sweep gesture, our firmware team is placing the 'change' of the gesture's parameters
        /// onto the client hardware
        /// and then finally later the client hardware can choose to 'decrease' the settings on its own 'shigger-wiggle' timeline
        /// instrument.GetParamValue(memory.MemoryIndex, ParamIdentifier.GestureSweep);<br />
        /// Because the client can do this 'decrease' upon its own arbitrary (shigger-wiggle) timeline, then
        /// the HIAGestureCapacativeSweep HAS to override this routine and return a true for a direction gesture decrease.
        /// </remarks>
        public virtual bool IsDirectionIncrease
        {
            get { return false; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is direction decrease.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is direction decrease; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Base class return false since gestures by default
        /// control their effect(s) on the PW when increasing
        /// First, they change their LI memory adjustment,
        /// and next, the gesture's parameter(s) get set to appropriate values.<br />
        /// However, with the Capacative sweep gesture, our firmware team is placing the 'change' of the gesture's parameters
        /// onto the client hardware
        /// and then finally later the client hardware can choose to 'decrease' the settings on its own 'shigger-wiggle' timeline
        /// instrument.GetParamValue(memory.MemoryIndex, ParamIdentifier.GestureSweep);<br />
        /// Because the client can do this 'decrease' upon its own arbitrary (shigger-wiggle) timeline, then
        /// the HIAGestureCapacativeSweep HAS to override this routine and return a true for a direction gesture decrease.
        /// </remarks>
        public virtual bool IsDirectionDecrease
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the E2E adjustment.
        /// </summary>
        /// <returns>The gesture E2E adjustment.</returns>
        /// <remarks>
        /// This has been implemented as a get property as opposed to a member variable to gaurd
        /// against more than once check/cast per occurence and the extra caching that would be associated with it.</remarks>
        public IGestureE2EAdjustment E2EAdjustment
        {
            // Looked up on every access; null when the adjustment is absent or does not implement
            // IGestureE2EAdjustment.
            get { return ParentInstrument.Adjustments[E2EAdjustmentName] as IGestureE2EAdjustment; }
        }

        /// <summary>
        /// Gets a value indicating whether an E2E adjustment is set.
        /// </summary>
        /// <value>
        /// <c>true</c> if an E2E adjustment is set; otherwise, <c>false</c>.
        /// </value>
        public bool IsE2EAdjustmentSet
        {
            // Performs the lookup twice; false when no E2E adjustment exists.
            get { return E2EAdjustment != null && E2EAdjustment.IsSet; }
        }

        /// <summary>
        /// Determines whether this instance can be set to and from <see cref="UserControlFunction.Disabled"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports being disabled; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingDisabled
        {
            get
            {
                // True when at least one enabled taper state is a disabled function.
                return CanBeSetTo(uc => uc.IsDisabled());
            }
        }

        /// <summary>
        /// Determines whether this instance supports being set to volume control.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports being set to volume control; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingSetToVolumeControl
        {
            get
            {
                return CanBeSetTo(uc => uc.IsVolumeControl());
            }
        }

        /// <summary>
        /// Determines whether this instance supports being set to memory change.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports being set to memory change; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingSetToMemory
        {
            get
            {
                return CanBeSetTo(uc => uc.IsMemoryChange());
            }
        }

        /// <summary>
        /// Determines whether this instance supports being set to tinnitus level control.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports being set to tinnitus level control; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingSetToTinnitusLevelControl
        {
            get
            {
                return CanBeSetTo(uc => uc.IsTinnitusLevelControl());
            }
        }
        
        /// <summary>
        /// Determines whether this instance supports being set to balance control.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports being set to balance control; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingSetToBalanceControl
        {
            get
            {
                return CanBeSetTo(uc => uc.IsBalanceControl());
            }
        }
                
        /// <summary>
        /// Determines whether this instance supports being set to mute.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports being set to mute; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingSetToMute
        {
            get
            {
                return CanBeSetTo(uc => uc.IsMuteToggle());
            }
        }

        /// <summary>
        /// Determines whether this instance supports being set to power off.
        /// </summary>
        /// <value>
        ///   <c>true</c> if supports being set to power off; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsBeingSetToPowerOff
        {
            get
            {
                return CanBeSetTo(uc => uc.IsPowerOff());
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAGestureAdjustment"/> class.
        /// </summary>
        /// <param name="displayName">Display name of the gesture.</param>
        /// <exception cref="System.ArgumentNullException">displayName</exception>
        public HIAGestureAdjustment(string displayName)
        {
            // An empty name is rejected too, with ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException("displayName");
            }

            _displayName = displayName;
            // Gestures use on/off undo text unless a derived class changes it.
            m_undoTextType = UndoTextType.On_Off;
        }

        #endregion

        /// <summary>
        /// Enables or disables the ear-to-ear composite user control functions.
        /// The base implementation does nothing; derived gestures override it when needed.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public virtual void SetEnabledStateOfEarToEarCompositeUserControlFunctions(bool enable)
        {

        }

        #region Try Sets
        /// <summary>
        /// Tries setting this instance to its most-likely-volume-control position.
        /// </summary>
        /// <returns><c>true</c> if it successfully set the position to a volume control; otherwise <c>false</c>.</returns>
        public bool TrySetToDefaultVolumeControl()
        {
            // UP is preferred over DOWN. EnabledStates is indexed by enum value, so the taper must
            // have an entry at that index.
            if (Taper.EnabledStates[(int) UserControlFunction.VolumeControlUP])
            {
                // Assigning Position runs the external set path, including effects on other
                // adjustments.
                Position = (int) UserControlFunction.VolumeControlUP;
                return true;
            }
            
            if (Taper.EnabledStates[(int) UserControlFunction.VolumeControlDOWN])
            {
                Position = (int) UserControlFunction.VolumeControlDOWN;
                return true;
            }

            // Position is left unchanged when neither direction is enabled.
            return false;
        }

        /// <summary>
        /// Tries setting this instance to its most-likely-tinnitus-level-control position.
        /// </summary>
        /// <returns><c>true</c> if it successfully set the position to a tinnitus level control; otherwise <c>false</c>.</returns>
        public bool TrySetToDefaultTinnitusLevelControl()
        {
            if (Taper.EnabledStates[(int) UserControlFunction.TinnitusLevelControlUP])
            {
                // UP is preferred over DOWN; this follows the same index rule as the volume
                // control.
                Position = (int) UserControlFunction.TinnitusLevelControlUP;
                return true;
            }
            
            if (Taper.EnabledStates[(int) UserControlFunction.TinnitusLevelControlDOWN])
            {
                Position = (int) UserControlFunction.TinnitusLevelControlDOWN;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Tries setting this instance to its most-likely-balance-control position.
        /// </summary>
        /// <returns><c>true</c> if it successfully set the position to a balance control; otherwise <c>false</c>.</returns>
        public bool TrySetToDefaultBalanceControl()
        {
            // RIGHT is preferred over LEFT when both are enabled.
            if (Taper.EnabledStates[(int) UserControlFunction.BalanceControlRIGHT])
            {
                Position = (int) UserControlFunction.BalanceControlRIGHT;
                return true;
            }
            
            if (Taper.EnabledStates[(int) UserControlFunction.BalanceControlLEFT])
            {
                Position = (int) UserControlFunction.BalanceControlLEFT;
                return true;
            }

            return false;
        }
        
        #endregion
        
        #region OnSetPosition Routines

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionInternally function.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionExternally function.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // This adjustment's own parameters are updated before other adjustments react, so they
            // see its new state.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect myself.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        protected abstract void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e);

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect other adjustments.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        protected abstract void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e);

        /// <summary>
        /// This protected function calculates the performance string based on the taper and then calls the base class function
        /// SetPerformanceString to actually set the performance string property.
        /// </summary>
        /// <param name="position">The new position that was requested.</param>
        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            // Built once from m_name and the current Taper; a later change of taper does not
            // rebuild the list.
            if (m_performanceListFilled == false)
            {
                m_performanceStringList =
                    ((HIAInstrument) m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
                m_performanceListFilled = true;
            }

            // The position must be a valid index into the performance list.
            SetPerformanceString(m_performanceStringList[position]);
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// This protected function is automatically called when a new parent instrument sets a memory in its collection,
        /// just after the parent instrument is set.
        /// This function must be included in the inherited version.
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper is assigned before SetEnabledStates runs, so that call sees the new
            // taper's EnabledStates.
            m_taper = ParentHIAInstrument.TaperLookup.GetAdjustmentTaper(AdjustmentNameForTaper);
            SetEnabledStates();
        }

        /// <summary>
        /// Gets the E2E adjustment name.
        /// </summary>
        /// <value>
        /// The E2E adjustment name.
        /// </value>
        protected abstract string E2EAdjustmentName { get; }
        
        /// <summary>
        /// Sets the enabled states.
        /// </summary>
        protected abstract void SetEnabledStates();
        
        /// <summary>
        /// Determines whether this instance can be set to the specified user control function predicate.
        /// </summary>
        /// <param name="predicate">The predicate - it can be any <see cref="UserControlFunctionExtensionMethods"/> method such as Is..., Supports..., etc.</param>
        /// <returns>
        ///   <c>true</c> if this instance supports the specified predicate; otherwise, <c>false</c>.
        /// </returns>
        /// <example>
        /// This sample shows how to determine if this instance can be set to <see cref="UserControlFunction.VolumeControlUP" />.
        /// <code>
        /// var supportsVolumeControl = CanBeSetTo(uc => uc.IsVolumeControl());
        /// </code>
        /// </example>
        private bool CanBeSetTo(Func<UserControlFunction, bool> predicate)
        {
            // Each index of EnabledStates is cast to a UserControlFunction. For example, states
            // [false, true, true] test only functions 1 and 2 against the predicate.
            return Taper.EnabledStates
                .Select((state, index) => index)
                .Where(index => Taper.EnabledStates[index])
                .Select(index => (UserControlFunction)index).Any(predicate);
        }
        #endregion
    }
}
