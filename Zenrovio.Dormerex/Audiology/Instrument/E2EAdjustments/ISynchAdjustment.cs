namespace Zenrovio.Dormerex.Audiology.Instrument.E2EAdjustments
{
    /// <summary>
    /// This interface is used by objects to synchronize adjustments (e.g. volume control adjustments).
    /// </summary>
    internal interface ISynchAdjustment
    {
        /// <summary>
        /// determine if the value from <paramref name="conflictingAdjustment"/> conflicts with values
        /// on the this adjustments slave device.
        /// </summary>
        /// <param name="conflictingAdjustment">The adjustment to compare against.</param>
        bool ConflictExists(ISynchAdjustment conflictingAdjustment);

        /// <summary>
        /// Copies this adjustment's position into the matching adjustment on the slave device.
        /// </summary>
        void SynchWithSlaveAdjustment(ISynchAdjustment slaveAdjustment);
        
        /// <summary>
        /// The adjustment being synchronised.
        /// </summary>
        IAdjustment Adjustment { get; }

        /// <summary>
        /// Perform and adjustment that sets the new position value.
        /// </summary>
        /// <param name="position"></param>
        void SetNewPosition(int position);
    }
}
