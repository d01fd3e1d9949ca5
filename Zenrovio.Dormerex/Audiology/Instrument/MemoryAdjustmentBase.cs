/*
 * Base for adjustments that belong to one memory; the constructor assigns nothing, so ParentMemory
 * stays null until a derived class sets m_parentMemory.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public abstract class MemoryAdjustmentBase : AdjustmentBase, IMemoryAdjustment
    {
        #region Member Variables
        protected IMemory m_parentMemory;
        #endregion

        #region Constructor
        protected MemoryAdjustmentBase()
        {
        }
        #endregion

        #region IMemoryAdjustment Members

        /// <summary>
        /// This is the memory containing this adjustment
        /// </summary>
        public IMemory ParentMemory
        {
            get { return this.m_parentMemory; }
        }

        #endregion
    }
}
