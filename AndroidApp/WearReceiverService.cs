/*
 * Receives data and message events from a paired wearable and turns them into app actions. Changed
 * data items are checked only for exception reports from the watch, which are logged and sent as
 * an analytics event. Messages on the volume path map a command string to a volume or mute intent
 * of the external service, followed by an analytics event. Messages on the memory path either
 * request home settings or switch memory. The intent filter registers for data-changed and
 * message-received events on wear URIs with two path prefixes.
 */
using System;

using Android.App;
using Android.Gms.Wearable;
using Android.Gms.Common.Data;
using Android.Runtime;
using Android.Util;

using evlaLio.Common;
using evlaLio.Common.Android;

using System.Collections.Generic;

namespace AndroidApp
{
	[Service]
	[IntentFilter (new[] { "com.google.android.gms.wearable.DATA_CHANGED", "com.google.android.gms.wearable.MESSAGE_RECEIVED" },
		DataScheme = "wear", DataHost = "*", DataPathPrefixes = new[] { "/Vol_Path", "/Mem_Path" })]
	public class WearReceiverService : WearableListenerService
	{
		private const string TAG = "WearReceiverService";

		public override void OnCreate ()
		{
			base.OnCreate ();
			Log.Debug (TAG, "On Create()");
		}

		public override void OnDataChanged (DataEventBuffer dataEvents)
		{
			base.OnDataChanged (dataEvents);
			Log.Debug (TAG, "OnDataChanged");

			// Freezing copies the events so they stay usable after the buffer is closed on the
			// next line.
			var events = FreezableUtils.FreezeIterable (dataEvents);

			dataEvents.Close ();

			foreach (var item in events)
			{
				// Frozen items come back as plain Java objects, so each is cast to IDataEvent
				// through JavaCast rather than with a C# cast.
				var ev = (item as Java.Lang.Object).JavaCast<IDataEvent> ();

				// Only changed items are handled; deleted items are ignored.
				if (ev.Type == DataEvent.TypeChanged)
				{
					IDataItem item2 = ev.DataItem;

					var map = DataMapItem.FromDataItem (item2).DataMap;
					// Among changed items, only exception reports are acted on; all other paths
					// are ignored here.
					if (item2.Uri.Path == WearableConstants.EXCEPTION_PATH)
					{
						var message = map.GetString (WearableConstants.EXCEPTION_MESSAGE);
						Log.Error (TAG, "Error from Wear: " + message);
						Logger.Error ("Error from Wear: " + message);

						string eventName = WearableConstants.FLURRY_EXCEPTION_EVENT;
						var dictionary = new Dictionary<string, string> ();
						dictionary.Add (WearableConstants.FLURRY_EXCEPTION_MESSAGE, message);
						Logger.AnalyticsEvent (eventName, dictionary);
					}
				}
			}
		}

		public override void OnMessageReceived (IMessageEvent messageEvent)
		{
			base.OnMessageReceived (messageEvent);

			// The payload is decoded as a DataMap before the path is checked, so both branches
			// read from the same map.
			var map = DataMap.FromByteArray (messageEvent.GetData ());

			if (messageEvent.Path.Equals (WearableConstants.VOL_PATH))
			{
				// The VOL string selects one command. The unsided up and down commands call
				// GetVolumeIntent with one argument, while the sided ones pass LEFT or RIGHT
				// first. An unmatched string sends nothing.
				if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_UP))
				{
					TrulinkExternalService.GetVolumeIntent (true).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_INCREASE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
				else if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_DOWN))
				{
					TrulinkExternalService.GetVolumeIntent (false).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_DECREASE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
				else if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_LEFT_UP))
				{
					TrulinkExternalService.GetVolumeIntent (WearableConstants.LEFT, true).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_INCREASE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
				else if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_RIGHT_UP))
				{
					TrulinkExternalService.GetVolumeIntent (WearableConstants.RIGHT, true).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_INCREASE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
				else if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_LEFT_DOWN))
				{
					TrulinkExternalService.GetVolumeIntent (WearableConstants.LEFT, false).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_DECREASE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
				else if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_RIGHT_DOWN))
				{
					TrulinkExternalService.GetVolumeIntent (WearableConstants.RIGHT, false).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_DECREASE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
				else if (map.GetString (WearableConstants.VOL).Equals (WearableConstants.VOL_MUTE))
				{
					// Mute toggles. When every active aid is at volume 0, IsMuted is true and
					// GetMuteIntent receives false.
					var mute = !CommonServiceHelper.IsMuted ();
					TrulinkExternalService.GetMuteIntent (mute).Send ();

					string eventName = WearableConstants.FLURRY_WEAR_EVENT;
					var dictionary = new Dictionary<string, string> ();
					dictionary.Add (WearableConstants.FLURRY_WEAR_VOL, WearableConstants.FLURRY_WEAR_MUTE);
					Logger.AnalyticsEvent (eventName, dictionary);
				}
			}
			else if (messageEvent.Path.Equals (WearableConstants.MEM_PATH))
			{
				// A non-empty home-settings entry takes precedence. Otherwise the message is
				// treated as a memory change, and the integer stored under the current-memory key
				// is sent.
				if (!string.IsNullOrEmpty (map.GetString (WearableConstants.MEM_HOME_SETTINGS)))
				{
					TrulinkExternalService.GetHomeSettingsIntent ().Send ();
				}
				else
				{
					Log.Debug (TAG, "received memory update");
					TrulinkExternalService.GetChangeMemoryIntent (map.GetInt (WearableConstants.MEM_CURRENT_MEMORY)).Send ();
				}
			}

			Log.Debug (TAG, "On Message Rcd");
		}
	}
}
