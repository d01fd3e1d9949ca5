using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This interface is used on adjustments when they may affect adjustment in other memories that are not
    /// involved at all in the change. This must be used by non-acoustic adjustments that affect other memories,
    /// such as VC BinauralLinked.
    /// 
    /// The interface represents making the connection from the aid to the non-acoustic code for a small subset
    /// of processing so that the various simulators can easily provide different calls in one function to have
    /// it affect all different kinds of memory configurations -- though they don't have to reuse that call
    /// if they use firmware differently.
    /// </summary>
    public interface INonAcousticProcessor
    {
        /// <summary>
        /// The memory that was active when the change was initiated (i.e. a volume control change causes
        /// one or more memory environments to change, but the non acoustic processing should do all logic from
        /// the master memory (volume settings, gesture settings, etc).
        /// </summary>
        void DoNonAcousticProcessing(IMemory masterMemory);
    }
}
