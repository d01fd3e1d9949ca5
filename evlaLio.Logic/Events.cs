using System;
using evlaLio.Audiology;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Logic
{
	#region Classes for Events passed in Event Args

	public class ActiveMemoryNameEventArgs : EventArgs
	{
		public string Name { get; set; }
	}

	public class SideVolumeChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Names which aid changed; the volume is per side.
		/// </summary>
		public Side Side { get; set; }
		/// <summary>
		/// Volume in the range of 0-100.
		/// </summary>
		public int Volume { get; set; }
		/// <summary>
		/// Tells the view whether to animate the change or apply it at once.
		/// </summary>
		public bool Animate { get; set; }

		public SideVolumeChangedEventArgs(Side side, int volume, bool animate = false)
		{
			Side = side;
			Volume = volume;
			Animate = animate;
		}
	}

	public class MuteStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Whether the mute button is toggled or not.
		/// </summary>
		public bool? IsMuted { get; set; }

		/// <summary>
		/// Whether the mute button should be enabled or not.
		/// </summary>
		public bool? MuteButtonEnabled { get; set; }

		/// <summary>
		/// Whether the mute button should be visible or not.
		/// </summary>
		public bool? MuteButtonVisible { get; set; }


		public MuteStateChangedEventArgs(bool? isMuted, bool? muteEnabled, bool? muteButtonVisible)
		{
			IsMuted = isMuted;
			MuteButtonEnabled = muteEnabled;
			MuteButtonVisible = muteButtonVisible;
		}
	}

	public class VolumeSliderStateChangedEventArgs : EventArgs
	{
		public Side Side { get; set; }

		public bool? IsVisible { get; set; }

		public bool? IsEnabled { get; set; }

		/// <summary>
		/// Null means no power-on gain value is carried with this event.
		/// </summary>
		public double? PowerOnGainValue { get; set; }
	}

	public class SlidepadStateChangedEventArgs : EventArgs
	{
		public bool? IsVisible { get; set; }

		public bool? IsEnabled { get; set; }
	}

	public class BatteryLevelChangedEventArgs : EventArgs
	{
		public BatteryLevelChangedEventArgs(Side side, int level)
		{
			// The level is stored as given; its range is not checked here.
			BatteryLevel = level;
			Side = side;
		}
		/// <summary>
		/// The battery level of the aid.
		/// </summary>
		public int BatteryLevel { get; set; }

		/// <summary>
		/// The aid that we're talking about
		/// </summary>
		public Side Side { get; set; }
	}

	public class ConnectionStateChangedEventArgs : EventArgs
	{
		public Side Side { get; set; }
		/// <summary>
		/// Reports one aid only, so a binaural fitting raises one event per side.
		/// </summary>
		public bool IsConnected { get; set; }
	}

	#endregion
}
