/*
 * Maps a band's low compression threshold onto seven positions spaced 4 dB apart. Position 6 is
 * the product-catalog default, and each step down raises the threshold by 4 dB.
 * SetCompressionThresholdValuesPerChannel must be called first, because the taper and every
 * parameter read or write use the stored catalog thresholds. A sync derives the position back from
 * each DSP channel's COMP_ZONE_START. An external move writes that parameter, updates the gain
 * adjustments, and updates the memory's low-threshold preset adjustments.
 */
using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using MemoryTypeID = Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID;
using ParamIdentifierAcoustic = Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic;
using HIAInstrument = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraLowThresholdAdjustment : HIALowThresholdAdjustment
    {
        #region Parameter Write Canons

        /// <summary>
        /// Works out the position from the firmware parameters and then stores it, writing
        /// parameters back only for untrusted data.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var hiaInstrument = (HIAInstrument) ParentChannel.ParentMemory.ParentInstrument;
            var hiaChannel = ParentChannel as InstrumentBase.Hia.HIAChannel;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
            double oldAdjustementValue = Value;
            int oldPosition = m_position;
            int newPosition = -1;
            int[] thresholdDistributions = new int[Taper.Count];

            if (trusted)
            {
                // Trusted data reads only the first DSP channel. Its offset from the catalog
                // value, in 4 dB steps rounded away from zero, is subtracted from 6 and checked by
                // EnsureValidNewPosition.
                double ltStart = hiaInstrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.COMP_ZONE_START, hiaChannel.DSPChannels[0].ChannelIndex) - DefaultCompressionThresholdsValuesFromProductCatalog[hiaChannel.DSPChannels[0].ChannelIndex];
                newPosition = EnsureValidNewPosition(6 - Convert.ToInt32(Math.Round((ltStart / 4.0D), MidpointRounding.AwayFromZero), CultureInfo.InvariantCulture));
            }
            else
            {
                int dspChannelsCount = hiaChannel.DSPChannels.Length;
                for (int i = 0; i < dspChannelsCount; ++i)
                {
                    // For example, a zone start of 58 against a catalog value of 48 gives 10 / 4 =
                    // 2.5. That rounds to 3, so this DSP channel votes for position 6 − 3 = 3.
                    double lt = Math.Round((hiaInstrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.COMP_ZONE_START, hiaChannel.DSPChannels[i].ChannelIndex) - DefaultCompressionThresholdsValuesFromProductCatalog[hiaChannel.DSPChannels[i].ChannelIndex]) / 4.0D, MidpointRounding.AwayFromZero);
                    // Clamping to 0 through 6 keeps the vote index inside the seven-slot array.
                    if (lt < 0)
                    { lt = 0; }
                    if (lt > 6)
                    { lt = 6; }
                    int tempNewPosition = 6 - Convert.ToInt32(lt, CultureInfo.InvariantCulture);
                    thresholdDistributions[tempNewPosition]++;
                }
                newPosition = CommonAdjustmentFunctions.VoteOnPosition(thresholdDistributions);
            }


            //Position will be set to its old value so set the performance string and get out
            if (oldPosition == newPosition)
            {
                // With an unchanged position, untrusted data is rewritten only when the stored
                // Value differs from the taper value at that position.
                if (!trusted && (oldAdjustementValue != Taper[newPosition]))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
                return;
            }

            if (trusted)
            {
                // Trusted data updates only the position and performance string, with no parameter
                // writes.
                SetPositionInternallyWithoutParameterChanges(newPosition);
                CalculateAndSetPerformanceString(newPosition);
                return;
            }

            // Untrusted data with a new position goes through the normal internal set, which
            // rewrites COMP_ZONE_START.
            SetPositionInternally(newPosition);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var hiaChannel = this.ParentChannel as InstrumentBase.Hia.HIAChannel;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
            var hiaInstrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
            int dspChannelsCount = hiaChannel.DSPChannels.Length;

            double multiplier;
            double newLTValue;

            for (int i = 0; i < dspChannelsCount; ++i)
            {
                // Each DSP channel gets its own catalog threshold plus 4 dB per step below 6. For
                // example, a catalog value of 48 at position 4 gives 48 + 8 = 56.
                multiplier = (6 - e.NewPosition) * 4.0D;
                newLTValue = DefaultCompressionThresholdsValuesFromProductCatalog[hiaChannel.DSPChannels[i].ChannelIndex] + multiplier;
                hiaInstrument.SetParamValue(firmwareMemory, ParamIdentifierAcoustic.COMP_ZONE_START, hiaChannel.DSPChannels[i].ChannelIndex, newLTValue);
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Changes the things that affect other adjustments. 
        /// In this case, it will change the LTPreset adjustments.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectLowThresholdPresetAdjustments(
            AdjustmentPositionChangeAttemptedEventArgs e)
        {
            bool allChannelsHasSamePosition = true;
            bool allChannelsHasBeenPreset = true;
            // The loop stops as soon as a channel sits at an odd position, or an even position
            // other than e.NewPosition. With no channels, the presets are deactivated.
            foreach (IChannel channel in ParentChannel.ParentMemory.Channels)
            {
                if (channel.Adjustments["LowThreshold"].Position == 0 || 
                    channel.Adjustments["LowThreshold"].Position == 2 || 
                    channel.Adjustments["LowThreshold"].Position == 4 ||
                    channel.Adjustments["LowThreshold"].Position == 6)
                {
                    allChannelsHasBeenPreset = false;
                }
                else
                {
                    allChannelsHasBeenPreset = true;
                    break;
                }
                if (channel.Adjustments["LowThreshold"].Position != e.NewPosition)
                {
                    allChannelsHasSamePosition = false;
                    break;
                }
            }

            // Any odd position or any mismatch sets LowThresholdPresetsActive to 0 and leaves
            // LowThresholdPresets unchanged.
            if (!allChannelsHasSamePosition || allChannelsHasBeenPreset)
            {
                ((HIAAdjustmentBase)ParentChannel.ParentMemory.Adjustments["LowThresholdPresetsActive"])
                    .SetPositionInternally(0);
                return;
            }

            int index = 0;
            // Maps the shared even position to a preset index in reverse: 0 gives 3, 2 gives 2, 4
            // gives 1, and 6 gives 0.
            switch (e.NewPosition)
            {
                case 0:
                    {
                        index = 3;
                        break;
                    }
                case 2:
                    {
                        index = 2;
                        break;
                    }
                case 4:
                    {
                        index = 1;
                        break;
                    }
                case 6:
                    {
                        index = 0;
                        break;
                    }

            }

            ((HIAAdjustmentBase)ParentChannel.ParentMemory.Adjustments["LowThresholdPresets"]).SetPositionInternally(index);
            ((HIAAdjustmentBase)ParentChannel.ParentMemory.Adjustments["LowThresholdPresetsActive"]).SetPositionInternally(1);
        }

        #endregion

        #region Position Changes

        /// <summary>
        /// Internal sets write only this band's parameters, so syncs leave gains and presets alone.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Order is self, then gain adjustments, then presets. The preset check reads every
        /// channel's LowThreshold position, including this one.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
			ChangeThingsThatAffectGainAdjustments(e);

            ChangeThingsThatAffectLowThresholdPresetAdjustments(e);
        }     
        #endregion
        #region Implementation of BaseChannelAdjustment
        /// <summary>
        /// The catalog array must be stored before the taper lookup, which reads it. The default is
        /// the last position, 6, which is the catalog average.
        /// </summary>
        public override void SetCompressionThresholdValuesPerChannel(double[] defaultCompressionThresholdsValuesFromProductCatalog)
        {
            DefaultCompressionThresholdsValuesFromProductCatalog = defaultCompressionThresholdsValuesFromProductCatalog;
            var taperValues = LookUpTaperForChannel(ParentChannel.ChannelIndex);
            m_taper = new Taper(taperValues);
            m_DefaultValueForThisChannel = m_taper.Count - 1;
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// The taper is built around the average catalog threshold of the channel's DSP channels,
        /// from +24 dB at position 0 down to the average at position 6. For example, an average of
        /// 50 gives 74, 70, 66, 62, 58, 54, 50.
        /// </summary>
        protected override double[] LookUpTaperForChannel(int channelIndex)
        {
            double averageDefaultClockedLT = 0;
            foreach (HIAChannelFrequency dspChannel in ((HIAChannel)ParentChannel).DSPChannels)
            {
                averageDefaultClockedLT += (DefaultCompressionThresholdsValuesFromProductCatalog[dspChannel.ChannelIndex]);
            }
            double dotAverageDefaultClockedLT = averageDefaultClockedLT / ((HIAChannel)ParentChannel).DSPChannels.Length;
            var currentTaper = new double[7];
            var step = 4;

            for (var i = 0; i <= 6; i++)
            {
                currentTaper[6 - i] = dotAverageDefaultClockedLT + (i * step);
            }
            return currentTaper;
        }

        protected override double LookUpDefaultTaperValueForChannel(int channelIndex)
        {
            // Returns the catalog threshold for the given index itself, not the averaged taper
            // value.
            return DefaultCompressionThresholdsValuesFromProductCatalog[channelIndex];
        }
        #endregion

        #region Implementation of HIAChannelAdjustment
        protected override void OnParentSet()
        {
            // The tooltip shows a 1-based channel number between two translated fragments.
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ChannelNoLTAdjustmentToolTipBase1).Trim() + " " + (ParentChannel.ChannelIndex + 1).ToString(CultureInfo.CurrentCulture)
                + " " + AudiologyTranslator.GetString(AudiologyStringKeys.ChannelNoLTAdjustmentToolTipBase2).Trim();
        }
        #endregion

        /// <summary>
        /// The low threshold in dB at the current position, the value the performance string shows.
        /// </summary>
        protected override double GetPerformanceValue()
        {
            return Taper[m_position];
        }

        public override int GetDefaultLTASSPosition()
        {
            // Position 6 is where the threshold equals the catalog default.
            return 6;
        }
    }
}
