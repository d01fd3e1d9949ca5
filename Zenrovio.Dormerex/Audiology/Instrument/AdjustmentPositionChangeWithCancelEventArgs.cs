/*
 * Event data for a position change that a handler can veto by setting Cancel; the old and new
 * positions are read-only.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class AdjustmentPositionChangeWithCancelEventArgs : EventArgs
	{
		public AdjustmentPositionChangeWithCancelEventArgs(int oldPosition, int newPosition)
		{
			OldPosition = oldPosition;
			NewPosition = newPosition;
		}

		public int OldPosition { get; private set; }

		public int NewPosition { get; private set; }

		public bool Cancel { get; set; }
	}
}
