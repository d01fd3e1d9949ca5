using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
	public class TatraHighFrequencyGainMultiAdjustment : TatraGainMultiAdjustment
	{
		/// <summary>
		/// Multi-channel gain adjustment registered under the key "HighFrequencyGain".
		/// </summary>
		public TatraHighFrequencyGainMultiAdjustment(IMemory parentMemory)
		: base(parentMemory, "HighFrequencyGain", AudiologyTranslator.GetString(AudiologyStringKeys.HighFrequencyGainRangeDescription), 
				 AudiologyTranslator.GetString(AudiologyStringKeys.HighFrequencyGainRangeToolTip))
		{
		}
	}
}
