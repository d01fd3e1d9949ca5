/*
 * Implements IDirectionalityManager for HIA instruments as a mostly passive base. The constructor
 * takes the owning memory, casts its parent instrument to HIAInstrument and fetches that memory's
 * Directionality adjustment. The virtual members give empty or fixed defaults that derived
 * managers can override.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Functionality for calculating and converting the combination of Directionality and NaturalEar adjustments.
    /// </summary>
    public class HIADirectionalityManager : IDirectionalityManager
    {
        protected IMemory _parentMemory;
        protected HIAInstrument _parentInstrument;
        protected HIADirectionalityAdjustment _directionalityAdjustment;

        public HIADirectionalityManager(IMemory parentMemory)
        {
            _parentMemory = parentMemory;
            _parentInstrument = (HIAInstrument)parentMemory.ParentInstrument;
            // Both casts throw if the object is of another type, but a null adjustment passes the
            // cast, and RefreshEnabledStates then skips the refresh through its null-conditional
            // call.
            _directionalityAdjustment = (HIADirectionalityAdjustment)_parentMemory.Adjustments[DefinitionManager.Directionality];
        }

        public virtual void SetParametersForCurrentAdjustmentPositions() { }

        public virtual void RefreshEnabledStates()
        {
            _directionalityAdjustment?.RefreshEnabledStates();
        }

        public virtual Tuple<DirectionalityMode, bool> GetDirectionalAndNaturalEarStateFromParameters()
        {
            // Calling this on the base class always throws, so a derived manager has to override
            // it before anything asks for the mode and natural-ear state.
            throw new NotImplementedException("HIADirectionalityManager doesn't implement GetDirectionalAndNaturalEarStateFromParameters");
        }

        public virtual bool IsNaturalEarActive => false;
    }
}
