using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The HIA instrument's members that adjustments reach through their IAudiologyInstrument
    /// parent.
    /// </summary>
    public static class HIAAudiologyInstrumentExtensions
    {
        extension(IAudiologyInstrument instrument)
        {
            /// <summary>
            /// The taper lookup of the HIA instrument; the parent must be an HIAInstrument.
            /// </summary>
            public HIATaperLookup TaperLookup
            {
                get { return ((HIAInstrument)instrument).TaperLookup; }
            }
        }
    }
}
