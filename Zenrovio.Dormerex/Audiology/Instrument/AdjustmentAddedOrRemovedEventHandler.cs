namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    ///     Used by the GenericAdjustmentCollection and GenericAdjustmentList classes to indicate to 
    ///     its parent which adjustment was added or removed from the collection.
    /// </summary>
    internal delegate void AdjustmentAddedOrRemovedEventHandler<T>( object sender, AdjustmentAddedOrRemovedEventArgs<T> e );
}
