/*
 * Runs once the device finishes booting and asks the geofence helpers to register geofences again,
 * passing true to that call.
 */
using Android.App;
using Android.Content;
using evlaLio.Location.Android;

namespace AndroidApp
{
	[BroadcastReceiver()]
	[IntentFilter(new string[] { Intent.ActionBootCompleted }, Categories = new string[] { Intent.CategoryDefault })]
	public class BootReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			GeofencePersistHelpers.RegisterGeofenceIfNeeded(true);
		}
	}
}
