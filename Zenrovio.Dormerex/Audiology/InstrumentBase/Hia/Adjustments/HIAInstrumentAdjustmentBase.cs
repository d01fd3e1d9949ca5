using System;
using Zenrovio.Dormerex.Audiology.Instrument;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This class is a base class for all HS instrument adjustments.
    /// </summary>
    public abstract class HIAInstrumentAdjustmentBase : HIAAdjustmentBase, IInstrumentAdjustment
    {
        #region IInstrumentAdjustment Members

        /// <summary>
        /// Returns the parent instrument.
        /// </summary>
        public IAudiologyInstrument ParentInstrument
        {
            get { return m_parentInstrument; }
        }
        #endregion

        /// <summary>
        /// Type safe access to the ParentInstrument
        /// </summary>
        protected HIAInstrument ParentHIAInstrument
        {
            // The cast throws if the parent is some other IAudiologyInstrument, and gives null
            // while no parent is set.
            get { return (HIAInstrument)ParentInstrument; }
        }

        /// <summary>
        /// Exposes protected member SetParentInstrument for derived classes.
        /// </summary>
        /// <param name="parentInstrument"></param>
        public void SetParentInstrumentOnBaseClass(IAudiologyInstrument parentInstrument)
        {
            // The field is set before the base class is told, so ParentInstrument already returns
            // this instrument while the base class handles the call.
            m_parentInstrument = parentInstrument;
            PassInstrumentToBaseClass(parentInstrument);
        }

        /// <summary>
        /// Exposes protected member UnSetParentInstrument for derived classes.
        /// </summary>
        public void UnsetParentInstrumentOnBaseClass()
        {
            UnSetParentInstrument();
        }

        /// <summary>
        /// Exposes DetachInstrumentToBaseClass for derived classes. If the parentInstrument is
        /// set already it will detach from it. Otherwise the parent instrument is unset.
        /// </summary>
        public void DetachInstrumentFromBaseClass()
        {
            // Read once into a local so the null check and the detach call see the same reference.
            IAudiologyInstrument parentInstrument = m_parentInstrument;
            if (parentInstrument != null)
            {
                DetachInstrumentFromBaseClass(parentInstrument);
            }
            else
            {
                // With no parent there is nothing to detach from, so only the unset runs.
                UnSetParentInstrument();
            }
        }
    }
}
