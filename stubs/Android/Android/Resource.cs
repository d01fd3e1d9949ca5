// Stands in for Mono.Android's Android.Resource (android.R): the platform resource ids the app and the
// stand-in use, with the platform's values; and Android.Manifest.Permission names.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Attribute
		{
			public const int ActionBarSize = 16843499;
			public const int SelectableItemBackground = 16843534;
		}

		public sealed class Color
		{
			public const int White = 17170443;
			public const int Black = 17170444;
			public const int Transparent = 17170445;
		}

		public sealed class Id
		{
			public const int Button1 = 16908313;
			public const int Button2 = 16908314;
			public const int Button3 = 16908315;
			public const int Checkbox = 16908289;
			public const int Content = 16908290;
			public const int Empty = 16908292;
			public const int Home = 16908332;
			public const int List = 16908298;
			public const int Message = 16908299;
			public const int Progress = 16908301;
			public const int Summary = 16908304;
			public const int Text1 = 16908308;
			public const int Text2 = 16908309;
			public const int Title = 16908310;
		}

		public sealed class Layout
		{
			public const int SimpleDropDownItem1Line = 17367050;
			public const int SimpleListItem1 = 17367043;
			public const int SimpleSpinnerDropDownItem = 17367049;
			public const int SimpleSpinnerItem = 17367048;
		}

		public sealed class String
		{
			public const int Cancel = 17039360;
			public const int No = 17039369;
			public const int Ok = 17039370;
			public const int Yes = 17039379;
		}
	}

	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Bluetooth = "android.permission.BLUETOOTH";
			public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
			public const string Camera = "android.permission.CAMERA";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
			public const string WriteSettings = "android.permission.WRITE_SETTINGS";
		}
	}
}
