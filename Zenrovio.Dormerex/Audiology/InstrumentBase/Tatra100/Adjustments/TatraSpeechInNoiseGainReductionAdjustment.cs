/*
 * Drives the other-speech gain reduction in every DSP channel of one memory from a taper position,
 * where the position equal to AdaptationDisabled also switches the speech-in-noise feature flag
 * off. Syncing reads the flag and each DSP channel's value back, votes for a position, and then
 * limits which positions of the noise-only gain reduction adjustment are selectable. Every
 * position change rewrites those enabled states; an external change also moves the noise-only
 * position into the range from this position to three above it.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;

using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Speech-in-Noise adjustment.
    /// </summary>
    public class TatraSpeechInNoiseGainReductionAdjustment : HIAOtherSpeechGainReductionAdjustment
    {
        // the noise is kept at most 3 positions above the speech in noise
        private const int MAX_DIFFERENCE_IN_SPEECHINNOISE_AND_NOISE_POSITIONS_ALLOWED = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="TatraSpeechInNoiseGainReductionAdjustment"/> class.
        /// </summary>
        public TatraSpeechInNoiseGainReductionAdjustment()
        {
        }

        /// <summary>
        /// Gets the adjustment tooltip message.
        /// </summary>
        /// <value>The tooltip message.</value>
        public override string ToolTipTextBase
        {
            get
            {
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAOtherSpeechGainReductionAdjustment_ToolTip);
            }
        }

        /// <summary>
        /// Gets the adjustment's undo text.
        /// </summary>
        /// <value>The undo text.</value>
        public override string UndoText
        {
            get
            {
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAOtherSpeechGainReduction_Undo);
            }
        }

        /// <summary>
        /// Gets the adjustment type (Dynamic or Static).
        /// </summary>
        /// <value>The adjustment type.</value>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Dynamic;
            }
        }

        /// <summary>
        /// This method is called when the method ParentMemory.AddAdjustment is called
        /// to update the adjustment with information about its parent.
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper key is m_name unchanged, with no product-type suffix.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            LoadGainAdaptationToolTips();
        }

        /// <summary>
        /// This method is called to sync the position of the adjustment with parameter writes.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Captured on entry for the same-position check below, before any position change.
            int oldPosition = m_position;
            HIAInstrument parentInstrument = (HIAInstrument)m_parentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(m_parentMemory.MemoryIndex);

            int numAtPosition0 = 0;
            int numAtPosition1 = 0;
            int numAtPosition2 = 0;
            int numAtPosition3 = 0;
            int numAtPosition4 = 0;
            int resultPosition = 0;

            // When the flag reads disabled, no per-channel value is read and the result is the
            // disabled position directly.
            if (parentInstrument.GetParamValue(firmwareMemory, ParamIdentifier.SpeechInNoiseEnabled) == (int)AudiologyConstants.SpeechInNoiseOption.AdaptationDisabled)
            {
                resultPosition = (int)AudiologyConstants.SpeechInNoiseOption.AdaptationDisabled;
            }
            else
            {
                // Build a taper without the Off position to find the nearest position of the other speech gain reduction;
                // position 0 of the new taper is position 1 of the adjustment's taper.
                double[] newTaperValues = new double[Taper.Count - 1];
                // Filled from the top down; e.g. a taper [t0, t1, t2, t3, t4] yields [t1, t2, t3,
                // t4].
                for (int i = newTaperValues.Length - 1; i >= 0; --i)
                {
                    newTaperValues[i] = Taper[i + 1];
                }

                var newTaper = new Taper(newTaperValues);

                foreach (HIAChannel hiaChannel in m_parentMemory.Channels)
                {
                    int numberOfDSPChannelsInChannel = hiaChannel.DSPChannels.Length;
                    for (int dspChannelIndex = 0; dspChannelIndex < numberOfDSPChannelsInChannel; dspChannelIndex++)
                    {
                        double value =
                            parentInstrument.GetParamValue(
                                firmwareMemory,
                                ParamIdentifier.OtherSpeechGainReduction,
                                hiaChannel.DSPChannels[dspChannelIndex].ChannelIndex);
                        // Adding 1 maps the reduced taper's index back onto the full taper; a
                        // value nearest the sixth or a later position of a longer taper gives a
                        // result above 4, reaches the default case and throws.
                        int position = newTaper.FindNearestPositionForValue(value) + 1;

                        switch (position)
                        {
                            case 0:
                                numAtPosition0 += 1;
                                break;
                            case 1:
                                numAtPosition1 += 1;
                                break;
                            case 2:
                                numAtPosition2 += 1;
                                break;
                            case 3:
                                numAtPosition3 += 1;
                                break;
                            case 4:
                                numAtPosition4 += 1;
                                break;
                            default:
                                throw new AudiologyException("Invalid position " + position + " for OtherSpeechGainReduction adjustment.");
                        }
                    }
                }

                // Majority vote across DSP channels. Position 0 wins ties against all others, 1
                // wins ties against higher positions, 2 wins ties with 3 and 4, 3 wins a tie with 4,
                // and 4 needs a strict majority. If no branch matches, the result stays 0.
                if (numAtPosition0 >= numAtPosition1 &&
                    numAtPosition0 >= numAtPosition2 &&
                    numAtPosition0 >= numAtPosition3 &&
                    numAtPosition0 >= numAtPosition4)
                {
                    // With no channels at all every count is zero, so this branch wins and the
                    // result is 0.
                    resultPosition = 0;
                }
                else if (numAtPosition1 > numAtPosition0 &&
                         numAtPosition1 >= numAtPosition2 &&
                         numAtPosition1 >= numAtPosition3 &&
                         numAtPosition1 >= numAtPosition4)
                {
                    resultPosition = 1;
                }
                else if (numAtPosition2 > numAtPosition0 &&
                         numAtPosition2 > numAtPosition1 &&
                         numAtPosition2 >= numAtPosition3 &&
                         numAtPosition2 >= numAtPosition4)
                {
                    // E.g. eight DSP channels with five at position 2 and three at position 3 land
                    // here.
                    resultPosition = 2;
                }
                else if (numAtPosition3 > numAtPosition0 &&
                         numAtPosition3 > numAtPosition1 &&
                         numAtPosition3 > numAtPosition2 &&
                         numAtPosition3 >= numAtPosition4)
                {
                    resultPosition = 3;
                }
                else if (numAtPosition4 > numAtPosition0 &&
                         numAtPosition4 > numAtPosition1 &&
                         numAtPosition4 > numAtPosition2 &&
                         numAtPosition4 > numAtPosition3)
                {
                    resultPosition = 4;
                }
            }
            // A trusted sync at an unchanged position writes nothing; an untrusted one rewrites
            // that position's value to every channel, so channels that voted for other positions
            // are brought in line.
            if (oldPosition == resultPosition)
            {
                if (!trusted) OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, resultPosition, resultPosition));
            }
            else
            {
                if (!trusted)
                {
                    base.SetPositionInternally(resultPosition);
                }
                else
                {
                    // Moving without parameter writes skips the performance string update, so it
                    // is recalculated explicitly.
                    SetPositionInternallyWithoutParameterChanges(resultPosition);
                    CalculateAndSetPerformanceString(resultPosition);
                }
            }

            // Runs on every sync, trusted or not and whether or not the position changed, with the
            // voted position as the new position.
            CheckAndMoveNoiseEnabledStates(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, resultPosition, resultPosition));
        }

        /// <summary>
        /// Occurs when adjustment is changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Occurs when adjustment is changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// helper function to keep derived classes from having to override both.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Writes the feature flag first, then the same taper value to every DSP channel of
            // every channel in this memory; the disabled position writes AdaptationDisabled and
            // any other position writes AdaptationEnabled.
            var instrument = (HIAInstrument)m_parentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(m_parentMemory.MemoryIndex);

            double speechInNoiseValue = Taper[e.NewPosition];

            var newSpeechInNoiseOption = e.NewPosition == (int)AudiologyConstants.SpeechInNoiseOption.AdaptationDisabled ?  (int)AudiologyConstants.SpeechInNoiseOption.AdaptationDisabled : (int)AudiologyConstants.SpeechInNoiseOption.AdaptationEnabled;

            instrument.SetParamValue(firmwareMemory, ParamIdentifier.SpeechInNoiseEnabled, newSpeechInNoiseOption);
            foreach (HIAChannel hiaChannel in m_parentMemory.Channels)
            {
                int numberOfDSPChannelsInChannel = hiaChannel.DSPChannels.Length;
                for (int dspChannelIndex = 0; dspChannelIndex < numberOfDSPChannelsInChannel; dspChannelIndex++)
                {
                    instrument.SetParamValue(firmwareMemory, ParamIdentifier.OtherSpeechGainReduction, hiaChannel.DSPChannels[dspChannelIndex].ChannelIndex, speechInNoiseValue, false);
                }
            }

            CalculateAndSetPerformanceString(e.NewPosition);
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(instrument, m_parentMemory.MemoryIndex);

            // Enabled states follow every change, internal ones included, while the noise-only
            // position itself moves only on external changes.
            CheckAndMoveNoiseEnabledStates(e);
        }

        /// <summary>
        /// helper function to keep derived classes from having to override both.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            CheckAndMoveNoisePosition(e);
        }

        /// <summary>
        /// Marks noise-only positions from the new position up to three above it as selectable and
        /// all others as not; e.g. new position 1 with a six-position noise taper enables 1 to 4
        /// and disables 0 and 5. If the noise taper has no entry at or above the new position every
        /// state stays false, and nothing happens when the memory has no noise-only adjustment.
        /// </summary>
        private void CheckAndMoveNoiseEnabledStates(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (m_parentMemory.Adjustments.ContainsKey(HIAAdjustmentNameStrings.NoiseOnlyGainReduction))
            {
                var noiseOnlyGainReductionAdjustment = m_parentMemory.Adjustments[HIAAdjustmentNameStrings.NoiseOnlyGainReduction];
                var enabledStates = new bool[noiseOnlyGainReductionAdjustment.Taper.Count];
                for (int position = 0; position < enabledStates.Length; position++)
                {
                    enabledStates[position] = false;
                }

                for (int position = e.NewPosition; position < noiseOnlyGainReductionAdjustment.Taper.Count; position++)
                {
                    enabledStates[position] = true;
                }

                int firstDisabledPosition = e.NewPosition + MAX_DIFFERENCE_IN_SPEECHINNOISE_AND_NOISE_POSITIONS_ALLOWED + 1;
                // E.g. new position 1 on a five-position noise taper gives firstDisabledPosition
                // 5, which passes the check but runs the loop zero times.
                if (noiseOnlyGainReductionAdjustment.Taper.Count >= firstDisabledPosition)
                {
                    for (int position = firstDisabledPosition; position < noiseOnlyGainReductionAdjustment.Taper.Count; position++)
                    {
                        enabledStates[position] = false;
                    }
                }

                // The whole array replaces the noise taper's enabled states and is sized to that
                // taper's count.
                noiseOnlyGainReductionAdjustment.Taper.EnabledStates = enabledStates;
            }
        }

        /// <summary>
        /// Check the position to see if we need to move the noise only position.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void CheckAndMoveNoisePosition(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Clamps the noise-only position into the range from the new position to three above
            // it: moving to 3 with noise at 2 raises noise to 3, and moving to 1 with noise at 5
            // lowers it to 4. A noise position already inside the range is left as it is.
            if (m_parentMemory.Adjustments.ContainsKey(HIAAdjustmentNameStrings.NoiseOnlyGainReduction))
            {
                var noiseOnlyGainReductionAdjustment = m_parentMemory.Adjustments[HIAAdjustmentNameStrings.NoiseOnlyGainReduction];
                int noiseOnlyGainReductionAdjustmentPosition = noiseOnlyGainReductionAdjustment.Position;

                if (e.NewPosition > noiseOnlyGainReductionAdjustmentPosition)
                {
                    noiseOnlyGainReductionAdjustment.Position = e.NewPosition;
                }
                else if (e.NewPosition < noiseOnlyGainReductionAdjustmentPosition)
                {
                    if ((noiseOnlyGainReductionAdjustmentPosition - e.NewPosition) > MAX_DIFFERENCE_IN_SPEECHINNOISE_AND_NOISE_POSITIONS_ALLOWED)
                    {
                        noiseOnlyGainReductionAdjustment.Position = e.NewPosition + MAX_DIFFERENCE_IN_SPEECHINNOISE_AND_NOISE_POSITIONS_ALLOWED;
                    }
                }
            }
        }
    }
}
