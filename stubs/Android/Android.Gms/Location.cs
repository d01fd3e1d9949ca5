// Stands in for Google Play services' Android.Gms.Location: the fused location API (the phone's position,
// Android.Locations.LocationManager's: the last one, and each new one to the listeners that asked for
// updates), geofences (kept, never entered) and activity recognition (the activity the host says the
// phone detects goes to each pending intent that asked for updates).
using System;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>The phone moved (on the main looper): each listener that asked for updates hears of it.</summary>
		internal static void Move()
		{
			((FusedLocation)FusedLocationApi).Deliver();
		}

		/// <summary>Answers from the phone's position; a listener that asks for updates gets the
		/// current position first, then each new one.</summary>
		sealed class FusedLocation : Java.Lang.Object, IFusedLocationProviderApi
		{
			readonly List<ILocationListener> _listeners = new List<ILocationListener>();

			static Android.Locations.Location Position
			{
				get { var p = Android.Locations.LocationManager.Position; return p == null ? null : new Android.Locations.Location(p) { Provider = "fused" }; }
			}

			public Android.Locations.Location GetLastLocation(GoogleApiClient client) { return Position; }

			public PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
			{
				lock (_listeners)
					if (!_listeners.Contains(listener))
						_listeners.Add(listener);
				ActivityThread.Post(() =>
				{
					var p = Position;
					bool still;
					lock (_listeners)
						still = _listeners.Contains(listener);
					if (p != null && still)
						listener.OnLocationChanged(p);
				});
				return new PendingResult(Statuses.ResultSuccess);
			}

			public PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
			{
				lock (_listeners)
					_listeners.Remove(listener);
				return new PendingResult(Statuses.ResultSuccess);
			}

			internal void Deliver()
			{
				ILocationListener[] listeners;
				lock (_listeners)
					listeners = _listeners.ToArray();
				foreach (var l in listeners)
					l.OnLocationChanged(Position);
			}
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

		/// <summary>The phone detects an activity: the result goes to each pending intent that asked
		/// for updates, in the extras ActivityRecognitionResult reads; false when none asked.</summary>
		internal static bool Detect(int activityType)
		{
			PendingIntent[] callbacks;
			var recognition = (Recognition)ActivityRecognitionApi;
			lock (recognition.Callbacks)
				callbacks = recognition.Callbacks.ToArray();
			var result = new Intent();
			result.PutExtra(ActivityRecognitionResult.ExtraType, activityType);
			result.PutExtra(ActivityRecognitionResult.ExtraConfidence, 100);
			foreach (var c in callbacks)
				c.Send(result);
			return callbacks.Length > 0;
		}

		sealed class Recognition : Java.Lang.Object, IActivityRecognitionApi
		{
			internal readonly List<PendingIntent> Callbacks = new List<PendingIntent>();

			public PendingResult RequestActivityUpdates(GoogleApiClient client, long detectionIntervalMillis, PendingIntent callbackIntent)
			{
				lock (Callbacks)
					if (!Callbacks.Contains(callbackIntent))
						Callbacks.Add(callbackIntent);
				return new PendingResult(Statuses.ResultSuccess);
			}

			public PendingResult RemoveActivityUpdates(GoogleApiClient client, PendingIntent callbackIntent)
			{
				lock (Callbacks)
					Callbacks.Remove(callbackIntent);
				return new PendingResult(Statuses.ResultSuccess);
			}
		}
	}

	public sealed class DetectedActivity : Java.Lang.Object
	{
		public const int InVehicle = 0;
		public const int OnBicycle = 1;
		public const int OnFoot = 2;
		public const int Still = 3;
		public const int Unknown = 4;
		public const int Tilting = 5;
		public const int Walking = 7;
		public const int Running = 8;

		public DetectedActivity(int activityType, int confidence) { Type = activityType; Confidence = confidence; }

		public int Type { get; }
		public int Confidence { get; }
	}

	/// <summary>A recognition result carried in the intent sent to the requester's pending intent.</summary>
	public sealed class ActivityRecognitionResult : Java.Lang.Object
	{
		internal const string ExtraType = "com.google.android.location.internal.EXTRA_ACTIVITY_TYPE";
		internal const string ExtraConfidence = "com.google.android.location.internal.EXTRA_ACTIVITY_CONFIDENCE";

		public ActivityRecognitionResult(DetectedActivity mostProbableActivity) { MostProbableActivity = mostProbableActivity; }

		public DetectedActivity MostProbableActivity { get; }

		public static bool HasResult(Intent intent) { return intent != null && intent.HasExtra(ExtraType); }

		public static ActivityRecognitionResult ExtractResult(Intent intent)
		{
			if (!HasResult(intent))
				return null;
			return new ActivityRecognitionResult(new DetectedActivity(intent.GetIntExtra(ExtraType, DetectedActivity.Unknown), intent.GetIntExtra(ExtraConfidence, 0)));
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
