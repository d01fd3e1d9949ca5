/*
 * Reports a connection status for one instrument side, held in two readonly public fields. The
 * constructor is internal, so only its own assembly can create these.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    #region InstrumentConnectionStatusEventArgs
    public class InstrumentConnectionStatusEventArgs : EventArgs
    {
        public readonly Side Side;
        public readonly InstrumentConnectionStatus InstrumentConnectionStatus;

        internal InstrumentConnectionStatusEventArgs(Side argSide, InstrumentConnectionStatus argStatus)
        {
            this.Side = argSide;
            this.InstrumentConnectionStatus = argStatus;
        }
    }
    #endregion
}
