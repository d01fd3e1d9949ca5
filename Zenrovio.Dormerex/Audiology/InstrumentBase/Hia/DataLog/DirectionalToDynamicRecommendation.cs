using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public class DirectionalToDynamicRecommendation : MemoryRecommendationBase
    {
        private IAdjustment _directionalityAdj;
        private IDataLogMemoryV1 _dataLogMemory;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="audiologyInstrument">audiologyInstrument associated with this instance</param>
        /// <param name="dataLog">associated data log</param>
        /// <param name="memoryIndex">memoryIndex associated with this instance</param>
        public DirectionalToDynamicRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _Category = RecommendationBase.RecommendationCategoryForMemoryIndex(memoryIndex) | RecommendationCategory.EnvironmentAdjustments | RecommendationCategory.DirectionalityCharacteristics;
            _dataLogMemory = DataLog.GetDataLogMemory(MemoryType);
            // Adjustment is looked up once here, so later changes to which adjustment the memory
            // holds are not seen; it can be null.
            _directionalityAdj = AudiologyInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypeKeys.Directionality];
            // Shown to the user one-based: memory index 0 appears as memory 1.
            _displayText = string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.DataLogRecommendationBtn3Init), memoryIndex + 1);
            // Falls back to a fixed undo string when the memory has no directionality adjustment.
            _undoText = _directionalityAdj != null ? _directionalityAdj.UndoText : AudiologyTranslator.GetString(AudiologyStringKeys.DataLogRecommendationUndoBtn3);
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            // Shown only when the memory is used, the feature is supported, the aid is not
            // fixed-directional, directional time is under 98 percent (e.g. 0.97 passes, 0.98
            // fails), the memory is not an accidental or coil environment, and directionality sits
            // at position 1.
            ConditionMet = DataLog.GetMemoryPercentageValue(MemoryType) > 0.0 && _directionalityAdj != null &&
                       _directionalityAdj.Enabled && AudiologyInstrument.GetMemory(MemoryIndex).Enabled && AudiologyInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AvantDynamicAdaptivFiltering)
                       && !AudiologyInstrument.IsFixedDirectional && _dataLogMemory.DirectionalPercentage < 0.98 && AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment != MemoryEnvironment.Eccidental 
                       && !CommonAdjustmentFunctions.IsCoilMemoryEnvironment(AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment) && AudiologyInstrument.GetMemory(MemoryIndex).MemoryEnvironment != MemoryEnvironment.Coil_Mimic && _directionalityAdj.Position == 1;
        }

        /// <summary>
        ///     The part of the adjustment which reevaluates the recommendation
        /// </summary>
        public override void ApplyRecommendation()
        {
            _directionalityAdj.Position = 2;
        }
    }
}
