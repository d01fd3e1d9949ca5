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
	}
}
