using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    /// <summary>
    /// This class is used to clearly indicate what values should or should not be copied.  
    /// The CopyFitting.DefaultAspects returns a default instance of this class which can be used 
    /// to include or exclude categories of the instrument settings.
    /// </summary>
    public abstract class CopyFittingMementoAspect
    {

        /// <summary>
        /// Takes a snapshot of the source instrument before its values are copied.
        /// </summary>
        /// <param name="sourceInstrument"></param>
        public abstract void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument );

        /// <summary>
        /// This method should be called on the same aspect instance that called the snapshot
        /// method.
        /// </summary>
        public abstract void RestoreSnapshotData();

        public static string RestoreMustHappenAfterSnapshotMessage
        {
            get
            {
                return
                    "RestoreSnapshotData must be called after a snapshot is taken.";
            }
        }
        
        /// <summary>
        /// Defaults to no excluded parameters; only aspects that override it add any.
        /// </summary>
        public virtual List<ParamIdentifier> GetExcludedParameters()
        {
            return new List<ParamIdentifier>();
        }


        /// <summary>
        /// OnlyIf and WithCleanup wrap this aspect in a new object and leave the original
        /// unchanged, so they can be chained.
        /// </summary>
        public CopyFittingMementoAspect OnlyIf( Func<IAudiologyInstrument, bool> condition )
        {
            return new ConditionalCopyFittingAspect( condition, this );
        }

        public CopyFittingMementoAspect OnlyIf( Func<bool> condition )
        {
            return new ConditionalCopyFittingAspect( condition, this );
        }

        public CopyFittingMementoAspect WithCleanup( Action cleanupBehavior )
        {
            return new PostRestoreCleanupAspect( cleanupBehavior, this );
        }

        public static CopyFittingMementoAspect Empty
        {
            // Each access returns a new no-op aspect, whose snapshot and restore do nothing in
            // either order.
            get { return new DelegatingCopyFittingAspect( i => { }, () => { } ); }
        }
    }
}
