/*
 * Each helper wraps Broadcast for one notification kind, so callers pass only the arguments. The
 * lambda it builds calls the matching method on each subscriber, and the memory index and trusted
 * flag reach every subscriber unchanged.
 */
namespace Zenrovio.Dormerex.Audiology.FeatureNotification
{
	/// <summary>
	/// The broadcasts the instrument sends through its notification centers.
	/// </summary>
	public static class FeatureNotificationCenterExtensions
	{
		public static void BroadcastSyncMemoryAdjustmentsNotification(this IFeatureNotificationCenter<ISyncMemoryAdjustmentsNotification> center, int memoryIndex, bool trusted)
		{
			center.Broadcast(subscriber => subscriber.SyncMemoryAdjustments(memoryIndex, trusted));
		}

		public static void BroadcastSyncInstrumentAdjustmentsNotification(this IFeatureNotificationCenter<ISyncInstrumentAdjustmentsNotification> center, bool trusted)
		{
			center.Broadcast(subscriber => subscriber.SyncInstrumentAdjustments(trusted));
		}

		public static void BroadcastInstrumentMatrixChangedNotification(this IFeatureNotificationCenter<IInstrumentMatrixChangedNotification> center)
		{
			// Carries no arguments, so subscribers learn only that the matrix changed and must
			// read anything else themselves.
			center.Broadcast(subscriber => subscriber.InstrumentMatrixChanged());
		}
	}
}
