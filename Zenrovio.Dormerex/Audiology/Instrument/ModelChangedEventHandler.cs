
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Handler for a change notification that the data model has been modified.
    /// </summary>
    /// <param name="sender">The data model sending the notification.</param>
    /// <param name="e">The details of the change made to the model.</param>
    public delegate void ModelChangedEventHandler(object sender, ModelChangedEventArgs e);
}
