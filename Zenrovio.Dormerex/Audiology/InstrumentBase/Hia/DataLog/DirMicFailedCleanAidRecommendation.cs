using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public class DirMicFailedCleanAidRecommendation : RecommendationBase
    {
        private IAdjustment _directionalityAdj;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="audiologyInstrument">audiologyInstrument associated with this instance</param>
        /// <param name="dataLog">associated data log</param>
        public DirMicFailedCleanAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.GenReports | RecommendationCategory.EnvironmentAdjustments | RecommendationCategory.SettingsOptimization | RecommendationCategory.DirectionalityCharacteristics |
                RecommendationCategory.Compression | RecommendationCategory.HearingAlerts | RecommendationCategory.MaintenanceCounseling;
            _Counseling = true;
            // Counseling tip with no automatic change, so ApplyRecommendation is empty and no undo
            // text is set.
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.DirMicFailedCleanAidRecommendationBtn4);
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            var conditionMet = false;
            if (AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed)
            {
                // Runs only when the baseline passed and the self-diagnostic failed; otherwise the
                // tip stays hidden.
                foreach (var memory in AudiologyInstrument.GetAllMemories())
                {
                    // Overwritten on each pass, so after the loop the field holds the last
                    // memory's adjustment; it is not read anywhere else here.
                    _directionalityAdj = memory.Adjustments[AdjustmentTypeKeys.Directionality];
                    // Any one enabled memory with directionality at position 1 or 2 is enough,
                    // since results are OR-ed; the mic check needs exactly 50.0 percent good, an
                    // exact double comparison.
                    conditionMet |= _directionalityAdj != null && (_directionalityAdj.Position == 1 || _directionalityAdj.Position == 2)
                                    && AudiologyInstrument.SelfDiagnostics.DirMicPercentGood == 50.0 && memory.Enabled;
                }
            }
            // Assigned once after the loop, so a false result also clears an earlier true.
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
