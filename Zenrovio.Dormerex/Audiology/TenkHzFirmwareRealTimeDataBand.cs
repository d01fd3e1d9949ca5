/*
 * A real-time data band for 10 kHz firmware that sets its minimum ignored frequency with lowering
 * enabled to 7187.5 Hz.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public class TenkHzFirmwareRealTimeDataBand : RealTimeDataBand
	{
		protected override double MinimumIgnoredFrequencyWithLoweringEnabled { get { return 7187.5; } }

		public TenkHzFirmwareRealTimeDataBand(int bandIndex, double minimumFrequency, double maximumFrequency) :
			base(bandIndex, minimumFrequency, maximumFrequency) { }
	}
}
