/*
 * Broadcast receiver that raises MessagedReceived with the action string of each intent it
 * receives. The params constructor registers it on the application context for the given actions,
 * and Dispose unregisters it.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace evlaLio.Common.Android
{
	[BroadcastReceiver()]
	public class GenericMessageListener : BroadcastReceiver
	{
		public event EventHandler<StringEventArgs> MessagedReceived;
		bool registered;
		/// <summary>
		/// An instance made this way is never registered, so Dispose does not unregister it.
		/// </summary>
		public GenericMessageListener() { }

		public GenericMessageListener(params String[] actionsToListenFor)
		{
			Register(actionsToListenFor);
		}

		void Register(params String[] actions)
		{
			var filter = new IntentFilter();

			foreach (String action in actions)
			{
				filter.AddAction(action);
			}
			Application.Context.RegisterReceiver(this, filter);
			registered = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (registered)
			{
				// The flag is cleared before unregistering, so a second Dispose call does not
				// unregister again.
				registered = false;
				Application.Context.UnregisterReceiver(this);
			}
			base.Dispose(disposing);
		}

		public override void OnReceive(Context context, Intent intent)
		{
			// Null intents are dropped, and only the action string is passed on, not any extras.
			if (intent != null)
			{
				MessagedReceived.SafeInvoke(this, new StringEventArgs() { Value = intent.Action });
			}
		}
	}
}
