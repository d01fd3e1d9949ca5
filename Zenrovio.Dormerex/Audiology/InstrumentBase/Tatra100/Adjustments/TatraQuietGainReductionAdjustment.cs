/*
 * Maps a quiet-gain-reduction taper position to per-channel expansion ratio and expansion
 * threshold parameters, and maps parameters read back from the instrument to the nearest position.
 * OnParentSet picks a taper by product type and a feature check, and the taper's count fixes both
 * the number of positions and the tooltip set. Thresholds are the catalog compression threshold of
 * each of 16 channels plus a per-position offset from the derived class, so
 * SetCompressionThresholdValuesPerChannel must run before any position is set or synced; ratios
 * come straight from the derived class. An external position change also asks the music adaptation
 * adjustment to refresh its expansion adaptation for every channel.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This adjustment has to sync with the adaptation adjustments to not be out of sync with the reference taper and the other adaptation adjustments that it affects.
    /// </summary>
    public abstract class TatraQuietGainReductionAdjustment : HIAQuietGainReductionAdjustment
    {
        /// <summary>
        /// Builds the taper key from the product type: a custom product gives
        /// "QuietGainReductionCUSTOM" and any other product type gives "QuietGainReductionRIC". The
        /// taper must be set before the tooltips load, because LoadQuietGainAdaptationToolTips
        /// sizes its list from m_taper.Count.
        /// </summary>
        protected override void OnParentSet()
        {
            m_name = "QuietGainReduction";
            string sku = m_name;
            sku += m_parentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Custom ? "CUSTOM" : "RIC";
            // Devices passing this check get a further suffix and so their own taper; the final
            // key is e.g. "QuietGainReductionRIC_ProAkustik".
            if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
            {
                sku += "_ProAkustik";
            }
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(sku);
            LoadQuietGainAdaptationToolTips();
        }



        /// <summary>The expansion ratio parameter.</summary>
        protected virtual ParamIdentifier ExpansionRatioParameter
        {
            // Virtual so a derived product can use another parameter id; both the position writes
            // in ChangeThingsThatAffectMyself and the read-back in OnSyncPositionWithParameters go
            // through this property, as they do for the threshold property below.
            get { return ParamIdentifier.ExpansionRatio; }
        }
        /// <summary>The expansion threshold parameter.</summary>
        protected virtual ParamIdentifierAcoustic ExpansionThresholdParameter
        {
            get { return ParamIdentifierAcoustic.HIAGain1; }
        }

        #region Tooltips

        /// <summary>
        /// Load the quiet gain reduction adaptation tooltips.
        /// </summary>
        protected void LoadQuietGainAdaptationToolTips()
        {
            var messages = new List<string>();

            // One tooltip per taper position, ordered from Off upward; e.g. a 3-position taper
            // gets Off, Mild and VeryStrong with no Moderate. A taper count outside 2 to 5 matches
            // no case and leaves the tooltip array empty.
            switch (m_taper.Count)
            {
                case 2:
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Off));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_On));
                    break;
                case 3:
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Off));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Mild));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_VeryStrong));
                    break;
                case 4:
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Off));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Mild));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Moderate));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_VeryStrong));
                    break;
                case 5:
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Off));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Mild));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Moderate));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_Strong));
                    messages.Add(AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_QuietGainReductionAdaptation_VeryStrong));
                    break;
            }

            m_ToolTipList = messages.ToArray();
        }

        #endregion

        #region Expansion Calculators
        /// <summary>
        /// Gets the LTASS offsets by position.
        /// </summary>
        /// <returns>position mapping LTASS offsets</returns>
        protected abstract double[] GetLTASSOffsetsByPosition();

        /// <summary>
        /// The taper count is the position count used everywhere here: threshold tables, ratio and
        /// threshold columns and SetToBestFitSetting all size themselves from it.
        /// </summary>
        protected int NumberOfPositionsForThisProduct()
        {
            return m_taper.Count;
        }
        /// <summary>
        /// Stores the default compression thresholds per channel from the product catalog.
        /// </summary>
        /// <param name="defaultCompressionThresholdsValuesFromProductCatalog">The default compression thresholds per channel.</param>
        public override void SetCompressionThresholdValuesPerChannel(double[] defaultCompressionThresholdsValuesFromProductCatalog)
        {
            // Stored as given; LookUpTaperValueForExpansionThresholdPerChannel indexes it by
            // channels 0 to 15, so it must hold at least 16 entries before any threshold is
            // computed.
            DefaultCompressionThresholdsValuesFromProductCatalog = defaultCompressionThresholdsValuesFromProductCatalog;
        }

        /// <summary>
        /// Rebuilds the whole position-by-channel threshold table on each call, so every read
        /// reflects the current catalog thresholds and offsets.
        /// </summary>
        private void SetExpansionThresholdsByPosition()
        {
            m_expansionThresholdByPosition = new double[NumberOfPositionsForThisProduct()][];
            for (int position = 0; position < NumberOfPositionsForThisProduct(); position++)
            {
                m_expansionThresholdByPosition[position] = GetExpansionThresholdForAllChannelsAtPosition(position);
            }
        }

        private double[] GetExpansionThresholdForAllChannelsAtPosition(int position)
        {
            // The row always spans 16 channels, independent of how many channels the parent memory
            // has.
            double[] expansionThresholdAtAllChannels = new double[16];
            for (int channelIndex = 0; channelIndex < 16; channelIndex++)
            {
                expansionThresholdAtAllChannels[channelIndex] = LookUpTaperValueForExpansionThresholdPerChannel(channelIndex, position);
            }
            return expansionThresholdAtAllChannels;
        }

        /// <summary>
        /// Adds the position's LTASS offset to the channel's catalog compression threshold; e.g. a
        /// catalog threshold of 50 with an offset of -10 at that position gives an expansion
        /// threshold of 40. The offsets array needs an entry for every taper position, and it is
        /// fetched again for every channel and position.
        /// </summary>
        private double LookUpTaperValueForExpansionThresholdPerChannel(int channelIndex, int newPosition)
        {
            double[] offsets = GetLTASSOffsetsByPosition();
            return DefaultCompressionThresholdsValuesFromProductCatalog[channelIndex] + offsets[newPosition];


        }
        #endregion
        #region Adjustment Position Overrides
        /// <summary>
        /// An internal change only rewrites this adjustment's own parameters and leaves the music
        /// adaptation adjustment untouched.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            
        }

        /// <summary>
        /// The own parameters are written first, so the music adaptation update that follows works
        /// from the new values.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Things that affect this adjustment are done here due to the polymorphic nature of OnSetPosition. 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Ratio and threshold rows for the new position are computed once, before the channel
            // loop.
            var parentInstrument = (HIAInstrument)m_parentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(m_parentMemory.MemoryIndex);
            double[] expansionRatiosAtAllChannels = GetParameterValuesForExpansionRatioForAllChannelsAtPosition(e.NewPosition);
            double[] expansionThresholdAtAllChannels = GetParameterValuesForExpansionThresholdForAllChannelsAtPosition(e.NewPosition);
            foreach (var hiaChannel in m_parentMemory.Channels.Cast<HIAChannel>())
            {
                int numberOfDSPChannelsInChannel = hiaChannel.DSPChannels.Length;
                for (int dspChannelIndex = 0; dspChannelIndex < numberOfDSPChannelsInChannel; dspChannelIndex++)
                {
                    // The ratio is looked up by the logical channel's index and written to each of
                    // its DSP channels, while the threshold below is looked up by each DSP
                    // channel's own index, so a channel grouping several DSP channels gets one
                    // shared ratio but possibly differing thresholds.
                    parentInstrument.SetParamValue(firmwareMemory, ExpansionRatioParameter, hiaChannel.DSPChannels[dspChannelIndex].ChannelIndex, expansionRatiosAtAllChannels[hiaChannel.ChannelIndex], false);
                    // On devices supporting the enhanced face-to-face noise reduction feature only
                    // the ratio changes here; the expansion threshold is not written.
                    if (!parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.EnhancedFaceToFaceNoiseReductionSetting))
                    parentInstrument.SetParamValue(firmwareMemory, ExpansionThresholdParameter, hiaChannel.DSPChannels[dspChannelIndex].ChannelIndex, expansionThresholdAtAllChannels[hiaChannel.DSPChannels[dspChannelIndex].ChannelIndex]);
                }
            }
            // Both run once, after every parameter write for the position.
            CalculateAndSetPerformanceString(e.NewPosition);
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(parentInstrument, m_parentMemory.MemoryIndex);
        }

        /// <summary>
        /// Things this adjustment affects in other adjustments are done here due to the polymorphic nature of OnSetPosition. 
        /// </summary>
        /// <param name="e"></param>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The music adaptation update happens only when the memory's entry under that name is
            // an HIAMusicAdaptationAdjustment.
            if (m_parentMemory.Adjustments[HIAAdjustmentNameStrings.MusicAdaptation] is HIAMusicAdaptationAdjustment musicAdaptation)
            {
                foreach (var channel in m_parentMemory.Channels)
                {
                    musicAdaptation.UpdateExpansionAdaptation(channel);
                }
            }
        }

        #endregion
     


       /// <summary>
       /// Returns the row for one position, one value for each of the 16 channels; the position
       /// must be below the taper count.
       /// </summary>
       protected double[] GetParameterValuesForExpansionThresholdForAllChannelsAtPosition(int position)
        {
            SetExpansionThresholdsByPosition();
            return m_expansionThresholdByPosition[position];
        }
        /// <summary>
        /// Recovers a position from the parameters currently in the instrument. With trusted set
        /// the read parameters are kept and only the position and performance string move;
        /// otherwise the matched position's parameters are written back.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var parentInstrument =(HIAInstrument) m_parentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(m_parentMemory.MemoryIndex);
            // The memory environment hook runs before any parameter is read, so a derived class
            // can act on it before matching.
            if (m_parentMemory.ParentInstrument.FittingMDA is IFittingMdaV1 mda)
            {
                MemoryEnvironment environmentIn = mda.GetMemoryEnvironment(m_parentMemory.MemoryIndex);
                ProcessNewParentMemoryEnvironment(environmentIn);
            }
            // Only two samples are compared: the ratio on channel 3 and the threshold on channel
            // 0; no other channel affects the match.
            var expansionRatioValue = parentInstrument.GetParamValue(firmwareMemory, ExpansionRatioParameter, channelIndex: 3);
            var expansionThresholdValue = parentInstrument.GetParamValue(firmwareMemory, ExpansionThresholdParameter, channelIndex: 0);
            double oldRatio = expansionRatioValue;
            int oldPosition = Position;
            var parameterValuesForExpansionRatioForAllPositionsAtAChannel = GetParameterValuesForExpansionRatioForAllPositionsAtAChannel(3);
            var parameterValuesForExpansionThresholdForAllPositionsAtAChannel = GetParameterValuesForExpansionThresholdForAllPositionsAtAChannel(0);
            // Each position gets its own key instance; since DictionaryKey does not override
            // Equals, two positions with equal ratio and threshold become separate entries rather
            // than a duplicate-key error.
            var dictionaryOfCandidateRatios = new NearestMatchDictionary();
            for (int positionWhenChannelLooksLike = 0; positionWhenChannelLooksLike < parameterValuesForExpansionRatioForAllPositionsAtAChannel.Count(); positionWhenChannelLooksLike++)
            {
                dictionaryOfCandidateRatios.Add(new DictionaryKey(parameterValuesForExpansionRatioForAllPositionsAtAChannel[positionWhenChannelLooksLike], parameterValuesForExpansionThresholdForAllPositionsAtAChannel[positionWhenChannelLooksLike]), positionWhenChannelLooksLike);
            }
            // Picks the position whose (ratio, threshold) pair lies nearest by Euclidean distance,
            // both differences weighted equally; e.g. a read pair (2.0, 50) against candidates
            // (1.0, 45) at about 5.10 and (2.0, 48) at 2 selects the second.
            var newPosition = dictionaryOfCandidateRatios.GetClosestValue(expansionRatioValue, expansionThresholdValue);
            var newRatio = parameterValuesForExpansionRatioForAllPositionsAtAChannel[newPosition];
            if (oldPosition == newPosition)
            {
                // The position stayed the same, even with different expansion ratio params
                // If it's an external sync, send an OnSetPositionInternally ratio change event
                if (!trusted && oldRatio != newRatio)
                {
                    // Reapplying the same position writes its taper values again, so the channels
                    // return to exactly that position's ratio and threshold.
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // This is a straightforward position change
                if (trusted)
                {
                    // Moving without parameter writes skips the performance string update, so it
                    // is recalculated explicitly here.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }
        protected virtual void ProcessNewParentMemoryEnvironment(MemoryEnvironment environment)
        {
            // Derived classes may override to do something when the FittingMdaV1 has new parent memory environment information
        }
        /// <summary>
        /// Builds one channel's column across positions: for each position the derived class's
        /// all-channel ratio array is requested and only the given channel's entry kept, so the
        /// derived method runs once per position.
        /// </summary>
        protected double[] GetParameterValuesForExpansionRatioForAllPositionsAtAChannel(int channelIndex)
        {
            var slopeValuesForChannelIndex = new double[NumberOfPositionsForThisProduct()];
            for (int position = 0; position < NumberOfPositionsForThisProduct(); position++)
            {
                slopeValuesForChannelIndex[position] = GetParameterValuesForExpansionRatioForAllChannelsAtPosition(position)[channelIndex];
            }
            return slopeValuesForChannelIndex;
        }

        /// <summary>
        /// Same column extraction as for ratios, taken from a freshly rebuilt threshold table;
        /// channelIndex must lie in 0 to 15.
        /// </summary>
        protected double[] GetParameterValuesForExpansionThresholdForAllPositionsAtAChannel(int channelIndex)
        {
            SetExpansionThresholdsByPosition();
            var thresholdValuesForChannelIndex = new double[NumberOfPositionsForThisProduct()];
            for (int position = 0; position < NumberOfPositionsForThisProduct(); position++)
            {
                thresholdValuesForChannelIndex[position] = m_expansionThresholdByPosition[position][channelIndex];
            }
            return thresholdValuesForChannelIndex;
        }

        public void SetToBestFitSetting()
        {
            // More than two positions gives position 2, otherwise 1; e.g. a 4-position taper (Off,
            // Mild, Moderate, VeryStrong tooltips) lands on Moderate, a 3-position taper on its
            // last position and a 2-position taper on On.
            int bestFit = NumberOfPositionsForThisProduct() > 2 ? 2 : 1;
            Position = bestFit;
        }

        protected abstract double[] GetParameterValuesForExpansionRatioForAllChannelsAtPosition(int position);
        /// <summary>
        /// Maps a (ratio, threshold) key to the taper position producing it and replaces exact key
        /// lookup with a nearest-match search.
        /// </summary>
        private class NearestMatchDictionary : Dictionary<DictionaryKey, int>
        {
            public NearestMatchDictionary()
            {
                // Empty base constructor.
            }

            public NearestMatchDictionary(IDictionary<DictionaryKey, int> dictionary)
                : base(dictionary)
            {
            }

            /// <summary>
            /// Linear scan over every key keeping the smallest distance; because of the strict
            /// comparison the key enumerated first keeps its position on a tie. An empty dictionary
            /// leaves the index at -1 and throws ArgumentException.
            /// </summary>
            public int GetClosestValue(DictionaryKey key)
            {
                var closestValue = Double.MaxValue;
                var closestIndex = -1;
                foreach (var dictionaryKey in Keys)
                {
                    var closeness = dictionaryKey.GetCloseness(key);
                    if (closeness < closestValue)
                    {
                        closestValue = closeness;
                        closestIndex = this[dictionaryKey];
                    }
                }
                if (closestIndex == -1)
                {
                    throw new ArgumentException("There are no values to match");
                }
                return closestIndex;
            }

            public int GetClosestValue(double expansionRatio, double expansionThreshold)
            {
                return GetClosestValue(new DictionaryKey(expansionRatio, expansionThreshold));
                
            }
        }

        /// <summary>
        /// A ratio and threshold pair treated as a point in two dimensions for nearest-position
        /// matching.
        /// </summary>
        private class DictionaryKey
        {
            public DictionaryKey(double expansionRatio, double expansionThreshold)
            {
                ExpansionRatio = expansionRatio;
                ExpansionThreshold = expansionThreshold;
            }

            public DictionaryKey()
            {
                ExpansionRatio = 0;
                ExpansionThreshold = 0;
            }

            public double ExpansionRatio { get; set; }
            public double ExpansionThreshold { get; set; }

            /// <summary>
            /// Euclidean distance between the two pairs; e.g. (1, 40) and (4, 44) are sqrt(9 + 16)
            /// = 5 apart.
            /// </summary>
            internal double GetCloseness(DictionaryKey key)
            {
                return Math.Sqrt(Math.Pow(key.ExpansionRatio - ExpansionRatio, 2) + Math.Pow(key.ExpansionThreshold - ExpansionThreshold, 2));
                    
            }
            internal double GetCloseness(double expansionRatio, double expansionThreshold)
            {
                return GetCloseness(new DictionaryKey(expansionRatio, expansionThreshold));
            }

            /// <summary>
            /// Rounds both values to five decimals and hashes their invariant-culture text run
            /// together; e.g. ratio 1.5 and threshold 40 hash the string "1.540".
            /// </summary>
            public override int GetHashCode()
            {
                var ratio = Math.Round(ExpansionRatio, 5, MidpointRounding.AwayFromZero);
                var thresh = Math.Round(ExpansionThreshold, 5, MidpointRounding.AwayFromZero);
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", ratio, thresh).GetHashCode();
            }
        }
      
        private const int EXPANSION_RATIO_CHANNEL_USED_FOR_POSITION_SYNCING = 3; // Determines which channel's expansion ratio is used to sync Quiet Gain reduction position when a new .aga file is loaded.


        /// <summary>
        /// Jagged table indexed [position][channel], rebuilt by SetExpansionThresholdsByPosition
        /// before every read.
        /// </summary>
        double[][] m_expansionThresholdByPosition;
    }
}
