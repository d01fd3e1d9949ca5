namespace Zenrovio.Dormerex.Audiology.Communications
{	
	// EventHandler using a ProgressEventArgs object
	
	/// <summary>
	/// ProgressEventHandler
	/// </summary>
	public delegate void ProgressEventHandler(object source, ProgressEventArgs e);
}
