/*
 * Mutable value type that pairs a language name with a numeric ID held as a double.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Indicators;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    public struct LanguagePair
    {
        public double ID;
        public string Name;
    }
}
