namespace Zenrovio.Dormerex.Audiology.Instrument.E2EAdjustments
{
    /// <summary>
    ///     This is the super class for each of the synch adjustments,
    ///      this includes members that are relevant for all synch adjustments
    /// </summary>
    internal class SynchAdjustmentBase : ISynchAdjustment
    {
        #region Private Properties

        /// <summary>
        ///     The internal IAdjustment instance
        /// </summary>
        private IAdjustment _adjustment { get; set; }

        #endregion

        /// <summary>
        ///     Default constructor for the class
        /// </summary>
        /// <param name="adjustment"></param>
        public SynchAdjustmentBase( IAdjustment adjustment )
        {
            // The wrapped adjustment is fixed at construction, because Adjustment has no setter.
            _adjustment = adjustment;
        }
 
        /// <summary>
        ///     Checks if conflict exists with the text configuration
        /// </summary>
        /// <param name="conflictingAdjustment"></param>
        /// <returns></returns>
        public virtual bool ConflictExists( ISynchAdjustment conflictingAdjustment )
        {
            // Any difference in position counts as a conflict.
            if ( this.Adjustment.Position == conflictingAdjustment.Adjustment.Position )
            {
                return false;
            }
                return true;
        }

        /// <summary>
        ///     Gets the synch direction based on the input adjustment
        /// </summary>
        /// <param name="slaveAdjustment"></param>
        public virtual void SynchWithSlaveAdjustment( ISynchAdjustment slaveAdjustment )
        {   
            // Default rule: the master's position is copied onto the slave, and the master never
            // changes.
            if( this.ConflictExists( slaveAdjustment ) )
            {
                slaveAdjustment.Adjustment.Position = this.Adjustment.Position;
            }
        }

        /// <summary>
        ///     Gets IAdjustment instance 
        /// </summary>
        public IAdjustment Adjustment
        {
            get { return _adjustment; }
        }

        public void SetNewPosition( int newPosition )
        {
            // The assignment is skipped when the position already matches, so a same-value write
            // never reaches the Position setter.
            if( this.Adjustment.Position!= newPosition )
            {
                this.Adjustment.Position = newPosition;
            }
        }
    }
}
