/*
 * Handle whose disposal ends an adjustment change transaction on its instrument, passing along the
 * suppress flag it was created with; it can only be created inside this assembly.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class AdjustmentChangeTransaction : IDisposable
    {
        private readonly IAudiologyInstrument m_instrumentToBeChanged;
        private bool m_disposed;
        private readonly bool _suppress;
        
        internal AdjustmentChangeTransaction(IAudiologyInstrument instrumentToBeChanged, bool suppress)
        {
            m_instrumentToBeChanged = instrumentToBeChanged;
            _suppress = suppress;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (!m_disposed)
            {
                // The flag is set first, so repeated Dispose calls end the transaction only once.
                m_disposed = true;
                ((AudiologyInstrumentBase)m_instrumentToBeChanged).EndAdjustmentChangeTransaction(_suppress);
            }
        }

        #endregion
    }
}
