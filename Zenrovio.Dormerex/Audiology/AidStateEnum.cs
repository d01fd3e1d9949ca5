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
		// The aid is being fitted (best fit sets it before the first fitting).
		FittingMode = 5,
		ManufacturingMode = BrandedForManufacturing,
		InFactory = BrandedForManufacturing,
		FittingInProgress = BrandedForManufacturing,
		Battery = 12,
		Inactive = 13,
		ActiveAid = 1100,
		Am = 4401,
		Production = 4402,
		Test = 4403,

		/// <summary>
		/// The state of an aid in use after fitting.
		/// </summary>
		ACTIVE = 1200,
	}
}
