using System;
using System.Globalization;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument.Lion
{
    /// <summary>
    /// Builder of the Lion flagship family (ProductFamily.LionFlagship), named for it in
    /// AudiologyInstrument.config. Lion runs the Tesla firmware on the Tatra instrument model: 10 kHz
    /// bandwidth and 24 DSP bands, one channel and one band on each. The band edges lie midway
    /// between the firmware's channel centre frequencies, and the outer edges as far out as the
    /// next centre in.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class LionFlagshipInstrumentBuilder : TatraInstrumentBuilder
    {
        private static readonly IFrequencySetProvider FrequencySet = new TenkHzBandwidthFrequencySetProvider();

        /// <summary>
        /// Lion runs the Tesla firmware, so its instrument is the Tesla one.
        /// </summary>
        protected override HIAInstrument CreateInstrumentObject(AudiologyInstrumentDefinition definition)
        {
            return new TeslaInstrument(definition);
        }

        protected override IFrequencySetProvider CreateFrequencySetProvider()
        {
            return new TenkHzBandwidthFrequencySetProvider();
        }

        protected override HIAChannelFrequency[] CrossoverFrequencies
        {
            get
            {
                int[] centres = FrequencySet.FirmwareChannelCenterFrequencies;
                var bands = new HIAChannelFrequency[centres.Length];
                for (int index = 0; index < centres.Length; index++)
                {
                    int low, high;
                    BandEdges(centres, index, out low, out high);
                    bands[index] = new HIAChannelFrequency(low, high, index);
                }
                return bands;
            }
        }

        protected override void GetChannelFrequencies(int channelIndex, out int lowFrequency, out int highFrequency)
        {
            int[] centres = FrequencySet.FirmwareChannelCenterFrequencies;
            if (channelIndex < 0 || channelIndex >= centres.Length)
            {
                throw new AudiologyException(String.Format(CultureInfo.CurrentCulture, @"ChannelIndex {0} is not supported for a Lion.", channelIndex));
            }
            BandEdges(centres, channelIndex, out lowFrequency, out highFrequency);
        }

        /// <summary>
        /// Band arguments come in the order high, low, centre, as in the other families' builders;
        /// the edges are those of the channel of the same index.
        /// </summary>
        protected override Band CreateBand(int index, HIABandAdjustment innerBandAdjustment, IMemory parentMemory)
        {
            int[] centres = FrequencySet.FirmwareChannelCenterFrequencies;
            if (index < 0 || index >= centres.Length)
            {
                throw new AudiologyException(String.Format(CultureInfo.CurrentCulture, @"BandIndex {0} is not supported for a Lion.", index));
            }
            int low, high;
            BandEdges(centres, index, out low, out high);
            return new Band(index, high, low, centres[index], innerBandAdjustment, parentMemory);
        }

        /// <summary>
        /// Lion has no dual-compression crossover, so each channel is a plain Tatra channel on its
        /// Tesla band.
        /// </summary>
        protected override HIAChannel CreateChannel(IAudiologyInstrument ai)
        {
            return new LionFlagshipChannel(ai.Definition);
        }

        /// <summary>
        /// Lion's memories work on the 24 Tesla channels.
        /// </summary>
        protected override HIAMemory CreateMemory(IAudiologyInstrument ai)
        {
            return new LionFlagshipMemory();
        }

        public override HIAModelAdapter GetModelAdaptor(HIAInstrument ai)
        {
            return new LionFlagshipModelAdaptor(ai);
        }

        /// <summary>
        /// The engineering model's Ear calculation takes the gain of a memory's signal path from
        /// the Lion's model.
        /// </summary>
        protected override IAudiologyInstrument CommonCreateInstrumentFillAndReflect(HIAInstrument hiaInstrument, AudiologyInstrumentConfig audiologyInstrumentConfig)
        {
            var model = hiaInstrument.EngineeringInstrument.Model as EngineeringModel;
            var adaptor = hiaInstrument.Model.ModelAdapter as LionFlagshipModelAdaptor;
            if (model != null && adaptor != null)
            {
                model.PathGain = adaptor.PathGain;
            }
            return base.CommonCreateInstrumentFillAndReflect(hiaInstrument, audiologyInstrumentConfig);
        }

        /// <summary>
        /// The Tatra flagship tier's lookup (as the Topaz16 builder's): noise, wind and machine
        /// noise reduction off and four levels, the levels the app's noise management page lays out.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            return new Topaz.Topaz16NXTaperLookup();
        }

        /// <summary>
        /// The Tatra quiet gain reduction works on the sixteen Tatra channels, so Lion's 24 are
        /// left without it.
        /// </summary>
        protected override HIAExpansionAdjustment CreateQuietGainReduction()
        {
            return null;
        }

        /// <summary>
        /// Lion's fitting record (the V6 layout of the Koala and newer families) holds no reminder
        /// interval, so Lion has no reminder adjustment, as the other families' builders without one.
        /// </summary>
        protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
        {
            return null;
        }

        /// <summary>
        /// The Lion flagship is worked from the phone app, which sets its volume and memory: the
        /// app's user controls give the aid its volume control.
        /// </summary>
        protected override HIATruLinkEnabled CreateHIATruLinkEnabled(IAudiologyInstrument ai)
        {
            return new HIATruLinkEnabled();
        }

        private static void BandEdges(int[] centres, int index, out int lowFrequency, out int highFrequency)
        {
            lowFrequency = index > 0
                ? (centres[index - 1] + centres[index]) / 2
                : centres[0] - (centres[1] - centres[0]) / 2;
            highFrequency = index < centres.Length - 1
                ? (centres[index] + centres[index + 1]) / 2
                : centres[index] + (centres[index] - centres[index - 1]) / 2;
        }
    }
}
