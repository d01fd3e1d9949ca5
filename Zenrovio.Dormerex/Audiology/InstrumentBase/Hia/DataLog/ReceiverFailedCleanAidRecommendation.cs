/*
 * Counsels cleaning the instrument when the baseline succeeded, self-diagnostics failed and the
 * receiver result is exactly 50. It caches nothing: each evaluation reads the instrument, and
 * applying changes no setting.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class ReceiverFailedCleanAidRecommendation : RecommendationBase
    {
        public ReceiverFailedCleanAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.RepairDevice
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Output
                | RecommendationCategory.DataLog;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.ReceiverFailedCleanAidRecommendation_DisplayText);
        }

        public override void ReevaluateRecommendation()
        {
            // This is strict equality, so only 50 qualifies and 49 or 51 leaves the condition
            // unmet.
            bool conditionMet =
                      AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed
                   && AudiologyInstrument.SelfDiagnostics.ReceiverPercentGood == 50;

            ConditionMet = conditionMet;
        }

        public override void ApplyRecommendation()
        {
            //no-op, provides counseling only
        }
    }
}
