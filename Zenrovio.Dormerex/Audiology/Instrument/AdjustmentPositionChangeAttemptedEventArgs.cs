/*
 * Carries an attempted position change to event handlers: the old and attempted positions are
 * fixed at construction, while NewPosition starts at the given value and stays writable.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class AdjustmentPositionChangeAttemptedEventArgs : EventArgs
	{
		private readonly int _oldPosition;
		private readonly int _attemptedPosition;
		private int _newPosition;

		public AdjustmentPositionChangeAttemptedEventArgs(int oldPosition, int attemptedPosition, int newPosition)
		{
			this._attemptedPosition = attemptedPosition;
			this._oldPosition = oldPosition;
			this._newPosition = newPosition;
		}

		public int AttemptedPosition
		{
			get { return this._attemptedPosition; }
		}

		public int OldPosition
		{
			get { return this._oldPosition; }
		}

		/// <summary>
		/// The only settable value here, so a handler can replace the position that ends up applied
		/// after an attempt.
		/// </summary>
		public int NewPosition
		{
			get { return this._newPosition; }
			set { this._newPosition = value; }
		}
	}
}
