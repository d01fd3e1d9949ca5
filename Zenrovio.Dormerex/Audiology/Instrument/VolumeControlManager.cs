using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Derives what the wearer can do with volume from the instrument's adjustments, circuit
    /// features and audiology features. Nearly every member reads live instrument state, so results
    /// change as adjustments change; nothing here is cached except the enabled flags set by
    /// RefreshIsAnyVolumeControlEnabled.
    /// </summary>
    public class VolumeControlManager
    {
        private readonly IAudiologyInstrument _Instrument;
        private bool m_isAnyVolumeControlEnabled;
        /// <summary>
        /// Filled only through RegisterVolumeControlEnabledAdjustment, which rejects null, so the
        /// enabled checks below see non-null entries. Duplicates are not filtered out.
        /// </summary>
        private List<IUserControlEnabledAdjustment> _adjustmentsThatAffectReserveGain = new List<IUserControlEnabledAdjustment>();

        public VolumeControlManager(IAudiologyInstrument instrument)
        {
            _Instrument = instrument;
        }

        /// <summary>
        /// Registers an IUserControlEnabledAdjustment that will be used for checking volume control enabled logic.
        /// </summary>
        public void RegisterVolumeControlEnabledAdjustment(IUserControlEnabledAdjustment adjustment)
        {
            if (adjustment == null)
            {
                throw new ArgumentNullException("adjustment");
            }
            _adjustmentsThatAffectReserveGain.Add(adjustment);
        }

        /// <summary>
        /// Returns true if the device uses earlevel usercontrol.
        /// </summary>
        public bool IsEarLevelControl()
        {
            // True if any registered adjustment reports ear-level control, or if the user control
            // manager says volume control could be enabled on the ear.
            return _adjustmentsThatAffectReserveGain.Any(
                userControlEnabledAdjustment => userControlEnabledAdjustment != null && userControlEnabledAdjustment.IsEarLevelControl) ||
                _Instrument.UserControlManager.CouldVolumeControlBeEnabledOnEar;
        }

        public PhysicalVolumeControlType VolumeControlType
        {
            get
            {
                //NEVER change the order of these ifs unless you know what you are doing
                //remote only must come last because all gestures update the remote only vc
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
                    return PhysicalVolumeControlType.Digital;
                // The first supported feature wins, so a device with several control features
                // reports only the earliest one in this list.
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.CapSwitchVolumeControl))
                    return PhysicalVolumeControlType.CapSwitch;
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.PhysicalVolumeControl))
                    return PhysicalVolumeControlType.Analog;
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.PushButton))
                    return PhysicalVolumeControlType.PushButton;
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.SingleCapSwitch) || _Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.SingleCapSwitchII))
                    return PhysicalVolumeControlType.SingleCapSwitch;
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.RockerSwitch))
                    return PhysicalVolumeControlType.RockerSwitch;
                // Reached only when no physical control feature matched, so a remote-capable
                // device that also has a physical control reports that physical control.
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControlVC))
                    return PhysicalVolumeControlType.RemoteOnly;

                return PhysicalVolumeControlType.None;
            }
        }

        /// <summary>
        /// Taper positions count down from 0, so the maximum is the negated index of the first
        /// enabled taper entry. For example, if entries 0 and 1 are disabled and 2 is enabled, this
        /// returns -2. If no entry is enabled, or there is no gain adjustment, it returns 0.
        /// </summary>
        public double CurrentMaximum
        {
            get
            {
                double returnValue = 0;
                if (GainAdjustment != null)
                {
                    bool findMax = true;
                    for (int index = 0; index < GainAdjustment.Taper.Count; index++)
                    {
                        if (findMax && GainAdjustment.Taper.EnabledStates[index] == true) //the first enabled adjustment is the maximum setting
                        {
                            returnValue = -index;
                            findMax = false;
                        }
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Negated index of the last entry in the first run of enabled taper entries. For example,
        /// if entries 2 to 5 are enabled and 6 is disabled, this returns -5. If the run reaches the
        /// end of the taper, TotalMinimum is returned instead. If nothing is enabled, it returns 0.
        /// </summary>
        public double CurrentMinimum
        {
            get
            {
                double returnValue = 0;
                if (GainAdjustment != null)
                {
                    bool findMin = true;
                    for (int index = 0; index < GainAdjustment.Taper.Count; index++)
                    {
                        if (findMin && GainAdjustment.Taper.EnabledStates[index] == true) //finding beginning of enabled range
                        {
                            findMin = false;
                        }
                        else if (findMin == false && GainAdjustment.Taper.EnabledStates[index] == false) //finding end of enabled range
                        {
                            // At index 6 the previous index (5) was the last enabled one, which
                            // gives -6 + 1 = -5.
                            returnValue = -index + 1; //the number were looking for is the adjustment offset (from the data array) at the end of the range
                            findMin = true;
                            break; //we found the end of the enabled setting. We can stop looking.
                        }
                    }

                    //all or nothing may now be disabled therefore we need to return the total current min instead of 0
                    if(findMin == false)
                    returnValue = TotalMinimum;
                }
                return returnValue;
            }
        }

        public double TotalMaximum
        {
            get
            {
                return 0;//max is 0, it doesn't currently have an adjustment limit
            }
        }

        public double TotalMinimum
        {
            get
            {
                // Same sign convention as CurrentMaximum: the lowest taper position is the negated
                // MaxPosition.
                return (GainAdjustment != null) ? -GainAdjustment.MaxPosition : 0;
            }
        }

        /// <summary>
        /// Taper value at the highest enabled setting minus the current value. CurrentMaximum is
        /// negative or zero, so negating it gives a taper index. Returns -1 when there is no gain
        /// adjustment.
        /// </summary>
        public double ReserveGain
        {
            get
            {
                if (GainAdjustment != null)
                    return GainAdjustment.Taper[(int)-CurrentMaximum] - GainAdjustment.Value; //The difference between the tapers value at the current maximum setting and the current volume control setting
                else return -1;
            }
        }

        public IAdjustment GainAdjustment
        {
            get
            {
                // When an analog rotary control is enabled on Tesla or newer instruments, the
                // physical control is tried ahead of DTMF. Otherwise DTMF comes first. Returns
                // null if none of the five adjustments exists.
                if (_Instrument.UserControlManager.IsAnalogRotaryVolumeControlEnabled && _Instrument.IsTeslaOrNewer())
                {
                    return _Instrument.Adjustments["DigitalVolumeControl"] ?? _Instrument.Adjustments["CapSwitchVolumeControl"] ?? _Instrument.Adjustments["PhysicalVolumeControl"]
                           ?? _Instrument.Adjustments["DTMFVolumeControl"] ?? _Instrument.Adjustments["RemoteOnlyVolumeControl"];
                }

                //order of precedence if nothing is enabled is DIGITAL
                return _Instrument.Adjustments["DigitalVolumeControl"] ?? _Instrument.Adjustments["CapSwitchVolumeControl"] ?? _Instrument.Adjustments["DTMFVolumeControl"] ??
                       _Instrument.Adjustments["PhysicalVolumeControl"] ?? _Instrument.Adjustments["RemoteOnlyVolumeControl"];
            }
        }

        /// <summary>
        /// Allows logic to choose between 2 possible volume control adjustments, depending on whether or not a Physical Volume Control is enabled.
        /// Favor Physical VolumeControl if it is enabled and it is wanted (for logic that should only change Physical Volume Control such as LI), 
        /// otherwise default to GainAdjustment, which favors Digital VC first.
        /// </summary>
        public IAdjustment GetGainAdjustment(bool favorPhysicalVolumeControl)
        {
            // Falls back to GainAdjustment when physical control is not favored or the instrument
            // has no PhysicalVolumeControl adjustment.
            IAdjustment adjustment = null;
            if (favorPhysicalVolumeControl)
            {
                adjustment = _Instrument.Adjustments["PhysicalVolumeControl"];
            }
            return adjustment ?? GainAdjustment;
        }

        [Obsolete("Use UserControlManager or individual adjustments instead.")]
        public IAdjustment VolumeControlEnabledAdjustment
        {
            get
            {
                // Returns the first of these adjustments that exists, or null if none does.
                IAdjustment vc = _Instrument.Adjustments["PhysicalVolumeControlEnabled"];
                if (vc == null)
                    vc = _Instrument.Adjustments["DigitalVolumeControlEnabled"];
                if (vc == null)
                    vc = _Instrument.Adjustments["GestureRotate"];
                if (vc == null)
                    vc = _Instrument.Adjustments["DTMFVolumeControlEnabled"];

                return vc;
            }
        }

        public int NumberOfVCSteps
        {
            get
            {
                // With an attenuation limit, the count is 12 / StepSize plus the limit position
                // plus 1. For example, step 2 and position 0 give 6 + 0 + 1 = 7.
                if (AttenuationLimitAdjustment != null)
                    return 12 / StepSize + AttenuationLimitAdjustment.Position + 1;
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl) || (_Instrument.FittingMDA is IFittingMdaV2 && (_Instrument.FittingMDA as IFittingMdaV2).FunctionsLikeDigitalRotaryVC))
                {
                    // Ranges 0, 1 and 2 give 5, 7 and 9 steps. Any other range gives -1. If
                    // RangeAdjustment is null, this throws.
                    switch (RangeAdjustment.Position)
                    {
                        case 0: return 5;
                        case 1: return 7;
                        case 2: return 9;
                        default: return -1;
                    }
                }
                else if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.LinearBetaSupport))
                {
                    // Even ranges give 5 steps and odd ranges give 7, matching the 2 dB and 4 dB
                    // step pairs in StepSize.
                    switch (RangeAdjustment.Position)
                    {
                        case 0:
                        case 2: return 5;
                        case 1:
                        case 3: return 7;
                        default: return -1;
                    }
                }
                return 5;
            }
        }

        /// <summary>
        /// Counted as gain decrease: steps from the current setting toward the maximum taper entry.
        /// Which branch applies depends on the feature checks, taken in order.
        /// </summary>
        public int NumberOfUsableVCStepsUpward
        {
            get
            {
                if (GainAdjustment == null)
                    return 0;
                // Remote-control devices have 1 dB steps, so the raw dB difference is the step
                // count and no division is applied.
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SoundRecoveryPersonalized) && _Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControlVC)) //in this case the RC support overrides the other SupportsCircuitFeature logic
                    return (int)(GainAdjustment.Taper[(int)-CurrentMaximum] - GainAdjustment.Value); //1dB usable steps if RC is enabled, overriding limited VC
                if (!_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SoundRecoveryPersonalized) && !_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.CapSwitchVolumeControl)) //normal ANAC logic, trinity will be forbidden
                    return (int)(GainAdjustment.Taper[(int)-CurrentMaximum] - GainAdjustment.Value) / StepSize; //number of steps from current setting to max decrease

                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PhysicalVolumeControlDouble)) 
                    return GainAdjustment.Position / (int)(_Instrument.Adjustments["VolumeControlStepSize"].Value / 2d); //gain decrease

                if (AttenuationLimitAdjustment != null)
                {
                    int rangeModifier = _Instrument.Adjustments["DynamicVolumeControl"]?.Position ?? 0; //half taper trinity always has range = 0 (9dB) therefore we must add the DVC before calculationg usable steps
                    // StepSize / 2 uses integer division, so the divisor is kept at 1 or more
                    // when the step size is 1.
                    return (GainAdjustment.Position + rangeModifier) / Math.Max(1, StepSize / 2); //gain decrease
                }
                else
                {
                    int numberOfSteps = GainAdjustment.Position / Math.Max(1, StepSize / 2); //gain decrease
                    // Capped at half of the steps beyond the centre. For example, 7 steps allow at
                    // most 3 upward.
                    return Math.Min((NumberOfVCSteps - 1) / 2, numberOfSteps); //HR will hit the max if more steps exist than necessary due to the attenuation loss
                }
            }
        }

        /// <summary>
        /// Counted as gain increase: steps from the current setting toward the minimum end of the
        /// enabled range. This mirrors NumberOfUsableVCStepsUpward branch for branch.
        /// </summary>
        public int NumberOfUsableVCStepsDownward
        {
            get
            {
                if (GainAdjustment == null)
                    return 0;
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SoundRecoveryPersonalized) && _Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControlVC)) //in this case the RC support overrides the other SupportsCircuitFeature logic
                    return (int)(GainAdjustment.Value - GainAdjustment.Taper[(int)-CurrentMinimum]); //1dB usable steps if RC is enabled, overriding limited VC
                if (!_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SoundRecoveryPersonalized) && !_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.CapSwitchVolumeControl)) //normal ANAC logic, trinity will be forbidden
                    return (int)(GainAdjustment.Value - GainAdjustment.Taper[(int)-CurrentMinimum]) / StepSize; //number of steps from current setting to min increase
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PhysicalVolumeControlDouble))
                    return (GainAdjustment.Taper.Count - GainAdjustment.Position - 1) / (int)(_Instrument.Adjustments["VolumeControlStepSize"].Value / 2d); //gain increase
                if (AttenuationLimitAdjustment != null)
                    return AttenuationLimitAdjustment.Position + 1;
                else
                {
                    int numberOfSteps = (GainAdjustment.MaxPosition - GainAdjustment.Position) / Math.Max(1, StepSize / 2); //gain increase
                    return Math.Min((NumberOfVCSteps - 1) / 2, numberOfSteps); //HR will hit the max if more steps exist than necessary due to the attenuation loss
                }
            }
        }

        public int NumberOfUsableVCLevels
        {
            get
            {
                // The current level plus every usable step in both directions. For example, 2 + 3
                // + 1 = 6 levels.
                return 1 + NumberOfUsableVCStepsDownward + NumberOfUsableVCStepsUpward;
            }
        }
        
        /// <summary>
        /// Step size in dB. Returns -1 for an unknown range on linear-beta devices. Callers divide
        /// by this value, so -1 gives negative results rather than an exception.
        /// </summary>
        public int StepSize
        {
            get
            {
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControlVC)) //all broadway & londons w/ Remote Only enabled will have 1dB steps. Londons w/o Remote Only will fall through to the default of 2dB.
                    return 1;
                // Devices that behave like a digital rotary control skip the range table and use
                // the attenuation-limit or default rules instead.
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.LinearBetaSupport) && !(_Instrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)_Instrument.FittingMDA).FunctionsLikeDigitalRotaryVC))
                {
                    switch (RangeAdjustment.Position)
                    {
                        case 0:   //9dB range = 2dB steps
                        case 1:      //9dB+ range = 2dB steps
                            return 2;
                        case 2: //13dB range = 4dB steps
                        case 3:    //15dB range = 4dB steps
                            return 4;
                        default: return -1;
                    }
                }
                else if (AttenuationLimitAdjustment != null && AttenuationLimitAdjustment.Taper != null && AttenuationLimitAdjustment.Taper.Count > 2)
                    return (int)Math.Abs(AttenuationLimitAdjustment.Taper[0] - AttenuationLimitAdjustment.Taper[1]);
                else if (_Instrument.Adjustments["CapSwitchVolumeControl"] != null)
                    return 4;
                else
                    return 2;
            }
        }

        /// <summary>
        /// dB between the current taper value and the last taper entry, each rounded to int.
        /// Returns -1 without a gain adjustment.
        /// </summary>
        public int DistanceFromBottom
        {
            get
            {
                if (GainAdjustment != null)
                {
                    return (Convert.ToInt32(GainAdjustment.Taper[GainAdjustment.Position])) - Convert.ToInt32((GainAdjustment.Taper[GainAdjustment.Taper.Count - 1]));
                }
                return -1;
            }
        }

        public double Range
        {
            get
            {
                if (RangeAdjustment != null)
                    return RangeAdjustment.Value;
                return -1;
            }
        }

        public IAdjustment RangeAdjustment
        {
            get
            {
                if (_Instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
                {
                    return _Instrument.Adjustments["DigitalVCRange"];
                }
                else if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.LinearBetaSupport))
                {
                    // All three branches read the same adjustment, so the feature checks do not
                    // change the result.
                    return _Instrument.Adjustments["DigitalVCRange"];
                }
                else //classic Alpha & VC style too
                    return _Instrument.Adjustments["DigitalVCRange"];
            }
        }

        /// <summary>
        /// Returns the associated 'Attenuation Limit' adjustment
        /// </summary>
        public IAdjustment AttenuationLimitAdjustment
        {
            get
            {
                return _Instrument.Adjustments["VolumeControlAttenuationLimit"];
            }
        }

        /// <summary>
        /// Returns the associated 'CapSwitch VolumeControl' adjustment
        /// </summary>
        public IAdjustment CapSwitchVolumeControlAdjustment
        {
            get
            {
                return _Instrument.Adjustments["CapSwitchVolumeControl"];
            }
        }

        /// <summary>
        /// The CapSwitch Mode Adjustment is no longer used, preventing that adjustment from being deleted.
        /// Gesture adjustments can now be used instead.
        /// </summary>
        [Obsolete("CapSwitchMode Adjustment is no longer used. Please use the new User Control Gestures instead.", true)]
        public IAdjustment CapSwitchModeAdjustment
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Use UserControlManager to get this information
        /// </summary>
        [Obsolete("This method is obsolete. Please use the UserControlManager.IsCapSwitchVolumeControlEnabled instead", true)]
        public bool IsCapSwitchVolumeControlEnabled
        {
            get
            {
                return _Instrument.UserControlManager.IsCapSwitchVolumeControlEnabled;
            }
        }


        /// <summary>
        /// PushButtonMode adjustment is obsolete, please use the new User Control Gestures instead
        /// </summary>
        [Obsolete("PushButtonMode adjustment is obsolete, please use the new User Control Gestures instead")]
        public IAdjustment PushButtonModeAdjustment
        {
            get { return null; }
        }

        /// <summary>
        /// Use UserControlManager to get this information
        /// </summary>
        [Obsolete("Use UserControlManager to get this information", true)]
        public bool IsPushButtonVolumeControlEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Use UserControlManager to get this information
        /// </summary>
        [Obsolete("Use UserControlManager to get this information", true)]
        public bool IsPushButtonMemoryEnabled
        {
            get { return false; }
        }

        public IAdjustment RemoteControlEnabledAdjustment
        {
            get
            {
                return _Instrument.Adjustments["RemoteControlEnabled"];
            }
        }

        public bool IsRemoteControlVolumeControlEnabled
        {
            get
            {
                // The cast throws if the adjustment exists but does not implement
                // IUserControlEnabledAdjustment.
                return RemoteControlEnabledAdjustment != null && ((IUserControlEnabledAdjustment)RemoteControlEnabledAdjustment).IsVolumeControlEnabled;
            }
        }

        public IAdjustment CPEDEnabledAdjustment
        {
            get
            {
                return _Instrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
            }
        }

        public bool IsCPEDEnabled
        {
            get
            {
                return CPEDEnabledAdjustment != null && ((IUserControlEnabledAdjustment)CPEDEnabledAdjustment).IsVolumeControlEnabled;
            }
        }

        /// <summary>
        /// The E2E Volume Control Enabled adjustment is no longer valid. Please use the gesture adjustments and the UserControlManager.
        /// </summary>
        [Obsolete("The E2E Volume Control Enabled adjustment is no longer valid.  Please use the gesture adjustments and the UserControlManager.")]
        public IAdjustment E2EVolumeControlEnabledAdjustment
        {
            get
            {
                return _Instrument.Adjustments["E2EVolumeControlEnabled"];
            }
        }

        public bool IsE2EVolumeControlEnabled
        {
            get { return _Instrument.UserControlManager.IsE2EVolumeControlEnabled; }
        }

        public IAdjustment T2EnableAdjustment
        {
            get
            {
                return _Instrument.Adjustments["DTMFVolumeControlEnabled"];
            }
        }

        public bool IsT2Enabled
        {
            get
            {
                return (T2EnableAdjustment != null && T2EnableAdjustment.Position == 1);
            }
        }

        //Prevent us from the possibility of someone trying to change this value.
        public bool IsAnyVolumeControlEnabled
        {
            get { return m_isAnyVolumeControlEnabled; }
            private set
            {
                // Raises the change event only when the value actually changes, so a refresh that
                // recomputes the same value raises nothing.
                if (m_isAnyVolumeControlEnabled != value)
                {
                    m_isAnyVolumeControlEnabled = value;
                    if (IsAnyVolumeControlEnabledChanged != null)
                    {
                        IsAnyVolumeControlEnabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler IsAnyVolumeControlEnabledChanged;

        /// <summary>
        /// May differ from IsAnyVolumeControlEnabled if Remote Control VC has a Gesture mode that does not explicitly use User Control indicators.
        /// </summary>
        public bool IsAnyVolumeControlEnabledThatTriggersIndicators { get; private set; }

        /// <summary>
        /// Must be called after adjustments or registrations change. The enabled properties are
        /// only updated here.
        /// </summary>
        public void RefreshIsAnyVolumeControlEnabled()
        {

            // True if any registered adjustment has volume control enabled. An empty list yields
            // false.
            bool isVolumeControlEnabled = !_adjustmentsThatAffectReserveGain.TrueForAll(adj => !adj.IsVolumeControlEnabled);
            IsAnyVolumeControlEnabled = isVolumeControlEnabled || _Instrument.UserControlManager.IsAnyVolumeControlIntentEnabled;
            IsAnyVolumeControlEnabledThatTriggersIndicators = isVolumeControlEnabled || _Instrument.UserControlManager.IsAnyVolumeControlIntentEnabledThatTriggersIndicators;

            //declare that we are out of sync with E2E so that the flow knows that it must write the dsp
            //after learning (this used to be a value that was read, but we believe the DSP not having stored this is not the issue anymore)
            IsOutOfSyncForE2E = _Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SoundRecoveryPersonalized) &&
                _Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NonlinearSupport);
        }

        public bool IsThereAMethodToChangeMemories
        {
            get
            {
                if (_Instrument.UserControlManager.IsMemoryChangeEnabled)
                    return true;
                //DTMF support is reserved in the firmware to always switch memories.
                IInstrumentAdjustment dtmfAdjustment = _Instrument.Adjustments["DTMFVolumeControlEnabled"];
                if (dtmfAdjustment != null && dtmfAdjustment.Position == 1)
                    return true;
                //Remote Control supports mode that changes memories (can be either Volume Control or Memory only)
                IInstrumentAdjustment remoteControlAdjustment = _Instrument.Adjustments["RemoteControlEnabled"];
                if (remoteControlAdjustment != null)
                {
                    IInstrumentAdjustment remoteControlModeAdjustment = _Instrument.Adjustments["RemoteControlType"];
                    // Remote-control modes 0 and 1 both change memories. If RemoteControlType is
                    // missing while RemoteControlEnabled exists, this throws.
                    if (remoteControlAdjustment.Position == 1 &&
                        (remoteControlModeAdjustment.Position == 0 ||
                        remoteControlModeAdjustment.Position == 1))
                        return true;
                }
                //In Tel Aviv 3.0 <Sound Recovery Personalized> devices, L300 gestures are controlled with Remote Control.
                //Under this feature set Remote Control MUST be enabled (to access gestures).
                if (_Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Tel2_5L300Gestures))
                    return true;
                IInstrumentAdjustment cpedAdjustment = _Instrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
                if (cpedAdjustment != null && cpedAdjustment.Position == 1)
                    return true;
                return false;
            }
        }

        public bool IsOutOfSyncForE2E { get; set; }

        /// <summary>
        /// Maps the step count, step size, reserve gain and distance from the bottom to a named
        /// layout. Only 5 or 7 steps with a 2 or 4 dB step size are recognised. Anything else,
        /// including an unmatched step size, falls through to Undefined.
        /// </summary>
        public AvailableVCPosition AvailableVCPositions
        {
            get
            {
                if (_Instrument != null)
                {
                    if (7 == NumberOfVCSteps)
                    {
                        switch (StepSize)
                        {
                            case 2:
                                {
                                    // The order of checks matters. A full reserve is checked
                                    // first, and only otherwise is a partial reserve or bottom
                                    // distance used. For example, step 2 with reserve 4 gives
                                    // three decrease steps and two increase steps.
                                    if (ReserveGain == 6 && DistanceFromBottom >= 6)
                                        return AvailableVCPosition.SevenPositions_3Decrease3Increase;
                                    else if (ReserveGain == 4)
                                        return AvailableVCPosition.SixPositions_3Decrease2Increase;
                                    else if (ReserveGain == 2)
                                        return AvailableVCPosition.FivePositions_3Decrease1Increase;
                                    else if (ReserveGain == 0)
                                        return AvailableVCPosition.FourPositions_3Decrease0Increase;
                                    else if (DistanceFromBottom == 4)
                                        return AvailableVCPosition.SixPositions_2Decrease3Increase;
                                    else if (DistanceFromBottom == 2)
                                        return AvailableVCPosition.FivePositions_1Decrease3Increase;
                                    else if (DistanceFromBottom == 0)
                                        return AvailableVCPosition.FourPositions_0Decrease3Increase;
                                    else return AvailableVCPosition.Undefined;
                                }
                            case 4:
                                {
                                    // For 4 dB steps, ranges are used because reserve values may
                                    // fall between step multiples. For example, a reserve of 7
                                    // counts as two increase steps.
                                    if (ReserveGain >= 10 && DistanceFromBottom >= 10)
                                        return AvailableVCPosition.SevenPositions_3Decrease3Increase;
                                    else if (ReserveGain >= 6 && ReserveGain <= 8)
                                        return AvailableVCPosition.SixPositions_3Decrease2Increase;
                                    else if (ReserveGain >= 2 && ReserveGain <= 4)
                                        return AvailableVCPosition.FivePositions_3Decrease1Increase;
                                    else if (ReserveGain == 0)
                                        return AvailableVCPosition.FourPositions_3Decrease0Increase;
                                    else if (DistanceFromBottom >= 6)
                                        return AvailableVCPosition.SixPositions_2Decrease3Increase;
                                    else if (DistanceFromBottom >= 2)
                                        return AvailableVCPosition.FivePositions_1Decrease3Increase;
                                    else if (DistanceFromBottom == 0)
                                        return AvailableVCPosition.FourPositions_0Decrease3Increase;
                                    else return AvailableVCPosition.Undefined;
                                }
                        }
                    }
                    else if (5 == NumberOfVCSteps)
                    {
                        switch (StepSize)
                        {
                            case 2:
                                {
                                    if (ReserveGain == 4 && DistanceFromBottom >= 4)
                                        return AvailableVCPosition.FivePositions_2Decrease2Increase;
                                    else if (ReserveGain == 2)
                                        return AvailableVCPosition.FourPositions_2Decrease1Increase;
                                    else if (ReserveGain == 0)
                                        return AvailableVCPosition.ThreePositions_2Decrease0Increase;
                                    else if (DistanceFromBottom == 2)
                                        return AvailableVCPosition.FourPositions_1Decrease2Increase;
                                    else if (DistanceFromBottom == 0)
                                        return AvailableVCPosition.ThreePositions_0Decrease2Increase;
                                    else return AvailableVCPosition.Undefined;
                                }
                            case 4:
                                {
                                    if (ReserveGain >= 6 && DistanceFromBottom >= 6)
                                        return AvailableVCPosition.FivePositions_2Decrease2Increase;
                                    else if (ReserveGain >= 2 && ReserveGain <= 4)
                                        return AvailableVCPosition.FourPositions_2Decrease1Increase;
                                    else if (ReserveGain == 0)
                                        return AvailableVCPosition.ThreePositions_2Decrease0Increase;
                                    else if (DistanceFromBottom >= 2 && DistanceFromBottom <= 4)
                                        return AvailableVCPosition.FourPositions_1Decrease2Increase;
                                    else if (DistanceFromBottom == 0)
                                        return AvailableVCPosition.ThreePositions_0Decrease2Increase;
                                    else return AvailableVCPosition.Undefined;
                                }
                        }
                    }
                    else return AvailableVCPosition.Undefined; //not supported by other products
                }
                return AvailableVCPosition.Undefined;
            }
        }
    }
}
