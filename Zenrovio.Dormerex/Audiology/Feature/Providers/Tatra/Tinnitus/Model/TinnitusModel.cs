namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Output levels of the tinnitus noise. A band's level is its gain, plus the noise path's
    /// response at the modelled frequency nearest the band's display frequency, plus the band's
    /// width in dB (10 log10 Hz); the overall level is the power sum of the bands.
    /// </summary>
    public class TinnitusModel
    {
        private readonly ITinnitusModelInputData m_tinnitusModelData;
        private readonly IFrequencySetProvider m_frequencySetProvider;

        public TinnitusModel(ITinnitusModelInputData tinnitusModelData, IFrequencySetProvider frequencySetProvider)
        {
            tinnitusModelData.ValidateData(frequencySetProvider);
            m_tinnitusModelData = tinnitusModelData;
            m_frequencySetProvider = frequencySetProvider;
        }

        protected IEnumerable<TinnitusBandDefinition> TinnitusBands
        {
            get { return m_frequencySetProvider.TinnitusBands; }
        }

        /// <summary>
        /// Output level (dB) of one band's noise at the given band gain (dB).
        /// </summary>
        public double CalculateBandOutputLevel(TinnitusBandDefinition band, double bandGain)
        {
            double width = CalculateWidthOfTinnitusBand(band) + AccountForDoubleWideZerothBand(band);
            return bandGain + m_tinnitusModelData.CombinedInputResponse(NearestModeledFrequencyIndex(band.DisplayFrequency)) + 10.0 * Math.Log10(width);
        }

        /// <summary>
        /// Overall output level (dB) of the noise: the power sum of every band's output level.
        /// bandGains holds one gain per tinnitus band, by band index.
        /// </summary>
        public double CalculateOverallOutputLevel(IList<double> bandGains)
        {
            double power = 0.0;
            foreach (var band in TinnitusBands)
            {
                power += Math.Pow(10.0, CalculateBandOutputLevel(band, bandGains[band.Index]) / 10.0);
            }
            return 10.0 * Math.Log10(power);
        }

        /// <summary>
        /// Tatra's noise bands are one uniform filter bank: each band is as wide as the widest
        /// stored band, the bank's spacing.
        /// </summary>
        protected virtual double CalculateWidthOfTinnitusBand(TinnitusBandDefinition band)
        {
            return TinnitusBands.Max(b => b.Width);
        }

        /// <summary>
        /// The zeroth band also carries the noise below its lower edge, so it counts its width
        /// twice; other bands get no extra share.
        /// </summary>
        protected virtual double AccountForDoubleWideZerothBand(TinnitusBandDefinition band)
        {
            return band.Index == 0 ? CalculateWidthOfTinnitusBand(band) : 0.0;
        }

        private int NearestModeledFrequencyIndex(double frequency)
        {
            int[] frequencies = m_frequencySetProvider.ModeledResponseFrequencies;
            int nearest = 0;
            for (int index = 1; index < frequencies.Length; index++)
            {
                if (Math.Abs(frequencies[index] - frequency) < Math.Abs(frequencies[nearest] - frequency))
                {
                    nearest = index;
                }
            }
            return nearest;
        }
    }
}
