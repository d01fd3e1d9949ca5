namespace Zenrovio.Dormerex.Audiology.FeatureNotification
{
	/// <summary>
	/// Told after the instrument-wide adjustments were brought in line with the parameters.
	/// </summary>
	public interface ISyncInstrumentAdjustmentsNotification : INotification
	{
		void SyncInstrumentAdjustments(bool trusted);
	}
}
