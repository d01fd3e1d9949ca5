using evlaLio.Common;

namespace AndroidApp.Views
{
	/// <summary>
	/// The connection and battery status of one side, as the action bar shows it.
	/// </summary>
	public interface IConnectionStatus
	{
		void Initialize(Side side);

		void SetConnectionStatus(bool isConnected);

		/// <summary>
		/// Level from 0 (empty) to 10 (full).
		/// </summary>
		void SetBatteryLevel(int level);
	}
}
