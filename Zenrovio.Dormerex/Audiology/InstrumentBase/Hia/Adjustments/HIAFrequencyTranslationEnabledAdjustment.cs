using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This adjustment enables and disables Frequency Translation (aka "Frequency Lowering") on a per memory basis.
    /// </summary>
    public class HIAFrequencyTranslationEnabledAdjustment : HIAFrequencyTranslationBase
    {
        public HIAFrequencyTranslationEnabledAdjustment()
        {
            m_name = "FrequencyTranslationEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.FrequencyTranslationEnabledAdjustmentToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.FrequencyTranslationEnabledAdjustmentUndoText);
            m_undoTextType = UndoTextType.GenericOfAdjustment;
            ParamIdentifier = ParamIdentifier.FrequencyTranslationAdjustEnable;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            OnFrequencyTranslationChanged();
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            base.OnSyncPositionWithParameters(trusted);

            UpdateFTAdjustmentEnabledState(Position == (byte)StateOrSetting.On);

            if (Position == (byte)StateOrSetting.Off && ParentMemory.MicMode == MicMode.WIDZ)
            {
                SetEnabledInternal(false);
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectMyself(e);

            // If the Frequency Translation Enabled setting is being turned on, the UI needs to be told
            // that the setting was actually turned on. That's what the following code accomplishes.
            if (e.NewPosition == (byte)StateOrSetting.On)
            {
                SetEnabled(true);
            }
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectOtherAdjustments(e);

            // Update the FT Best Fit Adjustment Settings
            UpdateFTAdjustmentEnabledState(e.NewPosition == (Byte)StateOrSetting.On);
            UpdateFTAdjustmentPositions(e);

            // if frequency translation is being turned on and spatial hearing option
            // is turned on, turn spatial hearing option off
            IMemoryAdjustment spatialHearingAdjustment = ParentMemory?.Adjustments[AudiologyString.Adjustment.SpatialHearingEnabled];

            if (e.NewPosition == (byte)StateOrSetting.On && spatialHearingAdjustment != null)
            {
                spatialHearingAdjustment.Position = (byte)StateOrSetting.Off;
            }
        }

        /// <summary>
        /// called from best fit fine tuning program
        /// </summary>
        /// <param name="enabled"></param>
        public void SetEnabledState(bool enabled)
        {
            SetEnabledInternal(enabled);
        }
        /// <summary>
        /// Controls the enabled state of the dependent Frequency Translation adjustments. When Frequency
        /// translation is turned "On", the dependent adjustments should be available to the user. 
        /// </summary>
        /// <param name="newEnableState">True,</param>
        private void UpdateFTAdjustmentEnabledState(bool newEnableState)
        {
            HIAMemoryAdjustmentBase ftGainAdjustment = ParentMemory.Adjustments[AudiologyString.Adjustment.FrequencyTranslationGain] as HIAMemoryAdjustmentBase;
            if (ftGainAdjustment != null)
            {
                ftGainAdjustment.SetEnabledInternal(newEnableState);
            }
            HIAMemoryAdjustmentBase ftRangeAdjustment = ParentMemory.Adjustments[AudiologyString.Adjustment.FrequencyTranslationRange] as HIAMemoryAdjustmentBase;
            if (ftRangeAdjustment != null)
            {
                ftRangeAdjustment.SetEnabledInternal(newEnableState);
            }
        }

        /// <summary>
        /// Applies best-fit gain and range only on an off-to-on change, and only while both gain
        /// and range are still at position 0, so that values the user has set are never
        /// overwritten.
        /// </summary>
        private void UpdateFTAdjustmentPositions(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.OldPosition == (int)StateOrSetting.Off && e.NewPosition == (int)StateOrSetting.On)
            {
                IAdjustment ftGainAdjustment = ParentMemory.Adjustments[AudiologyString.Adjustment.FrequencyTranslationGain];
                IAdjustment ftRangeAdjustment = ParentMemory.Adjustments[AudiologyString.Adjustment.FrequencyTranslationRange];

                if (ftGainAdjustment.Position != 0 ||
                    ftRangeAdjustment.Position != 0)
                    return;

                // This assumes FittingMDA is present. A null value would throw here.
                IFittingMdaV1 fittingMda = (IFittingMdaV1)m_parentInstrument.FittingMDA;
                Audiogram audiogram = fittingMda.GetAudiogramCopy(true);
                FittingFormula fittingFormula = fittingMda.FittingFormula;

                // see if the other side is available
                IAudiologyInstrument otherHiaInstrument = m_parentInstrument.GetOtherSideInstrument();
                // Without a second instrument, this side's fitting formula stands in for the other
                // side.
                FittingFormula otherfittingFormula = otherHiaInstrument != null
                    ? ((IFittingMdaV1)otherHiaInstrument.FittingMDA).FittingFormula
                    : fittingFormula;

                // clone the audiogram and lower the values for evaluation.
                Curve clonedATLCurve = Audiogram.TranslateATLCurve(audiogram.GetATLCurve(m_parentInstrument.Side));
                AudiogramCurve otherATLCurve = null;
                IAudiologyInstrument otherBinauralHiaInstrument = m_parentInstrument.GetOtherSideInstrument();
                // The other ear's curve is left null when there is no second instrument or when it
                // is a SaSSI device.
                if (otherBinauralHiaInstrument != null && !otherBinauralHiaInstrument.FirmwareConfig.IsSaSSI)
                {
                    otherATLCurve = ((IFittingMdaV1)otherBinauralHiaInstrument.FittingMDA).
                        GetAudiogramCopy(true).GetATLCurve(otherBinauralHiaInstrument.Side);
                }

                // Run the best fit algorithm
                bool isNormal = FrequencyTranslation.IsNormalBestFitCandidate(clonedATLCurve, fittingMda.PediatricGroup,
                    otherATLCurve, fittingFormula, otherfittingFormula);
                bool isBorderline = FrequencyTranslation.IsBorderlineBestFitCandidate(clonedATLCurve,
                    fittingMda.PediatricGroup, otherATLCurve, fittingFormula, otherfittingFormula);

                // Apply the Results
                if (isNormal)
                {
                    ftGainAdjustment.Position = FrequencyTranslation.BestFitGainPosition;
                    ftRangeAdjustment.Position = FrequencyTranslation.BestFitNormalCandidateRangePosition;
                }
                else if (isBorderline)
                {
                    ftGainAdjustment.Position = FrequencyTranslation.BestFitGainPosition;
                    ftRangeAdjustment.Position = FrequencyTranslation.BestFitBorderlineCandidateRangePosition;
                }
            }
        }
    }
}
