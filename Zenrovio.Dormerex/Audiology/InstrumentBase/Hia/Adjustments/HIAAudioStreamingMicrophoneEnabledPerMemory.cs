namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Connects the ItemLevel AudioStreamingMicrophoneEnabled property and the UI Adjustment
    /// </summary>
    public class HIAAudioStreamingMicrophoneEnabledPerMemory : HIAMemoryAdjustmentBase, ISetEnablePropertyExternally, ISetToDefaultPositionExternally
    {
        /// <summary>
        /// the mic on position index
        /// </summary>
        private const int MIC_ON = 0;
        /// <summary>
        /// the mic on, 3 dB position index
        /// </summary>
        private const int MIC_ON_3dB = 1;
        /// <summary>
        /// the mic on, 6 dB position index
        /// </summary>
        private const int MIC_ON_6dB = 2;
        /// <summary>
        /// the mic on, 9 dB position index
        /// </summary>
        private const int MIC_ON_9dB = 3;
        /// <summary>
        /// the mic off position index
        /// </summary>
        private const int MIC_OFF = 4;
        #region constructors
        /// <summary>
        /// Initializes a new instance of the AudioStreamingMicrophoneEnabled class
        /// </summary>
        public HIAAudioStreamingMicrophoneEnabledPerMemory()
            : base()
        {
            m_name = "AudioStreamingMicrophoneEnabledPerMemory";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.MicEnabled_msg);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UndoPrefix_msg);
            m_undoTextType = UndoTextType.PrefixOnly;
        }
        #endregion constructors

        /// <inheritdoc /> 
        protected override void OnParentSet()
        {
            // The taper is resolved by name when the parent is attached, so m_name must already be
            // set by the constructor; the tooltip list is built here too because it needs the
            // parent's translator context.
            m_taper = Instrument.TaperLookup.GetAdjustmentTaper(m_name);
            LoadGainAdaptationToolTips();
        }

        /// <inheritdoc /> 
        protected override void LoadGainAdaptationToolTips()
        {
            // Tooltips are added in position order 0..4 so that index n matches the
            // MIC_ON..MIC_OFF constants.
            List<string> resultList = new List<string>();
            resultList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MicOn));
            resultList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MicOn3dB));
            resultList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MicOn6dB));
            resultList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MicOn9dB));
            resultList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MicOff));

            m_ToolTipList = resultList.ToArray();
        }

        /// <summary>
        /// Protected method for updating the adjustment based on changes to the value of <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> object instance
        /// </summary>
        /// <param name="e">The position change event args.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }
        /// <summary>
        /// Protected method for updating the adjustment based on changes to the value of <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> object instance
        /// </summary>
        /// <param name="e">The position change event args.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // An external change also runs the cross-adjustment step, which is currently empty; an
            // internal change only updates this adjustment's own parameters.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments();
        }

        /// <summary>
        /// this method should sync the adjustment position with the instrument parameters. 
        /// it also enables the adjustment if needed.
        /// We will not use the instrumentation parameter value directly as some parameters may have 
        /// more than one possible value. Instead, we will ensure the value is valid before setting the adjustment's position.
        /// </summary>
        /// <param name="trusted">is trusted.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // imValue stays 0.0 unless a streaming path reads StreamerMicVolumeControl, so the UI
            // refresh check further down compares against 0.0 in the other branches.
            double imValue = 0.0;
            HIAInstrument instrument = Instrument;
            MemoryTypeID memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);
            double currentAdjustmentValue = base.Value;
            int newAdjustmentPosition = MIC_ON;

            bool cpedEnabled = CommonAdjustmentFunctions.IsCPEDEnabled(this.ParentInstrument);

            bool remoteMicOrMiniMobileEnabled = IsRemoteMicOrMiniMobileEnabled(instrument);

            // if the remote mic/minimobile are in an entertainment program then it overrides the existing mic settings
            double EntermMicMode = 1.0;
            // StreamerMicMode is only read when a CPED adjustment exists or a remote mic or mini
            // mobile is enabled; otherwise EntermMicMode stays 1.0, which is treated as Off.
            if (instrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null || remoteMicOrMiniMobileEnabled)
            {
                EntermMicMode = instrument.GetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.StreamerMicMode);
            }

            bool streamingOptionEnabled = false;
            double streamingOption = instrument.GetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem);
            // AudioStreamingOptionInMem values 1.0 and 2.0 both count as streaming on; 0.0 means
            // the memory has no streaming override.
            if (streamingOption == 2.0 || streamingOption == 1.0)
            {
                streamingOptionEnabled = true;
            }

            MemoryEnvironment environment = FittingMdaV1.GetMemoryEnvironment(MemoryIndex);

            // we don't care about the mic position - will be based on mute-in
            if (IsTinnitusOnAndMicMuted)
            {
                newAdjustmentPosition = MIC_OFF;
                Enable(false);
            }
            else if (cpedEnabled || streamingOptionEnabled || remoteMicOrMiniMobileEnabled)
            {
                imValue = instrument.GetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.StreamerMicVolumeControl);
                {
                    // CPED or remote mic takes priority over the per-memory streaming option when
                    // both are on.
                    if(cpedEnabled || remoteMicOrMiniMobileEnabled)
                    {
                        Enable(true);
                        
                        // In a RemoteMic memory the position follows the vent/tinnitus default and
                        // the user cannot change it.
                        if (environment == MemoryEnvironment.RemoteMic)
                        {
                            newAdjustmentPosition = GetDefaultPosition();
                            Enable(false);
                        }
                        else if (EntermMicMode == 1.0)        //Off
                        {
                            newAdjustmentPosition = MIC_OFF;
                        }
                        else
                        {
                            // Any stored value other than 0, 3, 6 or 9 dB falls back to MIC_ON,
                            // for example 4.4 rounds to 4, which gives MIC_ON.
                            newAdjustmentPosition = FindClosestPosition(imValue);
                        }
                    }
                    else if(streamingOptionEnabled)
                    {
                        // In streaming-type memories the position is forced to the default and
                        // locked; only other environments reflect the stored option and
                        // attenuation.
                        switch (environment)
                        {
                            case MemoryEnvironment.Media:
                            case MemoryEnvironment.TV:
                            case MemoryEnvironment.Phone:
                            case MemoryEnvironment.RemoteMic:
                            case MemoryEnvironment.Telecoil:
                            case MemoryEnvironment.AssistiveListening:
                            case MemoryEnvironment.MOASHearingLoop:
                            case MemoryEnvironment.EntertainmentClassic:
                            case MemoryEnvironment.SpeechInNoise:
                            case MemoryEnvironment.PhoneAssist:
                            case MemoryEnvironment.BPPWireless:
                            case MemoryEnvironment.OpticalMobileDevice:
                            case MemoryEnvironment.OpticalTelevision:
                            case MemoryEnvironment.OpticalMobileDevice2:
                            case MemoryEnvironment.OpticalTelevision2:
                            case MemoryEnvironment.OpticalMobileDevice3:
                            case MemoryEnvironment.OpticalTelevision3:
                            case MemoryEnvironment.RIEPhone1:
                            case MemoryEnvironment.RIEPhone2:
                            case MemoryEnvironment.RIEPhone3:
                            case MemoryEnvironment.RIEPhone4:
                                newAdjustmentPosition = GetDefaultPosition();
                                Enable(false);
                                break;
                            default:
                                // Option 1.0 means the streamer never streams in this memory,
                                // which is shown as MIC_OFF.
                                if (streamingOption == 1.0)        //Never
                                {
                                    newAdjustmentPosition = MIC_OFF;
                                }
                                else
                                {
                                    newAdjustmentPosition = FindClosestPosition(imValue);
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                newAdjustmentPosition = GetDefaultPosition();
            }

            int currentAdjustmentPosition = base.Position;

            // sync position after setting other adjustments
            if (currentAdjustmentPosition != newAdjustmentPosition)
            {
                // A trusted sync moves the position without writing parameters back, so the
                // performance string has to be set here by hand.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newAdjustmentPosition);
                    CalculateAndSetPerformanceString(newAdjustmentPosition);
                }
                else
                {
                    base.SetPositionInternally(newAdjustmentPosition);
                }
            }
            else
            {
                // When the position is unchanged but the stored value differs, the internal
                // handler is rerun so the UI refreshes; that also writes the parameters again.
                if (!trusted && currentAdjustmentValue != imValue)
                {
                    // Hack to get UI components to update
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentAdjustmentPosition, newAdjustmentPosition, newAdjustmentPosition));
                }
            }
        }

        /// <summary>
        /// overrides the standard string to provide custom AdjustmentTypes
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.AudioStream; }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = this.Instrument;
            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);

            if (e.NewPosition == MIC_OFF)
            {
                // Turning the mic off switches the option to 1 (Never), but only if the memory
                // already has streaming on, so a memory with option 0 is never switched on by
                // this.
                if (instrument.GetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem, 0) != 0.0)
                    instrument.SetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem, 1);
            }
            else
            {
                // MIC_OFF never reaches this point, so TranslatePosition here always returns 0, 3,
                // 6 or 9.
                double value = TranslatePosition(e.NewPosition);
                instrument.SetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.StreamerMicVolumeControl, value);

                // going from "OFF" to on
                if (e.OldPosition == MIC_OFF && instrument.GetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem, 0) != 0.0)
                {
                    instrument.SetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem, 2);
                }
            }

            // StreamerMicMode depends on the new position, so this must run after the
            // position-dependent writes above.
            UpdateMicrophoneAccessoryStreamMode();

            // Update performance string
            CalculateAndSetPerformanceString(this.Position);
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        /// <summary>
        /// Sets the performance description string based on the current position.
        /// </summary>
        /// <param name="position">The position being applied to the adjustment.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            // The string list is filled lazily on first use because the taper is only known after
            // the parent is set.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = this.Instrument.TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            base.SetPerformanceString(m_performanceStringList[position]);
        }

        private int FindClosestPosition(double currentDBAttenuation)
        {
            int newPositionValue = int.MinValue;
            // Rounds half away from zero before matching, so 2.5 becomes 3 and gives MIC_ON_3dB.
            switch (Convert.ToInt32(Math.Round(currentDBAttenuation, MidpointRounding.AwayFromZero)))
            {
                case 0:
                    newPositionValue = MIC_ON;
                    break;
                case 3:
                    newPositionValue = MIC_ON_3dB;
                    break;
                case 6:
                    newPositionValue = MIC_ON_6dB;
                    break;
                case 9:
                    newPositionValue = MIC_ON_9dB;
                    break;
                default:
                    newPositionValue = MIC_ON;
                    break;
            }

            return newPositionValue;
        }

        /// <summary>
        /// translate the taper positions to the actual parameter value
        /// </summary>
        /// <param name="taperPosition">taper position.</param>
        /// <returns>the parameter value</returns> 
        protected virtual double TranslatePosition(int taperPosition)
        {           
            // A position outside 0..4 returns int.MinValue.
            int returnValue = int.MinValue;
            switch (taperPosition)
            {
                case MIC_ON:                    //MIC is ON -> translate it to 0
                    returnValue = 0;
                    break;
                case MIC_ON_3dB:                //MIC is ON 3dB -> translate it to 3 dB
                    returnValue = 3;
                    break;
                case MIC_ON_6dB:                //MIC is ON 6dB -> translate it to 6 dB
                    returnValue = 6;
                    break;
                case MIC_ON_9dB:                //MIC is ON 9dB -> translate it to 9 dB
                    returnValue = 9;
                    break;
                case MIC_OFF:                   //MIC is OFF  -> translate it to INT.MaxValue
                    returnValue = int.MaxValue;
                    break;
            }

            return returnValue;
        }

        private static bool IsRemoteMicSupported(HIAInstrument instrument)
        {
            return instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteMic);
        }
        private static bool IsRemoteMicOrMiniMobileEnabled(HIAInstrument instrument)
        {
            bool remoteMicSupported = IsRemoteMicSupported(instrument);
            IFittingMdaV2 mdaV2 = instrument.FittingMDA as IFittingMdaV2;
            bool remoteMicOrMiniMobileEnabled = false;
            // When the instrument does not support remote mic, or its MDA is not an IFittingMdaV2,
            // the result is always false.
            if (mdaV2 != null && remoteMicSupported)
            {
                remoteMicOrMiniMobileEnabled = mdaV2.RemoteMicEnabled || mdaV2.MiniMobileEnabled;
            }
            return remoteMicOrMiniMobileEnabled;
        }
        #region ISetEnablePropertyExternally Members


        public void SetEnabledToCallInternalMethod(bool enable)
        {
            this.SetEnabled(enable);
        }

        #endregion
        /// <summary>
        /// Method to Enable or Disable the Adjustment if Cel phone entertainment device or Remote program is enabled
        /// </summary>
        /// <param name="enable">'true' if the adjusment needs to be enabled else 'false'</param>
        public void Enable(bool enable)
        {
            this.SetEnabled(enable);
        }
        /// <summary>
        /// Helper function to update the streamer mic mode when cell phone or remote are enabled.
        /// </summary>
        public void UpdateMicrophoneAccessoryStreamMode()
        {
            HIAInstrument instrument = this.Instrument;
            bool remoteMicSupported = IsRemoteMicSupported(instrument);
            bool remoteMicOrMiniMobileEnabled = IsRemoteMicOrMiniMobileEnabled(instrument);

            IAdjustment cpedAdjustment = ParentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
            // Leaves StreamerMicMode untouched when the instrument has neither a CPED adjustment
            // nor remote mic support.
            if (cpedAdjustment == null && !remoteMicSupported)
                return;

            // first check.  If the CPED mode or remote mic are enabled AND the mic is off, the streamer mic mode will be set to on
            int tsMuteMicOn = ((((cpedAdjustment != null && cpedAdjustment.Position == 1) /*always on*/) || remoteMicOrMiniMobileEnabled) && (base.Position == MIC_OFF)) ? 1 : 0;

            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);
            instrument.SetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.StreamerMicMode, tsMuteMicOn);
        }

        /// <summary>
        /// Method to set to default position externally if necessary
        /// </summary>
        /// <returns>position</returns>
        public int SetToDefaultPosition()
        {
            int defaultPosition = GetDefaultPosition();
            // When the adjustment is already at the MIC_OFF default, setting the position again
            // would change nothing, so only the streamer mic mode is refreshed.
            if ((base.Position == defaultPosition) &&
                (defaultPosition == MIC_OFF))
            {
                /* This enables us to handle the case where defaultPosition = MIC_OFF and 
                old_position = MIC_OFF because one scenario sets defaultPosition = MIC_OFF
                */
                UpdateMicrophoneAccessoryStreamMode();
            }
            else
            {
                // A disabled memory cannot take an external position set, so the position is
                // applied internally instead.
                if (ParentMemory.Enabled)
                {
                    base.Position = defaultPosition;
                }
                else
                {
                    SetPositionInternally(defaultPosition);
                }
            }

            return base.Position;
        }
        /// <summary>
        /// This method returns default position for boundary memories
        /// </summary>
        /// <returns>The default position.</returns>
        public int GetDefaultPosition()
        {
            if (this.IsTinnitusOnAndMicMuted)
            {
                return MIC_OFF;
            }

            return this.DefaultPositionBasedOnVent;
        }

        /// <summary>
        /// Returns the default positon based on the occlusion status of this side.
        /// </summary>
        public int DefaultPositionBasedOnVent
        {
            get
            {
                // If either side's vent is occluded the default is 6 dB; the mic is off by default
                // only when both vents are open.
                bool ventIsOpen = !this.ParentInstrument.Model.VentIsOccluded();

                // Check the vent of the opposite side if this side vent is open.
                if (ventIsOpen)
                {
                    IAudiologyInstrument otherInstrument = this.ParentInstrument.GetOtherSideInstrument();
                    // The other side's vent is ignored when that side is a SaSSI device or absent.
                    if (otherInstrument != null && !otherInstrument.FirmwareConfig.IsSaSSI)
                    {
                        ventIsOpen = !otherInstrument.Model.VentIsOccluded();
                    }
                }

                if (!ventIsOpen)
                {
                    return MIC_ON_6dB;
                }
                else
                {
                    return MIC_OFF;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether tinnitus mute in is on and the mic is muted.
        /// </summary>
        private bool IsTinnitusOnAndMicMuted
        {
            get
            {
                int memoryIndex = this.MemoryIndex;
                IAudiologyInstrument thisSideInstrument = this.ParentInstrument;
                IAudiologyInstrument otherSideInstrument = this.ParentInstrument.GetOtherSideInstrument();

                // Tinnitus mute on either side counts, so both ears share the same mic-off
                // behaviour.
                return this.IsSideTinnitusMute(thisSideInstrument, memoryIndex) ||
                       this.IsSideTinnitusMute(otherSideInstrument, memoryIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tinnitus mic mute mode is enabled in the specified instrument.
        /// </summary>
        /// <param name="ai">The instrument to check.</param>
        /// <param name="memoryIndex">The index of the memory to test.</param>
        /// <returns>A value indicating whether tinnitus mute mode is enabled for the specified instrument.</returns>
        private bool IsSideTinnitusMute(IAudiologyInstrument ai, int memoryIndex)
        {
            // Null checks.
            if (ai == null)
            {
                return false;
            }

            IMemory memory = ai.GetMemory(memoryIndex);
            if (memory == null)
            {
                return false;
            }

            // Check to see if tinnitus is on.
            IMemoryAdjustment adjustment = memory.Adjustments["TinnitusEnabled"];
            if (adjustment == null || adjustment.Position == 0)
            {
                return false;
            }

            // Check to see if the mute mic is on.
            return ((IPositionAdjustment)memory.Adjustments["TinnitusMuteMicEnabled"])?.Position == 1;
        }

        private IFittingMdaV1 FittingMdaV1
        {
            get { return (IFittingMdaV1)this.m_parentInstrument.FittingMDA; }
        }

        private int MemoryIndex
        {
            get { return this.ParentMemory.MemoryIndex; }
        }

        private IAudiologyInstrument ParentInstrument
        {
            get { return this.m_parentInstrument; }
        }

        private HIAInstrument Instrument
        {
            get { return (HIAInstrument)this.m_parentInstrument; }
        }
    }
}
