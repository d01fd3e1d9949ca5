namespace Zenrovio.Dormerex.Audiology.FeatureNotification
{
	/// <summary>
	/// Told after a memory's adjustments were brought in line with its parameters.
	/// </summary>
	public interface ISyncMemoryAdjustmentsNotification : INotification
	{
		void SyncMemoryAdjustments(int memoryIndex, bool trusted);
	}
}
