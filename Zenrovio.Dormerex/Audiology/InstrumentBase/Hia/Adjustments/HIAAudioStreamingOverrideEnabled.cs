namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Instrument = Zenrovio.Dormerex.Audiology.Instrument;
    using System.Collections.Generic;    
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Audiology.Definition;

    /// <summary>
    /// A class for the boolean value representing AudioStreamingEnabled memory overrides.
    /// Note:  This adjustment will be missing in the Adjustment List until Audio Streaming reaches a certain level
    /// </summary>
    public class HIAAudioStreamingOverrideEnabled : HIAMemoryAdjustmentBase, Instrument.ISetEnablePropertyExternally, Instrument.ICrosBiCrosAdjustment
    {
        #region constructor methods
        /// <summary>
        /// Constructor calls base constructor then setup m_name
        /// then sets the Position property, but no other properties are impacted thereby.
        /// </summary>
        public HIAAudioStreamingOverrideEnabled()
            : base()
        {
            m_name = "AudioStreamingOverrideEnabled";
            // The starting position is 1, meaning inactive, until a sync reads the parameter.
            m_position = 1;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UndoPrefix_msg);
            m_undoTextType = Instrument.UndoTextType.PrefixOnly;
        }
        #endregion constructor methods

        #region motifists protected methods

        /// <summary>
        /// Handles all instrument parameters that affect this adjustment when
        /// the position has be changed internally, but not externally
        /// </summary>
        /// <param name="e">AdjustmentPositionChangeAttemptedEventArgs value describing the new position</param>
        private void ChangeThingsThatAffectMyself(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            double paramValue = -1;

            // When audio streaming is off on the instrument the change is rejected by restoring
            // the old position.
            if (instrument.Adjustments["AudioStreamingEnabled"].Position == 0/*Off*/)
            {
                e.NewPosition = e.OldPosition;
                return;
            }

            if (e.NewPosition == 1)
            {
                paramValue = 0; // Disable
                MemoryEnvironment targetEnvironment = ((Instrument.IFittingMdaV1)this.ParentMemory.ParentInstrument.FittingMDA).GetMemoryEnvironment(this.ParentMemory.MemoryIndex);
                // The memory's TargetMemoryEnvironment takes precedence over the one reported by
                // the MDA.
                if (targetEnvironment != this.ParentMemory.TargetMemoryEnvironment)
                {
                    targetEnvironment = this.ParentMemory.TargetMemoryEnvironment;
                }


                // Telephone-type memories lock the override once it has been made inactive.
                if (CommonAdjustmentFunctions.IsAnyTypeOfTelephone(targetEnvironment))
                {
                    this.SetEnabled(false);
                }
            }
            else
            {
                int modeIndex = this.ParentMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position;
                // Mic positions 0 to 3 map to Always (2) and MIC_OFF (4) maps to Never (1); any
                // other index leaves -1.
                if (modeIndex == 0 || modeIndex == 1 || modeIndex == 2 || modeIndex == 3) // MIC ON; mic on persistent.
                    paramValue = 2;//InMemStreamerBehaviors.Always;
                else if (modeIndex == 4) // MIC OFF
                    paramValue = 1;//InMemStreamerBehaviors.Never;

                int programmerAudioStreamingModeValue = ((HIAInstrument)this.ParentMemory.ParentInstrument).Adjustments["AudioStreamingMode"].Position;
                // Instrument mode 0 makes the override editable and mode 1 locks it.
                switch (programmerAudioStreamingModeValue)
                {
                    case 0: // On
                        SetEnabled(true);
                        break;
                    case 1: // Off
                        SetEnabled(false);
                        break;
                }
            }
            instrument.SetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem/*Never or Always*/, paramValue);

            // Update performance string
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Handles all instrument parameters that affect other adjustments when
        /// the position has be changed internally, but not externally
        /// </summary>
        /// <param name="e">New position</param>
        private void ChangeThingsThatAffectOtherAdjustments(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition == 1/*Inactive*/)
            {
                // While a microphone streamer is enabled, the per-memory mic adjustment is left
                // under that streamer's control.
                if (!CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(m_parentInstrument)) // do not mess with other adjustments if cped is on
                {
                    HIAAudioStreamingMicrophoneEnabledPerMemory adjustment = this.ParentMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"] as HIAAudioStreamingMicrophoneEnabledPerMemory;
                    if (adjustment != null)
                    {
                        adjustment.SetEnabledInternal(false);
                        // Enable state is set before the position is reset to the vent/tinnitus
                        // default.
                        adjustment.SetPositionInternally(adjustment.GetDefaultPosition());
                    }
                }
            }
            else
            {
                // RemoteMic memories keep the mic adjustment locked even when the override is
                // active.
                if (this.ParentMemory.MemoryEnvironment != MemoryEnvironment.RemoteMic && !CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(m_parentInstrument))
                {
                    HIAAudioStreamingMicrophoneEnabledPerMemory adjustment = this.ParentMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"] as HIAAudioStreamingMicrophoneEnabledPerMemory;
                    if (adjustment != null)
                    {
                        adjustment.SetEnabledInternal(true);
                        adjustment.SetPositionInternally(adjustment.GetDefaultPosition());
                    }
                }
            }

            if (!this.ParentMemory.IsAutoStreamingMemory)
            {
                HIAInstrument instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
                HIAAutoStreamingEnabledAdjustment auto = instrument.Adjustments["AutoStreamingEnabled"] as HIAAutoStreamingEnabledAdjustment;
                if (auto != null)
                {
                    if (e.NewPosition == 0/*Active*/)
                    {
                        // Counts the active streaming memories, including this one; only when
                        // exactly one remains, i.e. the first to become active, is the TV streamer
                        // auto-enabled.
                        int numAudioStreamingMemories = 0;
                        foreach (Instrument.IMemory m in instrument.Memories)
                        {
                            if (m.MemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.AudioStreaming)
                            {
                                Instrument.IMemoryAdjustment overrideAdjustment = m.Adjustments["AudioStreamingOverrideEnabled"];
                                if (overrideAdjustment == null ||
                                    overrideAdjustment.Position == 0 /*Active*/)
                                {
                                    numAudioStreamingMemories++;
                                }
                            }
                        }

                        if (numAudioStreamingMemories == 1)
                        {
                            auto.SyncAutoStreamerEnabled(instrument, HIAAutoStreamingEnabledAdjustment.AudioStreamers.TVStreamer, true);
                        }
                    }
                    auto.CheckAutoStreamingState(true);
                }
            }
        }
        #endregion motifists protected methods

        #region ISetEnablePropertyExternally Members

        public void SetEnabledToCallInternalMethod(bool enable)
        {
            this.SetEnabled(enable);
        }

        #endregion
        #region performancestring protected methods

        /// <summary>
        /// Sets the performance description string based on the current position.
        /// </summary>
        /// <param name="position">The position being applied to the adjustment.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            base.SetPerformanceString(m_performanceStringList[position]);
        }

        #endregion performancestring protected methods

        #region override methods

        /// <summary>
        /// Protected method for setting the taper when the parent is set
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("AudioStreamingOverrideEnabled");
        }

        /// <summary>
        /// Protected method for updating the adjustment based on changes to the value of <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> object instance
        /// </summary>
        /// <param name="e">ChangeAttemptedEventArgs event args</param>
        protected override void OnSetPositionInternally(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Protected method for updating the adjustment based on changes to the value of <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> object instance
        /// </summary>
        /// <param name="e">ChangeAttemptedEventArgs event args</param>
        protected override void OnSetPositionExternally(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Protected method for updating the adjustment based on the current
        /// instrument parameter value.
        /// Note:  set the position to the value of the in-memory streaming option parameter.
        /// In this method is where we decide what the startup value of the adjustment is.
        /// </summary>
        /// <param name="trusted">change if true the event was internal</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)this.m_parentInstrument;
            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            double currentValue = this.Value;

            double paramValue = instrument.GetParamValue(memory, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem);   // Never or Always

            int currentPosition = this.Position;
            int newPosition = -1;

            // Only option 0 means inactive; both 1 and 2 map to position 0.
            if (paramValue == 0)
            {
                newPosition = 1/*Disabled*/;
            }
            else
            {
                newPosition = 0/*Enabled*/;
            }

            if (currentPosition != newPosition)
            {
                this.SetPositionInternallyWithoutParameterChanges(newPosition);
            }

            // Enable states are refreshed on every sync, even when the position did not change.
            ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new Instrument.AdjustmentPositionChangeAttemptedEventArgs(newPosition, newPosition, newPosition));
        }

        /// <summary>
        /// overrides the standard string to provide custom AdjustmentTypes
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.AudioStream;
            }
        }

        #endregion override methods

        /// <summary>
        /// Updates only the enabled state of the dependent adjustments.
        /// </summary>
        /// <param name="e">New position</param>
        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition == 1/*Inactive*/)
            {
                if (!CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(m_parentInstrument))
                {
                    ((HIAAdjustmentBase)this.ParentMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"]).SetEnabledInternal(false);
                }
            }
            else if (((Instrument.IFittingMdaV1)m_parentInstrument.FittingMDA).GetMemoryEnvironment(this.ParentMemory.MemoryIndex) != MemoryEnvironment.RemoteMic &&
                     !CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(m_parentInstrument))
            {
                ((HIAAdjustmentBase)this.ParentMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"]).SetEnabledInternal(true);
            }

            HIAAutoStreamingEnabledAdjustment auto = m_parentInstrument.Adjustments["AutoStreamingEnabled"] as HIAAutoStreamingEnabledAdjustment;
            if (auto != null)
            {
                // Passes false here, where the external change path passes true.
                auto.CheckAutoStreamingState(false);
            }
        }

        #region ISetEnablePropertyExternally Members

        /// <summary>
        /// Method to Enable Adjustment if remote control or Cell phone entertainment device is enabled
        /// </summary>
        public void Enable(bool enable)
        {
            this.SetEnabled(enable);
        }
        #endregion
        #region ICrosBiCrosAdjustment Members

        /// <inheritdoc />
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                return new CrosBiCrosDeviceType[]
                {
                    CrosBiCrosDeviceType.None,CrosBiCrosDeviceType.BiCros
                };
            }
        }

        #endregion
    }
}
