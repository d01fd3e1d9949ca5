/*
 * Supplies the frequency tables for 10 kHz bandwidth firmware, overriding the 8 kHz provider it
 * derives from. The overrides set bandwidth, band counts, channel centre frequencies, audiometer
 * frequencies, real-time data bands, tinnitus bands and the frequency translation threshold. The
 * array getters build a new array on each read, except ModeledResponseFrequencies, which is
 * computed once and cached. The yielding getters create new band objects every time they are
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology
{
	public class TenkHzBandwidthFrequencySetProvider : EightkHzBandwidthFrequencySetProvider
	{
		/// <summary>
		/// The firmware runs up to 10000 Hz with 24 DSP bands, one for each entry of
		/// FirmwareChannelCenterFrequencies.
		/// </summary>
		public override int FirmwareBandwidth { get { return 10000; } }
		public override int MaxProductDSPBands { get { return 24; } }
		public override int MaxFirmwareDSPBands { get { return 24; } }

		private int[] _modeledResponseFrequencies;
		/// <summary>
		/// Takes the inherited CurveFrequencies, adds 150 and 750, sorts the result and caches it
		/// on first read. Union drops duplicates, so a frequency already in CurveFrequencies
		/// appears only once. The cache is kept for the life of the instance.
		/// </summary>
		public override int[] ModeledResponseFrequencies
		{
			get
			{
				return _modeledResponseFrequencies ?? (_modeledResponseFrequencies =
					CurveFrequencies.Union(new[] { 150, 750 }).OrderBy(f => f).ToArray());
			}
		}
		public override int[] FirmwareChannelCenterFrequencies
		{
			get
			{
				return new[]
				{
					200, 500, 800, 1100, 1400, 1700, 2000, 2300,
					2700, 3000, 3300, 3600, 3900, 4200, 4500, 4800,
					5200, 5600, 6300, 6900, 7500, 8100, 8800, 9400
				};
			}
		}
		/// <summary>
		/// Matches the firmware centres except that 200 is shown as 150 and 800 as 750. These are
		/// the two values added to ModeledResponseFrequencies.
		/// </summary>
		public override int[] FirmwareChannelCenterDisplayedFrequencies
		{
			get
			{
				return new[]
				{
					150, 500, 750, 1100, 1400, 1700, 2000, 2300,
					2700, 3000, 3300, 3600, 3900, 4200, 4500, 4800,
					5200, 5600, 6300, 6900, 7500, 8100, 8800, 9400
				};
			}
		}
		/// <summary>
		/// Reads the centre-frequency getter, so each read also gets a fresh copy.
		/// </summary>
		public override int[] DualCompressionRMSFrequencies
		{
			get { return FirmwareChannelCenterFrequencies; }
		}
		/// <summary>
		/// Ten audiometer frequencies, from 250 to 8000 Hz.
		/// </summary>
		public override int[] AudiometerPlayableFrequencies
		{
			get { return new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 }; }
		}
		/// <summary>
		/// Yields 23 bands, indices 0 to 22, running without gaps from 312.5 to 9687.5 Hz. Bands 0
		/// to 15 are 312.5 Hz wide and bands 16 to 22 are 625 Hz wide.
		/// </summary>
		public override IEnumerable<RealTimeDataBand> RealTimeDataBands
		{
			get
			{
				yield return new TenkHzFirmwareRealTimeDataBand(0, 312.5, 625);
				yield return new TenkHzFirmwareRealTimeDataBand(1, 625, 937.5);
				yield return new TenkHzFirmwareRealTimeDataBand(2, 937.5, 1250);
				yield return new TenkHzFirmwareRealTimeDataBand(3, 1250, 1562.5);
				yield return new TenkHzFirmwareRealTimeDataBand(4, 1562.5, 1875);
				yield return new TenkHzFirmwareRealTimeDataBand(5, 1875, 2187.5);
				yield return new TenkHzFirmwareRealTimeDataBand(6, 2187.5, 2500);
				yield return new TenkHzFirmwareRealTimeDataBand(7, 2500, 2812.5);
				yield return new TenkHzFirmwareRealTimeDataBand(8, 2812.5, 3125);
				yield return new TenkHzFirmwareRealTimeDataBand(9, 3125, 3437.5);
				yield return new TenkHzFirmwareRealTimeDataBand(10, 3437.5, 3750);
				yield return new TenkHzFirmwareRealTimeDataBand(11, 3750, 4062.5);
				yield return new TenkHzFirmwareRealTimeDataBand(12, 4062.5, 4375);
				yield return new TenkHzFirmwareRealTimeDataBand(13, 4375, 4687.5);
				yield return new TenkHzFirmwareRealTimeDataBand(14, 4687.5, 5000);
				yield return new TenkHzFirmwareRealTimeDataBand(15, 5000, 5312.5);
				yield return new TenkHzFirmwareRealTimeDataBand(16, 5312.5, 5937.5);
				yield return new TenkHzFirmwareRealTimeDataBand(17, 5937.5, 6562.5);
				yield return new TenkHzFirmwareRealTimeDataBand(18, 6562.5, 7187.5);
				yield return new TenkHzFirmwareRealTimeDataBand(19, 7187.5, 7812.5);
				yield return new TenkHzFirmwareRealTimeDataBand(20, 7812.5, 8437.5);
				yield return new TenkHzFirmwareRealTimeDataBand(21, 8437.5, 9062.5);
				yield return new TenkHzFirmwareRealTimeDataBand(22, 9062.5, 9687.5);
			}
		}
		/// <summary>
		/// Yields 16 bands running without gaps from 0 to 9687.5 Hz. Band 0 is 312.5 Hz wide and
		/// the rest are 625 Hz wide, and each fourth argument lies inside its band: 600 falls in
		/// 312.5 to 937.5.
		/// </summary>
		public override IEnumerable<TinnitusBandDefinition> TinnitusBands
		{
			get
			{
				yield return new TinnitusBandDefinition(0, 0.0, 312.5, 150);
				yield return new TinnitusBandDefinition(1, 312.5, 937.5, 600);
				yield return new TinnitusBandDefinition(2, 937.5, 1562.5, 1300);
				yield return new TinnitusBandDefinition(3, 1562.5, 2187.5, 1900);
				yield return new TinnitusBandDefinition(4, 2187.5, 2812.5, 2500);
				yield return new TinnitusBandDefinition(5, 2812.5, 3437.5, 3100);
				yield return new TinnitusBandDefinition(6, 3437.5, 4062.5, 3800);
				yield return new TinnitusBandDefinition(7, 4062.5, 4687.5, 4400);
				yield return new TinnitusBandDefinition(8, 4687.5, 5312.5, 5000);
				yield return new TinnitusBandDefinition(9, 5312.5, 5937.5, 5600);
				yield return new TinnitusBandDefinition(10, 5937.5, 6562.5, 6300);
				yield return new TinnitusBandDefinition(11, 6562.5, 7187.5, 6900);
				yield return new TinnitusBandDefinition(12, 7187.5, 7812.5, 7500);
				yield return new TinnitusBandDefinition(13, 7812.5, 8437.5, 8100);
				yield return new TinnitusBandDefinition(14, 8437.5, 9062.5, 8800);
				yield return new TinnitusBandDefinition(15, 9062.5, 9687.5, 9400);
			}
		}
		/// <summary>
		/// 7187.5 Hz is the lower edge of real-time band 19 and tinnitus band 12, and the same
		/// value TenkHzFirmwareRealTimeDataBand returns.
		/// </summary>
		public override double FrequencyTranslationThreshold{ get { return 7187.5; } }
	}
}
