namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Absolute is 0, so it is the default when nothing is set.
	/// </summary>
	public enum AdjustmentType
	{
		Absolute = 0,
		Relative = 1,
		AbsoluteValueAdjustment = Absolute,
		// Kinds the Tatra adjustments name (values kept apart from the other additions).
		Primary = 1200,
		Dynamic = 1201,
		NonPositional = 1202,
		UpDown = 1203,
		Immediate = 1204,
	}
}
