/*
 * Defines the low-frequency multi-channel gain adjustment of a memory; it only passes its key and
 * its translated undo and tooltip texts to TatraGainMultiAdjustment and adds no behavior of its
 * own.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
	/// <summary>
	/// Its undo and tooltip texts reuse the HIA low-frequency string keys rather than keys of its
	/// own.
	/// </summary>
	public class TatraLowFrequencyGainMultiAdjustment : TatraGainMultiAdjustment
	{
		/// <summary>
		/// Multi-channel gain adjustment registered under the key "LowFrequencyGain".
		/// </summary>
		public TatraLowFrequencyGainMultiAdjustment(IMemory parentMemory)
		: base(parentMemory, "LowFrequencyGain", AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIALowFrequencyGainMultiAdjustment_UndoText), 
				 AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIALowFrequencyGainMultiAdjustment_ToolTip))
		{
		}
	}
}
