/*
 * Shows a cancelable popup about a failed connection, with a help button and an OK button, and
 * closes it when a matching dismiss broadcast arrives. GetIntent builds the launch intent and can
 * carry a device address as an extra. OnCreate reads that address and creates a
 * ConnectionFailureDismissListener, which registers itself with the application context in its
 * constructor. When a broadcast with the dismiss action arrives, the listener raises Dismiss with
 * the address extra, and the popup finishes only if that address equals its own. RemoveListener
 * releases the receiver at most once, whether it is reached from HandleDismiss or from OnDestroy.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using evlaLio.Common;
using Android.Widget;
using Android.Runtime;
using AndroidApp.Helpers;

namespace AndroidApp.Activities
{
	[Activity(Theme = "@style/ActivityDialogWithCorners", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	public class ConnectionFailurePopupActivity : PopupActivity 
	{
		/// <summary>
		/// Extra key under which GetIntent stores the device address that OnCreate reads back.
		/// </summary>
		const string EXTRA_DEVICEADDRESS = "com.zenrovio.xf.android.connectionfailure.deviceaddr";

		ConnectionFailureDismissListener _listener;
		/// <summary>
		/// Static, so it is shared by every instance: set in OnCreate and cleared in OnDestroy.
		/// </summary>
		public static bool Created = false;
		string _deviceAddress;

		public static Intent GetIntent(string deviceAddress)
		{
			Context context = Android.App.Application.Context;
			Intent intent = new Intent (context, typeof(ConnectionFailurePopupActivity));
			// The intent is built on the application context, so NewTask lets it be started
			// without an activity context.
			intent.SetFlags (ActivityFlags.NewTask);
			intent.PutExtra (EXTRA_DEVICEADDRESS, deviceAddress);

			return intent;
		}

		public static Intent GetIntent()
		{
			Context context = Android.App.Application.Context;
			Intent intent = new Intent (context, typeof(ConnectionFailurePopupActivity));
			intent.SetFlags (ActivityFlags.NewTask);

			return intent;
		}

		/// <summary>
		/// Carries no address extra, so HandleDismiss gets a null Value and finishes only a popup
		/// whose own address is also null.
		/// </summary>
		public static Intent GetDismissIntent()
		{
			return new Intent (ConnectionFailureDismissListener.ACTION_CONNECTIONFAILUREDIMISS);
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Created = true;

			SetInfo (GetString(Resource.String.potential_fit_failed), GetString(Resource.String.failed_blurb));

			// Without the extra, as with the parameterless GetIntent, _deviceAddress stays null.
			if (Intent != null) 
			{
				_deviceAddress = Intent.GetStringExtra (EXTRA_DEVICEADDRESS);
			}

			// The constructor registers the receiver at once, so from here on it has to be
			// released through RemoveListener.
			_listener = new ConnectionFailureDismissListener ();
			_listener.Dismiss += HandleDismiss;
		}

		private void HandleDismiss (object sender, StringEventArgs e)
		{
			Logger.Debug ("Handing dismiss in failure popup for addr: " + e.Value);

			// Compares strings by value, so a broadcast for one address leaves open a popup that
			// shows another address.
			if(e.Value == _deviceAddress)
			{
				RemoveListener();
				Finish ();
			}
		}

		/// <summary>
		/// The list order sets the index OnButtonClick receives: 0 is help and 1 is OK.
		/// </summary>
		protected override List<string> ButtonText ()
		{
			List<string> options = new List<string>();

			options.Add(GetString(Resource.String.TapForHelp));
			options.Add (GetString (Android.Resource.String.Ok));

			return options;
		}

		protected override bool OnButtonClick (int index)
		{
			if (index == 0) 
			{
				Logger.AnalyticsEvent ("TapForHelpConnectingEvent");
				StartActivity (typeof(SwipeableHelpActivity));
			}

			// Both buttons return true; OK does nothing else here.
			return true;
		}

		protected override bool IsCancelable ()
		{
			return true;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			RemoveListener ();
			Created = false;
		}

		/// <summary>
		/// The null check and the final null assignment make repeated calls do nothing, so
		/// OnDestroy after HandleDismiss does not unregister twice.
		/// </summary>
		private void RemoveListener()
		{
			if (_listener != null) 
			{
				_listener.Dismiss -= HandleDismiss;
				_listener.Unregister ();
				_listener.Dispose ();
				_listener = null;
			}
		}
	}

	[BroadcastReceiver]
	public class ConnectionFailureDismissListener : BroadcastReceiver
	{
		public const string ACTION_CONNECTIONFAILUREDIMISS = "com.zenrovio.xf.android.connectionfailurelistener.dismiss";
		public const string EXTRA_CONNECTIONFAILURE_ADDRESS = "com.zenrovio.xf.android.connectionfailurelistener.addr";

		public event EventHandler<StringEventArgs> Dismiss;

		public ConnectionFailureDismissListener()
		{
			Register ();
		}

		public static Intent GetDismissIntent(string addr)
		{
			Intent intent = new Intent (ACTION_CONNECTIONFAILUREDIMISS);
			intent.PutExtra (EXTRA_CONNECTIONFAILURE_ADDRESS, addr);

			return intent;
		}

		private void Register()
		{
			Android.App.Application.Context.RegisterReceiver (this, new IntentFilter (ACTION_CONNECTIONFAILUREDIMISS));
		}

		public void Unregister()
		{
			Android.App.Application.Context.UnregisterReceiver (this);
		}

		/// <summary>
		/// Ignores null intents and other actions; a missing address extra gives a null Value.
		/// </summary>
		public override void OnReceive(Context context, Intent intent)
		{
			if (intent != null && intent.Action == ACTION_CONNECTIONFAILUREDIMISS) 
			{
				string addr = intent.GetStringExtra (EXTRA_CONNECTIONFAILURE_ADDRESS);
				Dismiss.SafeInvoke (this, new StringEventArgs() { Value = addr });
			}
		}
	}
}
