namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// Told when the camera has moved, with its new target.
	/// </summary>
	public interface IOnGenericCameraChangeListener
	{
		void OnCameraChange(IGenericLatLng target);
	}
}
