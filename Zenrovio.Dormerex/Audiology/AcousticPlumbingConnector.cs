namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Unspecified is 0, so it is the value of an unset field.
	/// </summary>
	public enum AcousticPlumbingConnector
	{
		Unspecified = 0,
		NoConnector = 1,
		AdultEarhook = 2,
		PediatricEarhook = 3,
		ThinTube = 4,
		None = NoConnector,
		AudHook = 5,
		CBHook = 6,
		MiniWindsor = 7,
		FlexEarhook = 8,

		/// <summary>
		/// Earhooks the Tatra acoustic options name.
		/// </summary>
		SmallHook = 1200,
		MediumHook = 1201,
		StraightThruHook = 1202,
	}
}
