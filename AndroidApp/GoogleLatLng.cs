/*
 * Adapts a Google Maps LatLng to IGenericLatLng, either wrapping a given point or building one
 * from two coordinates.
 */
using Android.Gms.Maps.Model;
using System;
using Java.IO;
using Java.Lang;
using Double = System.Double;

namespace AndroidApp
{
	public class GoogleLatLng : Java.Lang.Object, IGenericLatLng
	{
		private LatLng _latLng;

		public GoogleLatLng (LatLng point)
		{
			_latLng = point;
		}

		public GoogleLatLng (double latitude, double longitude)
		{
			_latLng = new LatLng (latitude, longitude);
		}

		public double Latitude
		{
			get { return _latLng.Latitude; }
			// The setters replace the wrapped LatLng with a new one.
			set { _latLng = new LatLng (value, _latLng.Longitude); }
		}

		public double Longitude
		{
			get { return _latLng.Longitude; }
			// Carries over the current latitude, so changing one coordinate leaves the other
			// unchanged.
			set { _latLng = new LatLng (_latLng.Latitude, value); }
		}
	}
}
