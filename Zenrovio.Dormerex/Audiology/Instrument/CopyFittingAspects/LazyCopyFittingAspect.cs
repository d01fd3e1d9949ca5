namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    using System;
    /// <summary>
    /// GetExcludedParameters is not forwarded, so this aspect always reports an empty list.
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
            this.callback = i => creationCallback();
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            // The inner aspect is created on the first snapshot and reused afterwards, even if a
            // later snapshot passes a different instrument.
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
    }
}
