namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// Which kind of mixed push button setting is invalid.
	/// </summary>
	public enum PushButtonMixedInvalidTypes
	{
	}
}
