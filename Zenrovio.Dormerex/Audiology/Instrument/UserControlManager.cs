/*
 * Reports which user-control functions an instrument has, re-querying its adjustments on every
 * read. Gesture adjustments give the on-device controls, and external user controls add the
 * off-device ones. The enabled checks look at each gesture's current function, and the could-be
 * checks look at the functions its taper allows. Some checks also need a circuit feature from the
 * instrument definition. The side-link flags are read from and written to the fitting MDA when it
 * implements the V5 or V6 interface, and some of the setters raise change events. The methods at
 * the end write gesture positions directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Manages the user control attributes for a given instrument
    /// </summary>
    public class UserControlManager : IUserControlManager
    {
        #region Properties

        /// <summary>
        /// Every property reads through this instrument, so results always reflect its adjustments
        /// at the moment of the call.
        /// </summary>
        protected readonly IAudiologyInstrument _instrument;

        #region EventProperties
        /// <summary>
        /// Adding or removing a handler forwards it to each gesture adjustment found at that
        /// moment. A handler added earlier is not attached to adjustments that appear later.
        /// </summary>
        public event AdjustmentPositionChangeAttemptedEventHandler GestureAdjustmentPositionChangeAttempted
        {
            add
            {
                GestureAdjustments.ForEach(adjustment => adjustment.PositionChangeAttempted += value);
            }
            remove
            {
                GestureAdjustments.ForEach(adjustment => adjustment.PositionChangeAttempted -= value);
            }
        }
        public event EventHandler SidesLinkedForE2ETinnitusControlChanged;
        public event EventHandler SidesLinkedForE2EVolumeControlChanged;
        public event EventHandler SidesLinkedForE2EMemoryControlChanged;
        #endregion EventProperties

        #region EnabledProperties

        public bool IsUserControlDisabled
        {
            get
            {
                // The test compares the count of disabled gestures with the total count. With no
                // gestures both counts are 0, so user control reports as disabled.
                return (from gesture in GestureAdjustments
                        where gesture.PositionAsUserControlFunction.IsDisabled()
                        select gesture).Count() == GestureAdjustments.Count();
            }
        }

        public bool IsMemoryChangeEnabled
        {
            get
            {
                return (from gesture in GestureAdjustments
                        where gesture.PositionAsUserControlFunction.IsMemoryChange()
                        select gesture).Any();
            }
        }

        public bool IsVolumeControlEnabled
        {
            get
            {
                // Volume control counts as enabled when any gesture is set to volume or any
                // external control reports volume enabled.
                return IsOnDeviceVolumeControlEnabled || ExternalUserControlAdjustments.Any(externalControl => externalControl.IsVolumeControlEnabled);
            }
        }

        public bool IsOnDeviceVolumeControlEnabled
        {
            get
            {
                // Only gesture adjustments are checked, so external controls never make this true.
                return GestureAdjustments.Any(gesture => gesture.PositionAsUserControlFunction.IsVolumeControl());
            }
        }

        public bool CouldVolumeControlBeEnabledOnEar
        {
            get
            {
                // Checks what the gestures' tapers allow, not their current positions. It can be
                // true while every gesture is set to something else.
                return AvailableUserControlFunctionsForThisDevice.Any(function => function.IsVolumeControl());
            }
        }

        public bool IsCapSwitchVolumeControlEnabled
        {
            get 
            {
                // Without the capacitive-switch circuit feature the gestures are not examined and
                // the result is false.
                if (_instrument.Definition.SupportsCircuitFeature(Definition.CircuitFeatures.CapacativeSwitch))
                {
                    return GestureAdjustments.Any(gesture => ((gesture.GestureType == UserControlGesture.CapacativeSweep) ||
                                                             (gesture.GestureType == UserControlGesture.CapacativeShortPress))
                                                             && gesture.PositionAsUserControlFunction.IsVolumeControl());
                }
                return false;
            }
        }

        public bool IsRotaryVolumeControlEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.GestureType.IsRotate() 
                    && gesture.PositionAsUserControlFunction.IsVolumeControl());
            }
        }

        public bool IsAnalogRotaryVolumeControlEnabled 
        {
            // Needs both a rotary gesture set to volume and the definition's analog rotary
            // feature.
            get { return IsRotaryVolumeControlEnabled && DeviceHasAnalogRotaryVolumeControl; } 
        }

        public bool IsDigitalRotaryVolumeControlEnabled
        {
            get { return IsRotaryVolumeControlEnabled && DeviceHasDigitalRotaryVolumeControl; }
        }

        public bool IsRotaryTinnitusEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.GestureType.IsRotate() 
                    && gesture.PositionAsUserControlFunction.IsTinnitusLevelControl());
            }
        }

        public bool IsDigitalRotaryTinnitusEnabled
        {
            get
            {
                // The digital rotary volume feature flag also gates rotary tinnitus control.
                return IsRotaryTinnitusEnabled && DeviceHasDigitalRotaryVolumeControl;
            }
        }

        public bool IsTinnitusLevelControlEnabled
        {
            get
            {
                return IsOnDeviceTinnitusLevelControlEnabled || ExternalUserControlAdjustments.Any(externalControl => externalControl.IsTinnitusLevelControlEnabled);
            }
        }

        public bool IsOnDeviceTinnitusLevelControlEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.PositionAsUserControlFunction.IsTinnitusLevelControl());
            }
        }
        
        public bool IsAnyTinnitusLevelControlEnabledThatTriggersIndicators
        {
            get
            {
                // An on-device tinnitus control always counts. An external one counts only if it
                // also triggers volume indicators.
                return IsOnDeviceTinnitusLevelControlEnabled || ExternalUserControlAdjustments.Any(externalControl => externalControl.IsTinnitusLevelControlEnabled && externalControl.TriggersVolumeIndicators);
            }
        }

        public bool IsBalanceControlEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.PositionAsUserControlFunction.IsBalanceControl());
            }
        }

        public bool IsMuteToggleEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.PositionAsUserControlFunction.IsMuteToggle());
            }
        }

        public bool IsPowerOffEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.PositionAsUserControlFunction.IsPowerOff());
            }
        }

        public bool IsAccessoryStreamEnabled
        {
            get
            {
                return GestureAdjustments.Any(gesture => gesture.PositionAsUserControlFunction.IsAccessoryStream());
            }
        }

        public bool CouldTinnitusLevelControlBeEnabled
        {
            get 
            { 
                // True if any gesture's taper allows tinnitus level control or any external
                // control says it could be enabled.
                if (AvailableUserControlFunctionsForThisDevice.Any(function => function.IsTinnitusLevelControl())
                    || ExternalUserControlAdjustments.Any(adjustment => adjustment.CouldTinnitusLevelControlBeEnabled))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsE2EVolumeControlEnabled
        {
            get
            {
                // Each E2E check needs one gesture that has both the function and
                // IsE2EAdjustmentSet. The two conditions on separate gestures do not count.
                return GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsVolumeControl() && a.IsE2EAdjustmentSet);
            }
        }

        public bool IsE2ETinnitusControlEnabled
        {
            get
            {
                return GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsTinnitusLevelControl() && a.IsE2EAdjustmentSet);
            }
        }

        public bool IsE2EMemoryEnabled
        {
            get
            {
                return GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsMemoryChange() && a.IsE2EAdjustmentSet);
            }
        }

        public bool IsE2EAccessoryStreamEnabled
        {
            get
            {
                return GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsAccessoryStream() && a.IsE2EAdjustmentSet);
            }
        }

        public bool IsE2EMuteEnabled
        {
            get
            {
                return GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsMuteToggle() && a.IsE2EAdjustmentSet);
            }
        }

        public bool IsAnyVolumeControlIntentEnabled
        {
            get
            {
                // The volume side-link flag alone makes this true, even when no local or external
                // volume control is set.
                return IsOnDeviceVolumeControlEnabled || SidesLinkedForE2EVolumeControl || ExternalUserControlAdjustments.Any(adjustment => adjustment.IsVolumeControlEnabled);
            }
        }

        public bool IsAnyVolumeControlIntentEnabledThatTriggersIndicators
        {
            get
            {
                return IsOnDeviceVolumeControlEnabled || SidesLinkedForE2EVolumeControl || ExternalUserControlAdjustments.Any(adjustment => adjustment.IsVolumeControlEnabled && adjustment.TriggersVolumeIndicators);
            }
        }




        #endregion EnabledProperties

        public IEnumerable<IGestureAdjustment> GestureAdjustments
        {
            get 
            { 
                // Re-evaluated on each access rather than cached. An adjustment that implements
                // both interfaces appears in both this list and the external list.
                return _instrument.Adjustments.Values.OfType<IGestureAdjustment>();
            }
        }

        public IEnumerable<IExternalUserControl> ExternalUserControlAdjustments
        {
            get
            {
                return _instrument.Adjustments.Values.OfType<IExternalUserControl>();
            }
        }

        public virtual bool SidesLinkedForE2EVolumeControl
        {
            get 
            { 
                //New style fitting MDA may not exist for all instruments
                IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;
                
                // Reads false when the fitting MDA is missing or does not implement IFittingMdaV5.
                return osa != null && osa.E2EVolumeControlEnabled;
            }

            set 
            {
                // The setter acts only when the value differs from the current reading. It then
                // raises the event and refreshes the volume manager. This happens even when no V5
                // MDA exists to store the value, in which case the reading stays false.
                if (SidesLinkedForE2EVolumeControl != value)
                {
                    IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;
                    if (osa != null)
                    {
                        osa.E2EVolumeControlEnabled = value;
                    }
                    RaiseVolumeE2ESidesLinkedChanged();
                    _instrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                }
            }
        }

        public virtual bool SidesLinkedForE2EMemoryControl
        {
            get 
            { 
                //New style fitting MDA may not exist for all instruments
                IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;
                
                return osa != null && osa.E2EMemoryEnabled;
            }

            set
            {
                if (SidesLinkedForE2EMemoryControl != value)
                {
                    IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;
                    if (osa != null)
                    {
                        osa.E2EMemoryEnabled = value;
                    }
                    // Works like the volume setter, but skips the volume manager refresh.
                    RaiseMemoryE2ESidesLinkedChanged();
                }
            }
        }

        public virtual bool SidesLinkedForE2ETinnitusControl
        {
            get
            {
                //New style fitting MDA may not exist for all instruments
                IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;

                return osa != null && osa.E2ETinnitusEnabled;

            }
            set
            {
                // get the e2e mda flag
                IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;

                // if the flags are not the same write the flag and 
                // notify of the change to wpf connectors
                if (osa != null && osa.E2ETinnitusEnabled != value)
                {
                    // set the flag
                    osa.E2ETinnitusEnabled = value;

                    // notify connectors
                    RaiseTinnitusE2ESidesLinkedChanged();
                }
            }
        }

        /// <summary>
        /// Notifies any listeners (most likely wpf connectors) that the tinnitus e2e
        /// property has changed.
        /// </summary>
        public void RaiseTinnitusE2ESidesLinkedChanged()
        {
            // The null check skips raising when no handler is subscribed.
            if (SidesLinkedForE2ETinnitusControlChanged != null)
            {
                SidesLinkedForE2ETinnitusControlChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notifies any listeners (most likely wpf connectors) that the volume e2e
        /// property has changed.
        /// </summary>
        public void RaiseVolumeE2ESidesLinkedChanged()
        {
            if (SidesLinkedForE2EVolumeControlChanged != null)
            {
                SidesLinkedForE2EVolumeControlChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Notifies any listeners (most likely wpf connectors) that the 
        /// memory e2e property has changed.
        /// </summary>
        public void RaiseMemoryE2ESidesLinkedChanged()
        {
            if (SidesLinkedForE2EMemoryControlChanged != null)
            {
                SidesLinkedForE2EMemoryControlChanged(this, EventArgs.Empty);
            }
        }

        public virtual bool SidesLinkedForE2EMuteControl
        {
            get
            {
                //New style fitting MDA may not exist for all instruments
                IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;

                return osa != null && osa.E2EMuteEnabled;
            }
            set
            {
                // Writes the flag whenever a V5 MDA exists, with no change check and no event.
                IFittingMdaV5 osa = _instrument.FittingMDA as IFittingMdaV5;
                if (osa != null)
                {
                    osa.E2EMuteEnabled = value;
                }
            }

        }

        public virtual bool SidesLinkedForE2EAccessoryStream
        {
            get
            {
                //New style fitting MDA may not exist for all instruments
                IFittingMdaV6 osa = _instrument.FittingMDA as IFittingMdaV6;

                return osa != null && osa.E2EAccessoryStreamEnabled;
            }
            set
            {
                IFittingMdaV6 osa = _instrument.FittingMDA as IFittingMdaV6;
                if (osa != null)
                {
                    osa.E2EAccessoryStreamEnabled = value;
                }
            }

        }

        private IEnumerable<UserControlFunction> AvailableUserControlFunctionsForThisDevice
        {
            get 
            {
                // For each gesture, this lists every taper index whose enabled state is true and
                // casts it to UserControlFunction, then removes duplicates. It relies on taper
                // positions matching the enum values. Example: states [false,true,true] and
                // [false,true,false] yield the functions with values 1 and 2.
                return (from adjustment in GestureAdjustments
                        let enabledStates = adjustment.Taper.EnabledStates.Select((state, index) => index)
                        from index in enabledStates
                        where adjustment.Taper.EnabledStates[index]
                        select ((UserControlFunction)index)).Distinct();
            }
        }

        /// <summary>
        /// Checks to see if the current instrument will support the Analog Rotary
        /// Volume control if it is enabled.  This will not check if the on device
        /// control has been enabled.
        /// </summary>
        public bool DeviceHasAnalogRotaryVolumeControl
        {
            get { return _instrument.Definition.SupportsCircuitFeature(Definition.CircuitFeatures.AnalogRotaryVC); }
        }

        /// <summary>
        /// Checks to see if the current instrument will support the Digital Rotary
        /// Volume control if it is enabled.  This will not check if the on device
        /// control has been enabled.
        /// </summary>
        public bool DeviceHasDigitalRotaryVolumeControl
        {
            get { return _instrument.Definition.SupportsCircuitFeature(Definition.CircuitFeatures.DigitalRotaryVC); }
        }

        #endregion Properties

        public UserControlManager(IAudiologyInstrument instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            _instrument = instrument;
        }

        public void SetUserControlGesturesToFunctionLikeDRVC(bool enable)
        { 
            // Only gestures that implement IUserControlFunctionLikeDRVC are changed. The others
            // are skipped without error.
            foreach (IUserControlFunctionLikeDRVC userControlFunction in GestureAdjustments.OfType<IUserControlFunctionLikeDRVC>())
            {
                userControlFunction.FunctionLikeDRVC(enable);
            }
        }

        public void EnableAnalogRotaryVolumeControl(bool enable = true)
        {
            if (DeviceHasAnalogRotaryVolumeControl)
            {
                // Enabling sets the rotate gesture to Front and disabling sets it to Disabled.
                // Nothing is written when the device lacks the analog rotary feature.
                int userControlFunction = enable ? (int)UserControlFunction.Front : (int)UserControlFunction.Disabled;
                _instrument.Adjustments["GestureRotate"].Position = userControlFunction;
            }
        }

        public void EnableDigitalRotaryVolumeControl(bool enable = true)
        {
            if (DeviceHasDigitalRotaryVolumeControl)
            {
                // Writes the same "GestureRotate" adjustment as the analog method. Only the
                // feature flag that gates it differs.
                int userControlFunction = enable ? (int)UserControlFunction.Front : (int)UserControlFunction.Disabled;
                _instrument.Adjustments["GestureRotate"].Position = userControlFunction;
            }
        }

        /// <summary>
        /// Try to set the mute state. This will only work if a known gesture has a UserControlFunction of mute.
        /// </summary>
        /// <param name="enable">true to mute, false to unmute.</param>
        /// <returns>true if sucessfully set to the specified state, false otherwise (because no UserControlFunction.Mute was found).</returns>
        public bool TrySetMute(bool enable)
        {
            // Selects the gestures whose taper allows the Mute function, whatever their current
            // position.
            IEnumerable<IGestureAdjustment> userControls = GestureAdjustments.Where(gesture => gesture.Taper.EnabledStates[(int)UserControlFunction.Mute]);
            // The mute only succeeds when exactly one gesture allows Mute. With none or several it
            // returns false and changes nothing.
            if (userControls.Count() == 1)
            {
                // Unmuting sets Disabled; it does not restore any function the gesture had before
                // muting.
                userControls.Single().Position = enable ? (int)UserControlFunction.Mute : (int)UserControlFunction.Disabled;
                return true;
            }
            return false;
        }
    }
}
