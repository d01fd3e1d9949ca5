/*
 * Maps four positions through a taper to one NoiseManagementAttenuation value, written to every
 * DSP channel of every channel in the memory. It also writes NoiseManagementEnable, 0 at position
 * 0 and 1 otherwise. Sync reads each DSP channel's attenuation, snaps it to the nearest taper
 * position and takes the most frequent one, with ties going to the lower position. A trusted sync
 * with a changed position moves only the position and text. An untrusted sync rewrites the
 * parameters, directly when the position is unchanged and through SetPositionInternally when it
 * changed. External and internal sets do the same work.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIANoiseManagementAdjustment : HIAMemoryAdjustmentBase
	{
        public HIANoiseManagementAdjustment()
		{
			m_name = "NoiseManagement";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.NoiseManagement_UndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.NoiseManagement_ToolTip);
        }

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Cut; }
		}

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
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

            // Indexed by each DSP channel's ChannelIndex, so every index must be below
            // DSPChannelCount.
            double[] dspValues = new double[((HIAMemory)ParentMemory).DSPChannelCount];
            foreach (HIAChannel channel in ParentMemory.Channels)
            {
                for (int c = 0, num = channel.DSPChannels.Length; c < num; c++)
                {
                    double dspValue = instrument.GetParamValue(memoryID, ParamIdentifier.NoiseManagementAttenuation, channel.DSPChannels[c].ChannelIndex);

                    // Each DSP channel votes for its nearest taper position. A result outside 0 to
                    // 3 throws, which a taper with more than four entries can produce.
                    switch (Taper.FindNearestPositionForValue(dspValue))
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
                            throw new AudiologyException("Invalid position for Roxo1 NoiseManagement adjustment.");
                    }

                    dspValues[channel.DSPChannels[c].ChannelIndex] = dspValue;
                }
            }

            newPosition = 0;
            // Ties go to the lower position: counts 2, 2, 1, 0 give 0 and counts 1, 3, 3, 0 give
            // 1. With no DSP channels all counts are 0 and position 0 is chosen.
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

            // When the position is unchanged and the sync is not trusted, the parameters are
            // rewritten from the current position without a position change.
            if(oldPosition == newPosition)
            {
                if (!trusted)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else 
            {
                if(trusted)
                {
                    // When trusted and changed, the stored values are taken as they are, so only
                    // the position and text move and nothing is written back.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    // When not trusted and changed, a normal internal set writes the snapped taper
                    // value back to every DSP channel.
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

            // New Roxanne instruments (Meeta) depends on noise management enable to be in separate control. 
            double enable = e.NewPosition == 0 ? 0 : 1;
            // Position 0 writes 0 and any other position writes 1, and this happens before the
            // attenuation values are written.
            instrument.SetParamValue(memoryID, ParamIdentifier.NoiseManagementEnable, enable);
            
            // Set DSP parameter that Roxanne firmware uses for noise management adjustment (rId=174)
            double dspValue = Taper[e.NewPosition];
            // Every DSP channel of every channel gets the same taper value, so a later sync
            // settles on a single majority position.
            foreach (HIAChannel channel in ParentMemory.Channels)
            {
                for (int c = 0, num = channel.DSPChannels.Length; c < num; c++)
                {
                    instrument.SetParamValue(memoryID, ParamIdentifier.NoiseManagementAttenuation, channel.DSPChannels[c].ChannelIndex, dspValue);                
                }
            }

            CalculateAndSetPerformanceString(e.NewPosition);
            // Common environment flags are refreshed after every write, whether internal or
            // external.
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(instrument, ParentMemory.MemoryIndex);
        }

        /// <summary>
        /// Empty, so an external set does the same work as an internal one.
        /// </summary>
        void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
		}

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once from Name and Taper and then reused, and position must index
            // into it.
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
