/*
 * Exposes connection progress, battery level, per-side connection state and noise control changes
 * only as events, so consumers subscribe rather than poll.
 */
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
}
