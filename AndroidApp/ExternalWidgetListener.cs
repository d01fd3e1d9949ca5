/*
 * Broadcast receiver that takes no action on any intent it receives.
 */
using Android.Content;
using Android.Net;
using AndroidApp.Activities;
using Android.OS;
using Android.Support.V4.Widget;
using evlaLio.Common;
using Android.Provider;
using Android.App;
using evlaLio.CoreService.Android;

namespace AndroidApp
{
    public class ExternalWidgetListener : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
