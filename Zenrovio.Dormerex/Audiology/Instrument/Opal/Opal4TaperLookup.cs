/*
 * Taper lookup for the four-series builder; it adds nothing to Topaz4TaperLookup and inherits all
 * its behaviour.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    public class Opal4TaperLookup : Topaz4TaperLookup
    {
        public Opal4TaperLookup()
        {
        }
    }
}
