namespace Zenrovio.Dormerex.Audiology.Communications
{	
	// EventHandler using a SystemErrorEventArgs object

	/// <summary>
	/// SystemErrorEventHandler
	/// </summary>
	public delegate void SystemErrorEventHandler(object source, SystemErrorEventArgs e);
}
