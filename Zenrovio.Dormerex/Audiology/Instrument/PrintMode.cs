namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// How the model plot is printed.
	/// </summary>
	public enum PrintMode
	{
	}
}
