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
		AdjustmentType_Button = 1100,
		AudioStream = 1101,
		Continuous = 1102,
		Control = 1103,
		Cut = 1104,
		Default = 1105,
		Discrete = 1106,
		Feature = 1107,
		Firmware = 1108,
		Fitting = 1109,
		Gesture = 1110,
		Local = 1111,
		MemoryOrGlobal = 1112,
		NonCompletionSequence = 1113,
		ReadWrite = 1114,
		Standard = 1115,
		TooMuchFeedback = 1116,
		UI = 1117,
		Undefined = 1118,
		UserControl = 1119,
		Adaption = 4401,
		Classic = 4402,
		Custom = 4403,
		Global = 4409,
		HIA = 4410,
		Medium = 4411,
		Mode = 4412,
		ProgrammingFitting = 4413,
		Selection = 4414,
		SimpleIteration = 4415,
		USERDEFINED = 4416,
		Value = 4418,
		// Kinds the Tatra adjustments name (values kept apart from the other additions).
		Primary = 1200,
		Dynamic = 1201,
		NonPositional = 1202,
		UpDown = 1203,
		Immediate = 1204,
		// An adjustment the user switches on or off.
		UserEnable = 20000,
		// Names the Opal files use.
		InstrumentAdjustmentType = 22000,
		General = 22001,
		InstrumentBased = 22002,
		OnOffAdjustment = 22003,
	}
}
