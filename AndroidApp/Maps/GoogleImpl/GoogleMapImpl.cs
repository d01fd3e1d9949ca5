/*
 * Wraps a loaded map behind the generic map interface, forwarding camera, marker, circle and
 * UI-setting calls and turning map coordinates and markers into generic wrappers. The object
 * registers itself with the map for long clicks, marker clicks and drags, camera changes and
 * info-window clicks, keeps one generic listener per event and passes wrapped objects on.
 * My-location updates come from a separate fused location client that is built only when a
 * location listener is set. Connecting that client triggers OnConnected, which starts the periodic
 * updates that OnLocationChanged forwards.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Widget;
using AndroidApp.Maps.GenericInterfaces;

namespace AndroidApp.Maps.GoogleImpl
{
	public class GoogleMapImpl : Java.Lang.Object, IGenericMap, GoogleMap.IOnMapLongClickListener, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnMarkerDragListener, GoogleMap.IOnCameraChangeListener, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, Android.Gms.Location.ILocationListener, GoogleMap.IOnInfoWindowClickListener

	{
		private const string TAG = "GoogleMapImpl";

		private readonly GoogleMap _googleMap;

		/// <summary>
		/// Null until SetOnMyLocationChangeListener runs; stopLocationUpdates checks for that.
		/// </summary>
		private GoogleApiClient _googleApiClient;

		/// <summary>
		/// Each listener is stored by its setter. The long-click, marker-click, drag-end and
		/// info-window callbacks call theirs without a null check, relying on the map calling back
		/// only after the matching setter has registered this object.
		/// </summary>
		private IOnGenericMapLongClickListener _onGenericMapLongClickListener;
		private IOnGenericMarkerDragListener _onGenericMarkerDragListener;
		private IOnGenericCameraChangeListener _onGenericCameraChangeListener;
		private IOnGenericMyLocationChangeListener _onGenericMyLocationChangeListener;
		private IOnGenericInfoWindowClickListener _onGenericInfoWindowClickListener;

		private IOnGenericMarkerClickListener _onGenericMarkerClickListener;

		public GoogleMapImpl (GoogleMap googleMap)
		{
			_googleMap = googleMap;
		}

		/// <summary>
		/// Registers this object for connection success and failure and adds the location services
		/// API; Connect still has to be called afterwards.
		/// </summary>
		private void buildGoogleApiClient(Context context)
		{
			_googleApiClient = new GoogleApiClient.Builder (context)
				.AddConnectionCallbacks (this)
				.AddOnConnectionFailedListener (this)
				.AddApi (LocationServices.API)
				.Build ();
		}

		/// <summary>
		/// Asks for an update about every 10 seconds, accepts them as often as every 5 seconds when
		/// they are available sooner, and uses high-accuracy priority.
		/// </summary>
		Android.Gms.Location.LocationRequest CreateLocationRequest()
		{
			Android.Gms.Location.LocationRequest locationRequest = new Android.Gms.Location.LocationRequest ();
			locationRequest.SetInterval (10000);
			locationRequest.SetFastestInterval (5000);
			locationRequest.SetPriority(Android.Gms.Location.LocationRequest.PriorityHighAccuracy);
			return locationRequest;
		}

		/// <summary>
		/// Updates can only be requested once the client is connected, so they start here and not
		/// when the client is built.
		/// </summary>
		public void OnConnected (Bundle connectionHint)
		{
			startLocationUpdates();
		}

		/// <summary>
		/// Suspension and failure are only logged; there is no reconnect or retry, so a failed
		/// connection means no location updates.
		/// </summary>
		public void OnConnectionSuspended (int cause)
		{
			Android.Util.Log.Debug(TAG, "ConnectionSuspended");
		}

		public void OnConnectionFailed (ConnectionResult result)
		{
			Android.Util.Log.Debug(TAG, "ConnectionFailed");
		}

		protected void startLocationUpdates() {
			LocationServices.FusedLocationApi.RequestLocationUpdates(_googleApiClient, CreateLocationRequest(), this);
		}

		/// <summary>
		/// Forwarded only when a listener is set; the platform Location is passed on unwrapped.
		/// </summary>
		public void OnLocationChanged (Location location)
		{
			Android.Util.Log.Debug(TAG, "OnLocationChanged!");
			if (_onGenericMyLocationChangeListener != null) {
				_onGenericMyLocationChangeListener.OnMyLocationChange (location);
			}
		}

		public void OnMapLongClick (LatLng point)
		{
			_onGenericMapLongClickListener.OnMapLongClick (new GoogleLatLng (point));
		}

		/// <summary>
		/// Radius is in meters and stroke width in screen pixels. The returned circle is not kept,
		/// so only Clear removes it.
		/// </summary>
		public void AddCircle (IGenericLatLng coordinate, int radius, Color fillColor, Color strokeColor, int strokeWidth)
		{
			CircleOptions circleOptions = new CircleOptions ();
			circleOptions.InvokeCenter (new LatLng(coordinate.Latitude, coordinate.Longitude));
			circleOptions.InvokeRadius (radius);
			circleOptions.InvokeFillColor (fillColor);
			circleOptions.InvokeStrokeColor (strokeColor);
			circleOptions.InvokeStrokeWidth (strokeWidth);
			_googleMap.AddCircle (circleOptions);
		}

		/// <summary>
		/// A null descriptor keeps the map's default marker icon; otherwise the value is used as a
		/// drawable resource id for the icon.
		/// </summary>
		public IGenericMarker AddMarker (IGenericLatLng coordinate, int? descriptor)
		{
			MarkerOptions markerOptions = new MarkerOptions();
			markerOptions.SetPosition (new LatLng (coordinate.Latitude, coordinate.Longitude));
			if (descriptor.HasValue) {
				markerOptions.InvokeIcon (BitmapDescriptorFactory.FromResource(descriptor.Value));
			}
			return new GoogleMarker (_googleMap.AddMarker (markerOptions));
		}

		/// <summary>
		/// The getter folds every native type other than normal, such as satellite or terrain, into
		/// Hybrid. The setter handles only Hybrid and Normal, and any other value leaves the map
		/// type unchanged.
		/// </summary>
		public GenericMapType MapType {
			get {
				int type = _googleMap.MapType;
				switch(type){
				case (GoogleMap.MapTypeNormal):
					return GenericMapType.Normal;
				default:
					return GenericMapType.Hybrid;
				}
			}
			set{
				switch(value) {
				case AndroidApp.Maps.GenericInterfaces.GenericMapType.Hybrid:
					_googleMap.MapType = GoogleMap.MapTypeHybrid;
					break;
				case AndroidApp.Maps.GenericInterfaces.GenericMapType.Normal:
					_googleMap.MapType = GoogleMap.MapTypeNormal;
					break;
				}
			}
		}

		public void SetAllGesturesEnabled (bool isEnabled)
		{
			_googleMap.UiSettings.SetAllGesturesEnabled (isEnabled);
		}

		public bool MyLocationButtonEnabled {
			get {
				return _googleMap.UiSettings.MyLocationButtonEnabled;
			}
			set {
				_googleMap.UiSettings.MyLocationButtonEnabled = value;
			}
		}

		public bool MyLocationEnabled {
			get {
				return _googleMap.MyLocationEnabled;
			}
			set {
				_googleMap.MyLocationEnabled = value;
			}
		}

		public bool ZoomControlsEnabled {
			get {
				return _googleMap.UiSettings.ZoomControlsEnabled;
			}
			set {
				_googleMap.UiSettings.ZoomControlsEnabled = value;
			}
		}

		public bool ZoomGesturesEnabled {
			get {
				return _googleMap.UiSettings.ZoomGesturesEnabled;
			}
			set {
				_googleMap.UiSettings.ZoomGesturesEnabled = value;
			}
		}

		public bool ScrollGesturesEnabled {
			get {
				return _googleMap.UiSettings.ScrollGesturesEnabled;
			}
			set {
				_googleMap.UiSettings.ScrollGesturesEnabled = value;
			}
		}

		public bool MapToolbarEnabled {
			get {
				return _googleMap.UiSettings.MapToolbarEnabled;
			}
			set {
				_googleMap.UiSettings.MapToolbarEnabled = value;
			}
		}

		/// <summary>
		/// The setter jumps the camera without animation and keeps the current zoom; the getter
		/// builds a new wrapper on each read.
		/// </summary>
		public IGenericLatLng CameraPositionTarget {
			get {
				return new GoogleLatLng(_googleMap.CameraPosition.Target);
			}
			set {
				_googleMap.MoveCamera (CameraUpdateFactory.NewLatLng (new LatLng (value.Latitude, value.Longitude)));
			}
		}

		public void SetInfoWindowAdapter(IGenericInfoWindowAdapter genericInfoWindowAdapter)
		{
			// The adapter must also implement the map's own info-window adapter interface, or this
			// cast throws InvalidCastException.
			_googleMap.SetInfoWindowAdapter ((GoogleMap.IInfoWindowAdapter)genericInfoWindowAdapter);
		}

		public void SetOnMapLongClickListener(IOnGenericMapLongClickListener onGenericMapLongClickListener)
		{
			_googleMap.SetOnMapLongClickListener(this);
			_onGenericMapLongClickListener = onGenericMapLongClickListener;
		}

		public void SetOnMarkerDragListener(IOnGenericMarkerDragListener onGenericMarkerDragListener)
		{
			_googleMap.SetOnMarkerDragListener (this);
			_onGenericMarkerDragListener = onGenericMarkerDragListener;
		}

		public void SetOnMarkerClickListener(AndroidApp.Maps.GenericInterfaces.IOnGenericMarkerClickListener onGenericMarkerClickListener)
		{
			_onGenericMarkerClickListener = onGenericMarkerClickListener;
			_googleMap.SetOnMarkerClickListener(this);
		}

		public void SetOnCameraChangeListener(IOnGenericCameraChangeListener onGenericCameraChangeListener)
		{
			_onGenericCameraChangeListener = onGenericCameraChangeListener;
			_googleMap.SetOnCameraChangeListener (this);
		}

		/// <summary>
		/// Unlike the other setters, this one does not touch the map: it builds and connects a new
		/// location client, and updates only start later in OnConnected.
		/// </summary>
		public void SetOnMyLocationChangeListener(IOnGenericMyLocationChangeListener onGenericMyLocationChangeListener, Context context)
		{
			_onGenericMyLocationChangeListener = onGenericMyLocationChangeListener;
			buildGoogleApiClient (context);
			_googleApiClient.Connect ();
		}

		public void SetOnInfoWindowClickListener(IOnGenericInfoWindowClickListener onGenericInfoWindowClickListener)
		{
			_onGenericInfoWindowClickListener = onGenericInfoWindowClickListener;
			_googleMap.SetOnInfoWindowClickListener (this);
		}

		/// <summary>
		/// Skipped when no client exists or it is not connected, so disposing a map that never had
		/// a location listener just skips this step.
		/// </summary>
		protected void stopLocationUpdates() {
			if (_googleApiClient != null && _googleApiClient.IsConnected) {
				LocationServices.FusedLocationApi.RemoveLocationUpdates (_googleApiClient, this);
			}
		}

		public void AnimateCamera (IGenericLatLng coordinate, float zoom)
		{
			_googleMap.AnimateCamera (CameraUpdateFactory.NewLatLngZoom (new LatLng (coordinate.Latitude, coordinate.Longitude), zoom));
		}

		/// <summary>
		/// Fits the camera around every marker's position with 300 pixels of padding; the
		/// collection needs at least one marker for the bounds to be built.
		/// </summary>
		public void AnimateCamera(ICollection<AndroidApp.Maps.GenericInterfaces.IGenericMarker> _markerList)
		{
			LatLngBounds.Builder builder = new LatLngBounds.Builder ();
			foreach (IGenericMarker marker in _markerList)
			{
				builder.Include (new LatLng (marker.Position.Latitude, marker.Position.Longitude));
			}
			LatLngBounds bounds = builder.Build ();
			_googleMap.AnimateCamera (CameraUpdateFactory.NewLatLngBounds (bounds, 300));
		}

		public void Clear ()
		{
			_googleMap.Clear ();
		}

		/// <summary>
		/// Passes on only the new target; zoom, tilt and bearing are dropped.
		/// </summary>
		public void OnCameraChange (CameraPosition position)
		{
			if (_onGenericCameraChangeListener != null) {
				_onGenericCameraChangeListener.OnCameraChange (new GoogleLatLng (position.Target));
			}
		}

		/// <summary>
		/// Drag start and in-between drag events are ignored; only drag end reaches the generic
		/// listener.
		/// </summary>
		public void OnMarkerDrag(Marker marker)
		{
		}

		/// <summary>
		/// Returning false lets the map still run its default marker-click behaviour after the
		/// listener runs.
		/// </summary>
		public bool OnMarkerClick(Marker marker)
		{
			_onGenericMarkerClickListener.OnMarkerClick (new GoogleMarker (marker));
			return false;
		}

		public void OnMarkerDragEnd (Marker marker)
		{
			_onGenericMarkerDragListener.OnMarkerDragEnd (new GoogleMarker (marker));
		}

		public void OnMarkerDragStart (Marker marker)
		{
		}

		public void OnInfoWindowClick (Marker marker)
		{
			_onGenericInfoWindowClickListener.OnInfoWindowClick (new GoogleMarker (marker));
		}

		/// <summary>
		/// Location updates are stopped first, while this object is still valid, because the
		/// location client holds it as its listener.
		/// </summary>
		protected override void Dispose (bool disposing )
		{
			this.stopLocationUpdates ();
			base.Dispose ( disposing );
			_googleMap.Dispose ();
		}
	}
}
