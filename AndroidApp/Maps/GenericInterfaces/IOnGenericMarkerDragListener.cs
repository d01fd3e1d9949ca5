namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// Told when a marker has been dragged to a new place.
	/// </summary>
	public interface IOnGenericMarkerDragListener
	{
		void OnMarkerDragEnd(IGenericMarker marker);
	}
}
