namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This event handler defines a type to instances that will handle events of the multi adjustment being
    /// added or removed to an adjustment definition.
    /// </summary>
    public delegate void MultiAdjustmentAddedOrRemovedEventHandler(object sender, MultiAdjustmentAddedOrRemovedEventArgs e);
}
