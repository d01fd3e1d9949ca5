using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// If an object which implements this is created and refreshed at the level of indicator params
    /// (before parameters are set to firmware at the apex site), the adjustment can reconcile differences
    /// between its state as loaded from the MDA and the state of the params as reconciled by the firmware-level
    /// fitting MDA. This is currently used for RemoteMic Enable - so that adjustments downstream can naturally
    /// set firmware parameters / acoustic behavior, don't requite remote mic specific logic, and can have state
    /// in their constructors that helps them to maintain proper default positions, stay coherent with remote mic
    /// enable state.
    /// </summary>
    public interface IReconcileInitialState
    {
        /// <summary>
        /// Aligns the state loaded from the MDA with the parameters after firmware reconciliation.
        /// </summary>
        void ReconcileInitialState();

    }
}
