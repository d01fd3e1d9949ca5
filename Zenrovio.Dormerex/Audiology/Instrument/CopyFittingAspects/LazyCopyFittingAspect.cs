/*
 * Builds the real aspect on the first snapshot, letting the callback choose it from the source
 * instrument, and forwards every later call to that one instance.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    using System;
    using System.Collections.Generic;
    using Zenrovio.Dormerex.Engineering.Firmware;
    /// <summary>
    /// GetExcludedParameters is forwarded to the inner aspect, which the first snapshot creates.
    /// </summary>
    public class LazyCopyFittingAspect : CopyFittingMementoAspect
    {
        Func<IAudiologyInstrument, CopyFittingMementoAspect> callback;
        CopyFittingMementoAspect instance;

        public LazyCopyFittingAspect(
            Func<IAudiologyInstrument, 
            CopyFittingMementoAspect> creationCallback)
        {
            this.callback = creationCallback;
        }

        public LazyCopyFittingAspect(Func<CopyFittingMementoAspect> creationCallback)
        {
            // This overload's callback ignores the instrument passed at snapshot time.
            this.callback = i => creationCallback();
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            // Created once; a later snapshot of a different instrument reuses the aspect built for
            // the first.
            if(instance == null)
            {
                instance = callback( sourceInstrument );
            }

            instance.TakePreCopySnapshot( sourceInstrument );
        }

        public override void RestoreSnapshotData()
        {
            if(instance == null)
            {
                throw new InvalidOperationException( RestoreMustHappenAfterSnapshotMessage );
            }
            instance.RestoreSnapshotData();
        }

        public override List<ParamIdentifier> GetExcludedParameters()
        {
            // Must follow a snapshot: until then instance is null and this call throws.
            return instance.GetExcludedParameters();
        }
    }
}
