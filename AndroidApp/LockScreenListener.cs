/*
 * Turns the system screen-off and user-present broadcasts into ScreenLocked and ScreenUnlocked
 * events. No event fires until Register has attached the receiver to the application context.
 */
using System;
using Android.App;
using Android.Content;
using evlaLio.Common;

namespace AndroidApp
{
    public class LockScreenListener : BroadcastReceiver
    {
        public event EventHandler ScreenLocked;
        public event EventHandler ScreenUnlocked;

        public void Register()
        {
            Application.Context.RegisterReceiver(this, GetIntentFilter());
        }

        IntentFilter GetIntentFilter()
        {
            var filter = new IntentFilter();
            filter.AddAction(Intent.ActionScreenOff);
            filter.AddAction(Intent.ActionUserPresent);

            return filter;
        }

        /// <summary>
        /// Screen-off raises ScreenLocked, and user-present, which is sent once the keyguard is
        /// dismissed, raises ScreenUnlocked. A null intent or any other action raises nothing.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent != null && intent.Action == Intent.ActionScreenOff)
            {
                ScreenLocked.SafeInvoke(this, EventArgs.Empty);
            }
            else if (intent != null && intent.Action == Intent.ActionUserPresent)
            {
                ScreenUnlocked.SafeInvoke(this, EventArgs.Empty);
            }
        }
    }
}
