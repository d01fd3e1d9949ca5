using System;

namespace evlaLio.Logic
{
	/// <summary>
	/// Volume side of the remote-control view: the per-side volume, the sliders, the mute button and
	/// the slidepad.
	/// </summary>
	public interface IRemoteVolumeManager
	{
		event EventHandler<SideVolumeChangedEventArgs> VolumeChanged;

		event EventHandler<VolumeSliderStateChangedEventArgs> VolumeSliderStateChanged;

		event EventHandler<MuteStateChangedEventArgs> MuteButtonStateChanged;

		event EventHandler<SlidepadStateChangedEventArgs> SlidepadStateChanged;
	}
}
