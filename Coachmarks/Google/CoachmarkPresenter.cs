/*
 * Turns app-wide Android broadcasts into .NET events for coachmark control. One receiver listens
 * for dismiss and refresh actions, and passes the refresh payload string in StringEventArgs. A
 * second receiver registers itself when it is constructed and raises DismissCompleted on each
 * broadcast it receives. Both receivers register on the application context, so each must be
 * unregistered on teardown.
 */
using Android.Content;
using Coachmarks.Core;
using Coachmarks.Core.Abstract;
using System;

namespace Coachmarks.Google
{
	internal class DataPassingWrapper
	{
		public Sequence Sequence { get; set; }

		public PagingOptions PagingOptions { get; set; }
	}

	[BroadcastReceiver]
    internal class CoachmarksBroadcastReceiver : BroadcastReceiver
	{
		internal const string KEY_DISMISS = "com.zenrovio.coachmarks.dismiss";
		internal const string KEY_REFRESH = "com.zenrovio.coachmarks.refresh";

		public event EventHandler Dismiss;
		public event EventHandler<StringEventArgs> Refresh;

        internal void Register()
		{
			// The same instance is registered under two filters, and the single UnregisterReceiver
			// call removes both.
			global::Android.App.Application.Context.RegisterReceiver(this, new IntentFilter(KEY_DISMISS));
			global::Android.App.Application.Context.RegisterReceiver(this, new IntentFilter(KEY_REFRESH));
		}

		internal void Unregister()
		{
			global::Android.App.Application.Context.UnregisterReceiver(this);
		}

		public override void OnReceive(Context context, Intent intent)
		{
			var action = intent.Action;

			if(action.Equals(KEY_DISMISS))
            {
                if (Dismiss != null)
                    Dismiss(this, EventArgs.Empty);
            }

            else if (action.Equals(KEY_REFRESH))
            {
                if (Refresh != null)
                {
                    // An event is raised only when a handler is attached. The payload is null when
                    // the intent lacks this extra.
                    var json = intent.GetStringExtra("com.zenrovio.coachmarks.sequencedata");

                    Refresh(this, new StringEventArgs(json));
                }
            }
		}
	}

	public class StringEventArgs : EventArgs
	{
		readonly string stringArg;

		public StringEventArgs(string arg)
		{
			stringArg = arg;
		}

		public string StringArg
		{
			get
			{
				return stringArg;
			}
		}
	}

	[BroadcastReceiver]
	public class CoachmarksDismissCompletedBroadcastReceiver : BroadcastReceiver
	{
		internal const string KEY_DISMISSED = "com.zenrovio.coachmarks.dismisscompleted";

		public event EventHandler DismissCompleted;

		public CoachmarksDismissCompletedBroadcastReceiver()
		{
			// Registration happens in the constructor, so a new instance listens at once, and
			// HandleDestroyed is the matching teardown.
			Register();
		}

		void Register()
		{
			global::Android.App.Application.Context.RegisterReceiver(this, new IntentFilter(KEY_DISMISSED));
		}

		void Unregister()
		{
			try
			{
				global::Android.App.Application.Context.UnregisterReceiver(this);
			}
			catch (Java.Lang.IllegalArgumentException e)
			{
				e.PrintStackTrace();
			}
		}

		public void HandleDestroyed()
		{
			Unregister();
		}

		public override void OnReceive(Context context, Intent intent)
		{
			if (DismissCompleted != null)
				DismissCompleted(this, EventArgs.Empty);
		}
	}
}
