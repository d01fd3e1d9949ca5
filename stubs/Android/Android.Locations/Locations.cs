// Stands in for Android.Locations: Location values, the phone's position (none until the host gives one;
// then the GPS and network providers are on, and the listeners the app registered hear of each new
// position), and a Geocoder that cannot look addresses up (that needs the network, which the stand-in
// never reaches): it fails as Android's does without a network.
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

	/// <summary>The phone's position: no provider is enabled until the host sets one.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public const string PassiveProvider = "passive";
		public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

		static readonly List<KeyValuePair<string, ILocationListener>> _listeners = new List<KeyValuePair<string, ILocationListener>>();

		/// <summary>The phone's last position, or null while it has none.</summary>
		internal static Location Position { get; private set; }

		/// <summary>The phone finds itself at a place (on the main looper): the providers turn on when
		/// this is the first position, and each listener hears of it.</summary>
		internal static void Move(double latitude, double longitude)
		{
			bool first = Position == null;
			Position = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = 10, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			KeyValuePair<string, ILocationListener>[] listeners;
			lock (_listeners)
				listeners = _listeners.ToArray();
			foreach (var l in listeners)
			{
				if (first)
					l.Value.OnProviderEnabled(l.Key);
				l.Value.OnLocationChanged(At(l.Key));
			}
			if (first)
				Android.App.ActivityThread.SendBroadcast(Android.App.ActivityThread.AppContext, new Intent(ProvidersChangedAction));
		}

		static Location At(string provider) { return new Location(Position) { Provider = provider }; }

		public bool IsProviderEnabled(string provider) { return Position != null; }

		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			lock (_listeners)
				_listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			lock (_listeners)
				_listeners.RemoveAll(l => l.Value == listener);
		}
	}
}
