namespace Zenrovio.Dormerex.Audiology.Communications
{
    // EventHandler using a PowerOffEventArgs object

    /// <summary>
    /// PowerOffEventHandler - used to communicate power off events
    /// </summary>
    public delegate void PowerOffEventHandler(object source, PowerOffEventArgs e);
}
