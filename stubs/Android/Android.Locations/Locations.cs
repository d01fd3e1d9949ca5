// Stands in for Android.Locations: Location values, and a Geocoder that cannot look addresses up (that
// needs the network, which the stand-in never reaches): it fails as Android's does without a network.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Android.Locations
{
	public class Location : Java.Lang.Object, Android.OS.IParcelable
	{
		public Location(string provider) { Provider = provider; }

		public Location(Location l)
		{
			Provider = l.Provider; Latitude = l.Latitude; Longitude = l.Longitude; Accuracy = l.Accuracy;
			Altitude = l.Altitude; Time = l.Time; Speed = l.Speed; Bearing = l.Bearing;
		}

		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public float Accuracy { get; set; }
		public double Altitude { get; set; }
		public long Time { get; set; }
		public float Speed { get; set; }
		public float Bearing { get; set; }
		public bool HasAccuracy { get { return Accuracy > 0; } }

		/// <summary>Distance in metres along the earth's surface (haversine on a 6371 km sphere).</summary>
		public float DistanceTo(Location dest)
		{
			const double r = 6371008.8;
			double ToRad(double d) { return d * Math.PI / 180.0; }
			var dLat = ToRad(dest.Latitude - Latitude);
			var dLon = ToRad(dest.Longitude - Longitude);
			var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(ToRad(Latitude)) * Math.Cos(ToRad(dest.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return (float)(2 * r * Math.Asin(Math.Min(1, Math.Sqrt(a))));
		}

		public override string ToString() { return "Location[" + Provider + " " + Latitude + "," + Longitude + "]"; }
	}

	public interface ILocationListener : IJavaObject
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
	}

	public class Address : Java.Lang.Object
	{
		public string Thoroughfare { get; set; }
		public string SubThoroughfare { get; set; }
		public string Locality { get; set; }
		public string CountryName { get; set; }
		public string PostalCode { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public int MaxAddressLineIndex { get { return -1; } }
		public string GetAddressLine(int index) { return null; }
	}

	public sealed class Geocoder : Java.Lang.Object
	{
		public Geocoder(Context context) { }
		public Geocoder(Context context, Java.Util.Locale locale) { }

		/// <summary>There is a geocoder, but it needs the network.</summary>
		public static bool IsPresent { get { return true; } }

		public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults)
		{
			throw new Java.IO.IOException("Unable to connect to the geocoding service: the stand-in has no network");
		}

		public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
		{
			return Task.Run(() => GetFromLocation(latitude, longitude, maxResults));
		}

		public IList<Address> GetFromLocationName(string locationName, int maxResults)
		{
			throw new Java.IO.IOException("Unable to connect to the geocoding service: the stand-in has no network");
		}
	}

	/// <summary>No location provider is enabled on the stand-in phone.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public const string PassiveProvider = "passive";
		public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

		public bool IsProviderEnabled(string provider) { return false; }
		public Location GetLastKnownLocation(string provider) { return null; }
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) { }
		public void RemoveUpdates(ILocationListener listener) { }
	}
}
