using System;

namespace evlaLio.Logic
{
	/// <summary>
	/// Converts a parameter between the value stored on the device (DSP) and the value the setting
	/// shows, for definitions whose stored form is not the setting itself.
	/// </summary>
	public interface ITranslator
	{
		/// <summary>
		/// True when the stored value is always negative, so its sign bit is not stored.
		/// </summary>
		Boolean ImpliedNegative { get; }

		Double DspToParam(Int32 dspValue);

		Double ParamToDsp(Int32 paramValue);
	}
}
