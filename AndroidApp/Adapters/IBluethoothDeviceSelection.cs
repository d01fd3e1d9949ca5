namespace AndroidApp.Adapters
{
	/// <summary>
	/// Keeps which rows of a Bluetooth device list are selected.
	/// </summary>
	public interface IBluethoothDeviceSelection
	{
		bool IsIndexSelected(int index);
	}
}
