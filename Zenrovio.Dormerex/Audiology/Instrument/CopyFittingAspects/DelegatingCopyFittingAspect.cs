using System;

namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    /// <summary>
    /// The DelegatingAspect allows you to customize an instance of the <see cref="CopyFittingMementoAspect"/> class to 
    /// execute custom behavior for the snapshot and restore functions.
    /// </summary>
    /// <example>
    /// var aspect = new DelegatingCopyFittingAspect( 
    ///     i => 
    ///     {
    ///         Console.WriteLine("Taking Snapshot");
    ///     }, 
    ///     () => 
    ///     {
    ///         Console.WriteLine("Restoring Snapshot");
    ///     }
    ///     );
    /// 
    /// // call the snapshot method on your store
    /// aspect.TakePreCopySnapshot(instrument);
    ///
    /// // the lambda expression passed in the constructor as the first argument
    /// // is executed when the snapshot method is called.
    ///
    /// // call the resotre method on your store
    /// aspect.RestoreSnapshotData();
    ///
    /// // the second delegate in the constructor as the second argument is called
    /// // when the restore method is called.
    /// </example>
    public class DelegatingCopyFittingAspect : CopyFittingMementoAspect
    {
        Action<IAudiologyInstrument> snapshot;
        Action restore;


        /// <summary>
        /// There is no ordering check: restore runs even if no snapshot was taken.
        /// </summary>
        public DelegatingCopyFittingAspect(Action< IAudiologyInstrument > snapshot, Action restore)
        {
            this.snapshot = snapshot;
            this.restore = restore;
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            // The snapshot and restore delegates share no data here, so any state must live in the
            // closures.
            snapshot( sourceInstrument );
        }

        public override void RestoreSnapshotData()
        {
            restore();
        }
    }

    /// <summary>
    /// The DelegatingAspect allows you to customize an instance of the <see cref="CopyFittingMementoAspect"/> class to 
    /// execute custom behavior for the snapshot and restore functions.
    /// </summary>
    /// <typeparam name="T">T is used to parametrize the delegates so it can be a simple way for functions 
    /// to communicate with each other.</typeparam>
    /// <example>
    ///var aspect = new DelegatingCopyFittingAspect&lt;string&gt;( 
    ///    i => 
    /// {
    ///     // do stuff
    ///     return "Snapshot Date";
    /// },
    /// s =>
    /// {
    ///     Console.WriteLine( s );
    /// }
    ///     );
    /// 
    /// // call the snapshot method on your store
    /// aspect.TakePreCopySnapshot(instrument);
    /// 
    /// aspect.RestoreSnapshotData();
    /// </example>
    public class DelegatingCopyFittingAspect < T > : CopyFittingMementoAspect
    {
        /// <summary>
        /// A single slot holds the last snapshot result. A second snapshot overwrites the first,
        /// and restoring before any snapshot passes default(T).
        /// </summary>
        T data;

        Func< IAudiologyInstrument, T > snapshot;
        Action< T > restore;

        /// <summary>
        /// The generic parameter carries data from snapshot to restore, so the closures need no
        /// shared captured variable.
        /// </summary>
        public DelegatingCopyFittingAspect( Func<IAudiologyInstrument, T > snapshot, Action<T> restore )
        {
            this.snapshot = snapshot;
            this.restore = restore;
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            data = snapshot( sourceInstrument );
        }

        public override void RestoreSnapshotData()
        {
            // Restoring twice passes the same data again, because the slot is not cleared.
            restore( data );
        }
    }
}
