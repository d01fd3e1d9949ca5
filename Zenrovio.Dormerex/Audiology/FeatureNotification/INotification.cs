namespace Zenrovio.Dormerex.Audiology.FeatureNotification
{
	/// <summary>
	/// Marks the interface through which a feature subscribes to one kind of instrument
	/// notification.
	/// </summary>
	public interface INotification
	{
	}
}
