/*
 * Wraps an aspect to run a cleanup action right after its restore, passing snapshot and exclusion
 * calls straight through.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    public class PostRestoreCleanupAspect : CopyFittingMementoAspect
    {
        readonly CopyFittingMementoAspect wrapped;

        /// <summary>
        /// The no-op default is always replaced by the constructor's argument.
        /// </summary>
        Action cleanup = () => { };

       internal PostRestoreCleanupAspect(Action cleanupBehavior, CopyFittingMementoAspect aspect)
        {
            this.wrapped = aspect;
           this.cleanup = cleanupBehavior;
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            wrapped.TakePreCopySnapshot( sourceInstrument );
        }

        public override void RestoreSnapshotData()
        {
            wrapped.RestoreSnapshotData();
            // Cleanup runs only once the wrapped restore returns; if that restore throws, cleanup
            // is skipped.
            this.cleanup();
        }

        public override List<ParamIdentifier> GetExcludedParameters()
        {
            return wrapped.GetExcludedParameters();
        }
    }
}
