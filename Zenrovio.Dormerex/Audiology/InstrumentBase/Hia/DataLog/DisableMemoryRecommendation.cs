using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public class DisableMemoryRecommendation : MemoryRecommendationBase
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="audiologyInstrument">audiologyInstrument associated with this instance</param>
        /// <param name="dataLog">associated data log</param>
        /// <param name="memoryIndex">memoryIndex associated with this instance</param>
        public DisableMemoryRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex):base(audiologyInstrument,dataLog,memoryIndex)
        {
            _Category = RecommendationBase.RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.EnvironmentAdjustments | RecommendationCategory.SettingsOptimization;
            _displayText = string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.DataLogRecommendationBtn4Init), memoryIndex+1); 
            _undoText = string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.DataLogRecommendationUndoBtn4), memoryIndex + 1); 
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            var memory = AudiologyInstrument.GetMemory(MemoryIndex);
            var envType = memory.MemoryEnvironment;
            // First throws if the memory's current environment is not in its own environment list.
            var memEnv = memory.GetEnvironmentList().First(o=>o.MemoryEnvironment == envType);

            // Never offered for memory 0, for coil, phone, external-mic or frequency-lowering
            // memories, or for the first Normal memory; needs under 5 percent use, e.g. 0.04
            // passes and 0.05 does not.
            ConditionMet = !CommonAdjustmentFunctions.IsCoilMemoryEnvironment(memory.MemoryEnvironment)
                           && memEnv.MemoryEnvironmentType != MemoryEnvironmentType.FrequencyShift
                           && memEnv.MemoryEnvironmentType != MemoryEnvironmentType.FoldBack
                           && envType != MemoryEnvironment.Phone_Input
                           && envType != MemoryEnvironment.Eccidental
                           && envType != MemoryEnvironment.ExternalMicrophone
                           && envType !=  MemoryEnvironment.Coil_Mimic
                           && envType != MemoryEnvironment.Unused
                           && MemoryIndex != 0
                           && !IsStarNormalMemory()
                           && DataLog.MemoryPercentage[MemoryType] < 0.05;
        }

        /// <summary>
        ///     The part of the adjustment which reevaluates the recommendation
        /// </summary>
        public override void ApplyRecommendation()
        {
            // Disabling is done by setting the environment to Unused, which the check above
            // excludes, so the tip drops once applied.
            AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment = MemoryEnvironment.Unused;
        }

        /// <summary>
        /// True only when this memory is Normal and no lower-indexed memory is Normal, i.e. it is
        /// the first Normal memory.
        /// </summary>
        private bool IsStarNormalMemory()
        {
            if (AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment != MemoryEnvironment.Normal)
            {
                return false;
            }

            foreach (var memory in AudiologyInstrument.GetAllMemories().Where(m => m.MemoryIndex < MemoryIndex))
            {
                if (memory.MemoryEnvironment == MemoryEnvironment.Normal)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
