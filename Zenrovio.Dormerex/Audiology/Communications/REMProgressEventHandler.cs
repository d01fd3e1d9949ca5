namespace Zenrovio.Dormerex.Audiology.Communications
{	
	// EventHandler using a REMProgressEventArgs object

	/// <summary>
	/// REMProgressEventHandler - defines the delegate that handles REMProgressEvents
	/// </summary>
	public delegate void REMProgressEventHandler(object source, REMProgressEventArgs e);
}
