/*
 * Changes two factories of Opal6InstrumentBuilder and its taper lookup. AAD availability follows
 * the common circuit feature, and the directional adjustment is fixed to one type.
 */
using System.Reflection;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OpalTwo6InstrumentBuilder : Opal6InstrumentBuilder
    {
        /// <summary>
        /// Gated on the CommonCircuit circuit feature of the definition; without it the result is
        /// null.
        /// </summary>
        protected override HIAAADAvailable CreateHIAAADAvailableAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.CommonCircuit))
            {
                return new HIAAADAvailable();
            }
            return null;
        }

        /// <summary>
        /// Returns HIADirectionalityAdjustment for every definition; the argument does not affect
        /// the result.
        /// </summary>
        protected override HIAMemoryAdjustmentBase CreateDirectionalAdjustment(AudiologyInstrumentDefinition definition)
        {
            return new HIADirectionalityAdjustment();
        }
        
        public override HIATaperLookup GetTaperLookup()
        {
            return new OpalTwo6TaperLookup();
        }
    }

    /// <summary>
    /// The constructor only calls Opal6TaperLookup's, so all lookup behaviour is inherited.
    /// </summary>
    public class OpalTwo6TaperLookup : Opal6TaperLookup
    {
        #region Constructors

        public OpalTwo6TaperLookup()
            : base()
        {
        }
        #endregion
    }
}
