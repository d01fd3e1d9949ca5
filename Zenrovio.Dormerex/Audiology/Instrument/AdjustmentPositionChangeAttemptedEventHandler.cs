namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This is the handler used to notify classes when attempts to change adjustment positions
    /// and any events that may have been assigned that are
    /// raised when the adjustment's position is changed.
    /// </summary>
    public delegate void AdjustmentPositionChangeAttemptedEventHandler( object sender, AdjustmentPositionChangeAttemptedEventArgs e );
}
