/*
 * Event data holding the new volume control value, set once by the constructor.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class HAVolumeControlChangeEventArgs : EventArgs
	{
		public HAVolumeControlChangeEventArgs(int newValue)
		{
			NewValue = newValue;
		}
		public int NewValue { get; private set; }
	}
}
