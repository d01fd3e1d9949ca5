/*
 * Declares two enums with explicit numeric values: one lists acoustic transform procedures
 * numbered 0 to 28, and the other lists transform types numbered 0 to 3.
 */
namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Explicit values 0 to 9 stay fixed even if members are reordered.
	/// </summary>
	public enum Acoustic_Transform_Procedures
	{
		AVERAGE = 0,
		HA1_TIP = 1,
		HA2_TIP = 2,
		HA1_MOLD = 3,
		HA2_MOLD = 4,
		SF0 = 5,
		SF45 = 6,
		SF90 = 7,
		IRE = 8,
		ARE = 9,
		/// <summary>
		/// Undefined is 10, not 0, so a default-initialized field reads as AVERAGE rather than
		/// Undefined.
		/// </summary>
		Undefined = 10,
		Occluded = 11,
		OpenEar = 12,
		OccludedAddREUG = 13,
		OccludedSubtractREUG = 14,
		OpenEarCalibrationAddREUG = 15,
		OpenEarCalibrationSubtractREUG = 16,
		SubtractREUG = 17,
		NoREUGCorrection = 18,
		MEASURED = 19,
		CustomRecd = 20,
		ESTIMATE_RECD = 21,
		ESTIMATE_REAG = 22,
		STANDARD = 23,
		SLOPE = 24,
		Celmer = 25,
		Tubarial_1 = 26,
		Solts_1 = 27,
		TDHHouseEar = 28
	}

	public enum Acoustic_Transform_Type
	{
		/// <summary>
		/// RECD is 0, so an unset field of this type reads as RECD.
		/// </summary>
		RECD = 0,
		REDD = 1,
		REUG = 2,
		Direct_RECD = 3
	}
}
