namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// How a curve fills the frequencies a copy left without a value. Linear and Log10 are the
	/// short names of the linear and log10 interpolations; the other values fill nothing.
	/// </summary>
	public enum InterpolationType
	{
		UseNoInterpolation,
		UseLinearInterpolation,
		UseLog10Interpolation,
		Decreasing,
		AbsoluteValue,
		DiscardInvalidValues,
		Linear = UseLinearInterpolation,
		Log10 = UseLog10Interpolation
	}
}
