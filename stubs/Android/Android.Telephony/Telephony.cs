// Stands in for Android.Telephony: the phone-state broadcast names. No calls come on the stand-in phone.
namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		public const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
		public const string ExtraState = "state";
		public const string ExtraIncomingNumber = "incoming_number";

		public static string ExtraStateIdle { get { return "IDLE"; } }
		public static string ExtraStateOffhook { get { return "OFFHOOK"; } }
		public static string ExtraStateRinging { get { return "RINGING"; } }

		public CallState CallState { get { return CallState.Idle; } }
	}

	public enum CallState
	{
		Idle = 0,
		Ringing = 1,
		Offhook = 2
	}
}
