namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Event handler method for the ChannelError notification.
    /// </summary>
    public delegate void ChannelErrorEventHandler(object source, ChannelErrorEventArgs e);
}
