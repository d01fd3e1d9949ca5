using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public partial class CommonAdjustmentFunctions
    {
        /// <summary>
        /// True when the instrument's coil and loop memories take their own MECO gain values,
        /// which its definition says by the UniqueMECOGainForTelecoilMemory feature.
        /// </summary>
        public static bool ShouldUseUniqueMECOGainParametersForTelecoilMemory(HIAInstrument instrument)
        {
            return instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UniqueMECOGainForTelecoilMemory);
        }
    }
}
