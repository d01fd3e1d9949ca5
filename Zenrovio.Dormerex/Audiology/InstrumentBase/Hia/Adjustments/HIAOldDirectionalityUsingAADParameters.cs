/*
 * Directionality adjustment that differs from its base only in the taper name, which is chosen
 * from the instrument definition on first read and then cached. The binaural/monaural feature
 * check comes first, then a product family check, then a default name.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class  HIAOldDirectionalityUsingAADParameters : HIADirectionalityAdjustment
    {
        public HIAOldDirectionalityUsingAADParameters()
        {
        }

        string _taperName;

        string InitTaperName()
        {

            if (ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralMonauralFamily) ) 
            {
                return "TwoPositionDirectionality";
            }
            if(ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Camille1)
            {
                return "OlderDirectionalityUsingAADParameters";
            }
            return "OldDirectionalityUsingAADParameters";
        }

        /// <summary>
        /// ParentMemory must be set before the first read, and later reads return the cached name.
        /// </summary>
        public override string TaperName => _taperName ?? (_taperName = InitTaperName());
    }
}
