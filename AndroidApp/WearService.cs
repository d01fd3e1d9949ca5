/*
 * Pushes hearing aid state to a paired wearable through the Wearable API. Each handled intent
 * writes volume, connection and memory-list data items, then sends a start message to every
 * connected node. An intent whose display flag is false also triggers a stop message. The API
 * client is built and connected lazily with a blocking connect, and reused while it stays
 * connected. Removing the app's task sends the stop message on a background task.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.Runtime;
using Android.Util;

using evlaLio.CoreService.Android;
using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Location;
using evlaLio.Logic;
using evlaLio.Data.Android;

namespace AndroidApp
{
	[Service]
	[IntentFilter (new[] { "com.zenrovio.xf.wear" })]
	public class WearService : IntentService
	{
		private const string TAG = "WearService";
		// This is a boolean extra read by OnHandleIntent. A missing extra counts as true, so only
		// an explicit false sends the stop message.
		public static string KEY_DISPLAY_NOTIFICATION = "KeyDisplayNotification";

		private GoogleApiClient _googleApiClient;

		// BlockingConnect cannot run on the main thread, so this getter is read from the
		// IntentService worker or from a thread-pool task. It returns null on a failed or
		// timed-out connect, and the next read retries with a new client.
		private GoogleApiClient GoogleApiClient
		{
			get
			{
				Log.Debug (TAG, "Trying to get GoogleApiClient");

				if (_googleApiClient != null && _googleApiClient.IsConnected)
				{
					return _googleApiClient;
				}

				Log.Debug (TAG, "Building GoogleApiClient");

				_googleApiClient = new GoogleApiClient.Builder (this)
					.AddApi (WearableClass.API)
					.Build ();

				Log.Debug (TAG, "GoogleApiClient Build completed.");

				try
				{
					// Waits at most 900 ms; a timeout comes back as a non-success result and is
					// treated as a failure.
					ConnectionResult connectionResult = _googleApiClient.BlockingConnect (900, Java.Util.Concurrent.TimeUnit.Milliseconds);

					Log.Debug (TAG, "GoogleApiClient Connect completed");

					if (connectionResult.ErrorCode != ConnectionResult.Success)
					{
						Log.Debug (TAG, "Api Connection failed.");

						return null;
					}
				}
				catch (Exception ex)
				{
					Log.Debug (TAG, "Connect Failed!\n" + ex.Message);

					return null;
				}

				return _googleApiClient;
			}
		}

		protected override void OnHandleIntent (Intent intent)
		{
			Logger.Debug ("WearService has recd a message.");
			bool displayNotification = intent.GetBooleanExtra (KEY_DISPLAY_NOTIFICATION, true);
			SendDataToWearable ();
			if (!displayNotification)
			{
				StopNotificationOnWearable ();
			}
		}

		public override void OnTaskRemoved (Intent rootIntent)
		{
			Log.Debug (TAG, "Task is being removed.");

			// Runs on a thread-pool task because sending goes through the blocking connect in the
			// client getter, and this callback arrives on the main thread.
			System.Threading.Tasks.Task.Run (() => StopNotificationOnWearable ());

			base.OnTaskRemoved (rootIntent);
		}

		private void StopNotificationOnWearable ()
		{
			Logger.Debug ("Sending remove notification msg to wearable.");

			Log.Debug (TAG, "Sending remove notification msg to wearable.");

			try
			{
				// The message carries an empty payload; only the path tells the wearable what to
				// do.
				SendMessageToWearable (WearableConstants.SERVICE_STOP_MSG, System.Text.Encoding.UTF8.GetBytes (""), GoogleApiClient);
			}
			catch (Exception e)
			{
				Log.Error (TAG, e.Message);
			}
		}

		void SendDataToWearable ()
		{
			var firstSelectedAid = ConnectionState.Instance.AidDispenser.GetAid (FittingSide.Left);
			var secondSelectedAid = ConnectionState.Instance.AidDispenser.GetAid (FittingSide.Right);

			// GetVolume is not nullable
			var leftVolume = (firstSelectedAid != null) ? firstSelectedAid.Volume : 0;
			var rightVolume = (secondSelectedAid != null) ? secondSelectedAid.Volume : 0;

			var mute = CommonServiceHelper.IsMuted ();

			try
			{
				Log.Debug (TAG, "Attempting write to DataMap");

				// Each PutDataItem reads the GoogleApiClient property again. It returns the cached
				// client while connected and reconnects otherwise.
				WearableClass.DataApi.PutDataItem (GoogleApiClient, VolumeToPutDataRequest (leftVolume, rightVolume, mute));
				// Each connection flag is derived from whether GetAid returned an aid for that
				// side.
				WearableClass.DataApi.PutDataItem (GoogleApiClient, ConnectionStatusToPutDataRequest (firstSelectedAid != null, secondSelectedAid != null));
				var memoryList = MemoryListToPutDataRequest ();
				if (memoryList != null)
				{
					WearableClass.DataApi.PutDataItem (GoogleApiClient, memoryList);
				}

				Log.Debug (TAG, "Write to Map completed.");

				// The start message goes out only if every data write above completed without
				// throwing.
				SendMessageToWearable (WearableConstants.SERVICE_START_MSG, System.Text.Encoding.UTF8.GetBytes (""), GoogleApiClient);
				Log.Debug (TAG, "Message sent to Wearable.");
			}
			catch (Exception e)
			{
				Log.Error (TAG, e.Message);
			}
		}

		private PutDataRequest MemoryListToPutDataRequest ()
		{
			var putDataMapRequest = PutDataMapRequest.Create (WearableConstants.MEM_PATH);
			var dataMap = putDataMapRequest.DataMap;
			// Uses the left aid when present and the right otherwise. It returns null if that side
			// has no aid, which makes SendDataToWearable skip the memory item.
			var fittingSide = (ConnectionState.Instance.AidDispenser.LeftAid != null) ? FittingSide.Left : FittingSide.Right;
			if (ConnectionState.Instance.AidDispenser.GetAid (fittingSide) == null)
			{
				Logger.Debug ("WearService:MemoryListToPutDataRequest: No aids detected");
				return null;
			}

			var memories = ConnectionState.Instance.AidDispenser.GetMemoryProvider ().ProfessionalMemories.ToArray ();

			// Both arrays are sized to all professional memories, so a skipped autostream entry
			// stays as a gap. For example, indexes 0, autostream, 2 give names A, null, C and
			// indexes 0, 0, 2.
			string[] professionalNameArray = new string[memories.Length];
			long[] professionalIndexArray = new long[memories.Length];
			int currentMemoryIndex = 0;

			var tmpName = ConnectionState.Instance.AidDispenser.GetAid (fittingSide).ActiveMemory.Name;
			Logger.Debug ("WearService: Updating memory list with name " + tmpName);

			for (int i = 0; i < memories.Length; i++)
			{
				// Don't add autostream memories
				if (memories[i].MemoryIndex != Constants.AutostreamMemoryIndex)
				{
					professionalNameArray[i] = memories[i].Name;
					professionalIndexArray[i] = memories[i].MemoryIndex;
				}
			}

			// A professional active memory sets the current index directly. A user-created one is
			// resolved by name in the custom loop below, and stays 0 if no name matches or no
			// professional memories exist.
			if (!ConnectionState.Instance.AidDispenser.GetAid (fittingSide).ActiveMemory.IsUserCreated)
			{
				currentMemoryIndex = ConnectionState.Instance.AidDispenser.GetAid (fittingSide).ActiveMemory.MemoryIndex;
			}

			var customMemories = ConnectionState.Instance.AidDispenser.GetMemoryProvider ().CustomMemories.ToArray ();
			string[] customNameArray = new string[customMemories.Length];
			long[] customIndexArray = new long[customMemories.Length];

			//Only get custom memories if professional memories exist
			//else Android crashes when it tries to send empty array
			if (memories.Length != 0)
			{
				for (int i = 0; i < customMemories.Length; i++)
				{
					customNameArray[i] = customMemories[i].Name;
					customIndexArray[i] = customMemories[i].MemoryIndex;

					// Some wearable magic happens here so update the checkmark correctly when custom memories are updated
					// when there's only 1 memory available
					if (tmpName == customNameArray[i])
					{
						// With duplicate custom names, the last match wins.
						currentMemoryIndex = (int)customIndexArray[i];
					}
				}
			}
			else
			{
				customNameArray = new string[0];
				customIndexArray = new long[0];
			}

			dataMap.PutStringArray (WearableConstants.MEM_PROFESSIONAL_NAME_LIST, professionalNameArray);
			dataMap.PutLongArray (WearableConstants.MEM_PROFESSIONAL_INDEX_LIST, professionalIndexArray);
			dataMap.PutStringArray (WearableConstants.MEM_CUSTOM_NAME_LIST, customNameArray);
			dataMap.PutLongArray (WearableConstants.MEM_CUSTOM_INDEX_LIST, customIndexArray);
			dataMap.PutInt (WearableConstants.MEM_CURRENT_MEMORY, currentMemoryIndex);

			var request = putDataMapRequest.AsPutDataRequest ();
			// Only the memory list is marked urgent; the volume and connection requests use
			// default priority.
			request.SetUrgent ();

			return request;
		}

		PutDataRequest VolumeToPutDataRequest (int leftVolume, int rightVolume, bool mute)
		{
			var putDataMapRequest = PutDataMapRequest.Create (WearableConstants.VOL_PATH);
			var dataMap = putDataMapRequest.DataMap;
			dataMap.PutInt (WearableConstants.VOL_LEFT_VAL, leftVolume);
			dataMap.PutInt (WearableConstants.VOL_RIGHT_VAL, rightVolume);
			// The average uses integer division, so volumes 5 and 8 give 6.
			dataMap.PutInt (WearableConstants.VOL_AVG_VAL, (leftVolume + rightVolume) / 2);
			dataMap.PutBoolean (WearableConstants.VOL_MUTE, mute);

			return putDataMapRequest.AsPutDataRequest ();
		}

		PutDataRequest ConnectionStatusToPutDataRequest (bool isLeftAidConnected, bool isRightAidConnected)
		{
			Log.Debug (TAG, "Left Connected: " + isLeftAidConnected + " Right Connected: " + isRightAidConnected);

			var putDataMapRequest = PutDataMapRequest.Create (WearableConstants.CONNECTION_PATH);
			var dataMap = putDataMapRequest.DataMap;
			dataMap.PutBoolean (WearableConstants.LEFT_AID_CONNECTED, isLeftAidConnected);
			dataMap.PutBoolean (WearableConstants.RIGHT_AID_CONNECTED, isRightAidConnected);

			return putDataMapRequest.AsPutDataRequest ();
		}

		public void SendMessageToWearable (string path, byte[] data, GoogleApiClient googleApiClient)
		{
			try
			{
				// The node lookup is asynchronous. Sending happens in the callback for each node
				// connected at that moment, and with no nodes nothing is sent.
				WearableClass.NodeApi.GetConnectedNodes (googleApiClient)
					.SetResultCallback (new SendMessageResultCallback (path, data, googleApiClient));
			}
			catch (Exception e)
			{
				Log.Error (TAG, e.Message);
			}
		}

		// Holds the path, payload and client until the node list arrives, then sends one message
		// per node. A failure on one node is logged, and the remaining nodes are still tried.
		private class SendMessageResultCallback : Java.Lang.Object, IResultCallback
		{
			private string path;
			private byte[] data;
			GoogleApiClient act;

			public SendMessageResultCallback (string path, byte[] data, GoogleApiClient googleApiClient)
			{
				act = googleApiClient;
				this.path = path;
				this.data = data;
			}

			public void OnResult (Java.Lang.Object obj)
			{
				var result = obj.JavaCast<INodeApiGetConnectedNodesResult> ();
				foreach (var node in result.Nodes)
				{
					Logger.Debug ("Sending msg using path: " + path);
					Log.Debug (TAG, "Sending msg using path: " + path);

					try
					{
						WearableClass.MessageApi.SendMessage (act, node.Id, path, data);
					}
					catch (Exception e)
					{
						Log.Error (TAG, e.Message);
					}
				}
			}
		}


		// IntentService needs its worker thread name passed to the base constructor.
		public WearService () : base ("WearService")
		{
		}
	}
}
