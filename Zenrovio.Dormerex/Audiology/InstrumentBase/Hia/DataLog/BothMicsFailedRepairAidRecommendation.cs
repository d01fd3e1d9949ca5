using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending returning aid to factory for repair.
    /// </summary>
    public class BothMicsFailedRepairAidRecommendation : RecommendationBase
    {
        public BothMicsFailedRepairAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.AllMemoriesMask | RecommendationCategory.Counseling | RecommendationCategory.Equipment | RecommendationCategory.Tuning;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.bothMicsFailedRepairAidDisplayText);
        }

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            // Both mics must read exactly zero percent good. A partial failure of either mic
            // leaves this to the single-microphone recommendations. Instruments without the
            // microphone test never meet it.
            bool micsFailed = AudiologyInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.MicrophoneTestAvailable) &&
                              AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed &&
                              AudiologyInstrument.SelfDiagnostics.DirMicPercentGood == 0 &&
                              AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood == 0;
            ConditionMet = micsFailed;
        }

        /// <summary>
        /// We can't fix faulty equipment, so no corrective action is taken.
        /// </summary>
        public override void ApplyRecommendation()
        {
        }
    }
}
