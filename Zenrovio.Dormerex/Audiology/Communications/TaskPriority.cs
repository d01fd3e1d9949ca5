namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// A Task priority should always have some priority to it.  A data logging request (even
    /// with 1 sec queue) can drop NOAHLink status (inserted/removed) messages.  The two
    /// priorities are declared in the TaskPriority class.
    /// 
    /// High   - State change notifications.  Make sure you request these days logging (see data log status)
    /// Normal - Data Log messages.
    /// </summary>
    internal enum TaskPriority
    {
        /// <summary>
        /// High is 0, so a TaskPriority that was never set defaults to High.
        /// </summary>
        High, 
        Normal
    }
}
