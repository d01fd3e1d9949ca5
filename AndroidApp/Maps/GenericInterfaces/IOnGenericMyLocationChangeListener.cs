using Android.Locations;

namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// Told when the user's location changes.
	/// </summary>
	public interface IOnGenericMyLocationChangeListener
	{
		void OnMyLocationChange(Location location);
	}
}
