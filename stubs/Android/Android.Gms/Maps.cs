// Stands in for Google Play services' Android.Gms.Maps and .Maps.Model: a map keeps its markers, circles,
// camera, type, UI settings and listeners in memory; nothing is drawn and no tiles are fetched. Map
// views and fragments hand out their map on the main looper.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback : IJavaObject
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public static class MapsInitializer
	{
		public static int Initialize(Context context) { return 0; }
	}

	public sealed class UiSettings : Java.Lang.Object
	{
		public bool CompassEnabled { get; set; } = true;
		public bool MapToolbarEnabled { get; set; } = true;
		public bool MyLocationButtonEnabled { get; set; } = true;
		public bool RotateGesturesEnabled { get; set; } = true;
		public bool ScrollGesturesEnabled { get; set; } = true;
		public bool TiltGesturesEnabled { get; set; } = true;
		public bool ZoomControlsEnabled { get; set; }
		public bool ZoomGesturesEnabled { get; set; } = true;

		public void SetAllGesturesEnabled(bool enabled)
		{
			RotateGesturesEnabled = ScrollGesturesEnabled = TiltGesturesEnabled = ZoomGesturesEnabled = enabled;
		}
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal Func<CameraPosition, CameraPosition> Apply;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLng(LatLng latLng) { return new CameraUpdate { Apply = c => new CameraPosition(latLng, c.Zoom, c.Tilt, c.Bearing) }; }
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) { return new CameraUpdate { Apply = c => new CameraPosition(latLng, zoom, c.Tilt, c.Bearing) }; }
		public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) { return new CameraUpdate { Apply = c => cameraPosition }; }
		public static CameraUpdate ZoomTo(float zoom) { return new CameraUpdate { Apply = c => new CameraPosition(c.Target, zoom, c.Tilt, c.Bearing) }; }

		/// <summary>Centres on the bounds (the zoom stays).</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) { return new CameraUpdate { Apply = c => new CameraPosition(bounds.Center, c.Zoom, c.Tilt, c.Bearing) }; }
	}

	public sealed class GoogleMapOptions : Java.Lang.Object
	{
		internal CameraPosition Camera;
		internal bool LiteMode;

		public GoogleMapOptions InvokeCamera(CameraPosition camera) { Camera = camera; return this; }
		public GoogleMapOptions InvokeLiteMode(bool enabled) { LiteMode = enabled; return this; }
		/// <summary>
		/// The map type and zoom controls given here are ignored, so a map starts as MapTypeNormal
		/// with its UiSettings defaults whatever the options say.
		/// </summary>
		public GoogleMapOptions InvokeMapType(int mapType) { return this; }
		public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) { return this; }
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNone = 0;
		public const int MapTypeNormal = 1;
		public const int MapTypeSatellite = 2;
		public const int MapTypeTerrain = 3;
		public const int MapTypeHybrid = 4;

		public interface IOnMapClickListener : IJavaObject { void OnMapClick(LatLng point); }
		public interface IOnMapLongClickListener : IJavaObject { void OnMapLongClick(LatLng point); }
		public interface IOnMarkerClickListener : IJavaObject { bool OnMarkerClick(Marker marker); }
		public interface IOnMarkerDragListener : IJavaObject { void OnMarkerDrag(Marker marker); void OnMarkerDragEnd(Marker marker); void OnMarkerDragStart(Marker marker); }
		public interface IOnCameraChangeListener : IJavaObject { void OnCameraChange(CameraPosition position); }
		public interface IOnInfoWindowClickListener : IJavaObject { void OnInfoWindowClick(Marker marker); }
		public interface IInfoWindowAdapter : IJavaObject { View GetInfoContents(Marker marker); View GetInfoWindow(Marker marker); }

		readonly List<Marker> _markers = new List<Marker>();
		readonly List<Circle> _circles = new List<Circle>();
		CameraPosition _camera;
		IOnCameraChangeListener _cameraListener;

		internal GoogleMap(CameraPosition camera) { _camera = camera ?? new CameraPosition(new LatLng(0, 0), 2f, 0, 0); }

		public int MapType { get; set; } = MapTypeNormal;
		public bool MyLocationEnabled { get; set; }
		public UiSettings UiSettings { get; } = new UiSettings();
		public CameraPosition CameraPosition { get { return _camera; } }
		internal IInfoWindowAdapter InfoWindowAdapter { get; private set; }
		internal IOnMapClickListener MapClickListener { get; private set; }
		internal IOnMapLongClickListener MapLongClickListener { get; private set; }
		internal IOnMarkerClickListener MarkerClickListener { get; private set; }
		internal IOnMarkerDragListener MarkerDragListener { get; private set; }
		internal IOnInfoWindowClickListener InfoWindowClickListener { get; private set; }
		internal IReadOnlyList<Marker> Markers { get { return _markers; } }
		int _markerCount;

		public Marker AddMarker(MarkerOptions options)
		{
			// Ids are never given twice on one map, also after a marker is removed or the map cleared.
			var m = new Marker(this, "m" + _markerCount++, options);
			_markers.Add(m);
			return m;
		}

		internal void RemoveMarker(Marker m) { _markers.Remove(m); }

		public Circle AddCircle(CircleOptions options)
		{
			var c = new Circle(options);
			_circles.Add(c);
			return c;
		}

		public void Clear()
		{
			_markers.Clear();
			_circles.Clear();
		}

		public void MoveCamera(CameraUpdate update) { SetCamera(update); }
		/// <summary>
		/// The camera jumps to its new position at once, as MoveCamera does, unlike Play services,
		/// which moves it over time and can be interrupted by another update.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) { SetCamera(update); }

		void SetCamera(CameraUpdate update)
		{
			_camera = update.Apply(_camera);
			var l = _cameraListener;
			if (l != null)
				Android.App.ActivityThread.Post(() => l.OnCameraChange(_camera));
		}

		public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) { InfoWindowAdapter = adapter; }
		public void SetOnMapClickListener(IOnMapClickListener listener) { MapClickListener = listener; }
		public void SetOnMapLongClickListener(IOnMapLongClickListener listener) { MapLongClickListener = listener; }
		public void SetOnMarkerClickListener(IOnMarkerClickListener listener) { MarkerClickListener = listener; }
		public void SetOnMarkerDragListener(IOnMarkerDragListener listener) { MarkerDragListener = listener; }
		public void SetOnCameraChangeListener(IOnCameraChangeListener listener) { _cameraListener = listener; }
		public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) { InfoWindowClickListener = listener; }
	}

	/// <summary>A map view: an empty view that hands out its map.</summary>
	public class MapView : Android.Widget.FrameLayout
	{
		readonly GoogleMap _map;

		public MapView(Context context) : this(context, (GoogleMapOptions)null) { }
		public MapView(Context context, GoogleMapOptions options) : base(context) { _map = new GoogleMap(options?.Camera); }
		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { _map = new GoogleMap(null); }

		public void GetMapAsync(IOnMapReadyCallback callback) { Android.App.ActivityThread.Post(() => callback.OnMapReady(_map)); }
		internal GoogleMap Map { get { return _map; } }
		/// <summary>
		/// These lifecycle calls do nothing, so the map is handed out whether or not they are
		/// forwarded, unlike Play services, where the view must be passed them for the map to work.
		/// </summary>
		public void OnCreate(Bundle savedInstanceState) { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnDestroy() { }
		public void OnLowMemory() { }
		public void OnSaveInstanceState(Bundle outState) { }
	}

	/// <summary>A support fragment holding a map view.</summary>
	public class SupportMapFragment : Android.Support.V4.App.Fragment
	{
		MapView _view;

		public static SupportMapFragment NewInstance() { return new SupportMapFragment(); }
		public static SupportMapFragment NewInstance(GoogleMapOptions options) { return new SupportMapFragment { _options = options }; }

		GoogleMapOptions _options;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return _view ?? (_view = new MapView(inflater.Context, _options));
		}

		/// <summary>The map comes once the fragment has its view.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			Android.App.ActivityThread.Post(() =>
			{
				if (_view == null)
					_view = new MapView(Android.App.ActivityThread.AppContext, _options);
				_view.GetMapAsync(callback);
			});
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object, Android.OS.IParcelable
	{
		public double Latitude;
		public double Longitude;

		public LatLng(double latitude, double longitude)
		{
			Latitude = Math.Max(-90.0, Math.Min(90.0, latitude));
			Longitude = longitude >= -180.0 && longitude < 180.0 ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
		}

		public override bool Equals(object obj) { return obj is LatLng o && o.Latitude.Equals(Latitude) && o.Longitude.Equals(Longitude); }
		public override int GetHashCode() { return Latitude.GetHashCode() ^ Longitude.GetHashCode(); }
		public override string ToString() { return "lat/lng: (" + Latitude + "," + Longitude + ")"; }
	}

	public sealed class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }

		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
		/// <summary>
		/// The longitudes are simply averaged, so bounds crossing the 180th meridian get a centre
		/// on the far side: southwest 170 and northeast -170 give longitude 0 here, where Play
		/// services gives 180.
		/// </summary>
		public LatLng Center { get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); } }

		public sealed class Builder : Java.Lang.Object
		{
			double _south = double.PositiveInfinity, _north = double.NegativeInfinity, _west = double.PositiveInfinity, _east = double.NegativeInfinity;

			/// <summary>
			/// West and east are the plain minimum and maximum, so including longitudes 170 and
			/// -170 spans 340 degrees from -170 to 170, unlike Play services, which takes the
			/// 20-degree span across the 180th meridian.
			/// </summary>
			public Builder Include(LatLng point)
			{
				_south = Math.Min(_south, point.Latitude);
				_north = Math.Max(_north, point.Latitude);
				_west = Math.Min(_west, point.Longitude);
				_east = Math.Max(_east, point.Longitude);
				return this;
			}

			public LatLngBounds Build()
			{
				if (double.IsInfinity(_south))
					throw new Java.Lang.IllegalStateException("no included points");
				return new LatLngBounds(new LatLng(_south, _west), new LatLng(_north, _east));
			}
		}
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; Tilt = tilt; Bearing = bearing; }

		public LatLng Target { get; set; }
		public float Zoom { get; }
		public float Tilt { get; }
		public float Bearing { get; }

		public static Builder InvokeBuilder() { return new Builder(); }

		public sealed class Builder : Java.Lang.Object
		{
			LatLng _target = new LatLng(0, 0);
			float _zoom, _tilt, _bearing;

			public Builder Target(LatLng location) { _target = location; return this; }
			public Builder Zoom(float zoom) { _zoom = zoom; return this; }
			public Builder Tilt(float tilt) { _tilt = tilt; return this; }
			public Builder Bearing(float bearing) { _bearing = bearing; return this; }
			public CameraPosition Build() { return new CameraPosition(_target, _zoom, _tilt, _bearing); }
		}
	}

	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }
		internal int ResourceId { get; }
	}

	public static class BitmapDescriptorFactory
	{
		public const float HueRed = 0f;
		public static BitmapDescriptor FromResource(int resourceId) { return new BitmapDescriptor(resourceId); }
		public static BitmapDescriptor DefaultMarker() { return new BitmapDescriptor(0); }
		/// <summary>
		/// The hue is ignored here, so this gives the same descriptor as DefaultMarker().
		/// </summary>
		public static BitmapDescriptor DefaultMarker(float hue) { return new BitmapDescriptor(0); }
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng PositionValue;
		internal string TitleValue;
		internal string SnippetValue;
		internal bool DraggableValue;
		internal BitmapDescriptor IconValue;

		public MarkerOptions SetPosition(LatLng latlng) { PositionValue = latlng; return this; }
		public MarkerOptions SetTitle(string title) { TitleValue = title; return this; }
		public MarkerOptions SetSnippet(string snippet) { SnippetValue = snippet; return this; }
		public MarkerOptions Draggable(bool draggable) { DraggableValue = draggable; return this; }
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) { IconValue = icon; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { IconValue = icon; return this; }
	}

	public sealed class Marker : Java.Lang.Object
	{
		readonly GoogleMap _map;

		internal Marker(GoogleMap map, string id, MarkerOptions options)
		{
			_map = map;
			Id = id;
			if (options.PositionValue == null)
				throw new Java.Lang.IllegalArgumentException("latlng cannot be null - a position is required.");
			Position = options.PositionValue;
			Title = options.TitleValue;
			Snippet = options.SnippetValue;
			Draggable = options.DraggableValue;
		}

		public string Id { get; }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Draggable { get; set; }
		public bool Visible { get; set; } = true;
		public bool IsInfoWindowShown { get; private set; }

		public void ShowInfoWindow() { IsInfoWindowShown = true; }
		public void HideInfoWindow() { IsInfoWindowShown = false; }
		public void Remove() { _map.RemoveMarker(this); }
		public void SetIcon(BitmapDescriptor icon) { }
	}

	public class CircleOptions : Java.Lang.Object
	{
		internal LatLng Center;
		internal double Radius;

		public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
		public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
		public CircleOptions InvokeFillColor(int color) { return this; }
		public CircleOptions InvokeStrokeColor(int color) { return this; }
		public CircleOptions InvokeStrokeWidth(float width) { return this; }
	}

	public sealed class Circle : Java.Lang.Object
	{
		internal Circle(CircleOptions options) { Center = options.Center; Radius = options.Radius; }
		public LatLng Center { get; set; }
		public double Radius { get; set; }
		/// <summary>
		/// The circle stays in its map's list in this stub, unlike Play services, where Remove
		/// takes it off the map.
		/// </summary>
		public void Remove() { }
	}
}
