/*
 * Two disposable tokens that end stream-boost update transactions on an instrument; disposing one
 * calls the matching End method on the instrument once. Both cast the instrument to
 * AudiologyInstrumentBase, which throws if it is any other IAudiologyInstrument.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Allows for locking and unlocking updates in the IAudiologyInstrument's [un]locking updates to stream boost memories.
    /// </summary>
    public class IgnoreUpdatesToStreamBoostMemoryTransaction : IDisposable
    {
        IAudiologyInstrument instrumentBeingSuppressed;
        internal IgnoreUpdatesToStreamBoostMemoryTransaction(IAudiologyInstrument instrument) { instrumentBeingSuppressed = instrument; }

        bool m_disposed;
        public void Dispose()
        {
            if (!m_disposed)
            {
                // The flag is set before the End call, so a repeated Dispose, or one reached again
                // while End runs, does nothing.
                m_disposed = true;
                ((AudiologyInstrumentBase)instrumentBeingSuppressed).EndIgnoreUpdatesToStreamBoostMemoryTransaction();
            }
        }
    }

    public class SuppressUpdatesToStreamBoostMemoryTransaction : IDisposable
    {
        IAudiologyInstrument instrumentBeingSuppressed;
        internal SuppressUpdatesToStreamBoostMemoryTransaction(IAudiologyInstrument instrument) { instrumentBeingSuppressed = instrument; }

        bool m_disposed;
        public void Dispose()
        {
            if (!m_disposed)
            {
                // As above, only the first Dispose ends the suppress transaction.
                m_disposed = true;
                ((AudiologyInstrumentBase)instrumentBeingSuppressed).EndSuppressUpdatesToStreamBoostMemoryTransaction();
            }
        }
    }
}
