namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// Told when a marker's info window is tapped.
	/// </summary>
	public interface IOnGenericInfoWindowClickListener
	{
		void OnInfoWindowClick(IGenericMarker marker);
	}
}
