namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Values 2 to 7 are unused, so casting those gives unnamed enum values.
	/// </summary>
	public enum AidStateEnum
	{
		UninitializedHybrid = 0,
		BrandedForManufacturing = 1,
		FinalProgramShipSettings = 8,
		Primary = 9,

		/// <summary>
		/// The state of an aid in use after fitting.
		/// </summary>
		ACTIVE = 1200,
	}
}
