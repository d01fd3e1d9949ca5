namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// Told when the map is tapped, with the point tapped.
	/// </summary>
	public interface IOnGenericMapClickListener
	{
		void OnMapClick(IGenericLatLng point);
	}
}
