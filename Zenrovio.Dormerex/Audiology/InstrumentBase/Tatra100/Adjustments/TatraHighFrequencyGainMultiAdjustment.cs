/*
 * Defines the high-frequency multi-channel gain adjustment of a memory; it only passes its key and
 * its translated undo and tooltip texts to TatraGainMultiAdjustment and adds no behavior of its
 * own.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
	/// <summary>
	/// Unlike the low-frequency adjustment, its undo and tooltip texts use Tatra string keys of its
	/// own.
	/// </summary>
	public class TatraHighFrequencyGainMultiAdjustment : TatraGainMultiAdjustment
	{
		/// <summary>
		/// Multi-channel gain adjustment registered under the key "HighFrequencyGain".
		/// </summary>
		public TatraHighFrequencyGainMultiAdjustment(IMemory parentMemory)
		: base(parentMemory, "HighFrequencyGain", AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Adjustments_TatraHighFrequencyGainMultiAdjustment_UndoText), 
				 AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Adjustments_TatraHighFrequencyGainMultiAdjustment_ToolTip))
		{
		}
	}
}
