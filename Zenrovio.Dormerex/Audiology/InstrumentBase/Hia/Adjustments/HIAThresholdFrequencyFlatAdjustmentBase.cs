using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Base for the low and high frequency flat threshold sliders. Each position offsets the
    /// prescribed compression threshold by the taper difference from the subclass's default
    /// position.
    /// </summary>
    public abstract class HIAThresholdFrequencyFlatAdjustmentBase : HIAThresholdFrequencyAdjustmentBase
    {
		public abstract double GetDefaultTaperValue();

		public abstract int GetDefaultPosition();

        /// <summary>
        /// Flat sliders may change only while the spectrum type sits at its Flat position. If the
        /// memory has no spectrum type adjustment, they are always allowed.
        /// </summary>
        protected override bool SpectrumTypeAllowsThisToBeChangedRightNow()
        {
            if (ParentMemory.Adjustments[CommonStrings.kWCTaThresholdSpectrumTypeAdjustmentName] != null)
            {
                return
                    ParentMemory.Adjustments[CommonStrings.kWCTaThresholdSpectrumTypeAdjustmentName].Position == (int)ThresholdSpectrumPosition.Flat;
            }
            return true;
        }

        protected override void CalculateAndSetPerformanceString(int position)
        {
            SetPerformanceString(Taper[position].ToString(CultureInfo.CurrentCulture));
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            var memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            //  Get the original position from the adjustment
            int position = Position;
            //  Get the current adjustment value
            double currentValue = Value;
            
            //  Get the taper and CTs for this position
            int numPositions = Taper.Count;

            // Builds the threshold each position would produce on the first channel of the range.
            // This lets the firmware value be mapped back to a slider position.
            var thresholds = new double[numPositions];
            for (int i = 0; i < numPositions; i++)
            {
                thresholds[i] = this.OnGetCompressionThreshold(this.ChannelRange[0], 0, i);
            }

            //  Get the compression threshold from the first channel that is supposed to be affected by this adjustment
            double firstThresholdForThisMemory =
                instrument.GetParamValue(memoryType, ParamIdentifierAcoustic.CompressionThreshold,
                    ChannelRange[0]);

            Taper taperOfThresh = new Taper(thresholds);
            // The position whose computed threshold is closest to the firmware threshold wins, so
            // firmware values between positions snap to one.
            int nearestPosition = taperOfThresh.FindNearestPositionForValue(firstThresholdForThisMemory);

            if (position == nearestPosition)
            {
                //  Nothing to do if things are already in sync
                //  The events get fired on the first sync from firmware, set with the default that was calculated from initiation, when there was no fitting indication.
                if (!trusted)
                {
                    // Even when the positions match, an untrusted sync rewrites firmware if the
                    // stored value drifted from the position's value.
                    if(currentValue != firstThresholdForThisMemory)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, nearestPosition, nearestPosition));
                    }
                }
            }
            else
            {
                // A trusted sync only moves the slider and its label and never writes parameters
                // back.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(nearestPosition);

                    CalculateAndSetPerformanceString(nearestPosition);

                    return;
                }

                SetPositionInternally(nearestPosition);

            }
            
        }

        protected override double OnGetCompressionThreshold(int channelIndex, int dspChannelIndexForThisHiaChannel, int position)
        {
            var hiaChannel = ParentMemory.Channels[channelIndex] as HIAChannel;
            // Example: with taper values 2 at the current position and 5 at the default, the
            // threshold is the looked-up one minus 3. At the default position the offset is always
            // zero.
            return CommonFunctions.LookupAugmentedCompressionThreshold(hiaChannel.DSPChannels[dspChannelIndexForThisHiaChannel].LowFrequency, hiaChannel.DSPChannels[dspChannelIndexForThisHiaChannel].HighFrequency, ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig) + (Taper[position] - GetDefaultTaperValue());

        }

    }
}
