/*
 * Adapts a support-library map fragment to the app's generic map-fragment interface. The caller
 * first reads MapFragment, which creates a new fragment on every read and keeps only the latest.
 * GetMap then asks that stored fragment for its map, and when the map loads the caller's callback
 * receives it wrapped as a generic map.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using AndroidApp.Maps.GenericInterfaces;
using Android.Support.V4.App;

namespace AndroidApp.Maps.GoogleImpl
{
	public class GoogleMapFragmentImpl : Java.Lang.Object, IGenericMapFragment, IOnMapReadyCallback
	{
		private SupportMapFragment _mapFragment;
		private IOnGenericMapReadyCallback _onGenericMapReadyCallback;

		public new void Dispose ()
		{
			_mapFragment.Dispose ();
			base.Dispose ();
		}

		public Fragment MapFragment {
			get {
				_mapFragment = SupportMapFragment.NewInstance ();
				return _mapFragment;
			}
		}

		public void GetMap(IOnGenericMapReadyCallback onGenericMapReadyCallback)
		{
			_onGenericMapReadyCallback = onGenericMapReadyCallback;
			_mapFragment.GetMapAsync (this);
		}

		public void OnMapReady (GoogleMap googleMap)
		{
			_onGenericMapReadyCallback.OnMapReady (new GoogleMapImpl (googleMap));
		}
	}
}
