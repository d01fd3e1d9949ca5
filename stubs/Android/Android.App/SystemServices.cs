// Part of the Android.App stand-in: the system services Context.GetSystemService hands out.
using Android.Content;

namespace Android.App
{
	internal static class SystemServices
	{
		internal static Java.Lang.Object Create(string name)
		{
			switch (name)
			{
				case Context.NotificationService: return NotificationManager.Shared;
				case Context.WindowService: return Android.Views.WindowManagerImpl.Instance;
				// Each call here builds a new manager, whereas Android caches one instance per
				// context.
				case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
				case Context.TelephonyService: return new Android.Telephony.TelephonyManager();
				case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				case Context.LocationService: return new Android.Locations.LocationManager();
				case Context.BluetoothService: return new Android.Bluetooth.BluetoothManager();
				case "print": return new Android.Print.PrintManager();
				default: return null;
			}
		}
	}
}
