namespace AndroidApp.Fragments.Settings.ConnectionHelp
{
	/// <summary>
	/// The connection help pages, in the order they are shown.
	/// </summary>
	public enum ConnectionHelpPageItem
	{
		AppSettings,
		BatteryDoors,
		BluetoothSettings,
		Restart
	}
}
