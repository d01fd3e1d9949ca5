namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// Why the communication library lost the programmer.
    /// </summary>
    public enum CommunicationLibraryError
    {
        None = 0,
        ShutdownCommon
    }
}
