/*
 * Lets other components drive the connected aids through PendingIntents that start this
 * IntentService. Static factories build one PendingIntent per command, each carrying an action
 * string and optional extras; OnHandleIntent later dispatches on that action to a memory change, a
 * volume step, mute or home settings. Every command reaches the devices through the shared
 * ConnectionState.Instance singleton, and EnsureDispenserAvailability guards each use of its
 * AidDispenser. Failures are not rethrown; instead WearService is started with
 * KEY_DISPLAY_NOTIFICATION set to false. After any handled intent the remote control manager is
 * updated so its state matches.
 */
using Android.App;
using Android.Content;
using Android.OS;
using evlaLio.Logic;
using System;
using evlaLio.Common.Android;
using evlaLio.Common;
using System.Threading;

namespace AndroidApp
{
	/// <summary>
	/// Exported=false keeps other apps from starting the service; the factories below build
	/// explicit intents naming this class, which resolve by component rather than by the filter's
	/// action list.
	/// </summary>
	[Service(Exported=false)]
	[IntentFilter(new string [] 
	{
		TrulinkExternalService.ACTION_VOLUME_UP,
		TrulinkExternalService.ACTION_VOLUME_DOWN,
		TrulinkExternalService.ACTION_MUTE
	})]
	public class TrulinkExternalService : IntentService
	{
		public const string ACTION_CHANGE_MEMORY = "com.zenrovio.xf.android.external.changememory";
		public const string EXTRA_MEMORY_INDEX = "com.zenrovio.xf.android.external.memoryindex";
		public const string ACTION_VOLUME_UP = "com.zenrovio.xf.android.external.volumeup";
		public const string ACTION_VOLUME_DOWN = "com.zenrovio.xf.android.external.volumedown";
		public const string ACTION_MUTE = "com.zenrovio.xf.android.external.mute";
		private const string EXTRA_MUTE_STATE = "com.zenrovio.xf.android.external.ismuted";
		private const string  ACTION_HOME_SETTINGS = "com.zenrovio.xf.android.external.homesettings";
		// Shared by every factory that calls NextRequestCode; it starts at 0 so the first code is
		// 1, Interlocked keeps concurrent increments from repeating a code, and past int.MaxValue
		// it wraps to int.MinValue instead of throwing.
		private static int lastRequestCode;

		private static int NextRequestCode()
		{
			return Interlocked.Increment(ref lastRequestCode);
		}

		public static PendingIntent GetHomeSettingsIntent()
		{
			var context = Android.App.Application.Context;
			var intent = new Intent(context, typeof(TrulinkExternalService));
			intent.SetAction(ACTION_HOME_SETTINGS);
			// The request code comes from thread CPU time so that each PendingIntent gets a
			// distinct code and CancelCurrent does not replace one held by another notification
			// action.
			var requestCode = (int)SystemClock.CurrentThreadTimeMillis();
			// CancelCurrent cancels an existing PendingIntent matching this intent and request
			// code before creating the new one, so an older holder of the same match stops
			// working.
			return PendingIntent.GetService(context, requestCode, intent, PendingIntentFlags.CancelCurrent);
		}

		public static PendingIntent GetChangeMemoryIntent(int memoryIndex)
		{
			var context = Android.App.Application.Context;
			var intent = new Intent(context, typeof(TrulinkExternalService));
			intent.SetAction(ACTION_CHANGE_MEMORY);
			intent.PutExtra(EXTRA_MEMORY_INDEX, memoryIndex);
			// Android ignores extras when matching PendingIntents, so without distinct request
			// codes two memory intents with different indexes would match and the later call would
			// cancel the earlier one.
			var requestCode = NextRequestCode();
			return PendingIntent.GetService(context, requestCode, intent, PendingIntentFlags.CancelCurrent);
		}

		public static PendingIntent GetVolumeIntent(bool isUp)
		{
			var context = Android.App.Application.Context;
			var intent = new Intent(context, typeof(TrulinkExternalService));
			// No side extra is added, so OnHandleIntent reads null and WriteVolume steps both
			// sides.
			intent.SetAction(isUp ? ACTION_VOLUME_UP : ACTION_VOLUME_DOWN);
			var requestCode = NextRequestCode();
			return PendingIntent.GetService(context, requestCode, intent, PendingIntentFlags.CancelCurrent);
		}

		// Passing a side limits the change to that aid; without the extra both sides are stepped
		// together.
		public static PendingIntent GetVolumeIntent(string side, bool isUp)
		{
            var context = Android.App.Application.Context;

            var intent = new Intent(context, typeof(TrulinkExternalService));
            intent.SetAction(isUp ? ACTION_VOLUME_UP : ACTION_VOLUME_DOWN);

			// WriteVolume compares this value with WearableConstants.LEFT and RIGHT; any other
			// non-empty value matches neither branch and changes no volume.
			intent.PutExtra(WearableConstants.VOL_SIDE, side);
			var requestCode = NextRequestCode();
			return PendingIntent.GetService(context, requestCode, intent, PendingIntentFlags.CancelCurrent);
		}

		public static PendingIntent GetMuteIntent(bool isMuted)
		{
            var context = Android.App.Application.Context;

            var intent = new Intent(context, typeof(TrulinkExternalService));
            intent.SetAction(ACTION_MUTE);
            // The extra carries the wanted state, not a toggle, and is passed unchanged to
            // RemoteControlManager.SetMuteState when handled.
            intent.PutExtra(EXTRA_MUTE_STATE, isMuted);

			var requestCode = NextRequestCode();
			return PendingIntent.GetService(context, requestCode, intent, PendingIntentFlags.CancelCurrent);
        }

        protected override void OnHandleIntent(Intent intent)
        {
            // A null intent is ignored without any update or unavailable message.
            if (intent == null)
            {
                return;
            }

            try
            {
                Logger.Debug("Received Intent in External Service, Action: " + intent.Action);

                // C# == compares string content here; an unknown or null action matches no branch
                // but still reaches the update below.
                if (intent.Action == ACTION_CHANGE_MEMORY)
                {
                    if (EnsureDispenserAvailability())
                    {
                        // A missing index falls back to memory 0.
                        ChangeMemory(intent.GetIntExtra(EXTRA_MEMORY_INDEX, 0));
                    }
                }
                else if (intent.Action == ACTION_VOLUME_UP)
                {
                    // A null side means the extra was absent, which WriteVolume treats as both
                    // sides.
                    var side = intent.GetStringExtra(WearableConstants.VOL_SIDE);
                    VolumeUp(side);
                }
                else if (intent.Action == ACTION_VOLUME_DOWN)
                {
                    var side = intent.GetStringExtra(WearableConstants.VOL_SIDE);
                    VolumeDown(side);
                }
                else if (intent.Action == ACTION_MUTE)
                {
                    // A missing extra falls back to muted.
                    SetMuteState(intent.GetBooleanExtra(EXTRA_MUTE_STATE, true));
                }
                else if (intent.Action == ACTION_HOME_SETTINGS)
                {
                    GoToHomeSettings();
                }

                // Runs after every action so the remote control display reflects the new state;
                // for a memory change this happens before the async write finishes, which
                // refreshes again itself.
                if (EnsureDispenserAvailability())
				{
					ConnectionState.Instance.RemoteControlManager.Update();
				}
              
            }
            catch (Exception e)
            {
                Logger.Debug("OnHandleIntent " + e.Message + e.StackTrace);
                // Any failure is reported to the watch as the device being unavailable, not
                // rethrown, since an IntentService has no caller to receive it.
                SendTruLinkUnavailableMessage();
            }
        }

        // async void: OnHandleIntent returns before the write completes, so exceptions are
        // handled here rather than by the try block around the caller.
        private async void ChangeMemory(int index)
        {
            try
            {
                Logger.Debug("TrulinkExternalService: Changing to memory " + index);
                var result = await ConnectionState.Instance.AidDispenser.WriteActiveMemoryToAllPeripherals(index, true);

                Logger.Debug("TrulinkExternalService: Finish WriteActiveMemory");
                // Second update, made only after all peripherals were written, so the remote
                // control shows the new memory.
                ConnectionState.Instance.RemoteControlManager.Update();
            }
            catch (Exception e)
            {
                Logger.Debug("ChangeMemory " + e.Message + e.StackTrace);
                SendTruLinkUnavailableMessage();
            }
        }

        private void SendTruLinkUnavailableMessage()
        {
            // The intent carries no action, only KEY_DISPLAY_NOTIFICATION set to false, and is
            // started through the application context so no activity is needed.
            var serviceIntent = new Intent(Android.App.Application.Context, typeof(WearService));
            serviceIntent.PutExtra(WearService.KEY_DISPLAY_NOTIFICATION, false);
            Android.App.Application.Context.StartService(serviceIntent);
        }
        
        private void GoToHomeSettings()
        {
            // Checked here as well as at the end of OnHandleIntent, because
            // SetConnectedPeripheralsToDefaultSettings dereferences the dispenser before that
            // later check runs.
            if (EnsureDispenserAvailability())
            {
              ConnectionState.Instance.AidDispenser.SetConnectedPeripheralsToDefaultSettings();
            }
        }

        private void VolumeUp(string side)
        {
            WriteVolume(side, true);
        }

        private void VolumeDown(string side)
        {
            WriteVolume(side, false);
        }

        private void SetMuteState(bool isMuted)
        {
			if (EnsureDispenserAvailability())
			{
				ConnectionState.Instance.RemoteControlManager.SetMuteState(isMuted);
			}
        }

        // Each side is stepped from its own aid's current volume, so unequal volumes stay unequal;
        // for example left 100 and right 200 going up become 125 and 225 unless clamped.
        private void WriteVolume(string side, bool isUp)
        {
            if (EnsureDispenserAvailability())
            {
                if (String.IsNullOrEmpty(side))
                {
                    var newLeftVolume = GetNextVolume(Side.Left, isUp);
                    var newRightVolume = GetNextVolume(Side.Right, isUp);

                    // A side whose aid is missing is skipped while the other side is still
                    // written, so a single connected aid still changes.
                    if (newLeftVolume.HasValue)
                    {
						ConnectionState.Instance.RemoteControlManager.SetDeviceVolume(Side.Left, newLeftVolume.Value);
                    }

                    if (newRightVolume.HasValue)
                    {
                        ConnectionState.Instance.RemoteControlManager.SetDeviceVolume(Side.Right, newRightVolume.Value);
                    }
                }
                else if(side == WearableConstants.LEFT)
                {
                    var newLeftVolume = GetNextVolume(Side.Left, isUp);
                    if (newLeftVolume.HasValue)
                    {
						ConnectionState.Instance.RemoteControlManager.SetDeviceVolume(Side.Left, newLeftVolume.Value);
                    }
                }
                else if(side == WearableConstants.RIGHT)
                {
                    var newRightVolume = GetNextVolume(Side.Right, isUp);
                    if (newRightVolume.HasValue)
                    {
                        ConnectionState.Instance.RemoteControlManager.SetDeviceVolume(Side.Right, newRightVolume.Value);
                    }
                }
            }
        }

        private int? GetNextVolume(Side side, bool isUp)
        {
            // The aid is looked up on each call, so the step starts from the volume the dispenser
            // holds at that moment.
            var aid = ConnectionState.Instance.AidDispenser.GetAid(side.ToFS());
            // A null means that side has no aid, and the caller then leaves it unchanged.
            if (aid == null)
                return null;
            // Steps by 25 and clamps to 0..255; for example volume 240 up gives 255, volume 10
            // down gives 0.
            return Math.Max(Math.Min(isUp ? aid.Volume + 25 : aid.Volume - 25, Constants.MaxVolume), Constants.MinVolume);
        }

		// Also sends the unavailable message on failure, so callers need only check the result.
		private bool EnsureDispenserAvailability()
		{
            // Catching NullReferenceException covers ConnectionState.Instance itself being null;
            // result then stays false and the unavailable message is sent below.
            bool result = false;
            try
            {
                result = ConnectionState.Instance.AidDispenser != null;
            }
            catch(NullReferenceException ex)
            {
                Logger.Debug("EnsureDispenserAvailability " + ex.Message + ex.StackTrace);
            }
			if (!result)
			{
				SendTruLinkUnavailableMessage();
			}

			return result;
		}
	
    }

}
