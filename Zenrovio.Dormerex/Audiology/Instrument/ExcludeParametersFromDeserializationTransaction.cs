/*
 * Ends a parameter-exclusion transaction on an instrument when the scope is disposed. The
 * constructors only store the instruments and the optional parameter list. Dispose casts the
 * instrument to AudiologyInstrumentBase and calls its end method, and a flag limits that call to
 * one time.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class ExcludeParametersFromDeserializationTransaction : IDisposable
    {
        #region Fields

        private readonly IAudiologyInstrument m_instrumentToExclude;
        private readonly IAudiologyInstrument m_sourceInstrument;
        private readonly IList<ParamIdentifier> m_paramsToExclude;
        private bool m_disposed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Chains to the full constructor with a null parameter list.
        /// </summary>
        internal ExcludeParametersFromDeserializationTransaction(
            IAudiologyInstrument instrumentToExclude,
            IAudiologyInstrument sourceInstrument)
            :this(instrumentToExclude, sourceInstrument, null)
        {
        }

        internal ExcludeParametersFromDeserializationTransaction(
            IAudiologyInstrument instrumentToExclude, 
            IAudiologyInstrument sourceInstrument, 
            IList<ParamIdentifier> paramsToExclude)
        {
            m_instrumentToExclude = instrumentToExclude;
            m_sourceInstrument = sourceInstrument;
            m_paramsToExclude = paramsToExclude;
        }

        #endregion Constructors

        #region IDisposable Members

        public void Dispose()
        {
            // The flag is set before the end call, so a second Dispose, even one made during that
            // call, does nothing.
            if (!m_disposed)
            {
                m_disposed = true;
                ((AudiologyInstrumentBase)m_instrumentToExclude).EndExcludeParametersFromDeserializationTransaction();
            }
        }

        #endregion
    }
}
