namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The MemoryAlert enumeration is used to specify what behavior the memory should do
    /// when calling the IMemory.Alert() method.
    /// </summary>
    public enum MemoryAlert
    {
        /// <summary>
        /// This option indicates the memory value should change based upon memory intent.
        /// </summary>
        MemoryIntent = 0,

        /// <summary>
        /// The memory's feedback canceller reports aggressive feedback, so the memory is not usable as it is.
        /// </summary>
        FeedbackCancellation = 21,
    }
}
