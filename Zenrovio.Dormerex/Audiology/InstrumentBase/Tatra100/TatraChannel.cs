/*
 * Represents one channel of a Tatra instrument memory. It takes its fixed 100–8000 Hz band limits
 * and its centre-frequency table from the instrument definition's channel count. Compression ratio
 * and maximum channel gain are read from the parent instrument's parameters and taper data. The
 * frequency range group type is kept in a field that only SetFrequencyRangeGroupType changes.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    public class TatraChannel : HIAChannel
    {
        protected AudiologyInstrumentDefinition definition;
        private FrequencyRangeGroupType m_FrequencyRangeGroupType;

        protected internal TatraChannel(AudiologyInstrumentDefinition definition)
        {
            m_minFrequency = 100;
            m_maxFrequency = 8000;

            this.definition = definition;
        }

        public override int ModelCenterFrequency
        {
            get
            {
                // Each table is indexed by ChannelIndex, which must lie below the matching channel
                // count.
                switch (definition.ChannelCount)
                {
                    case 12:
                        return new int[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 6000 }[ChannelIndex];
                    case 8:
                        return new int[] { 200, 500, 1000, 1500, 2000, 3000, 4000, 6000 }[ChannelIndex];
                    case 6:
                        return new int[] { 200, 500, 1000, 2000, 3000, 4000 }[ChannelIndex];
                    case 4:
                        return new int[] { 500, 1000, 2000, 4000 }[ChannelIndex];
                    case 16:
                        return new int[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 }[ChannelIndex];
                    // For 5, 7 or any unlisted count the table holds only 200 Hz, so it serves
                    // only ChannelIndex 0.
                    case 5: // fall through
                    case 7: // fall through
                    default:
                        return new int[] { 200 }[ChannelIndex];
                }
            }
        }
        public override double CompressionRatio
        {
            get
            {
                var fm = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
                // Only the first DSP channel's CompRatio is read, even when the channel holds
                // several DSP channels.
                return ((HIAInstrument)ParentMemory.ParentInstrument).GetParamValue(fm, (ParamIdentifier)ParamIdentifierAcoustic.CompRatio, DSPChannels[0].ChannelIndex);
            }
        }
        public override double MaxDigitalGain
        {
            get { return m_maxDigitalGain; }
            set { m_maxDigitalGain = value; }
        }
        public override double MaxChannelGain
        {
            get
            {
                // NaN marks the value as not yet computed. After the first read it is cached, so
                // later changes to MaxDigitalGain do not change it.
                if (double.IsNaN(m_maxChannelGain))
                {
                    var curve = ((HIAInstrument)ParentMemory.ParentInstrument).TaperLookup.GetAdjustmentTaper(AdjustmentID.PhysicalVolumeControl.ToString());
                    // Example: MaxDigitalGain 40 and a first taper entry of 10 give a maximum
                    // channel gain of 30.
                    var piDelta = curve[0];

                    m_maxChannelGain = this.MaxDigitalGain - piDelta;
                }
                return m_maxChannelGain;
            }
        }
        public override double CompressionThresholdPerformanceNumber
        {
            get
            {
                var adjustment = Adjustments["LowThreshold"];

                if(adjustment != null)
                {
                    return adjustment.Value;
                }

                // A channel without a "LowThreshold" adjustment reports 0.
                return 0;
            }
        }

        public override FrequencyRangeGroupType FrequencyRangeGroupType
        {
            get { return m_FrequencyRangeGroupType; }
        }

        public void SetFrequencyRangeGroupType(FrequencyRangeGroupType frequencyRangeGroupType)
        {
            m_FrequencyRangeGroupType = frequencyRangeGroupType;
        }
    }
}
