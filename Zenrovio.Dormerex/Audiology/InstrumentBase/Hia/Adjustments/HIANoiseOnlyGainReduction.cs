/*
 * Stores four Cut positions in NoiseManagementEnable and the per-DSP-channel
 * NoiseManagementAttenuation of the parent memory. Position 0 is the disabled setting: it writes
 * enable 0 and still writes its own taper value as attenuation. Sync takes position 0 outright
 * when enable reads 0. Otherwise it matches each DSP channel's attenuation only against taper
 * entries 1 onward and takes the majority with ties to the lower position. An external set also
 * copies its position to OtherSpeechGainReduction when the memory has one, and that adjustment
 * mirrors this logic.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIANoiseOnlyGainReduction : HIAMemoryAdjustmentBase
    {
        public HIANoiseOnlyGainReduction()
        {
            m_name = "NoiseOnlyGainReduction";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.NoiseOnlyGainReduction_UndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.NoiseOnlyGainReduction_ToolTip);
            m_undoTextType = UndoTextType.LiteralCut;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Cut; }
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // The tooltips are loaded after the taper is set.
            LoadGainAdaptationToolTips();
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            int oldPosition = m_position;
            int position0Count = 0;
            int position1Count = 0;
            int position2Count = 0;
            int position3Count = 0;
            int newPosition;

            //Check if gain enable is off, if so go to disabled position
            if (instrument.GetParamValue(memoryID, ParamIdentifier.NoiseManagementEnable) == 0.0)
            {
                // An enable value of exactly 0.0 gives position 0, whatever the attenuation values
                // are.
                newPosition = 0;
            }
            else
            {
                //trim off the first (disabled) value from the taper when searching for nearest vale since firmware doesn't handle disabled in same way
                var tmpList = new double[Taper.Count - 1];
                // Copies taper entries 1 onward, so a taper of four values leaves three.
                // Taper.Count must be at least 1 or the array allocation above throws.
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
                        // Adding 1 maps the shortened taper's index back to the full taper, so
                        // results run from 1 and position0Count stays 0 in this branch.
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
                                // Reached only when the full taper has more than four entries.
                                throw new AudiologyException($"Invalid position {foundPos} for OtherSpeechGainReduction adjustment.");
                        }
                    }
                }

                newPosition = 0;
                // Because position0Count is 0 here, position 0 wins only when no DSP channel was
                // read. Counts 0, 2, 2, 1 give 1, because ties go to the lower position.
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
                
            // Trusted changes move only the position and text, while untrusted syncs rewrite the
            // parameters even when the position is unchanged.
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
            // Position 0 clears NoiseManagementEnable, and the taper value for position 0 is still
            // written as attenuation below.
            double gainEnable = e.NewPosition == 0 ? 0.0 : 1.0;
            instrument.SetParamValue(memoryID, ParamIdentifier.NoiseManagementEnable, gainEnable);

            foreach (HIAChannel channel in ParentMemory.Channels)
            {
                for (int c = 0, num = channel.DSPChannels.Length; c < num; c++)
                {
                    // Every DSP channel receives the same value, which is what the majority vote
                    // in sync expects.
                    instrument.SetParamValue(memoryID, ParamIdentifier.NoiseManagementAttenuation, channel.DSPChannels[c].ChannelIndex, dspValue);
                }
            }

            CalculateAndSetPerformanceString(e.NewPosition);
            // Environment flags are refreshed after each write.
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(instrument, ParentMemory.MemoryIndex);
        }

        void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //Keep OtherSpeechGainReduction synchronized with this adjustment
            if (ParentMemory.Adjustments.ContainsKey("OtherSpeechGainReduction"))
            {
                // Set through Position only when the memory has that adjustment, which keeps the
                // two gain reductions on the same position.
                ParentMemory.Adjustments["OtherSpeechGainReduction"].Position = e.NewPosition;
            }
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once from Name and Taper, and position must index into it.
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
