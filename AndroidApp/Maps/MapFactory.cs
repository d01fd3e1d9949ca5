/*
 * Picks the concrete implementations behind the generic map interfaces: each getter returns a
 * specific fragment, lite view or info-window adapter. ServicesConnected checks whether Play
 * services can be used on the device.
 */
using Android.Content;
using AndroidApp.Views;
using AndroidApp.Maps.GenericInterfaces;
using AndroidApp.Maps.GoogleImpl;
using Android.Gms.Common;
using Android.Views;

namespace AndroidApp.Maps
{
	public static class MapFactory
	{
		public static IGenericMapFragment GetMapFragment(Context context, bool zoomControlsEnabled = false)
		{		
			return new GoogleMapFragmentImpl();
		}

		public static IGenericInfoWindowAdapter GetFindMyHearingAidInfoWindowAdapter(Context context)
		{
			return new FindHearingInfoWindowAdapter();
		}

		public static IGenericInfoWindowAdapter GetXfMapFragmentInfoWindowAdapter(Context context)
		{
			return new MapInfoWindowAdapter(LayoutInflater.FromContext(context));
		}

		/// <summary>
		/// Always lite mode, so the view is a static, non-interactive snapshot.
		/// </summary>
		public static IGenericMapView GetLiteMapView(Context context, GoogleLatLng latLng)
		{
			return new GoogleMapViewImpl(context, latLng, true);
		}

		public static bool ServicesConnected(Context context)
		{
			// Any result other than Success, such as missing, disabled or outdated services, gives
			// false.
			int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
			if (resultCode == Android.Gms.Common.ConnectionResult.Success)
				return true;
			
			return false;
		}
	}
}
