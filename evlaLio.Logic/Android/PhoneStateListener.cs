/*
 * Receives Android PHONE_STATE broadcasts and re-raises them as three events: RINGING as
 * PhoneRinging, OFFHOOK as PhoneCallStarted and IDLE as PhoneCallEnded. It registers itself with
 * the application context when constructed and ignores any other state.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Telephony;
using Android.Util;
using Android.Widget;
using evlaLio.Common;

namespace evlaLio.Logic.Android
{
	/// <summary>
	/// Broadcast receiver monitors System phone state, including Incoming Call and Call finished
	/// </summary>
	[BroadcastReceiver]
	public class PhoneStateListener : BroadcastReceiver
	{
		static readonly string TAG = "PhoneStateListener";

		public event EventHandler PhoneRinging;
		public event EventHandler PhoneCallStarted;
		public event EventHandler PhoneCallEnded;

		/// <summary>
		/// Lets the constructor and later Start calls both call RegisterReceiver while registering
		/// only once.
		/// </summary>
		private bool _receiverRegistered;

		public PhoneStateListener ()
		{
			RegisterReceiver ();
		}

		public void RegisterReceiver ()
		{
			if (!_receiverRegistered) {
				Application.Context.RegisterReceiver (this, GetIntentFilter ());
				_receiverRegistered = true;
			}
		}

		public void UnregisterReceiver ()
		{
			Application.Context.UnregisterReceiver (this);
			_receiverRegistered = false;
		}

		private IntentFilter GetIntentFilter ()
		{
			var intentFilter = new IntentFilter ();
			intentFilter.AddAction ("android.intent.action.PHONE_STATE");
			return intentFilter;
		}

		public override void OnReceive (Context context, Intent intent)
		{
			// A missing extra yields null, which matches none of the constants, so no event is
			// raised.
			var state = intent.GetStringExtra ("state");

			if (TelephonyManager.ExtraStateRinging.Equals (state)) {
				Log.Debug (TAG, "Phone is ringing");
				if (null != PhoneRinging) {
					PhoneRinging (this, new EventArgs ());
				}
			} else if (TelephonyManager.ExtraStateOffhook.Equals (state)) {
				Log.Debug (TAG, "Phone picked up");
				if (null != PhoneCallStarted) {
					PhoneCallStarted (this, new EventArgs ());
				}
			} else if (TelephonyManager.ExtraStateIdle.Equals (state)) {
				Log.Debug (TAG, "Phone call ended");
				if (null != PhoneCallEnded) {
					PhoneCallEnded (this, new EventArgs ());
				}
			}
		}
	}
}
