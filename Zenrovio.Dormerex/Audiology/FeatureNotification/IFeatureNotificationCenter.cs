using System;

namespace Zenrovio.Dormerex.Audiology.FeatureNotification
{
	/// <summary>
	/// Passes one kind of notification from the instrument to the features that subscribed to it.
	/// </summary>
	public interface IFeatureNotificationCenter<T> where T : INotification
	{
		/// <summary>
		/// Disposing of the returned handle ends the subscription.
		/// </summary>
		IDisposable Subscribe(T subscriber);

		/// <summary>
		/// Calls the action on every subscriber.
		/// </summary>
		void Broadcast(Action<T> notify);
	}
}
