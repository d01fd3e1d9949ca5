using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// Who asks the model for a response. A flag set: the consumer kind in the low bits, and the
	/// flags that enable the audiogram-driven modifications and the display smoothing.
	/// </summary>
	[Flags]
	public enum ModelConsumerType
	{
		GENERAL = 0,
		Instrument = 1,
		Storage = 2,
		TestMode = 3,
		ProgrammingModel = 4,
		BestFit = 5,
		FrequencyTranslation = 6,
		LimiterFitter = 7,
		AdjustmentMinMaxMeasurement = 8,
		HAToReal = 9,
		TuningTool = 10,
		VirtualFit = 11,
		/// <summary>
		/// The response gets the model modifications defined for the audiogram.
		/// </summary>
		AudiogramModificationEnabledConsumer = 0x100,
		/// <summary>
		/// The response gets the display smoothing.
		/// </summary>
		AudiogramDisplayEnabledConsumer = 0x200,
		/// <summary>
		/// The fitting screen's curves: modified and smoothed for display.
		/// </summary>
		FITTING = 12 | AudiogramModificationEnabledConsumer | AudiogramDisplayEnabledConsumer,
	}
}
