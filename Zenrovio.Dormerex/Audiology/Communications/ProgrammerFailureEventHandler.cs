namespace Zenrovio.Dormerex.Audiology.Communications
{	
	// EventHandler using a ProgrammerFailureEventArgs object

	/// <summary>
	/// ProgrammerFailureEvenHandler
	/// </summary>
	public delegate void ProgrammerFailureEventHandler(object sender, ProgrammerFailureEventArgs e);
}
