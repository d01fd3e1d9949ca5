/*
 * Abstract band of real-time data, defined by an index and frequency edges that the constructor
 * requires to be strictly increasing. Center, width and third-octave factor are recomputed on each
 * read. Two flags mark bands whose lower edge reaches a cutoff: the subclass supplies the
 * frequency-lowering cutoff, and the spatial-hearing cutoff is fixed at 7187.5 Hz.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using System;

    public abstract class RealTimeDataBand
    {
        private readonly int _bandIndex;
        private readonly double _minimumFrequency;
        private readonly double _maximumFrequency;

        protected abstract double MinimumIgnoredFrequencyWithLoweringEnabled { get;  }

        public int BandIndex
        {
            get { return _bandIndex; }
        }
        public double MinimumFrequency
        {
            get { return _minimumFrequency; }
        }
        public double CenterFrequency
        {
            get { return (this.MinimumFrequency + this.MaximumFrequency) / 2; }
        }
        public double MaximumFrequency
        {
            get { return _maximumFrequency; }
        }
        public double Width
        {
            get { return this.MaximumFrequency - this.MinimumFrequency; }
        }
        public double ThirdOctaveConversionFactor
        {
            get
            {
                // Gives the dB ratio of a third-octave bandwidth at the center, about 0.2316 ×
                // center, to this band's width. For the 250–750 band this is 10·log10(115.8 / 500)
                // ≈ −6.4 dB.
                return (10.0 * Math.Log10((Math.Pow(2, 1.0 / 6.0) - Math.Pow(2, -1.0 / 6.0)) * this.CenterFrequency))
                        - (10.0 * Math.Log10(this.Width));
            }
        }

        public bool IgnoredDuringFrequencyLowering
        {
            get
            {
                return (this.MinimumFrequency >= this.MinimumIgnoredFrequencyWithLoweringEnabled);
            }
        }

        public bool IgnoredDuringSpatialHearing
        {
            get
            {
                return (this.MinimumFrequency >= _minimumIgnoredFrequencyWithSpatialHearing);
            }
        }

        private readonly double _minimumIgnoredFrequencyWithSpatialHearing = 7187.5;

        public RealTimeDataBand(int bandIndex, double minimumFrequency, double maximumFrequency)
        {
            if (maximumFrequency <= minimumFrequency)
            {
                throw new ArgumentException("maximumFrequency must be greater than minimumFrequency.");
            }

            _bandIndex = bandIndex;
            _minimumFrequency = minimumFrequency;
            _maximumFrequency = maximumFrequency;
        }
    }
}
