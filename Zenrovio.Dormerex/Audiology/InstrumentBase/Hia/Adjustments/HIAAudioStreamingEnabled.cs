/*
 * Keeps an instrument-wide TV streaming switch in step with the firmware, which holds an enable
 * flag in the PROGRAM memory and a streaming mode in each memory. Moving the switch writes both
 * values, choosing each memory's mode from its environment and its microphone-streamer adjustment,
 * then resyncs the streaming-mode and per-memory override adjustments from what was written. An
 * external move also runs the shared override logic, the remote-control feature, the auto-streamer
 * and the indicators. A sync works the other way: it reads the parameters, derives on or off,
 * moves the slider without writing, and refreshes only enabled states.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Instrument-wide TV streaming switch. It is stored in the PROGRAM memory, and it also sets
    /// the streaming mode of every memory.
    /// </summary>
    public class HIAAudioStreamingEnabled : HIAInstrumentAdjustmentBase
    {
        #region Constructors

        /// <summary>
        /// The name set here is the key that OnParentSet uses to look up the taper.
        /// CalculateAndSetPerformanceString uses the same name to fill the performance strings.
        /// </summary>
        public HIAAudioStreamingEnabled()
        {
            m_name = HiaBaseDeviceAdjustments.AudioStreamingEnabled;
            this.m_undoTextType = UndoTextType.ToggleUndo;
            this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.WirelessTVStreamingLetsYouURLConnect);
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AudioStreamingEnabled);
        }

        /// <summary>
        /// The parent must be an HIAInstrument or the cast fails. The taper loaded here is the one
        /// CalculateAndSetPerformanceString later turns into performance strings.
        /// </summary>
        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.Name);
        }

        /// <summary>
        /// An internal move writes only this switch's own parameters and resyncs from them. The
        /// override logic and the enabled states of the dependent adjustments are left as they are.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Order matters here: this switch's own parameters are written before the override logic
        /// and the dependent adjustments are updated.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Trace: if the flag is 0 but one memory has mode 2, anyEnabled is true and newValue is 1.
        /// If the flag is 0 and every mode is 0, newValue is 0.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentInstrument;
            double currValue = Value;
            double newValue = -1;
            // Streaming counts as on if the PROGRAM flag is 1 or any memory has streaming mode 1
            // or 2. So a memory already streaming keeps the switch on even when the flag is 0.
            double paramValue = hiaInstrument.GetParamValue(MemoryTypeID.PROGRAM, StreamingEnabledParameter, 0);
            double streamingMode = 0;
            bool anyEnabled = false;
            // The loop stops at the first memory whose mode is 1 or 2. With no memories, the
            // PROGRAM flag alone decides.
            foreach (IMemory mem in hiaInstrument.GetAllMemories())
            {
                MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(mem.MemoryIndex);
                streamingMode = hiaInstrument.GetParamValue(firmwareMemory, StreamingModeParameter);
                if (streamingMode == 1 || streamingMode == 2)
                {
                    anyEnabled = true;
                    break;
                }
            }

            int currPosition = this.Position;
            if ((paramValue == 1) || anyEnabled)
            {
                newValue = 1;
            }
            else
            {
                newValue = 0;
            }

            // The derived 0 or 1 is mapped to the nearest taper position, so the resulting slider
            // position depends on the taper's values.
            int newPosition = this.Taper.FindNearestPositionForValue(newValue);

            if (currPosition != newPosition)
            {
                // A sync never writes parameters; it only moves the slider.
                SetPositionInternallyWithoutParameterChanges(newPosition);
            }
            
            // This runs even when the position did not change, so every sync refreshes the
            // performance string and the dependent enabled states.
            CalculateAndSetPerformanceString(newPosition);
            // Only the enabled states of the dependent adjustments are refreshed here, not their
            // values.
            ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new AdjustmentPositionChangeAttemptedEventArgs(newPosition, newPosition, newPosition));
        }

        #endregion

        #region Named Properties

        #region Hia Software properties

        /// <summary>
        /// Every read and write of the enable flag and of the per-memory mode in this class goes
        /// through these two virtual properties, so overriding them redirects all of those reads
        /// and writes together.
        /// </summary>
        protected virtual ParamIdentifier StreamingEnabledParameter
        {
            get { return ParamIdentifier.StreamingEnabled; }
        }

        protected virtual ParamIdentifier StreamingModeParameter
        {
            get { return ParamIdentifier.TvStreamingMode; }
        }

        #endregion
        #region IAdjustment Members

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.ReadWrite; }
        }
        #endregion

        #endregion

        #region Adjustment Methods

        /// <summary>
        /// Any nonzero position counts as on here. Both branches write the PROGRAM flag first and
        /// then visit every memory returned by GetAllMemories.
        /// </summary>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {

            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentInstrument;
            if (e.NewPosition == 0)
            {
                // Turning streaming off clears the enable flag and sets the streaming mode of
                // every memory to 0.
                hiaInstrument.SetParamValue(MemoryTypeID.PROGRAM, this.StreamingEnabledParameter, 0);

                foreach (IMemory mem in hiaInstrument.GetAllMemories())
                {
                    MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(mem.MemoryIndex);

                    hiaInstrument.SetParamValue(firmwareMemory, this.StreamingModeParameter, 0);
                }
            }
            else
            {
                hiaInstrument.SetParamValue(MemoryTypeID.PROGRAM, this.StreamingEnabledParameter, 1);

                // Trace: a memory whose environment type is not Auto and whose microphone-streamer
                // adjustment is at position 4 gets TV. At position 2 it gets MIC. A memory in an
                // Auto environment gets OFF.
                foreach (IMemory mem in hiaInstrument.GetAllMemories())
                {
                    // First throws if a memory's environment list has no item for its current
                    // environment.
                    EnvironmentItem defaultItem = mem.GetEnvironmentList().First(o => o.MemoryEnvironment == mem.MemoryEnvironment);
                    MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(mem.MemoryIndex);


                    // Auto, InSitu and Hands_Only memories, the Null environment and
                    // TEC_FL_Invactve_With_TVS get streaming OFF. Every other memory streams from
                    // TV or microphone.
                    if ((defaultItem.MemoryEnvironmentType != MemoryEnvironmentType.Auto) &&
                        (defaultItem.MemoryEnvironmentType != MemoryEnvironmentType.InSitu) &&
                        (defaultItem.MemoryEnvironmentType != MemoryEnvironmentType.Hands_Only) &&
                        (mem.MemoryEnvironment != MemoryEnvironment.Null) &&
                        (mem.MemoryEnvironment != MemoryEnvironment.TEC_FL_Invactve_With_TVS))
                    {
                        // The as cast yields null both when the adjustment is missing and when it
                        // is another type. Such a memory passes the environment test but gets no
                        // write, so its streaming mode keeps its previous value.
                        HIAAudioStreamingMicrophoneEnabledPerMemory microphoneStreamerEnabled = mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMicrophoneEnabledPerMemory] as HIAAudioStreamingMicrophoneEnabledPerMemory;
                        if (microphoneStreamerEnabled != null)
                        {
                            // A disabled microphone-streamer adjustment uses its default position
                            // rather than its current one; position 4 selects TV and any other
                            // position selects MIC.
                            int position = microphoneStreamerEnabled.Enabled ? microphoneStreamerEnabled.Position : microphoneStreamerEnabled.GetDefaultPosition();
                            hiaInstrument.SetParamValue(firmwareMemory, this.StreamingModeParameter, position == 4 ? (double)HIAStreamingDevice.TV : (double)HIAStreamingDevice.MIC);
                        }
                    }
                    else
                    {
                        hiaInstrument.SetParamValue(firmwareMemory, this.StreamingModeParameter, (double)HIAStreamingDevice.OFF);
                    }
                }
            }

            // The performance string follows the requested position, not a value read back from
            // the parameters.
            CalculateAndSetPerformanceString(e.NewPosition);
            // Runs after the parameters are written, so the streaming mode and the override
            // adjustments resync from the new values without writing them back.
            if (hiaInstrument.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode] != null)
            {
                ((HIAAdjustmentBase)hiaInstrument.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode]).SyncPositionWithParameters(true);
            }
           
            // Memories without an override adjustment are skipped. Each resync passes true, so it
            // moves the override without writing parameters.
            foreach (IMemory mem in hiaInstrument.GetAllMemories())
            {
                if (mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingOverrideEnabled] != null)
                {
                    ((HIAAdjustmentBase)mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingOverrideEnabled]).SyncPositionWithParameters(true);
                }
            }
        }

        /// <summary>
        /// The override args carry the switch's new position. Only position 1 takes the enabling
        /// branch below; every other position disables streaming mode and the TV auto-streamer.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAAudioStreamingAdjustmentsEventArgs args = new HIAAudioStreamingAdjustmentsEventArgs(AdjustmentAffectingTVSMode.InvalidSelection, e.NewPosition);
            // InvalidSelection tells the override logic that the change comes from this switch and
            // not from a TVS-mode adjustment.
            CommonAdjustmentFunctions.SetAudioStreamingOverride(ParentInstrument, args);
            // Enable or disable Streaming Mode based on the new position of Streaming Enabled.
            if (e.NewPosition == 1)
            {

                // The remote-control special feature is set only when turning on. The off branch
                // leaves it as it was.
                CommonAdjustmentFunctions.SetRemoteControlSpecialFeatureToStartStopStreaming(ParentInstrument);
                if (this.ParentInstrument.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode] != null)
                {
                    ((HIAAdjustmentBase)this.ParentInstrument.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode]).SetEnabledInternal(true);
                }
                // Tells the auto-streaming adjustment, if one is present, that the TV streamer is
                // now on.
                SyncAutoStreamerEnabled((HIAInstrument)this.ParentInstrument, true);
            }
            else
            {
                if (this.ParentInstrument.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode] != null)
                {
                    ((HIAAdjustmentBase)this.ParentInstrument.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode]).SetEnabledInternal(false);
                }
                SyncAutoStreamerEnabled((HIAInstrument)this.ParentInstrument, false);
            }

            // Runs last, so the indicator states are worked out after streaming mode and
            // auto-streaming have been updated.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(this.ParentInstrument);
        }

        /// <summary>
        /// Sets enabled states only and writes no parameter. Unlike
        /// ChangeThingsThatAffectOtherAdjustments, any nonzero position takes the on branch.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The as cast gives null both when the adjustment is missing and when it is another
            // type, and either case skips the streaming-mode update.
            HIAAdjustmentBase adjStreamingMode = ((HIAInstrument)this.ParentInstrument).Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMode] as HIAAdjustmentBase;

            if (e.NewPosition == 0)
            {

                if (adjStreamingMode != null)
                {
                    adjStreamingMode.SetEnabledInternal(false);
                }
                // Off: every memory's override adjustment is disabled, and its microphone
                // adjustment is disabled too when no microphone streamer is enabled.
                foreach (IMemory mem in ParentInstrument.GetAllMemories())
                {
                    HIAAdjustmentBase overrideAdjustment = (HIAAdjustmentBase)mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingOverrideEnabled];
                    if (overrideAdjustment != null)
                    {
                        overrideAdjustment.SetEnabledInternal(false);
                    }

                    // The per-memory microphone adjustment is disabled only when no microphone
                    // streamer is enabled on the instrument.
                    if (!CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(ParentInstrument))
                    {
                        overrideAdjustment = (HIAAdjustmentBase)mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingMicrophoneEnabledPerMemory];
                        if (overrideAdjustment != null)
                        {
                            overrideAdjustment.SetEnabledInternal(false);
                        }
                    }
                }
            }
            else
            {
                if (adjStreamingMode != null)
                {
                    adjStreamingMode.SetEnabledInternal(true);
                }
                // On: streaming mode is enabled, and each memory's override is enabled or disabled
                // by its adapted environment. The microphone adjustments are not touched in this
                // branch.
                foreach (IMemory mem in ParentInstrument.GetAllMemories())
                {
                    // MDA V1 is used because IFitting will not return the memory adapted environment
                    MemoryEnvironment memoryEnvironment = ((IFittingMdaV1)ParentInstrument.FittingMDA).GetMemoryEnvironment(mem.MemoryIndex);
                    bool adjEnabled = false;
                    // Environments listed here already include TVS, so the per-memory override is
                    // disabled in them.
                    switch (memoryEnvironment)
                    {
                        case MemoryEnvironment.CONV_FL_WithT:
                        case MemoryEnvironment.MEMORY1_WITH_TVS_FL_:
                        case MemoryEnvironment.TEC_FL_With_TVS:
                        case MemoryEnvironment.MUSIC_FL_WithT:
                        case MemoryEnvironment.AVC_WITH_TVS_FL_:
                        case MemoryEnvironment.AUTO_WITH_TVS_FL_:
                        case MemoryEnvironment.MUSIC_HE_FL_WithT:
                        case MemoryEnvironment.POWER_FL_WITH_TVS:
                        case MemoryEnvironment.TEC_FL_Invactve_With_TVS:
                        case MemoryEnvironment.MEMORY1_SoftWARP_WithTVS:
                        case MemoryEnvironment.POWER_SoftWARP_WithTVS:
                        case MemoryEnvironment.CONV_FL_WithTF:
                        case MemoryEnvironment.MEMORY1_WITH_TVS_FL_F:
                        case MemoryEnvironment.TEC_FL_With_TVSF:
                        case MemoryEnvironment.MUSIC_FL_WithTF:
                        case MemoryEnvironment.AVC_WITH_TVS_FL_F:
                        case MemoryEnvironment.AUTO_WITH_TVS_FL_F:
                        case MemoryEnvironment.MUSIC_HE_FL_WithTF:
                        case MemoryEnvironment.POWER_FL_WITH_TVSF:
                        case MemoryEnvironment.MEMORY1_SoftWARP_WithTVS_F:
                        case MemoryEnvironment.POWER_SoftWARP_WithTVS_F:
                            adjEnabled = false;
                            break;
                        default:
                            adjEnabled = true;
                            break;
                    }
                    // Memories without an override adjustment get no enabled-state change.
                    if (mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingOverrideEnabled] != null)
                    {
                        // In an auto-streaming memory the override is always disabled, whatever
                        // its environment.
                        if (mem.IsAutoStreamingMemory)
                        {
                            ((HIAAdjustmentBase)mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingOverrideEnabled]).SetEnabledInternal(false);
                        }
                        else
                        {
                            ((HIAAdjustmentBase)mem.Adjustments[HiaBaseDeviceAdjustments.AudioStreamingOverrideEnabled]).SetEnabledInternal(adjEnabled);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// The performance string list is built from the taper on first use and then reused,
        /// guarded by m_performanceListFilled. The position must be a valid index into that list.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.m_taper);
                m_performanceListFilled = true;
            }
            base.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Passes the TVStreamer kind and the on or off direction to the auto-streaming adjustment.
        /// When that adjustment is missing or of another type, this does nothing.
        /// </summary>
        private static void SyncAutoStreamerEnabled(HIAInstrument hiaInstrument, bool turnOn)
        {
            HIAAutoStreamingEnabledAdjustment stream = hiaInstrument.Adjustments[HiaBaseDeviceAdjustments.AutoStreamingEnabled] as HIAAutoStreamingEnabledAdjustment;
            if (stream != null)
            {
                stream.SyncAutoStreamerEnabled(hiaInstrument, HIAAutoStreamingEnabledAdjustment.AudioStreamers.TVStreamer, turnOn);
            }
        }
        #endregion
    }
}
