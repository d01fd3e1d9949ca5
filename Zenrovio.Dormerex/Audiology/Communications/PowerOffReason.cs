namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// PowerOffReason
    /// The instrument can be powered off (by the BIG firmware) for various reasons.
    /// The firmware passes the root cause for the power off to this interface object in the form
    /// of this enumerated value.  Application layers can acquire this reason by examining the
    /// PowerOffEvent, which is mapped to a PowerOffEventArgs object.
    /// </summary>
    public enum PowerOffReason
    {
        /// <summary>
        /// Numbering starts at 1, so the values run from 1 (IdleTimeElapsed) to 5 (Unknown). An
        /// unset value (0) matches no named reason.
        /// </summary>
        IdleTimeElapsed = 1,
        InsertedInCharger,
        PowerKeyPressed,
        SystemPowerOffCalled,
        Unknown
    }
}
