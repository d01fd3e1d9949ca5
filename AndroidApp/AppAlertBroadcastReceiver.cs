/*
 * Relays two app-wide broadcasts to C# events. The receiver registers itself with the application
 * context as soon as it is constructed and listens for the custom-memory-corrupted and
 * different-memory-count actions. OnReceive then raises the matching event.
 */
using Android.Content;
using Android.App;
using Android.OS;
using evlaLio.Common;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Animation;
using MainActivity = AndroidApp.Activities.MainActivity;
using evlaLio.Bluetooth;
using evlaLio.Logic;
using Android.Support.V4.App;
using Java.IO;

namespace AndroidApp 
{
	public class AppAlertBroadcastReceiver : BroadcastReceiver
	{
		public event System.EventHandler CustomMemoryCorrupted;
		public event System.EventHandler DifferentNumberOfMemoriesPerSide;

		public AppAlertBroadcastReceiver()
		{
			// Registration happens in the constructor, so any broadcast sent before a subscriber
			// attaches to the events is not seen by that subscriber.
			Register();
		}

		void Register()
		{
			Android.App.Application.Context.RegisterReceiver(this, GetIntentFilter());
		}

		static IntentFilter GetIntentFilter()
		{
			IntentFilter filter = new IntentFilter();
			filter.AddAction (Constants.SerializedCustomMemoryCorruptedEvent);
			filter.AddAction(Constants.DifferentNumberOfMemoriesPerSideEvent);
			return filter;
		}

		/// <summary>
		/// A null intent is ignored, and so is any action that is not one of the two registered
		/// action strings.
		/// </summary>
		public override void OnReceive(Context context, Intent intent)
		{
			if(intent == null)
			{
				return;
			}

			if (intent.Action == Constants.SerializedCustomMemoryCorruptedEvent) 
			{
				CustomMemoryCorrupted.SafeInvoke (this, System.EventArgs.Empty);

			} 
			else if(intent.Action == Constants.DifferentNumberOfMemoriesPerSideEvent)
			{
				DifferentNumberOfMemoriesPerSide.SafeInvoke(this, System.EventArgs.Empty);
			}
		}
	}
}
