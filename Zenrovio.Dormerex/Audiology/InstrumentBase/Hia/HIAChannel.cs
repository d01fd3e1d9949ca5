#region

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The HIAChannel abstract class is used for determining the correct channel for a band to reside on
    /// </summary>
    public abstract class HIAChannel : ChannelBase
    {
        protected double m_maxFrequency;
        protected double m_minFrequency;
        protected HIAChannelFrequency[] m_validCrossoverFrequencies;

        // Cached channel gains
        protected double m_maxChannelGain = double.NaN;
        protected double m_maxDigitalGain = double.NaN;
        private HIAChannelFrequency[] m_dspChannels;
        private const int CENTER_FREQUENCY_SPACING = 50;
        private const int DSP_BAND_SIZE = 500;
        private const int FREQUENCY_SPACING = 100;

        /// <summary>
        ///     The max channel gain is the maximum gain allowed to a channel.
        /// </summary>
        /// <value>max channel gain</value>
        public abstract double MaxChannelGain { get; }

        /// <summary>
        /// Gets or sets the max digital gain.
        /// </summary>
        /// <value>The max digital gain.</value>
        public abstract double MaxDigitalGain { get; set; }

        /// <summary>
        ///     Gets the expansion ratio.
        /// </summary>
        /// <value>the current expansion ratio for the channel</value>
        public override double ExpansionRatio
        {
            get
            {
                // Grab the Vexp parameter from the hardware param group
                var memoryTypeID = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
                // The cast throws if the parent instrument is not an HIAInstrument.
                var instrument = (HIAInstrument)ParentMemory.ParentInstrument;
                return instrument.GetParamValue(memoryTypeID, FirmwareParameters.Vexp, ChannelIndex);
            }
        }

        /// <summary>
        ///     Syncs the gain positions with parameters.
        /// </summary>
        /// <param name="trusted">if set to <c>true</c>  indicates that the position should change; otherwise it is a no-op with a warning.</param>
        public void SyncGainPositionsWithParameters(bool trusted)
        {
            // Nothing is synced when the memory has no GLoud adjustment of the HIA type.
            var knee = Adjustments["GLoud"] as HIAGLoudAdjustment;
            if (knee != null)
            {
                knee.OnSyncPositionWithParametersForBothGSoftAndGLoud(trusted);
            }
        }

        /// <summary>
        /// Calculates the frequencies to be used for Augmented firmware
        /// </summary>
        internal void CalculateAugmentedFrequencies()
        {
            // Determine the new low frequency
            if (ChannelIndex == 0)
            {
                // First channel only gets the normal low frequency value
                m_augmentedLowFrequency = m_lowFrequency;
            }
            else
            {
                // Lower Augmented frequency is the normal low frequency + 50 Hz bumped down a whole DSP band size (500 Hz)
                m_augmentedLowFrequency = (m_lowFrequency + CENTER_FREQUENCY_SPACING) - DSP_BAND_SIZE;
            }

            // Determine the new high frequency
            if (ChannelIndex == (ParentMemory.Channels.Count - 1))
            {
                // Last channel only gets the normal high frequency value
                m_augmentedHighFrequency = m_highFrequency;
            }
            else
            {
                // Upper Augmented frequency is the normal high frequency - 50 Hz bumped up a whole DSP band size (500 Hz)
                m_augmentedHighFrequency = (m_highFrequency - CENTER_FREQUENCY_SPACING) + DSP_BAND_SIZE;
            }
        }

        /// <summary>
        /// Updates the frequency values with the current crossover frequencies.
        /// </summary>
        internal void UpdateFrequencies()
        {
            var instrument = (HIAInstrument)ParentMemory.ParentInstrument;

            // The first channel starts at the minimum frequency; every other channel starts at the
            // crossover below it, so channel N reads CrossoverFrequencyN-1 as its low edge.
            var lowCandidate = ChannelIndex == 0
                ? m_minFrequency
                : ParentMemory.Adjustments["CrossoverFrequency" + (ChannelIndex - 1).ToString(CultureInfo.InvariantCulture)].Value;

            // The last channel ends at the maximum frequency; every other channel ends at its own
            // crossover, CrossoverFrequencyN, which is also the next channel's low edge.
            var highCandidate = ChannelIndex == (ParentMemory.Channels.Count - 1)
                ? m_maxFrequency
                : ParentMemory.Adjustments["CrossoverFrequency" + ChannelIndex.ToString(CultureInfo.InvariantCulture)].Value;

            // Convert.ToInt16 rounds to the nearest whole hertz and throws OverflowException above
            // 32767 Hz.
            m_lowFrequency = Convert.ToInt16(lowCandidate);
            m_highFrequency = Convert.ToInt16(highCandidate);
            // Augmented bounds derive from the new low and high values, so they must be
            // recalculated after both are set.
            CalculateAugmentedFrequencies();
        }

        /// <summary>
        /// Resets cached channel gains to getters from parameters.
        /// </summary>
        public void ClearChannelGainCache()
        {
            // NaN marks the cache as empty, so the next read repopulates it from parameters.
            m_maxChannelGain = Double.NaN;
            m_maxDigitalGain = Double.NaN;
        }

        /// <summary>
        /// Gets the possible channel frequency pairs that a channel can be created for
        /// </summary>
        public HIAChannelFrequency[] ChannelFrequencies
        {
            get
            {
                return m_validCrossoverFrequencies;
            }
            set
            {
                m_validCrossoverFrequencies = value;
            }
        }

        /// <summary>
        /// Gets or sets the DSP channels that this channel maps onto
        /// </summary>
        public HIAChannelFrequency[] DSPChannels
        {
            get
            {
                return m_dspChannels;
            }
            set
            {
                m_dspChannels = value;
            }
        }

        /// <summary>
        /// Sets the Memory that contains this channel
        /// </summary>
        /// <param name="parentMemory">the memory instance</param>
        public void SetParentMemory(IMemory parentMemory)
        {
            m_parentMemory = parentMemory;
        }

        /// <summary>
        /// Set the Frequency Bounds for the channel
        /// </summary>
        /// <param name="low">the low frequency</param>
        /// <param name="high">the high frequency</param>
        public void SetFrequencies(int low, int high)
        {
            m_highFrequency = high;
            m_lowFrequency = low;
            // Both bounds must be assigned before this call, since the augmented values are
            // computed from them.
            CalculateAugmentedFrequencies();
        }

        /// <summary>
        /// Refreshes the dSP channels.
        /// </summary>
        public void RefreshDSPChannels()
        {
            int indx = 0, indx2 = 0;
            bool found = false;
            // Collects every valid crossover pair lying wholly inside this channel's bounds; indx
            // marks the first match and indx2 ends up one past the last match.
            for (int c = 0; c < m_validCrossoverFrequencies.Length; c++)
            {
                if (m_lowFrequency <= m_validCrossoverFrequencies[c].LowFrequency &&
                    m_highFrequency >= m_validCrossoverFrequencies[c].HighFrequency)
                {
                    if (!found)
                    {
                        indx = c;
                        found = true;
                    }
                    else
                    {
                        indx2 = c + 1;
                    }
                }
            }
            int sz = 0;
            // indx2 stays 0 when at most one pair matched, so the single-entry branch below is
            // used.
            if (indx2 > 0)
            {
                // Example: matches at positions 2, 3 and 4 give indx 2 and indx2 5, so three DSP
                // channels are copied.
                DSPChannels = new HIAChannelFrequency[Math.Abs(indx - indx2)];
                for (int c = indx; c < indx2; c++)
                {
                    DSPChannels[sz] = m_validCrossoverFrequencies[c];
                    sz++;
                }
            }
            else
            {
                // If nothing matched, indx is still 0 and the first valid pair is used regardless
                // of the bounds. A null m_validCrossoverFrequencies throws before this point.
                DSPChannels = new HIAChannelFrequency[1];
                DSPChannels[0] = m_validCrossoverFrequencies[indx];
            }
        }

        /// <summary>
        /// Sets the index of the channel in the parent memory items list.
        /// </summary>
        /// <param name="channelIndex">Index of the channel.</param>
        public void SetChannelIndex(int channelIndex)
        {
            m_channelIndex = channelIndex;
        }

        /// <summary>
        /// Gets all the band adjustments that contribute gain to this channel
        /// </summary>
        /// <returns>the band array</returns>
        public HIABandAdjustment[] GetContainedBands()
        {
            var bands = new List<HIABandAdjustment>();
            var bandsFound = false;
            foreach (var adjustment in ParentMemory.Adjustments.Values)
            {
                if (adjustment is HIABandAdjustment)
                {
                    var band = adjustment as HIABandAdjustment;
                    // Both bounds are inclusive, so a band sitting exactly on a crossover
                    // frequency is returned by both neighbouring channels.
                    if (m_lowFrequency <= band.Frequency && m_highFrequency >= band.Frequency)
                    {
                        bands.Add(band);
                        bandsFound = true;
                    }
                }
            }

            // An empty result is never returned; a channel with no bands inside its range throws
            // instead.
            if (bandsFound)
            {
                return bands.ToArray();
            }

            throw new AudiologyException("There were no recognized band adjustments");
        }
    }
}
