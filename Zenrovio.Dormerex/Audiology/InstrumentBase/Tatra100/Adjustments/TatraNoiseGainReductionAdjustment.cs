/*
 * Keeps a per-memory noise release time and its on/off flag in step with a tapered position.
 * Syncing reads the Tatra_Noise_DSP_UseOptionalAdjustments flag and, when it is set, the release
 * time of every DSP channel in the memory, maps each one to a taper position and takes the most
 * common. Setting a position writes the flag, which is off only at position 0, and writes the same
 * taper value to every DSP channel. A trusted sync only moves the position; an untrusted one also
 * rewrites the parameters through the set path.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments {
    /// <summary>
    /// Manages sync'ing and setting the position and parameter values for the Tatra GainReductionAdjustment.
    /// </summary>
    public class TatraNoiseGainReductionAdjustment : HIANoiseOnlyGainReduction {

        /// <summary>
        /// C'tor
        /// </summary>
        public TatraNoiseGainReductionAdjustment()
            : base() {
        }

        /// <summary>
        /// Synchronizes the Position of the Adjustment with what is set in the Instrument.
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted) {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            // Every read and write here targets the firmware memory of this adjustment's parent
            // memory.
            MemoryTypeID selectedMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);

            int oldPosition = this.m_position;

            // There is one counter for each taper position from 0 to 4. Each DSP channel adds one
            // vote to the position nearest its release time.
            int setting0Count = 0;
            int setting1Count = 0;
            int setting2Count = 0;
            int setting3Count = 0;
            int setting4Count = 0;
            int newPosition = 0;

            // A cleared flag means position 0, whatever the stored release times are; they are not
            // read.
            if (hiaInstrument.GetParamValue(selectedMemory, ParamIdentifier.Tatra_Noise_DSP_UseOptionalAdjustments) == 0)
            {
                newPosition = 0; //Off
            }
            else
            {
                // Copies taper entries 1 to Count-1, in the same order, into a shorter taper so
                // that position 0 cannot be matched. A five-entry taper t0 to t4 gives t1 to t4.
                double[] tmpTaper = new double[this.Taper.Count - 1];
                for (int i = tmpTaper.Length - 1; i >= 0; i--)
                {
                    tmpTaper[i] = this.Taper[i + 1];
                }
                Taper reversedTaper = new Taper(tmpTaper);

                foreach (HIAChannel hiaChannel in this.ParentMemory.Channels)
                {
                    int numDspChannel = hiaChannel.DSPChannels.Length;
                    for (int i = 0; i < numDspChannel; i++)
                    {
                        double paramValue = hiaInstrument.GetParamValue(selectedMemory, ParamIdentifier.Tatra_Noise_DSP_OPTIONALAdj_ReleaseTime, hiaChannel.DSPChannels[i].ChannelIndex);

                        // Adding one maps the shorter taper's index back onto the full taper. A
                        // release time nearest t3 has index 2, plus 1, which gives position 3.
                        int settingPosition = reversedTaper.FindNearestPositionForValue(paramValue) + 1;
                        switch (settingPosition)
                        {
                            case 0:
                                setting0Count += 1;
                                break;
                            case 1:
                                setting1Count += 1;
                                break;
                            case 2:
                                setting2Count += 1;
                                break;
                            case 3:
                                setting3Count += 1;
                                break;
                            case 4:
                                setting4Count += 1;
                                break;
                            // A taper with more than five entries can yield positions above 4, and
                            // those throw here.
                            default:
                                throw new AudiologyException("Invalid position " + settingPosition + " for OtherSpeechGainReduction adjustment.");
                        }
                    }
                }

                // Picks the position with the most votes. Ties go to the lower position, because
                // each branch must strictly beat the lower counts but only match the higher ones.
                // Counts of 2 for positions 1 and 3 give position 1, and a memory with no DSP
                // channels leaves every count at 0 and gives position 0.
                if (setting0Count >= setting1Count && setting0Count >= setting2Count && setting0Count >= setting3Count && setting0Count >= setting4Count)
                {
                    newPosition = 0;
                }
                else if (setting1Count > setting0Count && setting1Count >= setting2Count && setting1Count >= setting3Count && setting1Count >= setting4Count)
                {
                    newPosition = 1;
                }
                else if (setting2Count > setting0Count && setting2Count > setting1Count && setting2Count >= setting3Count && setting2Count >= setting4Count)
                {
                    newPosition = 2;
                }
                else if (setting3Count > setting0Count && setting3Count > setting1Count && setting3Count > setting2Count && setting3Count >= setting4Count)
                {
                    newPosition = 3;
                }
                else if (setting4Count > setting0Count && setting4Count > setting1Count && setting4Count > setting2Count && setting4Count > setting3Count)
                {
                    newPosition = 4;
                }
            }

            if (oldPosition == newPosition)
            {
                // When the position is unchanged and the sync is untrusted, the current position
                // is reapplied so the instrument parameters are rewritten to match it.
                if (!trusted)
                {
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // When the position changed and the sync is trusted, only the stored position
                    // and performance string are updated, and the instrument parameters are left
                    // as read.
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    this.CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    this.SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Handles calculating and setting the position and other parameter setting based on the specified position.
        /// </summary>
        /// <param name="e"></param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e) {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            MemoryTypeID selectedMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            // A disabled taper position falls back to the old one, and the old position's values
            // are then written again.
            if (!this.Taper.EnabledStates[e.NewPosition]) {
                e.NewPosition = e.OldPosition;
            }

            double paramValue = this.Taper[e.NewPosition];
            double useOtherSpeechGR = e.NewPosition == 0 ? 0 : 1; //false is at Taper position 0, true is at other Taper positions

            // The flag is written before the release times. Position 0 still writes Taper[0] as
            // the release time of every channel.
            hiaInstrument.SetParamValue(selectedMemory, ParamIdentifier.Tatra_Noise_DSP_UseOptionalAdjustments, useOtherSpeechGR);

            foreach (HIAChannel hiaChannel in this.ParentMemory.Channels)
            {
                int numDspChannel = hiaChannel.DSPChannels.Length;
                for (int i = 0; i < numDspChannel; i++)
                {
                    // The same value goes to every DSP channel of every channel, so the next sync
                    // finds all channels in agreement. Writing position 2 stores Taper[2]
                    // everywhere, which syncs back to position 2 when the taper values are
                    // distinct.
                    hiaInstrument.SetParamValue(selectedMemory, ParamIdentifier.Tatra_Noise_DSP_OPTIONALAdj_ReleaseTime, hiaChannel.DSPChannels[i].ChannelIndex, paramValue, false);
                }
            }

            CalculateAndSetPerformanceString(e.NewPosition);
            // Environment flags are refreshed only after every parameter for this memory has been
            // written.
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(hiaInstrument, this.ParentMemory.MemoryIndex);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e) {
        }
    }
}
