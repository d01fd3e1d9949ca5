/*
 * Implements a gain control constraint suppressor that never suppresses. IsSuppressed is always
 * false, EndSuppressionScope does nothing, and each BeginSuppressionScope call returns a new scope
 * whose Dispose does nothing.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    using Zenrovio.Dormerex.Audiology.Instrument;

    public class HIAGainControlConstraintSuppressor : IGainControlConstraintSuppressor
    {
        /// <summary>
        /// The class holds no state, so this one shared instance can serve every caller.
        /// </summary>
        public static readonly HIAGainControlConstraintSuppressor Default = new HIAGainControlConstraintSuppressor();

        public IDisposable BeginSuppressionScope()
        {
            return new NoopDisposableEnforcementScope();
        }

        public bool IsSuppressed
        {
            get { return false; }
        }
        
        public void EndSuppressionScope()
        {
        }

        private sealed class NoopDisposableEnforcementScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
