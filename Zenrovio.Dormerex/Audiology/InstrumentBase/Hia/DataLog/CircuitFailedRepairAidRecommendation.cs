using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending returning aid to factory for repair.
    /// </summary>
    public class CircuitFailedRepairAidRecommendation : RecommendationBase
    {
        public CircuitFailedRepairAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.AllMemoriesMask | RecommendationCategory.Counseling | RecommendationCategory.Equipment | RecommendationCategory.Tuning;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.circuitFailedRepairAidDisplayText);
        }

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            // Only a circuit result of exactly zero percent good counts, and only after a
            // successful baseline. There is no circuit feature check here.
            bool circuitFailed = AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed &&
                                 AudiologyInstrument.SelfDiagnostics.CircuitPercentGood == 0;
            ConditionMet = circuitFailed;
        }

        /// <summary>
        /// We can't fix faulty equipment, so no corrective action is taken.
        /// </summary>
        public override void ApplyRecommendation()
        {
        }
    }
}
