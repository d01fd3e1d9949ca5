using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Extends IAudiologyAdjustment to signify that the adjustment requires memory level synchronization.
    /// Memory resynchronization is triggered by desynchronization or by the memory synchronization button.
    /// </summary>
    public interface IMemorySyncronizeAdjustment
    {
        /// <summary>
        /// This is run when memories are resynchronized, either after desynchronization or from the
        /// sync button.
        /// </summary>
        void ProcessMemoriesSynchronized();
        void DesynchronizeMemories();
    }
}
