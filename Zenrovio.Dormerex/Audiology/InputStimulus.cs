namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// The input signal a response or target is given for. Speech is the default value;
	/// PURETONE is another name of PureTone.
	/// </summary>
	public enum InputStimulus
	{
		Speech,
		SpeechAtConversationLevel,
		Broadband,
		Noise,
		Flat,
		Soft,
		Sinusoid,
		Pure,
		PureTone,
		PureToneLoudModeSuppress,
		Unmodulated_Tone,
		HI_Linear,
		BNF_65_TABLE,
		Isn65,
		Sp90,
		Bs,
		TestMode,
		PURETONE = PureTone
	}
}
