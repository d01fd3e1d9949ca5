/*
 * Stores four Cut positions in NoiseManagementEnable and the per-DSP-channel
 * NoiseManagementAttenuation of the parent memory. It uses the same read-back rules and majority
 * vote as the noise-only gain reduction. An external set copies the position to
 * NoiseOnlyGainReduction when present, so the two move together whichever one is changed from
 * outside. Tooltip and undo text switch to the _XR string variants when the instrument definition
 * supports the XrSetsGainReductionAdjustment feature. That check runs on every read, so the text
 * follows the definition without caching.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAOtherSpeechGainReductionAdjustment : HIAMemoryAdjustmentBase
    {
        public HIAOtherSpeechGainReductionAdjustment()
        {
            m_name = "OtherSpeechGainReduction";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.OtherSpeechGainReduction_UndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.OtherSpeechGainReduction_ToolTip);
            m_undoTextType = UndoTextType.LiteralCut;
        }

        /// <summary>
        /// The XR1 has Gain Reductions, not Adjustments.  This changes the text for the XR1.
        /// </summary>
        public override string ToolTipTextBase
        {
            get 
            {
                // Checked on every read, and ParentMemory with its instrument must be set before
                // this property is used.
                if (((HIAInstrument)ParentMemory.ParentInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.XrSetsGainReductionAdjustment))
                {
                    return AudiologyTranslator.GetString(AudiologyStringKeys.OtherSpeechGainReduction_ToolTip_XR);
                }
                // Fall through to the base text for normal instruments
                return base.ToolTipTextBase;
            }
        }

        /// <summary>
        /// The XR1 has Gain Reductions, not Adjustments.  This changes the text for the XR1.
        /// </summary>
        public override string UndoText
        {
            get
            {
                // Same feature check as the tooltip, choosing the XR undo string instead.
                if (((HIAInstrument)ParentMemory.ParentInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.XrSetsGainReductionAdjustment))
                {
                    return AudiologyTranslator.GetString(AudiologyStringKeys.OtherSpeechGainReduction_UndoText_XR);
                }
                // Fall through to the base text for normal instruments
                return base.UndoText;
            }
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Cut; }
        }

        protected override void OnParentSet()
        {
            // The taper is set first, then the tooltips are loaded.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            
            LoadGainAdaptationToolTips();
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            //Get New Position
            int oldPosition = m_position;

            // Get the next setting by finding the DSP value that is closest to each of the available positions.
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;

            // The firmware memory ID for this memory index is used for every read below.
            Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            // One counter per position. position0Count stays 0 in the enabled branch, because the
            // shortened taper's index is shifted by 1.
            int position0Count = 0;
            int position1Count = 0;
            int position2Count = 0;
            int position3Count = 0;
            int newPosition;

            //Check if gain enable is off, if so go to disabled position
            if (instrument.GetParamValue(memoryID, ParamIdentifier.NoiseManagementEnable) == 0.0)
            {
                // NoiseManagementEnable reading exactly 0.0 means disabled, so position 0 is taken
                // without looking at the attenuation values.
                newPosition = 0;
            }
            else
            {
                //trim off the first (disabled) value from the taper when searching for nearest vale since firmware doesn't handle disabled in same way
                var tmpList = new double[Taper.Count - 1];
                // Fills from the end, copying Taper[idx + 1] into tmpList[idx], so taper values a,
                // b, c, d become b, c, d.
                for (int idx = tmpList.Length - 1; idx >= 0; idx--)
                {
                    tmpList[idx] = Taper[idx + 1];
                }
                var withoutDisabledTaper = new Taper(tmpList);

                foreach (HIAChannel channel in ParentMemory.Channels)
                {
                    for (int c = 0, num = channel.DSPChannels.Length; c < num; c++)
                    {
                        double dspValue = instrument.GetParamValue(memoryID, ParamIdentifier.NoiseManagementAttenuation, channel.DSPChannels[c].ChannelIndex);
                        // A value nearest the third remaining entry gives index 2, which becomes
                        // position 3.
                        var foundPos = withoutDisabledTaper.FindNearestPositionForValue(dspValue) + 1;

                        switch (foundPos)
                        {
                            case 0:
                                position0Count++;
                                break;
                            case 1:
                                position1Count++;
                                break;
                            case 2:
                                position2Count++;
                                break;
                            case 3:
                                position3Count++;
                                break;
                            default:
                                // Reachable only when the taper has more than four entries.
                                throw new AudiologyException($"Invalid position {foundPos} for OtherSpeechGainReduction adjustment.");
                        }
                    }
                }

                newPosition = 0;
                // Majority with ties to the lower position. Counts 0, 1, 3, 3 give 2, because
                // position2Count ties position3Count.
                if (position0Count >= position1Count &&
                    position0Count >= position2Count &&
                    position0Count >= position3Count)
                {
                    newPosition = 0;
                }
                else if (position1Count > position0Count &&
                    position1Count >= position2Count &&
                    position1Count >= position3Count)
                {
                    newPosition = 1;
                }
                else if (position2Count > position0Count &&
                    position2Count > position1Count &&
                    position2Count >= position3Count)
                {
                    newPosition = 2;
                }
                else if (position3Count > position0Count &&
                    position3Count > position1Count &&
                    position3Count > position2Count)
                {
                    newPosition = 3;
                }
            }

            // An untrusted sync with an unchanged position still rewrites the parameters, which
            // brings every DSP channel to the single taper value.
            if (oldPosition == newPosition)
            {
                if (!trusted)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // Trusted reads keep the stored values and update only the position and the
                    // text.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            // Set DSP parameter that firmware uses for noise management adjustment (rId=174)
            double dspValue = Taper[e.NewPosition];
            double gainEnable = e.NewPosition == 0 ? 0.0 : 1.0 ;
            // Enable is 0 at position 0 and 1 otherwise, and this is the value sync checks first.
            instrument.SetParamValue(memoryID, ParamIdentifier.NoiseManagementEnable, gainEnable);

            foreach (HIAChannel channel in ParentMemory.Channels)
            {
                for (int c = 0, num = channel.DSPChannels.Length; c < num; c++)
                {
                    // All DSP channels get the same attenuation, so a later sync finds a single
                    // majority.
                    instrument.SetParamValue(memoryID, ParamIdentifier.NoiseManagementAttenuation, channel.DSPChannels[c].ChannelIndex, dspValue);
                }
            }

            CalculateAndSetPerformanceString(e.NewPosition);
            // Environment flags are refreshed after each write.
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(instrument, ParentMemory.MemoryIndex);
        }

        void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //Keep NoiseOnlyGainReduction synchronized with this adjustment
            if (ParentMemory.Adjustments.ContainsKey("NoiseOnlyGainReduction"))
            {
                // Assigned through Position only when present, and NoiseOnlyGainReduction does the
                // same in return, which keeps the two in step.
                ParentMemory.Adjustments["NoiseOnlyGainReduction"].Position = e.NewPosition;
            }
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once and reused, and position must index into it.
            if (m_performanceListFilled == false)
            {
                // Get the list from the HIAFitting module
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
