/*
 * Describes a noise-protection counseling recommendation for one memory, under the upgrade and
 * noise-device categories, with a display text that names the memory as a one-based number.
 */
using System;
using System.Globalization;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class MemoryToNoiseProtectionRecommendation : MemoryRecommendationBase
    {
        public MemoryToNoiseProtectionRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationCategoryForMemoryIndex(memoryIndex)
                | RecommendationCategory.Upgrade
                | RecommendationCategory.NoiseDevice;
        }

        public override void ReevaluateRecommendation()
        {
            DataLog.GetDataLogMemory(default(MemoryType));
            // ConditionMet is set to false on every evaluation, so this class never marks itself
            // as met, and applying it changes nothing.
            ConditionMet = false;
        }

        public override void ApplyRecommendation()
        {
            //this recommendation provides counseling.
        }

        public override string DisplayText
        {
            get
            {
                // MemoryIndex + 1 turns the zero-based index into the number shown, so index 2
                // reads as memory 3.
                return String.Format(
                    CultureInfo.CurrentCulture,
                    AudiologyTranslator.GetString(AudiologyStringKeys.MemoryToNoiseProtectionRecommendation_DisplayText_Memory_0),
                    MemoryIndex + 1);
            }
        }
    }
}
