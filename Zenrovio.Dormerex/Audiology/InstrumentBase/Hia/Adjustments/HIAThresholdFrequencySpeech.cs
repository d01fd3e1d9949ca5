/*
 * Declares an empty class with no members, fields or behavior.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAThresholdFrequencySpeech
    {
    }
}
