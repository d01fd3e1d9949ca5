namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// Told when the map is long-pressed, with the point pressed.
	/// </summary>
	public interface IOnGenericMapLongClickListener
	{
		void OnMapLongClick(IGenericLatLng point);
	}
}
