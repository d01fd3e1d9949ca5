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
		Adaption = 4401,
		Classic = 4402,
		Custom = 4403,
		Cut = 4404,
		Discrete = 4405,
		Feature = 4406,
		Firmware = 4407,
		Gesture = 4408,
		Global = 4409,
		HIA = 4410,
		Medium = 4411,
		Mode = 4412,
		ProgrammingFitting = 4413,
		Selection = 4414,
		SimpleIteration = 4415,
		USERDEFINED = 4416,
		Undefined = 4417,
		Value = 4418,
	}
}
