/*
 * Exposes a Google Maps Marker through IGenericMarker by forwarding each property and call to the
 * wrapped marker.
 */
using System;
using Android.Gms.Maps.Model;
using AndroidApp.Maps.GenericInterfaces;

using Object = Java.Lang.Object;

namespace AndroidApp
{
	public class GoogleMarker : IGenericMarker, IDisposable
	{
		private readonly Marker _marker;

		public GoogleMarker (Marker marker)
		{
			_marker = marker;
		}

		public bool Draggable{
			get{ return _marker.Draggable; } 
			set{ _marker.Draggable = value; }
		}

		public string Id
		{
			get { return _marker.Id; }
		}

		public IGenericLatLng Position
		{
			// Each read builds a new GoogleLatLng, so changing its coordinates does not move the
			// marker; assign Position to move it.
			get { return new GoogleLatLng (_marker.Position); }
			set { _marker.Position = new LatLng (value.Latitude, value.Longitude); }
		}

		public bool IsInfoWindowShown
		{
			get { return _marker.IsInfoWindowShown; }
		}

		public void HideInfoWindow ()
		{
			_marker.HideInfoWindow ();
		}

		public void ShowInfoWindow ()
		{
			_marker.ShowInfoWindow ();
		}

		public string Title { get { return _marker.Title; } set { _marker.Title = value; }}

		public string Snippet { get { return _marker.Snippet; } set { _marker.Snippet = value; }}

		public void Dispose ()
		{
			// Disposing the wrapper also disposes the Marker object it holds.
			_marker.Dispose ();
		}
	}
}
