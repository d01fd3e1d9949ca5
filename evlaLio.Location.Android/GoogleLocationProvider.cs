/*
 * Wraps Google Play Services fused location, geofencing and activity recognition behind
 * IGenericLocationProvider, reporting positions, errors and geofence outcomes through
 * caller-supplied delegates. The constructor builds a location client and starts connecting.
 * Requests made before a connection exists are parked in pending flags and lists, and OnConnected
 * replays them. Geofence adds and removes are queued in lists guarded by static locks, then sent
 * in batches. Each batch gets a single-use result callback object that prunes the lists and
 * reports success or error. An optional timer raises TimedOut when no location arrives within the
 * configured number of seconds.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.OS;
using Android.Locations;
using evlaLio.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using evlaLio.Location.Android;

namespace evlaLio.Location.Android
{
	/// <summary>
	/// Registers itself as location listener, connection callback and failure listener on every
	/// GoogleApiClient it builds, so its callbacks can come from either the location client or the
	/// activity recognition client.
	/// </summary>
	public class GoogleLocationProvider : Java.Lang.Object, global::Android.Gms.Location.ILocationListener, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, IGenericLocationProvider
	{
		private global::Android.Content.Context _context;
		private GoogleApiClient _locationClient;
		private LocationRequest _locationRequest;
		private Action<global::Android.Locations.Location> _positionUpdated;
		private Action<AndroidLocationError> _errorCallback;
		private Action _geofenceRegistrationSucceeded;
		private Action _geofenceUnregistrationSucceeded;
		private System.Timers.Timer _timer;
		/// <summary>
		/// Timeout in seconds; null means no timer is created and no TimedOut error is raised.
		/// </summary>
		private int? _timeout;
		private bool _listening;

		//activity recognition
		private GoogleApiClient _activityRecognitionClient;
		/// <summary>
		/// Detection interval in milliseconds handed to RequestActivityUpdates, so 5000 asks for
		/// updates roughly every 5 seconds.
		/// </summary>
		private const long ACTIVITY_RECOGNITION_TIME = 5000;

		/// <summary>
		/// Static, so one lock is shared by every provider instance; it guards
		/// _pendingGeofenceToAdd here and inside AddGeoFenceResult.OnResult.
		/// </summary>
		private static System.Object _addLock = new System.Object();
		private List<IGeofence> _pendingGeofenceToAdd;
		private static System.Object _removeLock = new System.Object();
		private List<string> _pendingGeofenceToRemove;
		/// <summary>
		/// Set by RemoveAllGeofences while disconnected and consumed once by OnConnected.
		/// </summary>
		private bool _pendingRemoveAll = false;

		/// <summary>
		/// Raised by StartListeningForUpdates so OnConnected can retry once the location client is
		/// connected; cleared before the retry.
		/// </summary>
		private bool _pendingConnection;
		private bool _pendingActivityRecognitionConnection;

		#region internal bits
		/// <summary>
		/// Request code handed to StartResolutionForResult; the resolving activity reports back
		/// with it.
		/// </summary>
		private const int CONNECTION_FAILURE_RESOLUTION_REQUEST = 9000;
		/// <summary>
		/// Used only to pick the text of the suspension log message.
		/// </summary>
		private const int CAUSE_NETWORK_LOST = 2;
		#endregion

		/// <summary>
		/// Single-use result callback for one AddGeofences batch; it prunes the ids it sent from
		/// the pending list before reporting the status.
		/// </summary>
		private class AddGeoFenceResult : Java.Lang.Object, global::Android.Gms.Common.Apis.IResultCallback
		{
			private IList<IGeofence> _geoFencesToAdd;
			private GoogleLocationProvider _parent;

			public AddGeoFenceResult(GoogleLocationProvider parent, IList<IGeofence> geoFencesToAdd)
			{
				_parent = parent;
				// Copies the batch so geofences queued after the call are not pruned when this
				// result arrives.
				_geoFencesToAdd = new List<IGeofence>(geoFencesToAdd);
			}

			public void OnResult(Java.Lang.Object result)
			{
				var results = (Statuses)result;

				//dont know what to do with this, its asyn....it shouldnt be failing anyway since we test the data....but to be sure we keep it in?

				lock (_addLock)
				{
					foreach (var geofence in _geoFencesToAdd)
					{
						var id = geofence.RequestId;
						// Removes every pending entry with this id, including a duplicate queued
						// after the batch was sent.
						_parent._pendingGeofenceToAdd.RemoveAll(x => x.RequestId == id);
					}
				}
				if (results.StatusCode == CommonStatusCodes.Success)
				{
					_parent.InvokeRegistrationSuccess();
				}
				else
				{
					System.Console.WriteLine("Checking if we are going through Google:AddGeofenceResult");
					Logger.Error("OnAddGeofenceResult error code: " + results.StatusMessage + " for string[] " + string.Join(", ", _geoFencesToAdd.Select(x => x.RequestId)));
					_parent.InvokeError(AndroidLocationError.CouldNotAddGeofence);
				}
				// Drops the parent reference and releases the Java peer; the object must not be
				// reused for another request.
				_parent = null;
				this.Dispose();
			}
		}

		private class RemoveGeoFenceResult : Java.Lang.Object, global::Android.Gms.Common.Apis.IResultCallback
		{
			private IList<string> _geoFencesToRemove;
			private GoogleLocationProvider _parent;

			public RemoveGeoFenceResult(GoogleLocationProvider parent, IList<string> geoFencesToRemove)
			{
				_parent = parent;
				// Snapshot of the ids sent, so ids queued while the request is in flight stay
				// pending.
				_geoFencesToRemove = new List<string>(geoFencesToRemove);
			}

			public void OnResult(Java.Lang.Object result)
			{
				var results = (Statuses)result;

				//dont know what to do with this, its asyn....it shouldnt be failing anyway since we test the data....but to be sure we keep it in?

				lock (_removeLock)
				{
					foreach (var id in _geoFencesToRemove)
					{
						_parent._pendingGeofenceToRemove.RemoveAll(x => x == id);
					}
				}
				if (results.StatusCode != CommonStatusCodes.Success)
				{
					Logger.Error("OnRemoveGeofencesByRequestIdsResult error code: " + results.StatusMessage + " for string[] " + string.Join(", ", _geoFencesToRemove));
					_parent.InvokeError(AndroidLocationError.CouldNotRemoveGeofence);
				}
				else
				{
					_parent.InvokeUnregistrationSuccess();
				}
				_parent = null;
				this.Dispose();
			}
		}

		/// <summary>
		/// Result callback for a remove-all by pending intent; it empties the whole pending removal
		/// list whatever the status.
		/// </summary>
		private class RemoveGeoFenceResultByPendingIntent : Java.Lang.Object, global::Android.Gms.Common.Apis.IResultCallback
		{
			private PendingIntent _pIntent;
			private GoogleLocationProvider _parent;

			public RemoveGeoFenceResultByPendingIntent(GoogleLocationProvider parent, PendingIntent pIntent)
			{
				_parent = parent;
				_pIntent = pIntent;
			}

			public void OnResult(Java.Lang.Object result)
			{
				var results = (Statuses)result;

				//dont know what to do with this, its asyn....it shouldnt be failing anyway since we test the data....but to be sure we keep it in?

				lock (_removeLock)
				{
					// The whole pending id list is cleared before the status is checked; success is
					// reported only for a remove-all that succeeded.
					_parent._pendingGeofenceToRemove.Clear();
					if (results.StatusCode == CommonStatusCodes.Success)
					{
						_parent.InvokeUnregistrationSuccess();
					}
				}
				if (results.StatusCode != CommonStatusCodes.Success)
				{
					Logger.Error("OnRemoveGeofencesByRequestIdsResult error code: " + results.StatusMessage + " for string[] " + string.Join(", ", _parent._pendingGeofenceToRemove));
					_parent.InvokeError(AndroidLocationError.CouldNotRemoveGeofence);
				}
				_parent = null;
				this.Dispose();
			}
		}


		/// <summary>
		/// JNI constructor the Xamarin runtime uses to wrap an existing Java instance; it builds no
		/// client and sets no fields.
		/// </summary>
		public GoogleLocationProvider(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
		/// <summary>
		/// Callbacks may be null; timeoutInSeconds of null disables the timeout timer.
		/// </summary>
		public GoogleLocationProvider(global::Android.Content.Context context, Action<global::Android.Locations.Location> positionUpdated, Action<AndroidLocationError> errorCallback, int? timeoutInSeconds, Action geofenceRegistrationSucceeded = null, Action geofenceUnregisterSucceeded = null)
		{
			_context = context;
			_positionUpdated = positionUpdated;
			_errorCallback = errorCallback;
			_geofenceRegistrationSucceeded = geofenceRegistrationSucceeded;
			_geofenceUnregistrationSucceeded = geofenceUnregisterSucceeded;
			_timeout = timeoutInSeconds;
			_listening = false;

			_locationClient = new GoogleApiClient.Builder(context)
				.AddApi(LocationServices.API)
				.AddConnectionCallbacks(this)
				.AddOnConnectionFailedListener(this)
				.Build();

			if (_timeout != null)
			{
				// Seconds become milliseconds, e.g. 30 gives 30000. The timer starts disabled and
				// is started only by OnConnected or StartTimerIfNecessary.
				_timer = new System.Timers.Timer(_timeout.Value * 1000);
				_timer.Elapsed += HandleElapsed;
				_timer.Enabled = false;
			}

			_pendingGeofenceToAdd = new List<IGeofence>();
			_pendingGeofenceToRemove = new List<string>();

			// Connect runs last because OnConnected reads the pending lists, which must already
			// exist.
			Connect();
		}

		private void Connect()
		{
			Logger.Debug("Connect() to location services");
			// Skips the call while a connection attempt is already running.
			if (_locationClient != null && !_locationClient.IsConnecting)
			{
				_locationClient.Connect();
			}
		}

		public void StartListeningForUpdates()
		{
			// Set before the _listening check, so a call made while disconnected is retried by
			// OnConnected.
			_pendingConnection = true;

			if (_listening)
			{
				return;
			}

			Logger.Debug("Starting to listen for location updates");

			if (_locationClient != null && _locationClient.IsConnected)
			{
				_listening = true;
				_locationRequest = new LocationRequest();
				_locationRequest.SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);
				// Both intervals are 15 * 1000 = 15000 ms, so updates are asked for about every 15
				// seconds and no faster.
				_locationRequest.SetFastestInterval(15 * 1000);
				_locationRequest.SetInterval(15 * 1000);
				LocationServices.FusedLocationApi.RequestLocationUpdates(_locationClient, _locationRequest, this);

				// Starts a fresh timeout window; OnLocationChanged stops it when a real location
				// arrives.
				StartTimerIfNecessary(true);
			}
			else
			{
				// While a connection is in progress no error is raised; _pendingConnection makes
				// OnConnected finish the start.
				if (_locationClient == null || _locationClient.IsConnecting == false)
				{
					Logger.Error("_locationClient is null or client is not connected yet when starting to listen for location updates");
					InvokeError(AndroidLocationError.InternalError);
				}
			}


		}

		/// <summary>
		/// Returns the fused provider's last known location, or null when not connected. When the
		/// client is idle it also starts a connection, whose result reaches the caller later
		/// through OnConnected and _positionUpdated.
		/// </summary>
		public global::Android.Locations.Location ForceLocationUpdate()
		{
			if (_locationClient != null && _locationClient.IsConnected)
			{
				return LocationServices.FusedLocationApi.GetLastLocation(_locationClient);
			}
			if (_locationClient != null && !_locationClient.IsConnected && !_locationClient.IsConnecting)
			{
				_locationClient.Connect();
			}
			return null;
		}

		/// <summary>
		/// Stops the timer, removes location updates, disconnects both clients when connected, and
		/// nulls the position and error delegates so later callbacks reach no caller.
		/// </summary>
		public void DisconnectAndDispose()
		{
			Logger.Debug("Disconnecting and disposing AndroidLocationProvider");

			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}

			if (_locationClient != null && _locationClient.IsConnected)
			{
				LocationServices.FusedLocationApi.RemoveLocationUpdates(_locationClient, this);
				// Remove callbacks and listeners
				_locationClient.Disconnect();

			}
			if (_activityRecognitionClient != null && _activityRecognitionClient.IsConnected)
			{
				// Remove callbacks and listeners
				_activityRecognitionClient.Disconnect();
			}

			_errorCallback = null;
			_positionUpdated = null;
			_listening = false;
			
		}

		/// <summary>
		/// Raised on a thread-pool thread by System.Timers.Timer; with the default AutoReset it
		/// repeats every interval until stopped.
		/// </summary>
		private void HandleElapsed(object sender, ElapsedEventArgs e)
		{
			Logger.Debug("Timeout in location services");

			InvokeError(AndroidLocationError.TimedOut);
		}

		/// <summary>
		/// A null location keeps the timeout running and is still passed to the position callback;
		/// a real one stops the timer.
		/// </summary>
		public void OnLocationChanged(global::Android.Locations.Location p0)
		{
			if (p0 == null)
			{
				StartTimerIfNecessary(true);
			}
			else
			{
				StopTimerIfNecessary();
			}

			if (_positionUpdated != null)
			{
				_positionUpdated(p0);
			}

			if (p0 != null)
			{
				Logger.Debug("Got location update: " + p0.Latitude + ", " + p0.Longitude + " Acc: " + p0.Accuracy);
			}
		}

		/// <summary>
		/// Also fires when the activity recognition client connects, so each step checks which work
		/// is pending and which client is connected.
		/// </summary>
		public void OnConnected(Bundle p0)
		{
			Logger.Debug("Connected to location services");

			// With a position callback, the last known location is delivered at once; with none,
			// the timeout timer is started instead.
			if (_positionUpdated != null && _locationClient != null && _locationClient.IsConnected)
			{
				var loc = LocationServices.FusedLocationApi.GetLastLocation(_locationClient);
				if (loc != null)
				{
					// Hands the callback a new Location built from the fused one rather than the
					// instance returned by the API.
					_positionUpdated(new global::Android.Locations.Location(loc));
				}
			}
			else if (_locationClient != null && _timer != null)
			{
				_timer.Enabled = true;
				_timer.Start();
			}

			// Replays a StartListeningForUpdates call that arrived while disconnected.
			if (_pendingConnection)
			{
				_pendingConnection = false;
				StartListeningForUpdates();
			}

			// Flushes geofences queued while disconnected.
			if (_pendingGeofenceToAdd.Count > 0 && _locationClient.IsConnected)
			{
				Logger.Debug("Calling AddPendingGeofence in OnConnected");
				AddPendingGeofence();
			}

			if (_pendingGeofenceToRemove.Count > 0 && _locationClient.IsConnected)
			{
				Logger.Debug("Calling RemovePendingGeofence in OnConnected");
				RemovePendingGeofence();
			}

			// Replays a remove-all requested while disconnected; the flag is cleared first so it
			// runs once.
			if (_pendingRemoveAll)
			{
				_pendingRemoveAll = false;
				Logger.Debug("Calling RemoveAllGeofences");
				RemoveAllGeofences();
			}

			// Registration waits for the activity recognition client, which may connect before or
			// after this callback from the location client.
			if (_pendingActivityRecognitionConnection && _activityRecognitionClient.IsConnected)
			{
				Logger.Debug("Calling RegisterActivityRecognition");
				RegisterActivityRecognition();
			}
		}

		#region activity recognition stuff
		/// <summary>
		/// Builds the activity recognition client on first use. It shares this object's callbacks,
		/// so registration finishes in OnConnected when the client is not yet connected.
		/// </summary>
		public void EnableActivityDetection()
		{
			if (_activityRecognitionClient == null)
			{
				Logger.Debug("new-ing up an activity recognition client");

				_activityRecognitionClient = new GoogleApiClient.Builder(_context)
					.AddApi(ActivityRecognition.API)
					.AddConnectionCallbacks(this)
					.AddOnConnectionFailedListener(this)
					.Build();
			}

			if (_activityRecognitionClient.IsConnected)
			{
				RegisterActivityRecognition();
			}
			else
			{
				// A client already connecting is left alone; its OnConnected handles registration
				// when the pending flag is set.
				if (_activityRecognitionClient.IsConnecting == false)
				{
					Logger.Debug("connecting to activity recognition client");
					_pendingActivityRecognitionConnection = true;
					_activityRecognitionClient.Connect();
				}
			}
		}

		private void RegisterActivityRecognition()
		{
			// Cleared first so a later OnConnected from the location client does not register a
			// second time.
			_pendingActivityRecognitionConnection = false;

			Logger.Debug("connected to activity recognition. hooking up pending intent listener");
			// Updates are delivered through the pending intent from ActivityDetectionService, not
			// through this object.
			ActivityRecognition.ActivityRecognitionApi.RequestActivityUpdates(_activityRecognitionClient, ACTIVITY_RECOGNITION_TIME, ActivityDetectionService.GetPendingIntent());
		}

		public void DisableActivityDetection()
		{
			// Cleared even when disconnected, so a connection still in progress does not register
			// afterwards.
			_pendingActivityRecognitionConnection = false;

			if (_activityRecognitionClient != null && _activityRecognitionClient.IsConnected)
			{
				Logger.Debug("disconnecting car memory listener...");
				ActivityRecognition.ActivityRecognitionApi.RemoveActivityUpdates(_activityRecognitionClient, ActivityDetectionService.GetPendingIntent());
				_activityRecognitionClient.Disconnect();
			}
		}
		#endregion

		/// <summary>
		/// A resolution is attempted only when the context is an Activity; otherwise
		/// CannotConnectToGooglePlayServices is reported.
		/// </summary>
		public void OnConnectionFailed(ConnectionResult p0)
		{
			if (p0.HasResolution && _context is Activity)
			{
				// Start an Activity that tries to resolve the error
				try
				{
					p0.StartResolutionForResult((Activity)_context, CONNECTION_FAILURE_RESOLUTION_REQUEST);
					// Reported right after the resolution activity is launched; if launching
					// throws SendIntentException, no error is reported.
					InvokeError(AndroidLocationError.MustDownloadGooglePlayServices);
				}
				catch (IntentSender.SendIntentException) { }
			}
			else
			{
				Logger.Error("OnConnectionFailed - no resolution");
				InvokeError(AndroidLocationError.CannotConnectToGooglePlayServices);
			}
		}

		public void OnConnectionSuspended(int cause)
		{
			var causeDescription = (cause == CAUSE_NETWORK_LOST ? "Network Lost" : "Service Disconnected");
			Logger.Debug("Disconnected from location services because of " + causeDescription);

			// Clearing _listening lets the next StartListeningForUpdates issue a new location
			// request.
			_listening = false;
			InvokeError(AndroidLocationError.ConnectionSuspended);
		}

		/// <summary>
		/// _timeout.Value is read only when _timer exists, and the timer exists only when a timeout
		/// was given. Re-setting Interval restarts the countdown from zero.
		/// </summary>
		private void StartTimerIfNecessary(bool restart = true)
		{
			if (_timer != null)
			{
				if (restart)
				{
					_timer.Interval = _timeout.Value * 1000;
				}
				_timer.Enabled = true;
				_timer.Start();
			}
		}

		private void StopTimerIfNecessary()
		{
			if (_timer != null)
			{
				_timer.Stop();
			}
		}

		/// <summary>
		/// Returns the new region's request id at once; registration is asynchronous and its
		/// outcome comes through the registration-success or error callback.
		/// </summary>
		public string AddGeofence(global::Android.Locations.Location geolocation, int memoryIndex)
		{
			string requestId;
			lock (_addLock)
			{
				var regionToAdd = GoogleGeofenceHelpers.CreateRegion(geolocation, memoryIndex);
				requestId = regionToAdd.RequestId;
				_pendingGeofenceToAdd.Add(regionToAdd);
			}

			// When disconnected the region stays queued and OnConnected sends it.
			if (_locationClient.IsConnected)
			{
				Logger.Debug("Calling AddPendingGeofence in AddGeofence");
				AddPendingGeofence();
			}

			return requestId;

		}

		/// <summary>
		/// Sends the whole pending list, including entries still in flight from an earlier call;
		/// the result callback prunes by request id.
		/// </summary>
		private void AddPendingGeofence()
		{
			lock (_addLock)
			{
				//Release 1.9.0 - there was a bug where it wouldnt call the callback or the async it wouldnt do anything. Potential fix,
				//solution was to make the memory local to this class and not in a helper class since there was a thread issue where the $memories was in a different
				//thread and would be replaced by a new instance in a different thread so the async would wouldnt be able to find the class
				LocationServices.GeofencingApi.AddGeofences(
				   _locationClient,
				   // The GeofenceRequest object.
				   GoogleGeofenceHelpers.GetGeoFencingRequest(_pendingGeofenceToAdd),
				   // A pending intent that that is reused when calling removeGeofences(). This
				   // pending intent is used to generate an intent when a matched geofence
				   // transition is observed.
				   AndroidGeofenceHelpers.GetGeofencePendingIntent()
			   ).SetResultCallback(
					// The callback method, which implements PendingResult.
					new AddGeoFenceResult(this, _pendingGeofenceToAdd)
				);
			}
		}

		/// <summary>
		/// The key is converted by GoogleGeofenceHelpers.CreateRegionToRemove before it is queued.
		/// </summary>
		public void RemoveGeofence(string key)
		{
			lock (_removeLock)
			{

				_pendingGeofenceToRemove.Add(GoogleGeofenceHelpers.CreateRegionToRemove(key));
			}

			if (_locationClient.IsConnected)
			{
				Logger.Debug("Calling RemovePendingGeofence in RemoveGeoFence");
				RemovePendingGeofence();
			}
		}

		/// <summary>
		/// Sends every queued id; RemoveGeoFenceResult removes the sent ids from the list when the
		/// result arrives.
		/// </summary>
		private void RemovePendingGeofence()
		{
			lock (_removeLock)
			{
				LocationServices.GeofencingApi.RemoveGeofences(
				  _locationClient,
				  _pendingGeofenceToRemove).SetResultCallback(new RemoveGeoFenceResult(this, _pendingGeofenceToRemove));
			}
		}

		/// <summary>
		/// Removes every geofence registered with the shared geofence pending intent; when
		/// disconnected the request is deferred to OnConnected.
		/// </summary>
		public void RemoveAllGeofences()
		{
			if (_locationClient.IsConnected)
			{
				PendingIntent removeAllIntent = AndroidGeofenceHelpers.GetGeofencePendingIntent();
				LocationServices.GeofencingApi.RemoveGeofences(
					_locationClient,
					removeAllIntent).SetResultCallback(new RemoveGeoFenceResultByPendingIntent(this, removeAllIntent));
			}
			else
			{
				_pendingRemoveAll = true;
			}
		}

		/// <summary>
		/// Errors raised after DisconnectAndDispose are dropped, because the delegate is null by
		/// then.
		/// </summary>
		private void InvokeError(AndroidLocationError error)
		{
			if (_errorCallback != null)
			{
				_errorCallback(error);
			}
		}

		private void InvokeRegistrationSuccess()
		{
			if (_geofenceRegistrationSucceeded != null)
			{
				_geofenceRegistrationSucceeded();
			}
		}

		private void InvokeUnregistrationSuccess()
		{
			if (_geofenceUnregistrationSucceeded != null)
			{
				_geofenceUnregistrationSucceeded();
			}
		}
	}

	/// <summary>
	/// Constants used to establish the state of the areas-of-interest. 
	/// </summary>
	public static class LocationConstants
	{
		public const int RADIUS = 300;

		public static string KEY_PREFIX = "com.zenrovio.xf.regionid-";
	}

	/// <summary>
	/// Values passed to the error callback: TimedOut from the timer, ConnectionSuspended and the
	/// Play Services values from connection callbacks, the geofence values from the result
	/// callbacks, and InternalError when listening starts with no usable client.
	/// </summary>
	public enum AndroidLocationError
	{
		InternalError,
		MustDownloadGooglePlayServices,
		CannotConnectToGooglePlayServices,
		TimedOut,
		CouldNotAddGeofence,
		CouldNotRemoveGeofence,
		ConnectionSuspended
	}

	public interface IActivityDetectionListener : IDisposable
	{
		event EventHandler<ActivityDetectionChangedEventArgs> ActivityUpdated;
		void EnableCarMemory();
		void DisableCarMemory();
	}

	public interface IGenericGeofence
	{
		string RequestId { get; }
	}

	/// <summary>
	/// Implemented by GoogleLocationProvider; AddGeofence returns the request id that
	/// RemoveGeofence later takes.
	/// </summary>
	public interface IGenericLocationProvider
	{
		void StartListeningForUpdates();
		global::Android.Locations.Location ForceLocationUpdate();
		void RemoveGeofence(string memoryId);
		string AddGeofence(global::Android.Locations.Location location, int memoryIndex);
		void EnableActivityDetection();
		void DisableActivityDetection();
		void DisconnectAndDispose();
	}
}
