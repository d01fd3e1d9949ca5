/*
 * Keeps an instrument-wide streaming-mode parameter, stored in the generic memory, in step with a
 * two-position adjustment whose positions invert the parameter: position 0 writes 1 and position 1
 * writes 0. Syncing reads that parameter together with each memory's in-memory streaming option to
 * choose a position. Every position change writes the parameter and resyncs each memory's
 * AudioStreamingOverrideEnabled adjustment. An external change also adjusts the remote control
 * special feature, pushes the new position to the streaming overrides and rechecks auto streaming.
 * After a sync while AudioStreamingEnabled is at 1, it sets whether each memory's override
 * adjustment is enabled.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using System.Collections.Generic;
    /// <summary>
    /// Overall stream mode adjustment
    /// </summary>
    public class HIAAudioStreamingMode : HIAInstrumentAdjustmentBase,
        ICrosBiCrosAdjustment, IPositionAdjustment
    {
        /// <summary>
        /// Constructor
        /// Sets up base variables
        /// </summary>
        public HIAAudioStreamingMode()
            : base()
        {
            m_name = "AudioStreamingMode";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.StreamMode_msg);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UndoPrefix_msg);
            m_undoTextType = Instrument.UndoTextType.PrefixOnly;

        }

        #region overrides
        /// <inheritdoc /> 
        protected override void OnParentSet()
        {
            // The taper is looked up by m_name, so the name set in the constructor has to match a
            // taper entry; position lookups, EnabledStates and the performance strings all come
            // from it.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <inheritdoc /> 
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal changes only write this adjustment's own parameter; side effects on other
            // adjustments run only for external changes.
            ChangeThingsThatAffectMyself(e);
        }

        /// <inheritdoc /> 
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Both helpers check the same guard. If the taper rejected the target, NewPosition
            // already equals OldPosition when the second helper runs, so it goes on with the old
            // position.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }


        /// <inheritdoc /> 
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentInstrument;
            double currentValue = this.Value;
            double iValue = -1.0;
            // The parameter is read from the generic memory, so there is one value for the whole
            // instrument rather than one per memory.
            double audioStreamingModeValue = instrument.GetParamValue(MemoryTypeID.Generic, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingMode, 0);
            double streamingOptionValue = 0.0;
            bool streamingOptionEnabled = false;
            // The loop stops at the first memory whose option is 1 or 2. Any other value, such as
            // 0, does not count as streaming.
            foreach (IMemory memory in instrument.GetAllMemories())
            {
                var memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                streamingOptionValue = instrument.GetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingOptionInMem);
                if (streamingOptionValue == 1.0 || streamingOptionValue == 2.0)
                {
                    streamingOptionEnabled = true;
                    break;
                }
            }
            int newPosition = base.Position;
            // A mode value of 1 takes priority over the memory options. For example, mode 0 with
            // one memory at option 2 gives iValue 1, while mode 1 gives iValue 0 whatever the
            // memories hold.
            if (audioStreamingModeValue == 1.0)
            {
                iValue = 0;
            }
            // a memory has its streaming option set
            else if (streamingOptionEnabled)
            {
                iValue = 1;
            }
            else
            {
                iValue = 0;
            }   
            
            // The taper turns the value into a position, so the result depends on the taper's
            // values rather than equalling iValue directly.
            int valuePosition = base.Taper.FindNearestPositionForValue(iValue);

            // sync position after setting other adjustments
            if (newPosition != valuePosition)
            {
                // The position is changed without writing parameters back, so a sync does not
                // rewrite what it just read.
                SetPositionInternallyWithoutParameterChanges(valuePosition);
            }

            // The performance string is refreshed even when the position did not change.
            CalculateAndSetPerformanceString(valuePosition);

            // The override enabled states are only recomputed while AudioStreamingEnabled is at
            // position 1.
            if (ParentInstrument.Adjustments["AudioStreamingEnabled"].Position == 1)
            {
                // Old, new and attempted positions are all the synced position, because this call
                // only drives the enabled-state logic.
                ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new AdjustmentPositionChangeAttemptedEventArgs(valuePosition, valuePosition, valuePosition));
            }
        }

        /// <summary>
        /// overrides the standard AdjustmentType to provide custom AdjustmentTypes
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.AudioStream; }
        }

        #endregion overrides


        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Revert to old value if value cannot be written to that memory
            if (((HIAAdjustmentBase)ParentInstrument.Adjustments["AudioStreamingEnabled"]).Position == 0 || !Taper.EnabledStates[e.NewPosition])
            {
                e.NewPosition = e.OldPosition;
                return;
            }

            HIAInstrument instrument = (HIAInstrument)ParentInstrument;

            // The mapping is inverted: position 0 writes 1 and position 1 writes 0, which matches
            // the sync rule that a parameter value of 1 gives iValue 0.
            if (e.NewPosition == 0)
            {
                instrument.SetParamValue(MemoryTypeID.Generic, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingMode, 1);
            }
            else
            {
                instrument.SetParamValue(MemoryTypeID.Generic, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AudioStreamingMode, 0);
            }

            CalculateAndSetPerformanceString(e.NewPosition);

            // Every memory's override adjustment is resynced with trusted set to true after the
            // mode parameter is written; memories without one are skipped.
            foreach (IMemory m in instrument.GetAllMemories())
            {
                // Resync the memory override adjustments
                if (m.Adjustments["AudioStreamingOverrideEnabled"] != null)
                {
                    ((HIAAdjustmentBase)m.Adjustments["AudioStreamingOverrideEnabled"]).SyncPositionWithParameters(true);
                }
            }
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Revert to old value if value cannot be written to that memory
            if (((HIAAdjustmentBase)ParentInstrument.Adjustments["AudioStreamingEnabled"]).Position == 0 || !Taper.EnabledStates[e.NewPosition])
            {
                e.NewPosition = e.OldPosition;
                return;
            }

            // At position 1, the special feature is forced to 2 when the cell phone entertainment
            // device is at position 1, or when remote control is at position 1 with type 0. This
            // happens only if the special feature exists, is enabled and is not already at 2.
            if (e.NewPosition == 1)
            {
                HIAAdjustmentBase ha_remoteControlType = (HIAAdjustmentBase)ParentInstrument.Adjustments["RemoteControlType"];
                HIAAdjustmentBase ha_remoteControlEnabled = (HIAAdjustmentBase)ParentInstrument.Adjustments["RemoteControlEnabled"];
                HIAAdjustmentBase ha_cellPhoneEntertainmentDeviceEnabled = (HIAAdjustmentBase)ParentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
                HIAAdjustmentBase ha_remoteControlSpecialFeature = (HIAAdjustmentBase)ParentInstrument.Adjustments["RemoteControlSpecialFeature"];

                if ((ha_cellPhoneEntertainmentDeviceEnabled != null && ha_cellPhoneEntertainmentDeviceEnabled.Position == 1/*always on*/) ||
                    (ha_remoteControlEnabled != null && ha_remoteControlEnabled.Position == 1/*always on*/ &&
                    (ha_remoteControlType != null && ha_remoteControlType.Position == 0/*ios*/)))
                {
                    if (ha_remoteControlSpecialFeature != null)
                    {
                        if (ha_remoteControlSpecialFeature.Enabled && ha_remoteControlSpecialFeature.Position != 2 /*NoControlVolumeChange*/)
                        {
                            ha_remoteControlSpecialFeature.SetPositionInternally(2 /*NoControlVolumeChange*/);
                        }
                    }
                }
            }

            // The new position is passed to the streaming override handling with AudioRemoteAuto
            // as the reason.
            CommonAdjustmentFunctions.SetAudioStreamingOverride(ParentInstrument,
                                                                new HIAAudioStreamingAdjustmentsEventArgs(AdjustmentAffectingTVSMode.AudioRemoteAuto, e.NewPosition));

            HIAAutoStreamingEnabledAdjustment adjustment = (HIAAutoStreamingEnabledAdjustment)ParentInstrument.Adjustments["AutoStreamingEnabled"];
            if (adjustment != null)
            {
                // Auto streaming is rechecked with true here, whereas the override adjustment's
                // enabled-only path passes false.
                adjustment.CheckAutoStreamingState(true);
            }
        }

        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // At position 1 every memory's override is disabled; memories without an override
            // adjustment are skipped.
            if (e.NewPosition == 1)
            {
                foreach (IMemory m in ParentInstrument.GetAllMemories())
                {
                    if (m.Adjustments["AudioStreamingOverrideEnabled"] != null)
                    {
                        ((HIAAdjustmentBase)m.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(false);
                    }
                }
            }
            else
            {
                foreach (IMemory m in ParentInstrument.GetAllMemories())
                {
                    bool enabled = false;
                    // The environment comes from the memory's own parent instrument. Environments
                    // listed below disable the override, and every other environment enables it.
                    switch (((IFittingMdaV1)m.ParentInstrument.FittingMDA).GetMemoryEnvironment(m.MemoryIndex))
                    {
                        case MemoryEnvironment.Media:
                        case MemoryEnvironment.TV:
                        case MemoryEnvironment.Phone:
                        case MemoryEnvironment.Telecoil:
                        case MemoryEnvironment.AssistiveListening:
                        case MemoryEnvironment.MOASHearingLoop:
                        case MemoryEnvironment.EntertainmentClassic:
                        case MemoryEnvironment.SpeechInNoise:
                        case MemoryEnvironment.PhoneAssist:
                        case MemoryEnvironment.RemoteMic:           // allow auto streaming adjustment to control whether memory is disabled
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
                            enabled = false;
                            break;
                        default:
                            enabled = true;
                            break;
                    }

                    if ((HIAAdjustmentBase)m.Adjustments["AudioStreamingOverrideEnabled"] != null)
                    {
                        // Auto streaming memories always get their override disabled, whatever
                        // their environment.
                        if (m.IsAutoStreamingMemory)
                        {
                            ((HIAAdjustmentBase)m.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(false);

                        }
                        else
                        {
                            ((HIAAdjustmentBase)m.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(enabled);
                        }
                    }
                }
            }
        }
        #region PerformanceString

        /// <summary>
        /// Sets the performance description string based on the current position.
        /// </summary>
        /// <param name="position">The position being applied to the adjustment.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            // The string list is filled once and then cached, so later taper changes are not
            // reflected. It is indexed by position, so the position must lie within the list.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            base.SetPerformanceString(m_performanceStringList[position]);
        }
        #endregion PerformanceString

        /// <inheritdoc />
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                // A new array is returned on each call. Only the None and BiCros device types are
                // supported.
                return new CrosBiCrosDeviceType[]
                {
                    CrosBiCrosDeviceType.None,CrosBiCrosDeviceType.BiCros
                };
            }
        }
    }
}
