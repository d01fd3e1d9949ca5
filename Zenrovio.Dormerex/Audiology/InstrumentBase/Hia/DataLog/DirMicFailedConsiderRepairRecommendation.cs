using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public class DirMicFailedConsiderRepairRecommendation : RecommendationBase
    {
        private IAdjustment _directionalityAdj;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="audiologyInstrument">audiologyInstrument associated with this instance</param>
        /// <param name="dataLog">associated data log</param>
        public DirMicFailedConsiderRepairRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.GenReports | RecommendationCategory.EnvironmentAdjustments | RecommendationCategory.SettingsOptimization | RecommendationCategory.DirectionalityCharacteristics |
                RecommendationCategory.Compression | RecommendationCategory.HearingAlerts | RecommendationCategory.MaintenanceCounseling;
            _Counseling = true;
            // Counseling only; ApplyRecommendation does nothing.
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.DirMicFailedConsiderRepairRecommendationBtn5);
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            // Directional mic fully failed (0.0) while the omni mic still reports some good
            // percentage.
            var conditionMet = AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed 
                            && AudiologyInstrument.SelfDiagnostics.DirMicPercentGood == 0.0 
                            && AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood !=0.0;
            if(conditionMet)
            {
                foreach (var memory in AudiologyInstrument.GetAllMemories())
                {
                    _directionalityAdj = memory.Adjustments[AdjustmentTypeKeys.Directionality];
                    // AND-ed over all memories, so one disabled memory, missing directionality or
                    // position other than 0 hides the tip; with no memories the earlier result
                    // stands.
                    conditionMet &= _directionalityAdj != null && memory.Enabled && _directionalityAdj.Position == 0;
                }
            }
            // Assigned after the loop, replacing any earlier value.
            ConditionMet = conditionMet;
        }

        /// <summary>
        ///     The part of the adjustment which reevaluates the recommendation
        /// </summary>
        public override void ApplyRecommendation()
        {
        }
    }
}
