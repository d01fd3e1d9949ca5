using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending that a baseline self-test be performed after self-test fails.
    /// We can't do anything about this except have the user perform the recommendation, so we take no corrective action
    /// on apply( ).
    /// </summary>
    public class CompleteBaselineRecommendation : RecommendationBase
    {
        public CompleteBaselineRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.AllMemoriesMask | RecommendationCategory.Counseling | RecommendationCategory.Equipment | RecommendationCategory.Tuning;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.completeBaselineDisplayText);
        }

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            // This holds when a baseline was never attempted or was attempted but not captured.
            // Instruments without the Baseline feature never get it.
            bool conditionMet = AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Baseline)
                && (AudiologyInstrument.SelfDiagnostics.BaselineAttempted == false || AudiologyInstrument.SelfDiagnostics.BaselineCaptured == false);
            ConditionMet = conditionMet;
        }

        /// <summary>
        /// This recommendation can't be automatically applied, so we leave the adjustments alone.
        /// </summary>
        public override void ApplyRecommendation()
        {
        }
    }
}
