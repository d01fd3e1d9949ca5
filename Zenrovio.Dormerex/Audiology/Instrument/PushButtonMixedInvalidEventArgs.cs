/*
 * Event data naming which PushButtonMixedInvalidTypes case made a push button mix invalid; the
 * Obsolete attribute flags every use at build time.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	[Obsolete("Push button mixed event is not longer used.  Please remove from client code.")]
	public class PushButtonMixedInvalidEventArgs : EventArgs
	{
		public PushButtonMixedInvalidEventArgs(PushButtonMixedInvalidTypes type)
		{
			InvalidPushButtonType = type;
		}

		public PushButtonMixedInvalidTypes InvalidPushButtonType
		{
			get; 
			private set;
		}
	}
}
