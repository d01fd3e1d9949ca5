namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Handles the begin and end of an undo transaction of an instrument.
    /// </summary>
    public delegate void UndoTransationEventHandler(object sender, UndoTransactionEventArgs e);
}
