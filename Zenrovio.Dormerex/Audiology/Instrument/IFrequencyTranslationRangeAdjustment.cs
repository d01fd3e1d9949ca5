/*
 * Exposes a frequency-translation range as an integer splitting frequency plus its range parameter
 * set.
 */
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IFrequencyTranslationRangeAdjustment
    {
        int SplittingFrequency { get; }
        FrequencyTranslation.RangeParamSet RangeParamSet { get; }
    }
}
