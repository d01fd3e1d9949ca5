// Stands in for Google Play services' Android.Gms.Common, .Common.Apis and .Common.Data: play services
// count as present; an API client connects at once (on the main looper) to in-process APIs that reach
// nothing outside the process; pending results report success.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
		public const int NetworkError = 7;
		public const int InternalError = 8;
		public const int Canceled = 13;

		public ConnectionResult(int statusCode) { ErrorCode = statusCode; }

		public int ErrorCode { get; }
		public bool IsSuccess { get { return ErrorCode == Success; } }
		public bool HasResolution { get { return false; } }
		public string ErrorMessage { get { return null; } }

		public void StartResolutionForResult(Android.App.Activity activity, int requestCode)
		{
			throw new Android.Content.IntentSender.SendIntentException("No resolution for error " + ErrorCode);
		}
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		/// <summary>Play services are on the stand-in phone (in-process stand-ins).</summary>
		public int IsGooglePlayServicesAvailable(Context context) { return ConnectionResult.Success; }
		public bool IsUserResolvableError(int errorCode) { return false; }

		public Android.App.Dialog GetErrorDialog(Android.App.Activity activity, int errorCode, int requestCode)
		{
			return new Android.App.AlertDialog.Builder(activity).SetMessage("Google Play services error " + errorCode).Create();
		}
	}

	public static class GooglePlayServicesUtil
	{
		public static int IsGooglePlayServicesAvailable(Context context) { return GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context); }
	}
}

namespace Android.Gms.Common.Apis
{
	public interface IResult : IJavaObject
	{
		Statuses Status { get; }
	}

	public interface IResultCallback : IJavaObject
	{
		void OnResult(Java.Lang.Object result);
	}

	public static class CommonStatusCodes
	{
		public const int Success = 0;
		public const int Error = 13;
		public const int Timeout = 15;
	}

	/// <summary>A status result (Xamarin's name for com.google.android.gms.common.api.Status).</summary>
	public sealed class Statuses : Java.Lang.Object, IResult
	{
		public static readonly Statuses ResultSuccess = new Statuses(CommonStatusCodes.Success);

		public Statuses(int statusCode) { StatusCode = statusCode; }
		public Statuses(int statusCode, string statusMessage) : this(statusCode) { StatusMessage = statusMessage; }

		public int StatusCode { get; }
		public string StatusMessage { get; }
		public bool IsSuccess { get { return StatusCode == CommonStatusCodes.Success; } }
		/// <summary>
		/// Fixed false here whatever the status code; Play services derives cancellation and
		/// interruption from the code.
		/// </summary>
		public bool IsCanceled { get { return false; } }
		public bool IsInterrupted { get { return false; } }
		Statuses IResult.Status { get { return this; } }
	}

	/// <summary>A result that is ready at once; its callback runs on the main looper.</summary>
	public class PendingResult : Java.Lang.Object
	{
		readonly Java.Lang.Object _result;

		public PendingResult(Java.Lang.Object result) { _result = result; }

		public void SetResultCallback(IResultCallback callback)
		{
			Android.App.ActivityThread.Post(() => callback.OnResult(_result));
		}

		public Java.Lang.Object Await() { return _result; }
		public Java.Lang.Object Await(long time, Java.Util.Concurrent.TimeUnit units) { return _result; }
		/// <summary>
		/// Does nothing here, so a callback already set still runs; in Play services a canceled
		/// result's callback is never called.
		/// </summary>
		public void Cancel() { }
	}

	/// <summary>A Play services API a client can be built with.</summary>
	public sealed class Api : Java.Lang.Object
	{
		public Api(string name) { Name = name; }
		public string Name { get; }
	}

	public class GoogleApiClient : Java.Lang.Object
	{
		public interface IConnectionCallbacks : IJavaObject
		{
			void OnConnected(Bundle connectionHint);
			void OnConnectionSuspended(int cause);
		}

		public interface IOnConnectionFailedListener : IJavaObject
		{
			void OnConnectionFailed(ConnectionResult result);
		}

		readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();
		readonly List<Api> _apis = new List<Api>();

		public bool IsConnected { get; private set; }
		public bool IsConnecting { get; private set; }

		/// <summary>Connects to the in-process play services: OnConnected runs on the main looper.</summary>
		public void Connect()
		{
			if (IsConnected || IsConnecting)
				return;
			IsConnecting = true;
			Android.App.ActivityThread.Post(() =>
			{
				if (!IsConnecting)
					return;
				IsConnecting = false;
				IsConnected = true;
				foreach (var c in _callbacks.ToArray())
					c.OnConnected(null);
			});
		}

		public ConnectionResult BlockingConnect() { IsConnecting = false; IsConnected = true; return new ConnectionResult(ConnectionResult.Success); }
		public ConnectionResult BlockingConnect(long timeout, Java.Util.Concurrent.TimeUnit unit) { return BlockingConnect(); }

		public void Disconnect()
		{
			IsConnecting = false;
			IsConnected = false;
		}

		public void RegisterConnectionCallbacks(IConnectionCallbacks listener) { _callbacks.Add(listener); }
		public void UnregisterConnectionCallbacks(IConnectionCallbacks listener) { _callbacks.Remove(listener); }

		public class Builder : Java.Lang.Object
		{
			readonly GoogleApiClient _client = new GoogleApiClient();

			public Builder(Context context) { }

			public Builder AddApi(Api api) { _client._apis.Add(api); return this; }
			public Builder AddConnectionCallbacks(IConnectionCallbacks listener) { _client._callbacks.Add(listener); return this; }
			/// <summary>
			/// The listener is dropped here, and connecting never fails in this stub, whereas Play
			/// services calls it when a connection fails.
			/// </summary>
			public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) { return this; }
			public GoogleApiClient Build() { return _client; }
		}
	}
}

namespace Android.Gms.Common.Data
{
	public static class FreezableUtils
	{
		/// <summary>Copies the items of a buffer, which stay valid after it is closed.</summary>
		public static IList<Java.Lang.Object> FreezeIterable(System.Collections.IEnumerable iterable)
		{
			var list = new List<Java.Lang.Object>();
			foreach (Java.Lang.Object o in iterable)
				list.Add(o);
			return list;
		}
	}

	/// <summary>A buffer of results (data events) that can be iterated.</summary>
	public abstract class AbstractDataBuffer : Java.Lang.Object, System.Collections.IEnumerable
	{
		protected readonly List<Java.Lang.Object> Items = new List<Java.Lang.Object>();

		public int Count { get { return Items.Count; } }
		public Java.Lang.Object Get(int index) { return Items[index]; }
		/// <summary>
		/// Does nothing here, so items stay readable after release; Play services frees the
		/// buffer's data on release.
		/// </summary>
		public void Release() { }
		public System.Collections.IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
	}
}
