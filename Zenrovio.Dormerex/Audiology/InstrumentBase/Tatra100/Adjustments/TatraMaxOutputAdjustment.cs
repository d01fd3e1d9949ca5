using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.Diagnostics;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Manages Maximum Power Output (MPO) for Tatra.
    /// </summary>
    public class TatraMaxOutputAdjustment : HIAMaxOutputAdjustment
    {
        /// <summary>
        /// Adds nothing of its own; the base class does all the work of updating adjustments that
        /// depend on this one.
        /// </summary>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Handles calculating and setting the position and other parameter setting based on the specified position.
        /// </summary>
        /// <param name="e"></param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Without catalog default values no parameters are written, but the performance string
            // below is still refreshed.
            if (m_defaultOCLValuesFromProductCatalog != null)
            {
                HIAInstrument hiaInstrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
                MemoryTypeID selectedMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);

                HIAChannel hiaChannel = ParentChannel as HIAChannel;
                if (hiaChannel != null)
                {
                    foreach (HIAChannelFrequency hiaChannelFrequency in hiaChannel.DSPChannels)
                    {
                        // Each DSP channel gets its own baseline plus the taper offset for the new
                        // position, clamped to the parameter range. Example: baseline 110 with
                        // taper -6 gives 104.
                        double setValue = GetBaselineValue(hiaChannelFrequency.ChannelIndex) + Taper[e.NewPosition];

                        if (setValue < m_minParamValue)
                        {
                            setValue = m_minParamValue;
                        }
                        if (setValue > m_maxParamValue)
                        {
                            setValue = m_maxParamValue;
                        }

                        hiaInstrument.SetParamValue(selectedMemory, ParamIdentifier.MaxPowerOutput, hiaChannelFrequency.ChannelIndex, setValue, false);
                    }
                }
            }
            CalculateAndSetPerformanceString();
        }

        public void SetToValueDirectly(double newValue, int channelIndex)
        {
            SetToValue(channelIndex, newValue);
        }

        /// <summary>
        /// Determines the new position based on the specified maximum difference
        /// </summary>
        /// <param name="maxDifference"></param>
        /// <returns></returns>
        protected override int DetermineNewPositionFromDifferenceOffset(double maxDifference)
        {
            // currently only taking the max of the OSPLs for the difference
            //The following calculation simulates the equation used in the apps filter (the rising linear filter)
            maxDifference = maxDifference / 2;
            // Halving the difference and rounding away from zero turns a dB difference into a
            // taper step. Example: 5 becomes 2.5, which rounds to 3; 4 becomes 2.
            maxDifference = Math.Round(maxDifference, MidpointRounding.AwayFromZero);
            return Convert.ToInt32(maxDifference);
        }

        /// <summary>
        /// Synchronizes the Position of the Adjustment with what is set in the Instrument.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            MemoryTypeID selectedMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
            HIAInstrument hiaInstrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
            HIAChannel hiaChannel = ParentChannel as HIAChannel;

            ClearCachedPerformanceStringsForBothHighAndLowFreq();

            // Captured before the loop so that events fire only when the position derived from the
            // instrument actually differs.
            int oldPosition = m_position;

            //Initialize difference to really small amount (for y comparison later)
            double maxDifference = double.MinValue;
            int newPosition;

            if (hiaChannel != null)
            {
                //Find the max difference between the setting in the instrument and the nominal for OSPL90.
                foreach (HIAChannelFrequency hiaChannelFrequency in hiaChannel.DSPChannels)
                {
                    // Evaluate the parameter
                    double paramValue = hiaInstrument.GetParamValue(selectedMemory, ParamIdentifier.MaxPowerOutput, hiaChannelFrequency.ChannelIndex);

                    double difference = GetBaselineValue(hiaChannelFrequency.ChannelIndex) - paramValue;

                    // Negative differences (parameter above baseline) count as 0, so a fitted
                    // level above nominal maps to position 0.
                    difference = ClipDifference(difference);

                    // Caps the difference at the negated last taper entry, so it never exceeds the
                    // largest reduction the taper can express.
                    double maxNegativePos = -this.Taper[this.Taper.Count - 1];
                    if (difference > maxNegativePos)
                    {
                        difference = maxNegativePos;
                    }

                    if (difference > maxDifference)
                    {
                        maxDifference = difference;
                    }

                    // For untrusted data, each channel is rewritten to the value implied by the
                    // clipped difference. This brings out-of-range instrument values back into the
                    // taper's span.
                    if (trusted == false)
                    {
                        double setValue = GetBaselineValue(hiaChannelFrequency.ChannelIndex) - difference;

                        if (setValue < m_minParamValue)
                        {
                            setValue = m_minParamValue;
                        }
                        if (setValue > m_maxParamValue)
                        {
                            setValue = m_maxParamValue;
                        }

                        hiaInstrument.SetParamValue(selectedMemory, ParamIdentifier.MaxPowerOutput, hiaChannelFrequency.ChannelIndex, setValue, false);
                    }
                }
            }

            // Use max difference to determine what position in the taper I should be on
            newPosition = DetermineNewPositionFromDifferenceOffset(maxDifference);

            // If position had changed, then fire events
            if (oldPosition != newPosition)
            {
                // Fire events
                SetPositionInternallyWithoutParameterChanges(newPosition);
            }
            CalculateAndSetPerformanceString();
        }

        /// <summary>
        /// Sets to value.
        /// </summary>
        /// <param name="paramValue">The param value.</param>
        private void SetToValue(int channelIndex, double paramValue)
        {
            // This is a hard cast, so a ParentChannel that is not an HIAChannel throws here.
            HIAChannel hiaChannel = (HIAChannel)ParentChannel;

            double maxDifference = double.MinValue;
            foreach (HIAChannelFrequency hiaChannelFrequency in hiaChannel.DSPChannels)
            {
                // paramValue is the same for every channel, so only the baselines differ. The
                // largest baseline gives the largest difference.
                maxDifference = Math.Max(maxDifference, GetBaselineValue(hiaChannelFrequency.ChannelIndex) - paramValue);
            }

            maxDifference = ClipDifference(maxDifference);

            maxDifference = maxDifference / 2;
            // Rounds up, unlike the away-from-zero rounding used when syncing. Example: 2.2
            // becomes position 2 here, while sync would give 2. 2.6 gives 3 both ways.
            maxDifference = Math.Ceiling(maxDifference);
            int newPosition = Convert.ToInt32(maxDifference);
            this.SetPositionInternally(newPosition);
        }

        /// <summary>
        /// Clips negative difference from nominal to Zero.
        /// This means that positive nominal is allowed to be set to fitted level,
        /// because the delta is 0 which is within the taper.
        /// </summary>
        /// <param name="channelDifference"></param>
        /// <returns></returns>
        protected virtual double ClipDifference(double channelDifference)
        {
            // Example: -3 gives 0, and 4 stays 4.
            return (channelDifference < 0)? 0:channelDifference;
        }
    }
}
