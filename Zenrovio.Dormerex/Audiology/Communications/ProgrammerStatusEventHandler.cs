namespace Zenrovio.Dormerex.Audiology.Communications
{	
	// EventHandler using a ProgrammerStatusEventArgs object

	/// <summary>
	/// ProgrammerStatusHandler - defines the delegate that handles the status of a programmer
	/// </summary>
	public delegate void ProgrammerStatusEventHandler(object sender, ProgrammerStatusEventArgs e);
}
