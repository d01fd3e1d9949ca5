namespace Zenrovio.Dormerex.Audiology.FeatureNotification
{
	/// <summary>
	/// Told after the instrument's matrix changed and the instrument was refreshed for it.
	/// </summary>
	public interface IInstrumentMatrixChangedNotification : INotification
	{
		void InstrumentMatrixChanged();
	}
}
