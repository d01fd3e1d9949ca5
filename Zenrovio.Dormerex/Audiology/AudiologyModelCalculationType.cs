namespace Zenrovio.Dormerex.Audiology
{
	public enum AudiologyModelCalculationType
	{
		/// <summary>
		/// Values are implicit (0 and 1), so inserting a member shifts the later values.
		/// </summary>
		AcousticOutput,
		AcousticGain,
		Output = AcousticOutput,
		ActualGain = AcousticGain,
		InputStimulusControlled = 2,
		GAIN = AcousticGain,
		COUPLER_RESPONSE = AcousticOutput,

		/// <summary>
		/// Calculations the Tatra model adaptor and best fit ask for.
		/// </summary>
		Approximated = 1200,
		CalculateEntireModel = 1201,
		MaximumAcousticGainWithoutFeedbackSuppressionNotSoftened = 1202,
	}
}
