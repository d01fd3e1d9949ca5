/*
 * Combines the remote memory, volume, state, connection and coachmarks managers with view actions
 * for volume, mute, noise control and the drawer, plus a MemoryProgress reporter.
 */
using evlaLio.Common;

namespace evlaLio.Logic
{
	public interface IRemoteControlView: System.IDisposable, IRemoteMemoriesManager, IRemoteVolumeManager, IRemoteStateManager,  IRemoteConnectionManager, IRemoteCoachmarksManager
	{
		void Update ();

		void SetDeviceVolume (evlaLio.Common.Side side, int volume, bool useThrotting);

		void SetMuteState (bool isMuted);

		void SetNoiseControlState (bool isOn);

		void StoreReturnLevel ();

		void OpenDrawer ();

		event System.EventHandler DrawerOpenerClicked;

		System.Progress<MemoryProgress> Progress { get; }
	}
}
