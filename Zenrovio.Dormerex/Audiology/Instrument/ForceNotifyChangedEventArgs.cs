/*
 * Event data that carries only the ForcedChangeType of a forced change notification, fixed at
 * construction.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class ForceNotifyChangedEventArgs : EventArgs
	{
		public ForceNotifyChangedEventArgs(ForcedChangeType changeType)
		{
			ChangeType = changeType;
		}

		public ForcedChangeType ChangeType { get; private set; }
	}
}
