/*
 * Derives one noise gain-reduction position from a memory's per-DSP-channel speech gain-reduction
 * parameters, and writes those parameters back from a chosen position. Syncing reads the on flag
 * and each DSP channel's gain, maps every gain onto a taper position and keeps the position that
 * the most channels hold. Setting a position, whether internally or externally, writes the on
 * flag, the speech adjuster enable, and a gain and threshold for each DSP channel. It then
 * refreshes the performance string and the common environment flags. External sets also call a
 * hook for paired adjustments, which is empty.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Engineering.FirmwareEnums;


namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    public class Topaz4NoiseGainReductionAdjustment : TatraNoiseGainReductionAdjustment
    {
        /// <summary>
        /// When trusted, the instrument's parameters are taken as they are and a changed position
        /// is stored without writing them back. When not trusted, a changed position goes through
        /// SetPositionInternally. An unchanged position still calls OnSetPositionInternally, so the
        /// parameters are rewritten from that position.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            int oldPosition = m_position;

            int offPositions     = 0;
            int smallPositions   = 0;
            int mediumPositions  = 0;
            int largePositions   = 0;
            int xLargePositions  = 0;
            int newPosition      = 0;

            // With the on flag cleared, the per-channel gains are never read and the position is
            // 0, whatever gains are stored.
            if (instrument.GetParamValue(memoryType, ParamIdentifier.OtherSpeechGainReductionOn) == 0)
            {
                newPosition = 0;
            }
            else
            {
                //create a custom taper because OtherSpeechGainReductionAdjustment has an extra position
                //which we don't want to consider here
                double[] gains = new double[this.Taper.Count - 1];
                // Copies taper entries 1 to Count-1 down by one slot, so the off value at entry 0
                // can never be the nearest match. For a five-entry taper, gains holds entries 1
                // through 4. The fill order has no effect.
                for (int i = gains.Length - 1; i >= 0; i--)
                {
                    gains[i] = Taper[i + 1];
                }
                Taper NONSTaper = new Taper(gains);


                foreach (IChannel channel in ParentMemory.Channels)
                {
                    HIAChannel myChannel = (HIAChannel)channel;

                    for (int dspChannel = 0, maxDSPChannels = myChannel.DSPChannels.Length;
                                dspChannel < maxDSPChannels; ++dspChannel)
                    {
                        double gain = instrument.GetParamValue(memoryType,
                                                               ParamIdentifier.OtherSpeechGainReduction,
                                                               myChannel.DSPChannels[dspChannel].ChannelIndex);

                        // Adding 1 maps an index in the reduced taper back to the full taper. For
                        // example, a gain nearest Taper[3] is index 2 in NONSTaper, which gives 3
                        // and counts as large.
                        int index = NONSTaper.FindNearestPositionForValue(gain) + 1;
                        switch (index)
                        {
                            case 0:
                                offPositions++;
                                break;

                            case 1:
                                smallPositions++;
                                break;

                            case 2:
                                mediumPositions++;
                                break;

                            case 3:
                                largePositions++;
                                break;

                            case 4:
                                xLargePositions++;
                                break;

                            // An index above 4 stops the whole sync with an exception. A taper
                            // longer than five entries could produce such an index.
                            default:
                                throw new AudiologyException(
                                    "Invalid position " + index + " for OtherSpeechGainReduction adjustment.");
                        }
                    }
                }

                //figure out overall position to use for NoiseGainReduction - effectively take the
                //amount of gain reduction we have in the most number of channels
                if (offPositions >= smallPositions && offPositions >= mediumPositions &&
                    offPositions >= largePositions && offPositions >= xLargePositions)
                {
                    // Off wins when its count ties or beats every other count. Each later branch
                    // needs a strictly higher count than every lower position and at least the
                    // count of every higher one. So the most common position wins, and ties go to
                    // the lowest: counts 0, 2, 2, 1, 0 give 1. With no DSP channels every count is
                    // 0 and the result is 0.
                    newPosition = 0;
                }
                else if (smallPositions > offPositions && smallPositions >= mediumPositions &&
                    smallPositions >= largePositions && smallPositions >= xLargePositions)
                {
                    newPosition = 1;
                }
                else if (mediumPositions > offPositions && mediumPositions > smallPositions &&
                    mediumPositions >= largePositions && mediumPositions >= xLargePositions)
                {
                    newPosition = 2;
                }
                else if (largePositions > offPositions && largePositions > smallPositions &&
                    largePositions > mediumPositions && largePositions >= xLargePositions)
                {
                    newPosition = 3;
                }
                else if (xLargePositions > offPositions && xLargePositions > smallPositions &&
                    xLargePositions > mediumPositions && xLargePositions > largePositions)
                {
                    newPosition = 4;
                }
            }

            if (oldPosition == newPosition)
            {
                //no change, just raise the event
                if (!trusted)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if(trusted)
                {
                    // Stores the position without writing parameters, so the values just read from
                    // the instrument stay untouched. The performance string is refreshed here by
                    // its own call.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Internal sets write only this adjustment's own parameters, so syncing never ripples into
        /// paired adjustments.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //when the adjustment is set internally
            //we should modify the parameter(s) based on the new position
            //but don't affect other "paired adjustment"
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //when the adjustment is being set "externally" (i.e. on Matrix)
            //modify the parameter(s) based on the new position
            //and modify "paired adjustment" as needed
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);

        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            // The gain comes from the full taper, including entry 0. Position 0 therefore writes
            // Taper[0] as the gain and clears both enable flags, and any other position sets both
            // flags to 1.
            double gain = Taper[e.NewPosition];
            double automaticGainReductionEnabled = e.NewPosition == 0 ? 0 : 1; 

            instrument.SetParamValue(memoryType, ParamIdentifier.OtherSpeechGainReductionOn, automaticGainReductionEnabled);
            instrument.SetParamValue(memoryType, ParamIdentifier.EnableSpeechAdjuster, automaticGainReductionEnabled);

            //Loop through channels and DSPchannels
            foreach (IChannel channel in ParentMemory.Channels)
            {
                HIAChannel myChannel = (HIAChannel)channel;

                for (int dspChannel = 0, maxDSPChannels = myChannel.DSPChannels.Length;
                            dspChannel < maxDSPChannels; ++dspChannel)
                {
                    // The same gain value is written as both the reduction and its threshold, once
                    // for each DSP channel index of every channel in the memory.
                    instrument.SetParamValue(memoryType,
                                             ParamIdentifier.OtherSpeechGainReduction,
                                             myChannel.DSPChannels[dspChannel].ChannelIndex,
                                             gain, 
                                             false);

                    instrument.SetParamValue(memoryType,
                                             ParamIdentifier.OtherSpeechGainReductionThreshold,
                                             myChannel.DSPChannels[dspChannel].ChannelIndex,
                                             gain, 
                                             false);
                }
            }
            CalculateAndSetPerformanceString(e.NewPosition);
            // Runs after all parameters are written, so the environment flags reflect the new
            // position.
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(instrument, ParentMemory.MemoryIndex);
        }

        /// <summary>
        /// Position changes here cause no writes to any other adjustment.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //none at this time
        }
    }
}
