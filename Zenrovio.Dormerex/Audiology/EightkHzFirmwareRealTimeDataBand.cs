/*
 * A real-time data band for 8 kHz firmware that sets its minimum ignored frequency with lowering
 * enabled to 5750 Hz.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public class EightkHzFirmwareRealTimeDataBand : RealTimeDataBand
	{
		protected override double MinimumIgnoredFrequencyWithLoweringEnabled { get { return 5750.0; } }

		public EightkHzFirmwareRealTimeDataBand(int bandIndex, double minimumFrequency, double maximumFrequency) :
			base(bandIndex, minimumFrequency, maximumFrequency) { }
	}
}
