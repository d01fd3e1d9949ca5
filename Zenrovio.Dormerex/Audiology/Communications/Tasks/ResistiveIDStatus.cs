namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Identifies the result of an attempt to read a resistive ID from an instrument.
    /// </summary>    
    public enum ResistiveIDStatus
    {
        /// <summary>
        /// DataNotReady is 0, so an unset status reads as not ready rather than as Successful.
        /// </summary>
        DataNotReady,
        InvalidData,
        DeviceIsBusy,
        UnableToDetermineReceiver,
        Successful
    }
}
