/*
 * Narrows the 10 kHz firmware tables to a product limited to 8000 Hz. It keeps the inherited
 * firmware bandwidth, the 24 channel centres and the translation threshold, but caps product DSP
 * bands at 21. It trims the modeled response frequencies, audiometer frequencies, real-time bands
 * and tinnitus bands to the lower range. Each trimmed band list repeats a leading run of the base
 * class's bands with identical bounds.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology
{
	public class TenkHzFirmwareEightkHzProductBandwidthFrequencySetProvider : TenkHzBandwidthFrequencySetProvider
	{
		public override int ProductBandwidth { get { return 8000; } }
		/// <summary>
		/// Product bands are capped at 21, while the inherited MaxFirmwareDSPBands stays at 24.
		/// </summary>
		public override int MaxProductDSPBands { get { return 21; } }

		/// <summary>
		/// This cache is separate from the base class's private field of the same name. The base
		/// cache is filled when base.ModeledResponseFrequencies is read.
		/// </summary>
		private int[] _modeledResponseFrequencies;
		public override int[] ModeledResponseFrequencies
		{
			get
			{
				// Keeps only frequencies at or below ProductBandwidth, so 8000 stays and anything
				// above it is dropped.
				return _modeledResponseFrequencies ?? (_modeledResponseFrequencies =
					base.ModeledResponseFrequencies.Where(fr => fr <= ProductBandwidth)
						.OrderBy(f => f).ToArray());
			}
		}
		/// <summary>
		/// Stops at 4000 Hz, leaving out the 6000 and 8000 that the 10 kHz list has.
		/// </summary>
		public override int[] AudiometerPlayableFrequencies
		{
			get { return new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000 }; }
		}
		/// <summary>
		/// The first 20 of the base class's bands, indices 0 to 19, ending at 7812.5 Hz.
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
			}
		}
		/// <summary>
		/// The first 13 of the base class's tinnitus bands, indices 0 to 12, ending at 7812.5 Hz.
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
			}
		}
	}
}
