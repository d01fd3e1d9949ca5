/*
 * Differs from Opal4InstrumentBuilder only in its taper lookup: a new OpalTwo4TaperLookup per
 * call, which itself just calls the Opal4TaperLookup constructor.
 */
using System.Reflection;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OpalTwo4InstrumentBuilder : Opal4InstrumentBuilder
    {
        public override HIATaperLookup GetTaperLookup()
        {
            return new OpalTwo4TaperLookup();
        }
    }

    public class OpalTwo4TaperLookup : Opal4TaperLookup
    {
        #region Constructors

        public OpalTwo4TaperLookup()
            : base()
        {
        }
        #endregion
    }
}
