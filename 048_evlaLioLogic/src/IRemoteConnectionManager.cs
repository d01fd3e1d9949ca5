using System;
using evlaLio.Common;
using evlaLio.Audiology;
namespace evlaLio.Logic
{
	public interface IRemoteConnectionManager
	{
		event EventHandler ShowConnectingState;

		event EventHandler ShowConnectedState;

		event EventHandler<BatteryLevelChangedEventArgs> BatteryLevelChanged;

		event EventHandler<ConnectionStateChangedEventArgs> SideConnectionStatusChanged;

		event EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged;
	}

	/// <summary>
	/// Connection change for one side of the aids.
	/// </summary>
	public class ConnectionStateChangedEventArgs : EventArgs
	{
		public ConnectionStateChangedEventArgs (Side side, bool isConnected)
		{
			Side = side;
			IsConnected = isConnected;
		}

		public Side Side { 
			get;}

		public bool IsConnected { get; }
	}

	public class BatteryLevelChangedEventArgs : EventArgs
	{
		public BatteryLevelChangedEventArgs (Side side, int batteryLevel)
		{
			Side = side;
			BatteryLevel = batteryLevel;
		}

		public Side Side { get; }

		public int BatteryLevel { get; }
	}
}
