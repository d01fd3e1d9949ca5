/*
 * Creates a standalone map view, optionally in lite mode, whose camera starts on a given point at
 * zoom 15, and exposes it through the generic map-view interface. The map loads asynchronously:
 * GetMap requests it, and OnMapReady stores it, hides the map toolbar and hands a generic map
 * wrapper to the caller. Until then AddMarker returns null and SetOnMapClickListener is ignored.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using AndroidApp.Maps.GenericInterfaces;
using Gms = Android.Gms.Maps;
using Android.Runtime;
using Android.Views;
using Android.OS;

namespace AndroidApp.Maps.GoogleImpl
{
	public class GoogleMapViewImpl : Java.Lang.Object, IGenericMapView, Gms.GoogleMap.IOnMapClickListener, Android.Gms.Maps.IOnMapReadyCallback
	{
		public GoogleMapViewImpl (Context context, GoogleLatLng latLng, bool liteMode)
		{
			GoogleMapOptions options = new GoogleMapOptions();

			CameraPosition.Builder cpBuilder = CameraPosition.InvokeBuilder();
			cpBuilder.Target(new LatLng(latLng.Latitude, latLng.Longitude));
			cpBuilder.Zoom(15f);
			options.InvokeCamera(cpBuilder.Build());

			if(liteMode){
				options.InvokeLiteMode(true);
			}

			mapView = new MapView (context, options);
			// The view's OnCreate must run before GetMapAsync; the empty bundle means no saved
			// state is restored.
			mapView.OnCreate (Bundle.Empty);
		}

		public void GetMap(IOnGenericMapReadyCallback onGenericMapReadyCallback)
		{
			_onGenericMapReadyCallback = onGenericMapReadyCallback;
			mapView.GetMapAsync (this);
		}

		public void SetCameraPosition (IGenericLatLng location)
		{
		}

		MapView mapView;

		public IGenericMarker AddMarker(IGenericLatLng latLng)
		{
			// The map is null until OnMapReady has run.
			if (_map == null) {
				return null;
			}
			MarkerOptions markerOptions = new MarkerOptions();
			markerOptions.SetPosition (new LatLng (latLng.Latitude, latLng.Longitude));
			return new GoogleMarker (_map.AddMarker (markerOptions));
		}

		public IViewParent Parent {
			get {
				return mapView.Parent;
			}
		}

		public View View {
			get {
				// Returns the MapView itself.
				return mapView;
			}
		}
		IOnGenericMapClickListener _onGenericMapClickListener;
		Gms.GoogleMap _map;
		IOnGenericMapReadyCallback _onGenericMapReadyCallback;

		public void SetOnMapClickListener (IOnGenericMapClickListener onGenericMapClickListener)
		{
			// Before the map is ready the listener is dropped, not queued, so set it after the
			// ready callback.
			if (_map == null) {
				return;
			}
			_map.SetOnMapClickListener (this);
			_onGenericMapClickListener = onGenericMapClickListener;
		}

		public void OnMapClick (LatLng p0)
		{
			_onGenericMapClickListener.OnMapClick (new GoogleLatLng (p0));
		}

		public void OnMapReady (Gms.GoogleMap googleMap)
		{
			_map = googleMap;
			_map.UiSettings.MapToolbarEnabled = false;
			_onGenericMapReadyCallback.OnMapReady (new GoogleMapImpl (_map));
		}
	}
}
