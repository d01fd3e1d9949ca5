/*
 * Taper lookup for the six-series builder; it adds nothing to Topaz6TaperLookup and inherits all
 * its behaviour.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    public class Opal6TaperLookup : Topaz6TaperLookup
    {
        public Opal6TaperLookup()
        {
        }
    }
}
