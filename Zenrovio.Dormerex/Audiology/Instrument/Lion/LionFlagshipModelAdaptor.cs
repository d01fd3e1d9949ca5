using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument.Lion
{
    /// <summary>
    /// The Lion flagship's model: the Tatra model, with the maximum stable gain taken at the
    /// centres of the 24 Tesla channels (the Tatra model takes it at sixteen points, which leave
    /// some Lion bands without one), and the gain of a memory's signal path that the engineering
    /// model's Ear calculation adds to its input.
    /// </summary>
    public class LionFlagshipModelAdaptor : TatraModelAdaptor
    {
        private static readonly int[] CenterFrequencies = new TenkHzBandwidthFrequencySetProvider().FirmwareChannelCenterFrequencies;

        public LionFlagshipModelAdaptor(HIAInstrument ai)
            : base(ai)
        {
        }

        public override int[] MSGFrequencies
        {
            get { return CenterFrequencies; }
        }

        /// <summary>
        /// The gain of a memory's signal path at each band of an input spectrum (dB SPL): a band
        /// takes the gain of the DSP channel it lies in (the nearest one outside them all), set by
        /// that channel's parameters in the memory: up to the compression threshold the gain at the
        /// kneepoint plus the band gain; above it, the gain changes by 1 / ratio - 1 dB a dB of the
        /// channel's input level (the power sum of its bands). A parameter the memory lacks counts 0
        /// (a ratio of 0 as 1: linear). The instrument's reserve gain, the gain its volume controls
        /// hold back from full on, comes off every band.
        /// </summary>
        public SortedList<int, double> PathGain(int memoryIndex, SortedList<int, double> input)
        {
            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            HIAChannelFrequency[] dspChannels = m_hiaInstrument.GetMemory(memoryIndex).Channels.Cast<HIAChannel>().SelectMany(c => c.DSPChannels).ToArray();
            Func<int, HIAChannelFrequency> channelOf = frequency => dspChannels.OrderBy(d =>
                frequency < d.LowFrequency ? d.LowFrequency - frequency : frequency > d.HighFrequency ? frequency - d.HighFrequency : 0).First();

            var channelGains = new Dictionary<int, double>();
            foreach (HIAChannelFrequency channel in dspChannels)
            {
                double power = input.Where(band => channelOf(band.Key).ChannelIndex == channel.ChannelIndex).Sum(band => Math.Pow(10, band.Value / 10));
                double level = power > 0 ? 10 * Math.Log10(power) : double.NegativeInfinity;
                double gain = Parameter(memory, ParamIdentifier.HardwareGainAtKneepoint, channel.ChannelIndex)
                    + Parameter(memory, ParamIdentifier.DSP_BANDGAIN, channel.ChannelIndex) - m_hiaInstrument.InstrumentReserveGain;
                double threshold = Parameter(memory, (ParamIdentifier)ParamIdentifierAcoustic.CompressionThreshold60, channel.ChannelIndex);
                double ratio = Parameter(memory, ParamIdentifier.HardwareGainCompressionRatio, channel.ChannelIndex);
                if (level > threshold && ratio > 0)
                {
                    gain += (level - threshold) * (1 / ratio - 1);
                }
                channelGains[channel.ChannelIndex] = gain;
            }

            var result = new SortedList<int, double>(input.Count);
            foreach (int frequency in input.Keys)
            {
                result.Add(frequency, channelGains[channelOf(frequency).ChannelIndex]);
            }
            return result;
        }

        private double Parameter(MemoryTypeID memory, ParamIdentifier parameter, int channel)
        {
            return m_hiaInstrument.GetParamDefinition(memory, parameter, channel) == null ? 0 : m_hiaInstrument.GetParamValue(memory, parameter, channel);
        }
    }
}
