/*
 * Binds this memory's E2EPhoneStreamingMicGain adjustment to the firmware parameter BTVOMICGAIN
 * through its taper. Sync reads the parameter, snaps it to the nearest taper position, then either
 * moves without writing (trusted) or writes the taper value back. An external change also updates
 * the phone-streaming mode and the memory's mic mode, resyncs the telecoil and directional
 * adjustments with position-change events suppressed, and switches feedback cancellation on or off
 * around DualModeDA. Feedback settings are copied back from the star normal memory on leaving
 * DualModeDA.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System.Collections.Generic;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// HIAEarToEarPhoneStreamingMicGain
    /// Adjusts 'E2EPhoneStreamingMicGain'.
    /// </summary>
    public class HIAEarToEarPhoneStreamingMicGain : HIAMemoryAdjustmentBase, ICrosBiCrosAdjustment
    {
        public HIAEarToEarPhoneStreamingMicGain()
        {
            m_name = "E2EPhoneStreamingMicGain";
            m_ToolTipTextBase = "zzzE2E Phone Streaming Mic Gain";
            m_undoText = "zzzUndo E2E Phone Streaming Mic Gain";
            m_undoTextType = UndoTextType.AdjustmentValueToString;
        }

        /// <summary>
        /// Get the taper and recalculate positions
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper has to be loaded here, before any sync or performance string, since both
            // index into it.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Handle the internal taper change SetPositionInternal, 
        /// This allows the institution of known rules in the engineering space
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Changing this position triggers the alteration of other
        /// performance affecting adjustments via the code below.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            // Runs after the parameter write, so the resync below reads the new mic gain value.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Set the position on the adjustment to match the
        /// Hearing instrument value. This is how the Hearing instrument
        /// updates the UI to influence the adjustment to show
        /// the status of the object
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument firmwareParameters = (HIAInstrument)m_parentInstrument;
            double currentVal = Value;
            int currentPosition = Position;
            MemoryTypeID currentFirmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            // firmware
            double firmwareVal = ((HIAInstrument)this.m_parentInstrument).GetParamValue(currentFirmwareMemory, ParamIdentifier.BTVOMICGAIN);
            // A firmware value between taper steps is snapped to the nearest position, so the
            // stored value and the taper value can differ.
            int position = this.Taper.FindNearestPositionForValue(firmwareVal);

            // Update this adjustment.
            MemoryEnvironment memoryEnvironment = ((IFittingMdaV1)m_parentInstrument.FittingMDA).GetMemoryEnvironment(ParentMemory.MemoryIndex);
            if (currentPosition == position)
            {
                // Same position but a different value on an untrusted sync re-runs the internal
                // handler, which rewrites the exact taper value to firmware.
                if (!trusted && currentVal != firmwareVal)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, position, position));
                }
            }
            else
            {
                if (trusted)
                {
                    // Trusted sync moves the position without writing parameters, keeping the
                    // firmware value as read.
                    SetPositionInternallyWithoutParameterChanges(position);
                }
                else
                {
                    SetPositionInternally(position);
                }
            }

            // The performance string is recomputed on every path, including those that already set
            // it through the internal handler.
            CalculateAndSetPerformanceString(position);
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Local; }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument firmwareParameters = (HIAInstrument)this.ParentMemory.ParentInstrument;
            MemoryTypeID currentFirmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            double newVal = this.Taper[e.NewPosition];

            // Writes the taper value, not the position, to BTVOMICGAIN.
            firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.BTVOMICGAIN, newVal);
            
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAEarToEarPhoneStreamingMode e2ePhoneStreamMode = this.ParentMemory.Adjustments["E2EPhoneStreamingMode"] as HIAEarToEarPhoneStreamingMode;
            var memoryEnvironment = ((IFittingMdaV1)m_parentInstrument.FittingMDA).GetMemoryEnvironment(ParentMemory.MemoryIndex);
            // Mode and mic mode are changed only when the adjustment exists and the memory
            // environment is E2E phone streaming.
            if (e2ePhoneStreamMode != null && memoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.E2ePhoneStreaming)
            {
                // Example: the AudioOnly position sets streaming mode AudioOnly and mic mode
                // DAIOnly. Any other position sets MicAndAudio and ConsolidatedPhoneStreaming.
                bool audioOnly = (e.NewPosition == (int)MicModes.AudioOnly);
                e2ePhoneStreamMode.Position = (audioOnly) ? (int)E2ePhoneStreamingModes.AudioOnly : (int)E2ePhoneStreamingModes.MicAndAudio;
                this.ParentMemory.MicMode = (audioOnly) ? MicMode.DAIOnly : MicMode.ConsolidatedPhoneStreaming;
            }

            // The previous flag is saved and restored in finally, so an exception during the
            // resync cannot leave events suppressed.
            bool suppressPositionChangeAttemptedEvent = SuppressPositionChangeAttemptedEvent;
            try
            {
                SuppressPositionChangeAttemptedEvent = true;
                ((HIAMemory)ParentMemory).SyncTelecoilAndDirectionalAdjustmentsAndSetInputParameters(false);
            }
            finally
            {
                SuppressPositionChangeAttemptedEvent = suppressPositionChangeAttemptedEvent;
            }

            HIAFeedbackCancellationAdjustment fbc = this.ParentMemory.Adjustments["FeedbackCancellation"] as HIAFeedbackCancellationAdjustment;
            if (fbc != null)
            {
                // Leaving DualModeDA restores the feedback cancellation position, and its
                // sensitivity if present, from the star normal memory, then re-enables it.
                if (e.NewPosition != (int)MicModes.DualModeDA && e.OldPosition == (int)MicModes.DualModeDA)
                {
                    int starNormalMemoryIndex = m_parentInstrument.FindStarNormalMemoryIndex();
                    IMemory starNormalMemory = m_parentInstrument.GetMemory(starNormalMemoryIndex);
                    fbc.SetPositionInternally(starNormalMemory.Adjustments["FeedbackCancellation"].Position);

                    if (e.OldPosition == (int)MicModes.DualModeDA)
                    {
                        if (this.ParentMemory.Adjustments["FeedbackCancellationSensitivity"] != null)
                        {
                            HIAFBCSensitivityAdjustment fbcSensitivity = (HIAFBCSensitivityAdjustment)this.ParentMemory.Adjustments["FeedbackCancellationSensitivity"];
                            fbcSensitivity.SetPositionInternally(starNormalMemory.Adjustments["FeedbackCancellationSensitivity"].Position);
                            fbcSensitivity.RefreshTaperEnabledStates();
                        }
                    }

                    fbc.SetEnabledInternal(true);
                }
                else if (e.NewPosition == (int)MicModes.DualModeDA)
                {
                    // Entering DualModeDA resets feedback cancellation to 0 and disables it.
                    // Changes between other positions leave it untouched.
                    fbc.SetPositionInternally(0);
                    fbc.SetEnabledInternal(false);
                }
            }
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            if (this.m_performanceListFilled == false)
            {
                this.m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(
                    this.Name, Taper);
                this.m_performanceListFilled = true;
            }
            this.SetPerformanceString(this.m_performanceStringList[position]);
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // A new single-element array is returned on every read.
            get { return new[]{CrosBiCrosDeviceType.BtvoStreamingMic}; }
        }
    }
}
