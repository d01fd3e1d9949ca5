/*
 * Supplies the frequency grids and band tables for an 8000 Hz firmware bandwidth: a 100 Hz curve
 * grid, a third-octave grid, an audiometric grid that merges both, and fixed tables for channel
 * centers, tinnitus bands and real-time bands. The three computed grids are built on first read
 * and cached per instance. Reading the audiometric grid also fills the other two caches, because
 * it reads them. Most members are virtual, so a derived provider can change the bandwidth or the
 * tables, and the cached grids follow whatever FirmwareBandwidth returns at that first read.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class EightkHzBandwidthFrequencySetProvider : IFrequencySetProvider
    {
        /// <summary>
        /// Product bandwidth defaults to the firmware bandwidth, so overriding FirmwareBandwidth
        /// alone moves both.
        /// </summary>
        public virtual int ProductBandwidth { get { return this.FirmwareBandwidth; } }

        public virtual int FirmwareBandwidth { get { return 8000; } }

        public virtual int MaxProductDSPBands { get { return 16; } }

        public virtual int MaxFirmwareDSPBands { get { return 16; } }

        /// <summary>
        /// Counts the 100 Hz steps up to the bandwidth: 8000 / 100 = 80. Integer division drops any
        /// partial step.
        /// </summary>
        public int FrequencyCount { get { return this.FirmwareBandwidth / 100; } }

        protected int[] _curveFrequenciesCached;
        public int[] CurveFrequencies
        {
            get
            {
                // Once this cache is filled, the array is never rebuilt for this instance.
                if (_curveFrequenciesCached == null)
                {
                    // Yields 100, 200, ..., 8000, which is 80 values for the default bandwidth.
                    _curveFrequenciesCached = Enumerable.Range(1, this.FrequencyCount).Select(frequency => frequency * 100).OrderBy(frequency => frequency).ToArray();
                }
                return _curveFrequenciesCached;
            }
        }

        public virtual int[] ModeledResponseFrequencies { get { return this.CurveFrequencies; } }


        private int[] _audiometric100HzThirdOctaveCurveFrequenciesCached;

        public int[] Audiometric100HzThirdOctaveCurveFrequencies
        {
            get
            {
                if (_audiometric100HzThirdOctaveCurveFrequenciesCached == null)
                {
                    var curveFrequencies = this.CurveFrequencies;

                    // Doubles 125 six times, giving 125, 250, 500, 1000, 2000, 4000 and 8000.
                    var prev125or100Multiples = Enumerable.Repeat(125, 7).Select((x, i) => x * Convert.ToInt32(Math.Pow(2, i)));

                    var frequenciesList = new[] { 750 };
                    // Union removes duplicates such as 500 and 1000. Values above the bandwidth
                    // are then dropped and the rest sorted. At 8000 Hz the additions to the 100 Hz
                    // grid are 125, 160, 250, 315, 630, 750, 1250 and 3150, which gives 88 values.
                    _audiometric100HzThirdOctaveCurveFrequenciesCached = curveFrequencies.Union(prev125or100Multiples).Union(this.ThirdOctaveCurveFrequencies).Union(frequenciesList).Where(freq => freq <= this.FirmwareBandwidth).OrderBy(frequency => frequency).ToArray();
                }
                return _audiometric100HzThirdOctaveCurveFrequenciesCached;
            }
        }

        private int[] _thirdOctaveCurveFrequenciesCached;

        public int[] ThirdOctaveCurveFrequencies
        {
            get
            {
                if (_thirdOctaveCurveFrequenciesCached == null)
                {
                    var frequenciesList = new[] { 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000 };
                    // For 8000 Hz only 10000 is dropped, leaving 20 bands from 100 to 8000.
                    _thirdOctaveCurveFrequenciesCached = frequenciesList.Where(freq => freq <= this.FirmwareBandwidth).OrderBy(frequency => frequency).ToArray();
                }
                return _thirdOctaveCurveFrequenciesCached;
            }
        }

        /// <summary>
        /// Sixteen centers, matching MaxFirmwareDSPBands. A new array is built on each read.
        /// </summary>
        public virtual int[] FirmwareChannelCenterFrequencies { get { return new[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 }; } }

        public virtual int[] FirmwareChannelCenterDisplayedFrequencies { get { return this.FirmwareChannelCenterFrequencies; } }

        /// <summary>
        /// Follows the channel centers up to 6000, then adds 6300 and 100 Hz steps from 6400 to
        /// 8000.
        /// </summary>
        public virtual int[] DualCompressionRMSFrequencies { get { return new[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6300, 6400, 6500, 6600, 6700, 6800, 6900, 7000, 7100, 7200, 7300, 7400, 7500, 7600, 7700, 7800, 7900, 8000}; } }


        public virtual int[] AudiometerPlayableFrequencies { get { return new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000 }; } }

        /// <summary>
        /// Twelve 500 Hz-wide bands from 250 to 6250 Hz. The iterator creates new band objects on
        /// each enumeration.
        /// </summary>
        public virtual IEnumerable<RealTimeDataBand> RealTimeDataBands
        {
            get
            {
                yield return new EightkHzFirmwareRealTimeDataBand(0, 250, 750);
                yield return new EightkHzFirmwareRealTimeDataBand(1, 750, 1250);
                yield return new EightkHzFirmwareRealTimeDataBand(2, 1250, 1750);
                yield return new EightkHzFirmwareRealTimeDataBand(3, 1750, 2250);
                yield return new EightkHzFirmwareRealTimeDataBand(4, 2250, 2750);
                yield return new EightkHzFirmwareRealTimeDataBand(5, 2750, 3250);
                yield return new EightkHzFirmwareRealTimeDataBand(6, 3250, 3750);
                yield return new EightkHzFirmwareRealTimeDataBand(7, 3750, 4250);
                yield return new EightkHzFirmwareRealTimeDataBand(8, 4250, 4750);
                yield return new EightkHzFirmwareRealTimeDataBand(9, 4750, 5250);
                yield return new EightkHzFirmwareRealTimeDataBand(10, 5250, 5750);
                yield return new EightkHzFirmwareRealTimeDataBand(11, 5750, 6250);
            }
        }

        /// <summary>
        /// Band 0 spans 0–250 Hz and displays at 200. The other fifteen bands are 500 Hz wide and
        /// display at their midpoint; for example, band 1 spans 250–750 and displays at 500.
        /// </summary>
        public virtual IEnumerable<TinnitusBandDefinition> TinnitusBands
        {
            get
            {
                yield return new TinnitusBandDefinition(0, 0, 250, 200);
                yield return new TinnitusBandDefinition(1, 250, 750, 500);
                yield return new TinnitusBandDefinition(2, 750, 1250, 1000);
                yield return new TinnitusBandDefinition(3, 1250, 1750, 1500);
                yield return new TinnitusBandDefinition(4, 1750, 2250, 2000);
                yield return new TinnitusBandDefinition(5, 2250, 2750, 2500);
                yield return new TinnitusBandDefinition(6, 2750, 3250, 3000);
                yield return new TinnitusBandDefinition(7, 3250, 3750, 3500);
                yield return new TinnitusBandDefinition(8, 3750, 4250, 4000);
                yield return new TinnitusBandDefinition(9, 4250, 4750, 4500);
                yield return new TinnitusBandDefinition(10, 4750, 5250, 5000);
                yield return new TinnitusBandDefinition(11, 5250, 5750, 5500);
                yield return new TinnitusBandDefinition(12, 5750, 6250, 6000);
                yield return new TinnitusBandDefinition(13, 6250, 6750, 6500);
                yield return new TinnitusBandDefinition(14, 6750, 7250, 7000);
                yield return new TinnitusBandDefinition(15, 7250, 7750, 7500);
            }
        }

        public virtual double FrequencyTranslationThreshold { get { return 5750; } }

        /// <summary>
        /// Same 7187.5 value that RealTimeDataBand uses as its spatial-hearing cutoff.
        /// </summary>
        public double SpatialHearingThreshold { get { return 7187.5; } }
    }
}
