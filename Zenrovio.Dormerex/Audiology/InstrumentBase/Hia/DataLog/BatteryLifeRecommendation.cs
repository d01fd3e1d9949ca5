using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending that the user charge or buy a new battery.
    /// </summary>
    public class BatteryLifeRecommendation : RecommendationBase
    {
        public BatteryLifeRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            // This is marked as counseling, so it carries advice only and no adjustment change.
            _Counseling = true;
            _Category = RecommendationCategory.AllMemoriesMask | RecommendationCategory.Counseling | RecommendationCategory.Tuning;
        }

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            // The condition is never met, so this recommendation is never raised by evaluation.
            ConditionMet = false;
        }

        /// <summary>
        /// Applies all recommended changes.
        /// </summary>
        public override void ApplyRecommendation()
        {
        }

        /// <summary>
        /// Gets the text to display for this recommendation.
        /// </summary>
        public override string DisplayText
        {
            get
            {
                // The text is looked up on every read instead of being cached in the constructor.
                return AudiologyTranslator.GetString(AudiologyStringKeys.batteryLifeRecDisplayText);
            }
        }
    }
}
