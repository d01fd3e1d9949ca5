/*
 * Gives each memory an ultra-low frequency gain adjustment by passing the memory, the fixed name
 * "UltraLowFrequencyGain" and two translated strings on to TatraGainMultiAdjustment.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraUltraLowFrequencyGainMultiAdjustment : TatraGainMultiAdjustment
    {
        public TatraUltraLowFrequencyGainMultiAdjustment(Audiology.Instrument.IMemory parentMemory)
            : base(parentMemory, "UltraLowFrequencyGain",
            AudiologyTranslator.GetString(AudiologyStringKeys.KpQrLlrIl),
            AudiologyTranslator.GetString(AudiologyStringKeys.SohlMMpjNl))
        {
        }
    }
}
