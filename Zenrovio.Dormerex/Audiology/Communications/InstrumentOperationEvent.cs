namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Enum to describe the instrument operation notifications from an Instrument Interface
    /// Object.  The instrument operation can have three different states from the stand point
    /// of anyone interested in its progress: Started, Completed, Error.
    /// </summary>
    public enum InstrumentOperationEvent
    {
        /// <summary>
        /// The values follow declaration order with Started = 0. This means Started is also the
        /// default of an unset field of this type.
        /// </summary>
        Started,
        Completed,
        Error
    }
}
