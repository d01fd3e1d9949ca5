namespace Zenrovio.Dormerex.Audiology.Communications
{
    // EventHandler using a InstrumentEventArgs object

    /// <summary>
    /// InstrumentEventHandler is used by our instrument Interface objects so that when
    /// an instrument associated with an interface has a change in connectivity status,
    /// we are notified of the change and can take appropriate actions
    /// </summary>
    public delegate void InstrumentEventHandler(object sender, InstrumentEventArgs e);
}
