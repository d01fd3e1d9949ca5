namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// InstrumentOperationInitiator
    ///     This is used to determine if our infrastructure has issued a command to the instrument
    /// or if it came from a control outside from our system.  This is required due to the
    /// diagnostics tab being able to read from an instrument.  In that case, we only want it to
    /// take ownsership of the instrument interface, but not start data logging.
    /// 
    /// The default had to be Managed to preserve behavior with data logging.
    /// </summary>
    public enum InstrumentOperationInitiator
    {
        /// <summary>
        /// Consumer is 0, so it is the default of an unset field of this type. Members that should
        /// start as Managed must be set to it explicitly.
        /// </summary>
        Consumer,
        Managed
    }
}
