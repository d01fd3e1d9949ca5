/*
 * Event data sent when a sequence of adjustment position changes ends, reporting whether any
 * adjustment really changed and whether binaural syncing should be skipped; both values are fixed
 * at construction.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class AdjustmentPositionChangeSequenceFinishedEventArgs : EventArgs
	{
		readonly bool _AnyAdjustmentActuallyChanged;
		readonly bool _SuppressBinauralSync;

		/// <summary>
		/// With this overload SuppressBinauralSync keeps its default of false.
		/// </summary>
		internal AdjustmentPositionChangeSequenceFinishedEventArgs(bool anyAdjustmentActuallyChanged)
		{
			this._AnyAdjustmentActuallyChanged = anyAdjustmentActuallyChanged;
		}

		internal AdjustmentPositionChangeSequenceFinishedEventArgs(bool anyAdjustmentActuallyChanged, bool suppressBinauralSync)
		{
			this._AnyAdjustmentActuallyChanged = anyAdjustmentActuallyChanged;
			this._SuppressBinauralSync = suppressBinauralSync;
		}

		public bool AnyAdjustmentActuallyChanged { get { return this._AnyAdjustmentActuallyChanged; } }

		public bool SuppressBinauralSync { get { return this._SuppressBinauralSync; } }
	}
}
