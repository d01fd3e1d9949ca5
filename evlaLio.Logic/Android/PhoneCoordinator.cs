/*
 * Turns phone call states reported by a PhoneStateListener into hearing-aid actions through an
 * injected PhoneMemoryStrategy, exposed as one lazily created shared instance. Start and Stop
 * attach the off-hook and idle handlers. On pickup they switch to the phone memory, and on hang-up
 * they switch back, when a phone autostream memory is configured. StartListeningForRingTone adds
 * the ringing handler, which plays a phone tone and repeats it from a 3-second timer until pickup
 * or hang-up. InjectStrategy must run before any handler fires, because the handlers call the
 * strategy directly.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Media;
using Java.IO;
using Java.Util.Concurrent;
using Android.Telephony;
using System.Timers;
using evlaLio.Common;
using evlaLio.Audiology;
using evlaLio.Data;

namespace evlaLio.Logic.Android
{
	public class PhoneCoordinator
	{

		private PhoneStateListener _phoneStateListener;
		private PhoneMemoryStrategy _phoneStrategy;
		/// <summary>
		/// Stays true from the first ringing broadcast until off-hook or idle, so repeated ringing
		/// broadcasts don't restart the tone.
		/// </summary>
		private bool _isRinging;
		private bool _isInPhoneCall;
		/// <summary>
		/// True between StartListeningForRingTone and StopListeningForRingTone; the ring tone timer
		/// always exists while it is true.
		/// </summary>
		private bool _playTone = false;
		private static PhoneCoordinator _instance = null;
		private static readonly object _lock = new object ();
		private Timer _ringToneTimer;

		public bool RingOn {
			get {
				return _playTone;
			}
		}

		public static PhoneCoordinator Instance {
			get {
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops two threads that both saw null from creating two
				// instances.
				if (_instance == null) {
					lock (_lock) {
						if (_instance == null) {
							_instance = new PhoneCoordinator ();
						}
					}
				}
				return _instance;

			}
		}

		private PhoneCoordinator ()
		{
			_phoneStateListener = new PhoneStateListener ();
		}

		/// <summary>
		/// The coordinator owns the strategy: a replaced one is disposed here, and the current one
		/// is disposed in Dispose.
		/// </summary>
		public void InjectStrategy (PhoneMemoryStrategy phoneStrategy)
		{
			if (null != _phoneStrategy) {
				_phoneStrategy.Dispose ();
			}
			_phoneStrategy = phoneStrategy;
		}

		public void Start ()
		{
			// Registering can be repeated because the listener tracks whether it is registered.
			// Removing each handler before adding it keeps repeated Start calls from subscribing
			// twice, since removing an absent handler does nothing.
			_phoneStateListener.RegisterReceiver ();
			_phoneStateListener.PhoneCallStarted -= HandlePhoneCallStarted;
			_phoneStateListener.PhoneCallEnded -= HandlePhoneCallEnded;
			_phoneStateListener.PhoneCallStarted += HandlePhoneCallStarted;
			_phoneStateListener.PhoneCallEnded += HandlePhoneCallEnded;
		}

		public void Stop ()
		{
			// While ring tone listening is on, the off-hook and idle handlers stay attached,
			// because they are what stop the tone timer and clear _isRinging.
			if (_playTone) {
				return;
			}
			if (null != _phoneStateListener) {
				_phoneStateListener.PhoneCallStarted -= HandlePhoneCallStarted;
				_phoneStateListener.PhoneCallEnded -= HandlePhoneCallEnded;
			}
		}

		/// <summary>Start the Ring Tone timer</summary>
		public void StartListeningForRingTone ()
		{
			_playTone = true;
			if (null != _phoneStateListener) {
				Start ();
				_phoneStateListener.PhoneRinging -= HandlePhoneRinging;
				_phoneStateListener.PhoneRinging += HandlePhoneRinging;
			}
            
			// System.Timers.Timer takes milliseconds, so 3000 repeats the tone every 3 seconds
			// once started; HandleElapsed is attached only when ringing begins.
			if (null == _ringToneTimer) {
				_ringToneTimer = new Timer (3000);
			}
		}

		/// <summary>Stop the Ring Tone timer</summary>
		public void StopListeningForRingTone ()
		{
			_playTone = false;
			if (null != _phoneStateListener) {
				_phoneStateListener.PhoneRinging -= HandlePhoneRinging;
				// With a phone autostream memory configured, the call handlers stay attached so
				// memory switching keeps working without the tone.
				if (AutostreamMemoryAccess.GetAutostreamMemory (AutomaticMemoryType.PhoneAutostreaming) == null) {
					_phoneStateListener.PhoneCallStarted -= HandlePhoneCallStarted;
					_phoneStateListener.PhoneCallEnded -= HandlePhoneCallEnded;
				}
			}
			if (null != _ringToneTimer) {
				_ringToneTimer.Elapsed -= HandleElapsed;
			}
		}

		private void HandlePhoneRinging (object sender, EventArgs e)
		{
			// A ringing phone is not yet in a call, so the next off-hook counts as a new call.
			_isInPhoneCall = false;
			if (!_isRinging && _playTone) {
				_phoneStrategy.PlayPhoneTone ();
				// Removing first keeps a second ringing cycle from attaching HandleElapsed twice.
				_ringToneTimer.Elapsed -= HandleElapsed;
				_ringToneTimer.Elapsed += HandleElapsed;
				_ringToneTimer.Start ();
				_isRinging = true;
			}
		}

		private void HandleElapsed (object sender, ElapsedEventArgs e)
		{ 
			// Play tone till "isRinging" is false
			_phoneStrategy.PlayPhoneTone (true);  
		}

		private void HandlePhoneCallStarted (object sender, EventArgs e)
		{
			// Off-hook ends ringing, so the repeating tone is stopped and detached before any
			// memory switch.
			if (null != _ringToneTimer) {
				_ringToneTimer.Elapsed -= HandleElapsed;
				_ringToneTimer.Stop ();
			}
			_isRinging = false;
			// Check for previous call state to confirm if it's a Phone Call
			if (!_isInPhoneCall && AutostreamMemoryAccess.GetAutostreamMemory (AutomaticMemoryType.PhoneAutostreaming) != null) {
				_isInPhoneCall = true;
				_phoneStrategy.CallStarted ();
			}
		}

		private void HandlePhoneCallEnded (object sender, EventArgs e)
		{
			// CallEnded runs only after this coordinator has called CallStarted for the call, so
			// the strategy is not asked to revert a switch it did not make.
			if (_isInPhoneCall) {
				_phoneStrategy.CallEnded ();
			}
			if (null != _ringToneTimer) {
				_ringToneTimer.Stop ();
			}
			_isRinging = false;
			_isInPhoneCall = false;
		}

		public void Dispose ()
		{
			Logger.Debug ("Disposing of phone coordinator");
			if (null != _ringToneTimer) {
				_ringToneTimer.Elapsed -= HandleElapsed;
			}
			if (null != _phoneStateListener) {
				_phoneStateListener.PhoneRinging -= HandlePhoneRinging;	
				_phoneStateListener.PhoneCallStarted -= HandlePhoneCallStarted;
				_phoneStateListener.PhoneCallEnded -= HandlePhoneCallEnded;
				// Unregistering before disposing stops further PHONE_STATE broadcasts from
				// reaching the listener.
				_phoneStateListener.UnregisterReceiver ();
				_phoneStateListener.Dispose ();
			}

			if (null != _phoneStrategy) {
				_phoneStrategy.Dispose ();
			}
		}
	}
}
