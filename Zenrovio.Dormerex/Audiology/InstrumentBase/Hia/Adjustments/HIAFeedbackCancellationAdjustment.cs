/*
 * Holds one hearing memory's feedback cancellation setting as a three-position taper, where
 * position 0 clears both EnhancedFeedbackCancellationMode and WindALGMode, 1 sets both and 2 sets
 * only the enhanced mode. RefreshTaperEnabledStates decides whether position 2 may be chosen and
 * works out the FeedbackCancellationState that it stores on the memory. Syncing decodes the two
 * firmware parameters back into a position. Position changes write the parameters and then refresh
 * the whoop management and sensitivity adjustments. The taper is looked up in OnParentSet, so that
 * must run before any method that reads Taper.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Reports continuous CROS and BiCROS as supported device types through the interface members
    /// at the end.
    /// </summary>
    public class HIAFeedbackCancellationAdjustment : HIAMemoryAdjustmentBase, ICrosBiCrosAdjustment
    {
        public HIAFeedbackCancellationAdjustment()
        {
            // This name is the key for both the taper lookup and the performance string list.
            m_name = "FeedbackCancellation";
            m_undoTextType = UndoTextType.GenericImproveSound;
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.TooMuchFeedback;
            }
        }

        protected override void OnParentSet()
        {
            // Both texts are format strings that take the instrument's translated feedback
            // cancellation synonym as their only argument.
            m_undoText = string.Format(CultureInfo.InvariantCulture, AudiologyTranslator.GetString(AudiologyStringKeys.FeedbackCancellationAdjustmentUndoText), ParentMemory.ParentInstrument.GetTranslatedSynonym(Synonyms.FeedbackCancellation));
            m_ToolTipTextBase = string.Format(CultureInfo.InvariantCulture, AudiologyTranslator.GetString(AudiologyStringKeys.FeedbackCancellationAdjustmentToolTipText), ParentMemory.ParentInstrument.GetTranslatedSynonym(Synonyms.FeedbackCancellation));
            // Every later use of Taper depends on this lookup, so the adjustment must have a
            // parent before any refresh, sync or position change.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

#pragma warning disable CS0618
        /// <summary>
        /// Decides whether the third taper position is enabled and which FeedbackCancellationState
        /// the memory gets. It may also write parameter 329 or move this adjustment off position 2.
        /// The state is written last, and PerformPostFBCInitializationActions reads it afterwards.
        /// </summary>
        public void RefreshTaperEnabledStates()
        {
            EngineeringInstrument ehiaInstrument = (EngineeringInstrument)(HIAInstrument)ParentMemory.ParentInstrument;
            var hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;

            // True only when the firmware definition is Version1016 or later and parameter 307
            // reads exactly 1.
            bool aggFeedbackSupported = ehiaInstrument.FirmwareData.FirmwareConfig.CompareFWDefVersion(FWDefVersion.Version1016) >= 0 &&
                hiaInstrument.GetParamValue(MemoryTypeID.CommonMemIntermed, (ParamIdentifier)307) == 1;
            HIADirectAudioInputAdjustment directAudioInputAdjustment = ParentMemory.Adjustments[AudiologyString.Adjustment.DirectAudioInput] as HIADirectAudioInputAdjustment;
            bool isDMOn = false;
            if (directAudioInputAdjustment != null)
            {
                // Stays false when the memory has no direct audio input adjustment.
                isDMOn = directAudioInputAdjustment.Position == 0;
            }
            // This second flag comes only from parameter 329 and ignores the firmware version.
            bool aggFeedbackSupp = hiaInstrument.GetParamValue(MemoryTypeID.CommonMemIntermed, (ParamIdentifier)329) == 1;

            IFittingMdaV1 fittingMda = (IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA;
            bool afiStateIsValid = false;
            if (fittingMda != null)
            {
                // Without a fitting MDA the AFI state counts as not valid.
                afiStateIsValid = fittingMda.AFIStateIsValid;
            }

            bool enableEnh = false;
            FeedbackCancellationState feedbackCancellationState;
            bool isIndependentCombined;
            if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DvMvWarpMan) ||
                hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DvDwdrcMvDwdrcWarpMan))
            {
                bool directionalityFixed = false;
                HIADirectionalityAdjustment directionalityAdjustment = ParentMemory.Adjustments[AudiologyString.Adjustment.Directionality] as HIADirectionalityAdjustment;
                if (directionalityAdjustment != null)
                {
                    // The flag is true when the directionality mode is not fixed, and false when
                    // there is no directionality adjustment.
                    directionalityFixed = !((DirectionalityMode)directionalityAdjustment.Position).IsFixed();
                }

                // Example: DAI not at 0, parameter 329 equal to 1 and a fixed directionality mode
                // give true. If either of the first two conditions fails, the result is false.
                enableEnh = (!(isDMOn) && (aggFeedbackSupp) && !(directionalityFixed));
            }
            else
            {
                bool isIndependentCombinedSupported = ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.HivRechargeable);
                // Without the DvMvWarpMan features, position 2 is also blocked on any instrument
                // that supports HivRechargeable.
                enableEnh = (!isDMOn) && aggFeedbackSupp && !isIndependentCombinedSupported;
            }

            if (aggFeedbackSupp)
            {
                feedbackCancellationState = FeedbackCancellationState.AggressiveFeedback;
            }
            else
            {
                // Parameter 329 wins, so a value of 1 gives Aggressive even when the version check
                // failed. Otherwise the result is Basic or NoFeedback.
                feedbackCancellationState = aggFeedbackSupported ? FeedbackCancellationState.BasicFeedback : FeedbackCancellationState.NoFeedback;
            }

            // A two-state taper keeps both states enabled, and only a three-state taper gates its
            // last state. Any other length is left unchanged.
            switch (Taper.EnabledStates.Length)
            {
                case 2:
                    Taper.EnabledStates = new bool[] { true, true };
                    break;
                case 3:
                    Taper.EnabledStates = new bool[] { true, true, enableEnh };
                    break;
            }

            // True when the current parameters decode to position 2, the enhanced-only
            // combination.
            isIndependentCombined = GetPositionFromParameters(hiaInstrument) == Feedback.FeedbackCancellationStatic;

            // Position 2 is disabled, yet the memory sits on it while AFI is not yet valid. In
            // that case parameter 329 is turned on and AFI is marked valid, so this branch does
            // not repeat.
            if (!(enableEnh) && aggFeedbackSupported && !afiStateIsValid && isIndependentCombined)
            {
                double retVal = hiaInstrument.SetParamValue(MemoryTypeID.CommonMemIntermed, (ParamIdentifier)329, 0, (int)StateOrSetting.On, false);
                feedbackCancellationState = FeedbackCancellationState.AggressiveFeedback;
                if (fittingMda != null) { fittingMda.AFIStateIsValid = true; }
                // Position 2 is enabled again only if the write returned 1 and the DAI is not at
                // position 0.
                enableEnh = (!isDMOn) && (1 == retVal);
                Taper.EnabledStates = new bool[] { true, true, enableEnh };
            }
            else if (!(enableEnh) && isIndependentCombined)
            {
                // Otherwise the memory cannot keep position 2, so it drops to position 1. The
                // sensitivity adjustment then refreshes its own taper, because its states depend
                // on this position.
                SetPositionInternally((int)Feedback.WindManPlus);
                HIAFBCSensitivityAdjustment fbcSensMA = ParentMemory.Adjustments[AudiologyString.Adjustment.FeedbackCancellationSensitivity] as HIAFBCSensitivityAdjustment;
                if (fbcSensMA != null)
                {
                    fbcSensMA.RefreshTaperEnabledStates();
                }
            }

            ((HIAMemory)ParentMemory).SetFeedbackCancellationState(feedbackCancellationState);
        }
#pragma warning restore CS0618

        /// <summary>
        /// Sets the third taper state from outside. It has no effect when the taper has two states.
        /// </summary>
        public void StaticTaperEnable(bool Enable)
        {
            switch (Taper.EnabledStates.Length)
            {
                case 2:
                    break;
                case 3:
                    Taper.EnabledStates = new bool[] { true, true, Enable };
                    break;
            }
        }

        /// <summary>
        /// Decodes the two parameters at index 0 of this memory's firmware memory. Enhanced 0 with
        /// wind 0 gives WindMan, 1 with 1 gives WindManPlus, and 1 with 0 gives
        /// FeedbackCancellationStatic. Any other combination, such as 0 with 1, keeps the WindMan
        /// default.
        /// </summary>
        private Feedback GetPositionFromParameters(HIAInstrument hiaInstrument)
        {
            Feedback adjustmentPosition = Feedback.WindMan;

            MemoryTypeID memoryTypeId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            if (hiaInstrument.GetParamValue(memoryTypeId, ParamIdentifier.EnhancedFeedbackCancellationMode, 0) == 0 &&
                hiaInstrument.GetParamValue(memoryTypeId, ParamIdentifier.WindALGMode, 0) == 0)
            {
                adjustmentPosition = Feedback.WindMan;
            }
            else if (hiaInstrument.GetParamValue(memoryTypeId, ParamIdentifier.EnhancedFeedbackCancellationMode, 0) == 1 &&
                hiaInstrument.GetParamValue(memoryTypeId, ParamIdentifier.WindALGMode, 0) == 1)
            {
                adjustmentPosition = Feedback.WindManPlus;
            }
            else if (hiaInstrument.GetParamValue(memoryTypeId, ParamIdentifier.EnhancedFeedbackCancellationMode, 0) == 1 &&
                hiaInstrument.GetParamValue(memoryTypeId, ParamIdentifier.WindALGMode, 0) == 0)
            {
                adjustmentPosition = Feedback.FeedbackCancellationStatic;
            }
            return adjustmentPosition;
        }

        public void PerformPostFBCInitializationActions()
        {
            // Runs first so that the taper's third state and the memory's
            // FeedbackCancellationState are current before the environment-based choice below.
            RefreshTaperEnabledStates();
            // After HIAFeedbackCancellationAdjustment, MemoryEnvironment-based position calc
            MemoryEnvironment currentEnvironment = ParentMemory.MemoryEnvironment;
            // Off, non-acoustic no-mic and Special environments keep whatever position they
            // already have.
            if (currentEnvironment != MemoryEnvironment.Off &&
                !currentEnvironment.IsNonAcousticEnvironmentWithNoMic() &&
                currentEnvironment != MemoryEnvironment.Special)
            {
                bool isMECO = ParentMemory.IsMusicMECOMemory();

                // A non-MECO music memory with aggressive feedback goes to position 2 when it is
                // enabled, and to position 1 otherwise.
                if (!isMECO && ParentMemory.IsMusicMemoryEnvironment(currentEnvironment) && (ParentMemory.FeedbackCancellationState == FeedbackCancellationState.AggressiveFeedback))
                {
                    // Check 3rd Position Fitting State
                    if (!Taper.EnabledStates[2])
                    {
                        Position = (int)Feedback.WindManPlus;
                    }
                    else 
                    {
                        Position = (int)Feedback.FeedbackCancellationStatic;
                    }
                }
                else if (ParentMemory.FeedbackCancellationState == FeedbackCancellationState.AggressiveFeedback ||
                         ParentMemory.FeedbackCancellationState == FeedbackCancellationState.BasicFeedback)
                {
                    // Any other memory with basic or aggressive feedback goes to position 1, and
                    // its sensitivity is set to 1 for MECO memories and 0 otherwise. With
                    // NoFeedback nothing changes.
                    Position = (int)Feedback.WindManPlus;
                    IMemoryAdjustment FBCSensitivityAdj = ParentMemory.Adjustments[AudiologyString.Adjustment.FeedbackCancellationSensitivity];
                    if (FBCSensitivityAdj != null)
                    {
                        if (isMECO)
                        {
                            FBCSensitivityAdj.Position = 1;
                        }
                        else
                        {
                            FBCSensitivityAdj.Position = 0;
                        }
                    }
                }
            }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;

            // The old position and value are captured before the refresh, so that the refresh's
            // own position change is counted in the comparison below.
            int oldPosition = Position;
            double oldValue = Value;

            RefreshTaperEnabledStates();
            int newPosition = (int)GetPositionFromParameters(hiaInstrument);

            if (ParentMemory.MicMode == MicMode.Telecoil || ParentMemory.MicMode == MicMode.Normal)
            {
                // Only in Telecoil and Normal mic modes is a decoded position 2 shown as 1 when
                // that state is disabled. Other mic modes keep 2.
                if (newPosition == (int)Feedback.FeedbackCancellationStatic && !Taper.EnabledStates[2])
                    newPosition = (int)Feedback.WindManPlus;
            }

            double newValue = Taper[newPosition];

            if (ParentMemory.MicMode == MicMode.WIDZ)
            {
                // In WIDZ mic mode the adjustment is disabled after every sync.
                SetEnabledInternal(false);
            }

            // With the same position, an untrusted sync whose taper value differs rewrites the
            // parameters through OnSetPositionInternally. A trusted sync, or one with an equal
            // value, sends nothing.
            if (oldPosition == newPosition)
            {
                // only send OnSetPositionInternally event if the value is changing...otherwise no setting was changed
                // and therefore it must be a User action
                if (trusted == false && oldValue != newValue)
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
            }
            else
            {
                if (trusted)
                {
                    // The trusted path moves the position without writing any parameters, so the
                    // performance string has to be set by hand.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    // The hand scan attempts to set the parameters directly...so set the string extended properties manually here
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    base.SetPositionInternally(newPosition);
                }
            }
            // Whoop management is notified after every sync, whichever branch ran, with the
            // current position as old, new and attempted.
            ChangeThingsThatAffectOtherAdjustments_FromSynch(
                new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position));
        }

        protected override void SetEnabled(bool isEnabled)
        {
            // Any mic mode other than Telecoil or Normal forces the adjustment disabled, whatever
            // the caller asked for.
            if (ParentMemory.MicMode != MicMode.Telecoil && ParentMemory.MicMode != MicMode.Normal)
            {
                isEnabled = false;
            }
            base.SetEnabled(isEnabled);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal changes write only this adjustment's own parameters. External changes also
            // update dependent adjustments.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID memoryTypeID = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            if (ParentMemory.MemoryEnvironment == ParentMemory.TargetMemoryEnvironment
                && ParentMemory.MicMode != MicMode.Telecoil && ParentMemory.MicMode != MicMode.Normal)
            {
                // When the memory's environment equals its target environment and the mic mode is
                // neither Telecoil nor Normal, the request is replaced by position 0, whatever was
                // asked.
                e.NewPosition = 0;
            }

            if (e.NewPosition == 0)
            {
                hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifier.EnhancedFeedbackCancellationMode, (int)StateOrSetting.Off);
                hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifier.WindALGMode, (int)StateOrSetting.Off);
            }
            else if (e.NewPosition == 1)
            {
                hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifier.EnhancedFeedbackCancellationMode, (int)StateOrSetting.On);
                hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifier.WindALGMode, (int)StateOrSetting.On);
            }
            else if (e.NewPosition == 2)
            {
                //return if EnhancedFeedbackCancellation position is disabled in tapper, i.e. Tapper.EnabledStates{true,true,false}
                if (!Taper.EnabledStates[2])
                {
                    // A request for a disabled position 2 is undone by restoring the old position.
                    // It returns before the parameters or the performance string are touched.
                    e.NewPosition = e.OldPosition;
                    return;
                }
                hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifier.EnhancedFeedbackCancellationMode, (int)StateOrSetting.On);
                hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifier.WindALGMode, (int)StateOrSetting.Off);
            }

            // Positions outside 0 to 2 write no parameters but still index the performance string
            // list.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Whoop management receives the position before the change. Both lookups skip work
            // when the adjustment is absent.
            IInstrumentAdjustment whoopMA = ParentMemory.ParentInstrument.Adjustments[AudiologyString.Adjustment.WhoopManagementEnabled];
            if (whoopMA != null)
            {
#pragma warning disable CS0618
                ((HIAWhoopManagementEnabled)whoopMA).ActionsPostFeedbackCancellarAdjustmentChange(e.OldPosition);
#pragma warning restore CS0618
            }
            IMemoryAdjustment fbcEnhSensMA = ParentMemory.Adjustments[AudiologyString.Adjustment.FeedbackCancellationSensitivity];
            if (fbcEnhSensMA != null)
            {
#pragma warning disable CS0618
                ((HIAFBCSensitivityAdjustment)fbcEnhSensMA).RefreshTaperEnabledStates();
#pragma warning restore CS0618
            }
        }

        /// <summary>
        /// The sync variant only tells whoop management and leaves the sensitivity adjustment
        /// alone.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments_FromSynch(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            IInstrumentAdjustment whoopMA = ParentMemory.ParentInstrument.Adjustments[AudiologyString.Adjustment.WhoopManagementEnabled];
            if (whoopMA != null)
            {
#pragma warning disable CS0618
                ((HIAWhoopManagementEnabled)whoopMA).ActionsPostFeedbackCancellarAdjustmentSynch();
#pragma warning restore CS0618
            }
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // Get the performance string list
            if (m_performanceListFilled == false)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        #region ICrosBiCrosAdjustment Members

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // A new two-element array is built on every read.
            get { return new[] { CrosBiCrosDeviceType.ContinuousCros, CrosBiCrosDeviceType.BiCros }; }
        }

        #endregion
    }
}
