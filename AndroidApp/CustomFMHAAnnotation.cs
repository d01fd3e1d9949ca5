/*
 * Builds a map callout for a single aid from an ILocation. The inflated marker layout shows the
 * aid side, either a connected label or a last-seen duration, and the address text, and
 * Coordinates gives the marker position. AnnotationHelper turns a disconnect time into that
 * last-seen text for this class and for the binaural variant.
 */
using System;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Graphics.Drawables;
using evlaLio.Common;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using AndroidApp;
using Java.Lang;
using Android.Locations;
using evlaLio.Data;
using Android.Support.V4.App;
using Android.Widget;
using Android.Views;

namespace AndroidApp
{
	public class CustomFMHAAnnotation : IMapAnnotation
	{
		/// <summary>
		/// The FMHA location.
		/// </summary>
		ILocation _location;

		bool _isConnected;

		string _address;

		Android.App.Activity _activity;

		public CustomFMHAAnnotation ()
		{
		}

		public CustomFMHAAnnotation (Android.App.Activity activity, ILocation location, bool isConnected, string address)
		{
			_activity = activity;
			_location = location;
			_isConnected = isConnected;
			_address = address;
		}

		virtual public View GetAnnotationView ()
		{
			// The layout is inflated without a parent, so the caller decides where the view is
			// attached. The header bar is passed to SetInvisibleRemove.
			View annotationView = LayoutInflater.FromContext (_activity).Inflate (Resource.Layout.fmha_marker_custom, null);
			LinearLayout headerBar = annotationView.FindViewById<LinearLayout>(Resource.Id.headerBarView);

			headerBar.SetInvisibleRemove ();
			TextView headerTextView = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_header);
			TextView aidConnectionStatus = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_connected);
			TextView lastLocationTimestamp = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_lastlocation);

			headerTextView.Text = _location.AidSide.ToString();
			aidConnectionStatus.Text = GetConnectionStatus(_location);
			// The address goes into the field laid out for the last-location timestamp.
			lastLocationTimestamp.Text = _address;
			return annotationView;
		}

		/// <summary>
		/// Uses the connected flag given at construction, not any state held in the location.
		/// </summary>
		private string GetConnectionStatus(ILocation location)
		{
			if (!_isConnected)
			{
				return AnnotationHelper.GetLastConnectionStatus (_location);
			}
			else 
			{
				return StringProvider.GetString ("is_connected");
			}
		}

		public Android.Gms.Maps.Model.LatLng Coordinates 
		{
			// Latitude and longitude are stored as strings; parsing uses the invariant culture and
			// throws on text that is not a number.
			get { return new LatLng(double.Parse(_location.Latitude, System.Globalization.CultureInfo.InvariantCulture), double.Parse(_location.Longitude, System.Globalization.CultureInfo.InvariantCulture)); }
		}
	}

	public static class AnnotationHelper
	{
		public static string GetLastConnectionStatus (ILocation location)
		{
			return string.Format(StringProvider.GetString("last_seen"), GetDuration (location.DisconnectDateTime));
		}

		public static string GetDuration (DateTime datetime)
		{
			string duration = string.Empty;
			TimeSpan elapsedTime = DateTime.Now - datetime;
			// Floors the elapsed time into the largest unit that fits: 45.7 seconds gives "45
			// sec", 90 seconds gives "1 min", and 3 hours 40 minutes gives "3 hrs". There is no
			// day unit, so 2 days shows "48 hrs".
			if (elapsedTime.TotalHours < 1) 
			{
				if (elapsedTime.TotalMinutes < 1)
				{
					duration = string.Format ("{0} sec", System.Math.Floor (elapsedTime.TotalSeconds));
				}
				else
				{
					duration = string.Format ("{0} min", System.Math.Floor (elapsedTime.TotalMinutes));
				}
			}
			else 
			{
				duration = string.Format ("{0} hrs", System.Math.Floor (elapsedTime.TotalHours));
			}
			return duration;
		}
	}
}
