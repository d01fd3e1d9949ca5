// Stands in for Google Play services' Android.Gms.Location: the fused location API (no position ever
// comes: the stand-in phone has no location), geofences (kept, never entered) and activity recognition
// (no activity is detected).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Android.Gms.Location
{
	public interface ILocationListener : IJavaObject
	{
		void OnLocationChanged(Android.Locations.Location location);
	}

	public class LocationRequest : Java.Lang.Object
	{
		public const int PriorityHighAccuracy = 100;
		public const int PriorityBalancedPowerAccuracy = 102;
		public const int PriorityLowPower = 104;
		public const int PriorityNoPower = 105;

		public long Interval { get; private set; }
		public long FastestInterval { get; private set; }
		public int Priority { get; private set; }

		public static LocationRequest Create() { return new LocationRequest(); }
		public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
		public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
		public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
	}

	public interface IFusedLocationProviderApi : IJavaObject
	{
		Android.Locations.Location GetLastLocation(GoogleApiClient client);
		PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);
		PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
	}

	public interface IGeofencingApi : IJavaObject
	{
		PendingResult AddGeofences(GoogleApiClient client, GeofencingRequest geofencingRequest, PendingIntent pendingIntent);
		PendingResult RemoveGeofences(GoogleApiClient client, IList<string> geofenceRequestIds);
		PendingResult RemoveGeofences(GoogleApiClient client, PendingIntent pendingIntent);
	}

	public interface IActivityRecognitionApi : IJavaObject
	{
		PendingResult RequestActivityUpdates(GoogleApiClient client, long detectionIntervalMillis, PendingIntent callbackIntent);
		PendingResult RemoveActivityUpdates(GoogleApiClient client, PendingIntent callbackIntent);
	}

	public static class LocationServices
	{
		public static readonly Api API = new Api("LocationServices.API");
		public static readonly IFusedLocationProviderApi FusedLocationApi = new FusedLocation();
		public static readonly IGeofencingApi GeofencingApi = new Geofencing();

		sealed class FusedLocation : Java.Lang.Object, IFusedLocationProviderApi
		{
			public Android.Locations.Location GetLastLocation(GoogleApiClient client) { return null; }
			public PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener) { return new PendingResult(Statuses.ResultSuccess); }
			public PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener) { return new PendingResult(Statuses.ResultSuccess); }
		}

		/// <summary>Keeps the registered geofences by request id.</summary>
		sealed class Geofencing : Java.Lang.Object, IGeofencingApi
		{
			readonly Dictionary<string, IGeofence> _fences = new Dictionary<string, IGeofence>();

			public PendingResult AddGeofences(GoogleApiClient client, GeofencingRequest request, PendingIntent pendingIntent)
			{
				lock (_fences)
					foreach (var f in request.Geofences)
						_fences[f.RequestId] = f;
				return new PendingResult(Statuses.ResultSuccess);
			}

			public PendingResult RemoveGeofences(GoogleApiClient client, IList<string> ids)
			{
				lock (_fences)
					foreach (var id in ids)
						_fences.Remove(id);
				return new PendingResult(Statuses.ResultSuccess);
			}

			public PendingResult RemoveGeofences(GoogleApiClient client, PendingIntent pendingIntent)
			{
				lock (_fences)
					_fences.Clear();
				return new PendingResult(Statuses.ResultSuccess);
			}
		}
	}

	public static class ActivityRecognition
	{
		public static readonly Api API = new Api("ActivityRecognition.API");
		public static readonly IActivityRecognitionApi ActivityRecognitionApi = new Recognition();

		sealed class Recognition : Java.Lang.Object, IActivityRecognitionApi
		{
			public PendingResult RequestActivityUpdates(GoogleApiClient client, long detectionIntervalMillis, PendingIntent callbackIntent) { return new PendingResult(Statuses.ResultSuccess); }
			public PendingResult RemoveActivityUpdates(GoogleApiClient client, PendingIntent callbackIntent) { return new PendingResult(Statuses.ResultSuccess); }
		}
	}

	public interface IGeofence : IJavaObject
	{
		string RequestId { get; }
	}

	public static class Geofence
	{
		public const int GeofenceTransitionEnter = 1;
		public const int GeofenceTransitionExit = 2;
		public const int GeofenceTransitionDwell = 4;
		public const long NeverExpire = -1;
	}

	public sealed class GeofenceBuilder : Java.Lang.Object
	{
		string _id;
		double _latitude, _longitude;
		float _radius;

		public GeofenceBuilder SetRequestId(string requestId) { _id = requestId; return this; }
		public GeofenceBuilder SetCircularRegion(double latitude, double longitude, float radius) { _latitude = latitude; _longitude = longitude; _radius = radius; return this; }
		public GeofenceBuilder SetExpirationDuration(long durationMillis) { return this; }
		public GeofenceBuilder SetTransitionTypes(int transitionTypes) { return this; }
		public GeofenceBuilder SetLoiteringDelay(int loiteringDelayMs) { return this; }
		public GeofenceBuilder SetNotificationResponsiveness(int notificationResponsivenessMs) { return this; }

		public IGeofence Build()
		{
			if (_id == null)
				throw new Java.Lang.IllegalArgumentException("Request ID not set.");
			return new Fence { RequestId = _id, Latitude = _latitude, Longitude = _longitude, Radius = _radius };
		}

		sealed class Fence : Java.Lang.Object, IGeofence
		{
			public string RequestId { get; set; }
			public double Latitude;
			public double Longitude;
			public float Radius;
		}
	}

	public sealed class GeofencingRequest : Java.Lang.Object
	{
		public const int InitialTriggerEnter = 1;
		public const int InitialTriggerExit = 2;
		public const int InitialTriggerDwell = 4;

		internal readonly List<IGeofence> Geofences = new List<IGeofence>();
		public int InitialTrigger { get; private set; }

		public sealed class Builder : Java.Lang.Object
		{
			readonly GeofencingRequest _request = new GeofencingRequest();

			public Builder AddGeofence(IGeofence geofence) { _request.Geofences.Add(geofence); return this; }
			public Builder AddGeofences(IList<IGeofence> geofences) { _request.Geofences.AddRange(geofences); return this; }
			public Builder SetInitialTrigger(int initialTrigger) { _request.InitialTrigger = initialTrigger; return this; }

			public GeofencingRequest Build()
			{
				if (_request.Geofences.Count == 0)
					throw new Java.Lang.IllegalArgumentException("No geofence has been added to this request.");
				return _request;
			}
		}
	}
}
