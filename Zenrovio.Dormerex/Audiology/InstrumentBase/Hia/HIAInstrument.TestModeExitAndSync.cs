using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Data;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// models an HIA instrument
    /// </summary>
    public abstract partial class HIAInstrument : AudiologyInstrumentBase
    {
        #region HIA-specific methods

        /// <summary>
        /// Sets the memories up for the reference gain test and moves the volume
        /// control to the reference test gain.
        /// </summary>
        private void CompleteReferenceGainTestMode()
        {
            // Memory 0 is skipped here and is left to the volume move at the end. Disabled
            // memories are never forced to maximum gain.
            foreach (IMemory memory in BaseMemories.Where(m => m.Enabled && m.MemoryIndex > 0))
            {
                SetToMaxGain(memory.MemoryIndex);
            }

            // Memory 0 is set to omni directionality with adaptive features off, so the reference
            // gain is measured without directional processing.
            int memoryIndex = 0;
            if (Memories[memoryIndex].Adjustments.ContainsKey("Directionality"))
            {
                Memories[memoryIndex].Adjustments["Directionality"].Position = 0;
            }
            TurnAdaptiveFeaturesOff(memoryIndex, false);

            // Only instruments with two memories, or with four or more, get this extra layout.
            // With three memories, only memory 0 is prepared.
            if (Memories.Count == 2)
            {
                TurnAdaptiveFeaturesOff(1, true);
            }
            else if (Memories.Count >= 4)
            {
                // directional memory
                memoryIndex = 1;
                if (Memories[memoryIndex].Adjustments.ContainsKey("Directionality"))
                {
                    // The environment is set before the directionality position, so the noisy
                    // memory's defaults do not overwrite the chosen position.
                    Memories[memoryIndex].SetEnvironment(MemoryEnvironment.Noisy, 0);
                    Memories[memoryIndex].Adjustments["Directionality"].Position = 1;
                    ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(memoryIndex);
                }
                TurnAdaptiveFeaturesOff(memoryIndex, false);

                // telecoil memories, with and without the microphone
                memoryIndex = 2;
                // Memories 2 and 3 are both telecoil memories. Memory 2 has the microphone off
                // (EnableMT 0) and memory 3 has it on (EnableMT 1). EnableMT is indexed without a
                // check, so it must exist whenever TelecoilEnabled does.
                if (Memories[memoryIndex].Adjustments.ContainsKey("TelecoilEnabled"))
                {
                    Memories[memoryIndex].SetEnvironment(MemoryEnvironment.Telecoil, 0);
                    // Memory 2 is set to maximum gain again after SetEnvironment, because changing
                    // the environment can undo the earlier gain settings for that memory.
                    SetToMaxGain(2);
                    Memories[memoryIndex].Adjustments["EnableMT"].Position = 0;
                    ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(memoryIndex);
                }
                TurnAdaptiveFeaturesOff(memoryIndex, true);

                memoryIndex = 3;
                if (Memories[memoryIndex].Adjustments.ContainsKey("TelecoilEnabled"))
                {
                    Memories[memoryIndex].SetEnvironment(MemoryEnvironment.Telecoil, 0);
                    SetToMaxGain(3);
                    Memories[memoryIndex].Adjustments["EnableMT"].Position = 1;
                    ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(memoryIndex);
                }
                TurnAdaptiveFeaturesOff(memoryIndex, true);
            }

            // This must run last, because it measures gain from the memory settings prepared
            // above.
            MoveVCToReferenceTestGain();
        }

        /// <summary>
        /// Gets the reference test gain found by the last move to the reference test gain
        /// </summary>
        public double ReferenceTestGain => _referenceTestGain;

        /// <summary>
        /// Move the volume control so that the instrument plays at the reference test gain
        /// </summary>
        public void MoveVCToReferenceTestGain()
        {
            // The curve only needs the frequencies 1000, 1600 and 2500 Hz. Each Model call fills
            // it in place, and the second call overwrites what the first one wrote.
            Curve curve = new Curve();
            curve.Add(1000, 0);
            curve.Add(1600, 0);
            curve.Add(2500, 0);

            // The default stimulus is set before both measurements so that the output and the gain
            // come from the same input type.
            Model.InputStimulus = default(InputStimulus);

            // average output at 90 dB input
            Model.GetAcousticOutput(0, default(ModelConsumerType), 90.0, curve);
            double averageOutput = (curve[1000] + curve[1600] + curve[2500]) / 3.0;

            // average gain at 50 dB input
            Model.GetAcousticGain(0, default(ModelConsumerType), 50.0, curve);
            double averageGain = (curve[1000] + curve[1600] + curve[2500]) / 3.0;

            // Example: a 90 dB output average of 110 and a 50 dB gain average of 40 give a
            // reference test gain of 33 and an offset of -7. Only the reference test gain keeps
            // the output less 77; the offset also takes away the current gain.
            double volumeOffset = averageOutput - 77.0 - averageGain;
            _referenceTestGain = averageOutput - 77.0;
            // The offset is capped at zero, so this method only turns the volume down from its
            // current value and never above it.
            if (volumeOffset > 0)
            {
                volumeOffset = 0;
            }

            if (Memories[0].Adjustments.ContainsKey("VirtualVolumeControl"))
            {
                IAdjustment volumeAdjustment = Memories[0].Adjustments["VirtualVolumeControl"];
                // The offset is taken relative to the volume's current value, at which the gain
                // was measured. The result is snapped to the nearest available taper position.
                volumeOffset = volumeAdjustment.Value + volumeOffset;
                volumeAdjustment.Position = volumeAdjustment.Taper.FindNearestPositionForValue(volumeOffset);

                // Memories 1 to 3 are given the memory 0 position, not one of their own, so all
                // enabled memories play at the same reference gain. Memories 2 and 3 are only
                // looked at when there are four or more memories.
                if (Memories.Count > 1)
                {
                    if (Memories[1].Enabled)
                    {
                        // This indexes VirtualVolumeControl without a ContainsKey check, so memory
                        // 1 must have that adjustment whenever memory 0 does.
                        Memories[1].Adjustments["VirtualVolumeControl"].Position = volumeAdjustment.Position;
                    }
                    if (Memories.Count >= 4)
                    {
                        if (Memories[2].Enabled)
                        {
                            Memories[2].Adjustments["VirtualVolumeControl"].Position = volumeAdjustment.Position;
                        }
                        if (Memories[3].Enabled)
                        {
                            Memories[3].Adjustments["VirtualVolumeControl"].Position = volumeAdjustment.Position;
                        }
                    }
                }
            }
            else
            {
                // use the first instrument volume control that exists
                string[] volumeControls =
                {
                    "PhysicalVolumeControl",
                    "DigitalVolumeControl",
                    "CapSwitchVolumeControl",
                    "DTMFVolumeControl",
                    "RemoteOnlyVolumeControl"
                };
                // The array order sets the priority, because only the first volume control present
                // is moved. The break stops a second control from adding the offset again.
                foreach (string volumeControl in volumeControls)
                {
                    if (Adjustments.ContainsKey(volumeControl))
                    {
                        IAdjustment volumeAdjustment = Adjustments[volumeControl];
                        volumeOffset = volumeAdjustment.Value + volumeOffset;
                        volumeAdjustment.Position = volumeAdjustment.Taper.FindNearestPositionForValue(volumeOffset);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Bring instrument out of test mode
        /// </summary>
        /// <remarks>
        /// Existing implementations are being carried over for compatibility.  A new implementation
        /// which extends lid and switch state should be created and added to the interface in the
        /// next phase
        /// </remarks>
        public override void ExitTestMode()
        {
            ((IFittingMdaV1)FittingMDA).UserTestMode = false;
            ((IFittingMdaV1)FittingMDA).AidInTestMode = false;

            // Turn the telephone switch parameters back on for the first autocoil or
            // assisted memory.
            var autocoilTelecoilMemories = from mem in
                (from mem in Memories where mem.MemoryIndex >= 1 select mem)
                                           let env = mem.MemoryEnvironment
                                           where env == MemoryEnvironment.Autocoil || env == MemoryEnvironment.Assisted
                                            select mem;
            // Only the first matching memory, ordered as Memories lists them, gets its telephone
            // switch parameters turned back on. The return ends the loop after one item. When
            // nothing matches, nothing is turned on.
            if (autocoilTelecoilMemories.Any())
            {
                foreach (var autoOrTeleCoilMem in autocoilTelecoilMemories)
                {
                    HIAMemory memHia = (HIAMemory)autoOrTeleCoilMem;
                    memHia.TurnTelephoneSwitchParametersOnOrOff(true);
                    return;
                }
            }
        }

        /// <summary>
        /// Exit test mode when when the instrument is being read
        /// </summary>
        public override void ExitTestModeDuringRead()
        {
            ExitTestMode();

            //turn off memories that don't exist
            for(int i=0; i< 4; i++)
            {
                // Memory slots 0 to 3 that have no memory object are disabled in the firmware. A
                // per-memory Memory_Enable parameter is used if it exists; otherwise the global
                // parameter is indexed by slot.
                if (!BaseMemories.Any(m => m.MemoryIndex == i))
                {
                    //turn off the memory we want to turn off
                    var memId = CommonAdjustmentFunctions.GetFirmwareMemory(i);
                    if (GetParamDefinition(memId, ParamIdentifier.Memory_Enable, 0) == null)
                    {
                        SetParamValue(MemoryTypeID.Global, ParamIdentifier.Memory_Enable, i, 0.0, false);
                    }
                    else
                    {
                        SetParamValue(memId, ParamIdentifier.Memory_Enable, 0.0);
                    }
                }
            }

            //turn everything off and back on based on what it is
            foreach (IMemory m in BaseMemories)
            {
                switch (m.MemoryEnvironment)
                {
                    case MemoryEnvironment.Autocoil:
                        // Setting the position to 0 and then to 1 forces a real change, so the
                        // enable logic runs again even if the stored position is already 1.
                        m.Adjustments["AutocoilEnabled"].Position = 0;
                        m.Adjustments["AutocoilEnabled"].Position = 1;
                        break;

                    case MemoryEnvironment.Telecoil:
                    case MemoryEnvironment.TelecoilWithManualOverrideProgrammable:
                        m.Adjustments["TelecoilEnabled"].Position = 0;
                        m.Adjustments["TelecoilEnabled"].Position = 1;
                        break;

                    case MemoryEnvironment.Assisted:
                        m.Adjustments["ATREnabled"].Position = 0;
                        m.Adjustments["ATREnabled"].Position = 1;
                        break;

                    case MemoryEnvironment.Telephone:
                        m.Adjustments["TelephoneEnabled"].Position = 0;
                        m.Adjustments["TelephoneEnabled"].Position = 1;
                        break;

                    case MemoryEnvironment.Audio:
                        var memId = CommonAdjustmentFunctions.GetFirmwareMemory(m.MemoryIndex);
                        // The audio source is written to the memory's ASIC parameter when it
                        // exists. Otherwise the global per-memory parameter is used, and only if
                        // that is defined.
                        if (GetParamDefinition(memId, ParamIdentifier.ASIC, 0) == null)
                        {
                            if (GetParamDefinition(MemoryTypeID.Global, ParamIdentifier.AudioSource_Memory, m.MemoryIndex) != null)
                            {
                                SetParamValue(MemoryTypeID.Global, ParamIdentifier.AudioSource_Memory, m.MemoryIndex, m.MemoryIndex, false);
                            }
                        }
                        else
                        {
                            SetParamValue(memId, ParamIdentifier.ASIC, m.MemoryIndex);
                        }
                        break;

                    default:
                        break;
                }
            }

            // Instruments with two-state output modes leave test mode with the output level mode
            // set to 1.
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.TwoStateOutputModes))
            {
                SetParamValue(MemoryTypeID.Instrument, ParamIdentifier.TwoStateOutputLevelMode, 1.0);
            }
        }

        /// <summary>
        /// Set all Memories to maximum gain
        /// </summary>
        public override void SetToMaxGain()
        {
            foreach (var memory in GetAllMemories())
            {
                SetToMaxGain(memory.MemoryIndex);
            }
        }

        /// <summary>
        /// Set Max for volume control
        /// </summary>
        public override void SetToMaxGain(int memoryIndex)
        {
            IAudiologyInstrument inst = this;
            IMemory memory = inst.GetMemory(memoryIndex);
            if (memory == null)
            {
                throw new Exception(string.Format(CultureInfo.CurrentCulture, "Invalid memory index {0} passed to SetToMaxGain.", memoryIndex));
            }

            var adjChConstraintSup = this.GetAdjacentChannelConstraintEnforcer();
            // Adjacent-channel constraints and the position-changed-sequence events are held off
            // during this bulk reset. The finally block turns the event suppression back off even
            // if a setter throws.
            using (adjChConstraintSup.BeginEnforcementSuppressionScope())
            {
                // set the static max Physical / Digital Volume Control
                TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(true);
                try
                {
                    IAdjustment physicalVolAdj = inst.Adjustments["PhysicalVolumeControl"];
                    if (physicalVolAdj != null && physicalVolAdj.Enabled) { physicalVolAdj.Position = 0; }
                    IAdjustment digitalVolAdj = inst.Adjustments["DigitalVolumeControl"];
                    if (digitalVolAdj != null && digitalVolAdj.Enabled) { digitalVolAdj.Position = 0; }
                    IAdjustment capSwitchVolAdj = inst.Adjustments["CapSwitchVolumeControl"];
                    if (capSwitchVolAdj != null && capSwitchVolAdj.Enabled) { capSwitchVolAdj.Position = 0; }
                    IAdjustment dtmfVolAdj = inst.Adjustments["DTMFVolumeControl"];
                    // The DTMF control is only set to maximum when no physical, digital or
                    // cap-switch control exists.
                    if (dtmfVolAdj != null && physicalVolAdj == null && digitalVolAdj == null && capSwitchVolAdj == null && dtmfVolAdj.Enabled)
                    {
                        dtmfVolAdj.Position = 0;
                    }

                    //Diamond v3+ and newer products support the Reserve Gain feature
                    if (Definition.AudiologyInstrumentConfig.ProductFamily.IsHydraProductFamily() ||
                        Definition.AudiologyInstrumentConfig.ProductFamily.IsJaguarProductFamily())
                    {
                        IAdjustment reserveGain = inst.Adjustments["ReserveGain"];
                        if(reserveGain != null)
                        {
                            reserveGain.Position = 0;
                        }
                    }

                    // set the selected memory to 0 to match instrument max
                    if (memory.Enabled)
                    {
                        //set Scaled Volume Control to match instrument max
                        IAdjustment scaledVolumeAdjustment = memory.Adjustments["VirtualVolumeControl"];
                        if (scaledVolumeAdjustment != null && scaledVolumeAdjustment.Enabled) { scaledVolumeAdjustment.Position = 0; }

                        //Force OFF Quiet Gain Reduction
                        IAdjustment quietGainReduction = memory.Adjustments["QuietGainReduction"];
                        if (quietGainReduction != null) { quietGainReduction.Position = 0; }
                        IAdjustment directionality = memory.Adjustments["Directionality"];
                        if (directionality != null && directionality.Enabled) { directionality.Position = 0; }
                        IAdjustment directionalityDetectSpeed = memory.Adjustments["AutoDirectionality"];
                        if (directionalityDetectSpeed != null && directionalityDetectSpeed.Enabled) { directionalityDetectSpeed.Position = 0; }

                        foreach (IChannel ch in memory.Channels)
                        {
                            IAdjustment maxAdj = ch.Adjustments["MaxOutput"];
                            if ((maxAdj) != null)
                            {
                                ch.Adjustments["MaxOutput"].SetToMax();
                            }
                        }

                        //Set all band adjustments to 0
                        for (int index = 0; index < memory.Bands.Count; index++)
                        {
                            var bandAdj = memory.Adjustments[string.Concat("Band", index)];
                            if (bandAdj != null) { bandAdj.Position = 0; }
                        }

                        for (int index = 0; index < memory.Channels.Count; index++)
                        {
                            IChannel ch = memory.Channels[index];
                            IAdjustment gSoft = ch.Adjustments["GSoft"];
                            if (gSoft != null) { gSoft.Position = 0; }
                            IAdjustment gAvg = ch.Adjustments["GAverage"];
                            if (gAvg != null) { gAvg.Position = 0; }
                            IAdjustment gLoud = ch.Adjustments["GLoud"];
                            if (gLoud != null) { gLoud.Position = 0; }
                            // The gain adjustments are set again after all three have been
                            // written, since changing one can move the others through linked
                            // constraints.
                            if (gAvg != null && gLoud != null)
                            {
                                gAvg.Position = 0;
                                gLoud.Position = 0;
                                gAvg.Position = 0;
                                gLoud.Position = 0;
                            }
                        }

                        // Set the thresholds to their defaults for this memory.
                        this.SetThresholdsToDefault(memory.MemoryIndex);
                    }
                }
                finally
                {
                    TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(false);
                }
            }
        }

        /// <summary>
        /// Sets two state output mode based on audiogram and acoustics
        /// </summary>
        public override void UpdateTwoStateOutputMode()
        {
            //if this is a BTE
            if (Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.BTE)
            {
                AudiogramCurve atlCurve = ((IFittingMdaV1)FittingMDA).GetAudiogramCopy(true).GetATLCurve(this.Side);
                // When no audiogram has been entered, the ATL curve has no 500 Hz point and the
                // output mode is left as it is.
                if (atlCurve.ContainsKey(500)) //sanity check. Bcuz if user never entered an audiogram, atl curve will be empty
                {
                    int ATL500 = (int)atlCurve[500].Value;

                    // We want to check if the current plumbing has a thin tube, and if so use it instead of the recommendations from the Model.
                    // This is a band-aid fix to dynamically updating the TOM based on the thin-tubes as Model currently does not (and could not
                    // without a lot of work).
                    bool plumbing_has_thin_tube = false;
                    // Only the plumbing item that matches the fitting's selected item is checked.
                    // If no item matches, the tube is treated as not thin.
                    foreach(var plumbing_item in this.Model.AvailableAcousticPlumbingItems)
                    {
                        if(plumbing_item.MdaIndex == ((IFittingMdaV1)this.FittingMDA).AcousticPlumbingItemId)
                        {
                            if(plumbing_item.IsThinTube == false)
                            {
                                break;
                            }
                            else
                            {
                                plumbing_has_thin_tube = true;
                                break;
                            }
                        }
                    }

                    // With a thin tube, two-state output mode starts at an ATL of 25 dB at 500 Hz,
                    // for example 30 turns it on. Without one it starts at 50, for example 30
                    // leaves it off. The value is truncated to an int before the comparison.
                    if(plumbing_has_thin_tube == true)
                    {
                        if (ATL500 >= 25)
                        {
                            this.SetTwoStateOutputMode(true);
                        }
                        else
                        {
                            this.SetTwoStateOutputMode(false);
                        }
                    }
                    else
                    {
                        if (ATL500 >= 50)
                        {
                            this.SetTwoStateOutputMode(true);
                        }
                        else
                        {
                            this.SetTwoStateOutputMode(false);
                        }
                    }//end else
                }//end if
            }//end if
        }//end function

        #endregion

        /// <summary>
        /// Handle audiogram changed events.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        protected override void FittingMDAAudiogramChanged(object sender, ACAudiogramChangedEventArgs e)
        {
            base.FittingMDAAudiogramChanged(sender, e);

            RefreshRemoteControlAdjustment();
            Model.ReevaluateRecommendedAcousticOptionDueToAudiogramChange();
        }

        /// <summary>
        /// Create self diagnostics
        /// </summary>
        /// <returns>the self diagnostics for this instrument</returns>
        override public ISelfDiagnostics CreateSelfDiagnostics()
        {
            return new HIASelfDiagnostics(this);
        }

        /// <summary>
        /// Gets the instrument's current Reserve Gain value
        /// </summary>
        public override float InstrumentReserveGain => InstrumentStaticReserveGain + InstrumentDynamicReserveGain;

        /// <summary>
        /// Static
        /// </summary>
        public override float InstrumentStaticReserveGain
        {
            get
            {
                IAdjustment gainAdjustment = VolumeControlManager.GainAdjustment;
                // The static reserve is how far the gain adjustment sits below its Taper[0] value.
                // For example, a taper top of 0 and a value of -6 give a reserve of 6. It is 0
                // when there is no gain adjustment.
                return (gainAdjustment != null) ? (float)gainAdjustment.Taper[0] - (float)gainAdjustment.Value : 0;
            }
        }

        /// <summary>
        /// Dynamic
        /// </summary>
        public override float InstrumentDynamicReserveGain
        {
            get
            {
                var dvcAdj = Adjustments["DynamicVolumeControl"];

                // When the instrument has no dynamic volume control, the dynamic reserve counts as
                // 0.
                return (float)(dvcAdj?.Value ?? 0);
            }
        }

        /// <summary>
        /// Prepare to change adjustments and suppress the individual changed events.
        /// </summary>
        /// <param name="memoryIndex">Identifies the memory whose adjustments are
        /// going to be changing.</param>
        /// <remarks>
        /// This should be the enhanced version of the same method provided by AudiologyInstrumentBase.
        /// </remarks>
        public virtual void BeginModelChangedAndAdjPosChangedEventSuppression(int memoryIndex)
        {
            // don't let the model contributute to the memory update
            // or try to re-evaluate anythings
            (Model.ModelAdapter as HIAModelAdapter).ModelChangeSequenceStarting();

            // This must be paired with the matching End call, which releases both suppressions.
            TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(true);
        }

        /// <summary>
        /// Finish changing adjustments and begin allowing the individual changed events to occur.
        /// </summary>
        /// <param name="memoryIndex">Identifies the memory whose adjustments are
        /// going to be changing.</param>
        /// <remarks><para>
        /// The two states, "changing adjustments and suppressing the individual changed 
        /// events" and "allowing the individual changed events to occur" each need need to 
        /// be entered a single time as one end of a begin-end pair.
        /// </para></remarks>
        public virtual void EndModelChangedAndAdjPosChangedEventSuppression(int memoryIndex)
        {
            // inform the model to that it can contribute to the memory update
            (Model.ModelAdapter as HIAModelAdapter).ModelChangeSequenceFinished(false, true);

            TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(false);
        }

        /// <summary>
        /// Copies the self-learned volume level and the self-learning applied flag from
        /// the instrument's parameters into the memory's self-learning state.
        /// </summary>
        /// <param name="memoryIndex">Memory whose self-learning to read</param>
        public virtual void SyncSelfLearningWithInstrument(int memoryIndex)
        {
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.VCSelfLearning))
            {
                IMemory memory = GetMemory(memoryIndex);

                // The memory's values are only assigned when they differ from the instrument,
                // which avoids setter side effects when nothing has changed. A non-zero
                // SelfLearningApplied value counts as true.
                if (memory.SelfLearning != null)
                {
                    var memType = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
                    var curSelfLearnedVC = GetParamValue(memType, ParamIdentifier.SelfLearnedVCLevel, 0);

                    if (curSelfLearnedVC != memory.SelfLearning.SelfLearnedVC)
                    {
                        memory.SelfLearning.SelfLearnedVC = curSelfLearnedVC;
                    }

                    bool curSelfLearningApplied = GetParamValue(memType, ParamIdentifier.SelfLearningApplied, 0) != 0;

                    if (curSelfLearningApplied != memory.SelfLearning.SelfLearningApplied)
                    {
                        memory.SelfLearning.SelfLearningApplied = curSelfLearningApplied;
                    }
                }
            }
        }

        /// <summary>
        /// Clears what the instrument has learned: each memory's self-learned volume level and
        /// its applied flag go to 0 in the parameters, and the memories' self-learning states
        /// follow them.
        /// </summary>
        public virtual void ClearSelfLearning()
        {
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.VCSelfLearning))
            {
                return;
            }

            foreach (IMemory memory in Memories)
            {
                var memType = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                if (GetParamDefinition(memType, ParamIdentifier.SelfLearnedVCLevel, 0) != null)
                {
                    SetParamValue(memType, ParamIdentifier.SelfLearnedVCLevel, 0, 0);
                }
                if (GetParamDefinition(memType, ParamIdentifier.SelfLearningApplied, 0) != null)
                {
                    SetParamValue(memType, ParamIdentifier.SelfLearningApplied, 0, 0);
                }
                SyncSelfLearningWithInstrument(memory.MemoryIndex);
            }
        }

        /// <summary>
        /// Synchronize the value from trusted parameters into untrusted adjustments.
        /// This is for the situation where an Engineering write of trusted parameters has
        /// failed.  In order to retain as much of the consumer's data as possible, we use
        /// a transactional approach where all trusted parameters must be written along
        /// with the aid state and lid state.  Should any part of the operation fail, none
        /// of it happens.  This is simple to handle at the Engineering layer, but in
        /// order to do so we must access the memory and adjustments at this level.  There
        /// no other model that will, for example, update the channels from the
        /// adaptive family or expansion parameters.
        /// </summary>
        public virtual void SyncAdjustmentsWithUntrustedParameters()
        {
            var identifyMda = (IAudiologyIdentityMdaV1)IdentityMDA;
            // Trusted parameters are only considered when the identity is version 1.3 or later and
            // the aid is in the battery state. In every other case the adjustments are reflected
            // without them and not as a write.
            if (IdentityMDA.IsMinimumVersion(1, 3) &&
                identifyMda.AidState == AidStateEnum.Battery)
            {
                HIAInstrumentBuilder.ReflectInstrumentAndMemoryAdjustments(
                    this,
                    trusted: true);
            }
            else
            {
                HIAInstrumentBuilder.ReflectInstrumentAndMemoryAdjustments(
                    this,
                    trusted: false);
            }
        }

        /// <summary>
        /// The same synchronization as SyncAdjustmentsWithUntrustedParameters, for the
        /// adjustments of one memory only (its memory, channel and band adjustments).
        /// </summary>
        /// <param name="memoryIndex">The memory to synchronize; a memory the instrument does not
        /// have is left alone.</param>
        public virtual void SyncAdjustmentsWithUntrustedParametersPerMemory(int memoryIndex)
        {
            IMemory memory = GetMemory(memoryIndex);
            if (memory == null)
            {
                return;
            }
            var identifyMda = (IAudiologyIdentityMdaV1)IdentityMDA;
            bool considerTrustedParameters = IdentityMDA.IsMinimumVersion(1, 3) &&
                identifyMda.AidState == AidStateEnum.Battery;
            HIAInstrumentBuilder.ReflectMemoryAdjustments(memory, considerTrustedParameters);
        }

        /// <summary>
        /// Synchronize the value from trusted parameters into untrusted adjustments.
        /// This is for the situation where an Engineering write of trusted parameters has
        /// failed.  In order to retain as much of the consumer's data as possible, we use
        /// a transactional approach where all trusted parameters must be written along
        /// with the aid state and lid state.  Should any part of the operation fail, none
        /// of it happens.  This is simple to handle at the Engineering layer, but in
        /// order to do so we must access the memory and adjustments at this level.  There
        /// no other model that will, for example, update the channels from the
        /// adaptive family or expansion parameters.
        /// </summary>
        public virtual void SyncInstrumentAdjustmentsWithUntrustedParameters()
        {
            var identifyMda = (IAudiologyIdentityMdaV1)IdentityMDA;
            if (IdentityMDA.IsMinimumVersion(1, 3) &&
                identifyMda.AidState == AidStateEnum.Battery)
            {
                HIAInstrumentBuilder.ReflectInstrumentAdjustments(this, trusted: true);
            }
            else
            {
                HIAInstrumentBuilder.ReflectInstrumentAdjustments(this, trusted: false);
            }
        }


        /// <summary>
        /// Update a given memory based on the expression within the instrument itself.
        /// If this fails, we will not discard the current settings.
        /// </summary>
        /// <param name="memoryIndex">Memory to refresh</param>
        public void RefreshMemoryFromInstrument(int memoryIndex)
        {
            IMemory memory = GetMemory(memoryIndex);
            if (memory == null)
            {
                throw new System.ArgumentOutOfRangeException("memoryIndex", memoryIndex,
                    string.Format(CultureInfo.CurrentCulture,
                        "This instrument does not contain a Memory for MemoryIndex {0}.",
                        memoryIndex));
            }

            // The order of these two steps depends on whether adaptive expansion was applied. The
            // translator runs first when it has already been applied, and the adjustments sync
            // first when it has not.
            if (((IFittingMdaV1)FittingMDA).AdaptiveExpansionApplied)
            {
                // adaptive makes adjustments to the parameters based on audiogram,
                // etc.  We don't want to do that because we want our memory to reflect
                // the instrument.  We allow adjustments to reflect those same
                // constraints later on in the method.
                var memType = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
                m_engineeringInstrument.ParamValues
                    .AdaptiveParameterTranslator
                    .RefreshAfterInstrumentRead(memType);

                this.SyncAdjustmentsWithUntrustedParametersPerMemory(memoryIndex);
            }
            else
            {
                // we want the adjustments to reflect the instrument first so that when
                // we refresh the adaptive translator it only modifies those paramters
                // that need to be changed in relation to the given audiogram, etc. and
                // doesn't modify a parameter that is already correct
                this.SyncAdjustmentsWithUntrustedParametersPerMemory(memoryIndex);

                var memType = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
                m_engineeringInstrument.ParamValues
                    .AdaptiveParameterTranslator
                    .RefreshAfterInstrumentRead(memType);
            }
            // Both the instrument cache and the memory cache are cleared, so later reads see the
            // refreshed values.
            ClearDataCache();
            memory.ClearDataCache();
        }

    }
}
