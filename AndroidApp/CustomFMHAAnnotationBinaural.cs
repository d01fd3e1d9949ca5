/*
 * Builds the map callout for a pair of aids. It uses the same marker layout as the single-aid
 * annotation, filled with left and right headers, each side's connected or last-seen status, and
 * the address.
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
using Android.App;
using Android.Locations;
using evlaLio.Data;
using Android.Widget;
using Android.Views;

namespace AndroidApp
{
	public class CustomFMHAAnnotationBinaural : IMapAnnotation
	{
		Activity _activity;

		ILocation _leftLocation;

		ILocation _rightLocation;

		bool _isLeftConnected;

		bool _isRightConnected;

		string _address;

		public CustomFMHAAnnotationBinaural(Activity activity, ILocation leftLocation, ILocation rightLocation, bool isLeftConnected, bool isRightConnected, string address)
		{
			_activity = activity;
			_leftLocation = leftLocation;
			_rightLocation = rightLocation;
			_isLeftConnected = isLeftConnected;
			_isRightConnected = isRightConnected;
			_address = address;
		}

		public View GetAnnotationView()
		{
			// Unlike the single-aid view, the header bar is left untouched here and the right-side
			// fields are filled in.
			View annotationView = LayoutInflater.FromContext (_activity).Inflate (Resource.Layout.fmha_marker_custom, null);

			TextView headerTextView = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_header);
			TextView aidConnectionStatus = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_connected);
			TextView lastLocationTimestamp = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_lastlocation);
			TextView headerTextViewRight = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_right_header);
			TextView aidConnectionStatusRight = annotationView.FindViewById<TextView> (Resource.Id.callout_aid_right_connected);

			headerTextView.Text = Application.Context.GetString (Resource.String.side_left);
			aidConnectionStatus.Text = GetConnectionStatus (Side.Left);
			// The single address goes into the left-side timestamp field; the right side has no
			// address field of its own.
			lastLocationTimestamp.Text = _address;

			headerTextViewRight.Text = Application.Context.GetString (Resource.String.side_right);
			aidConnectionStatusRight.Text = GetConnectionStatus (Side.Right);
			return annotationView;
		}

		/// <summary>
		/// Any value other than Side.Left is treated as right. A connected side shows the connected
		/// label; otherwise it shows the last-seen duration from that side's location.
		/// </summary>
		private string GetConnectionStatus(Side side)
		{
			if (side == Side.Left)
			{
				if (!_isLeftConnected)
				{
					return AnnotationHelper.GetLastConnectionStatus(_leftLocation);
				}
				else
				{
					return StringProvider.GetString("is_connected");
				}
			}
			else 
			{
				if (!_isRightConnected)
				{
					return AnnotationHelper.GetLastConnectionStatus(_rightLocation);
				}
				else 
				{
					return StringProvider.GetString("is_connected");
				}
			}
		}

		/// <summary>
		/// The marker is positioned from the left location only, parsed with the invariant culture.
		/// The right location feeds only its status text.
		/// </summary>
		public Android.Gms.Maps.Model.LatLng Coordinates {
			get {return new LatLng(double.Parse(_leftLocation.Latitude, System.Globalization.CultureInfo.InvariantCulture), double.Parse(_leftLocation.Longitude, System.Globalization.CultureInfo.InvariantCulture)); }
		}
	}
}
