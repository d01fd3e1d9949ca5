/*
 * Counsels repairing the instrument when the baseline succeeded, self-diagnostics failed and the
 * receiver result equals SELF_TEST_OPEN. Each evaluation reads the instrument afresh, and applying
 * changes no setting.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class ReceiverFailedRepairAidRecommendation : RecommendationBase
    {
        public ReceiverFailedRepairAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.RepairDevice
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Output
                | RecommendationCategory.DataLog;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.ReceiverFailedRepairAidRecommendation_DisplayText);
        }

        public override void ReevaluateRecommendation()
        {
            // The receiver clean-aid recommendation tests the same result for 50 instead. Both
            // first require BaselineSucceededAndSelfDiagnosticFailed.
            bool conditionMet =
                      AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed
                   && AudiologyInstrument.SelfDiagnostics.ReceiverPercentGood == SELF_TEST_OPEN;

            ConditionMet = conditionMet;
        }

        public override void ApplyRecommendation()
        {
            //no-op, provides counseling only
        }
    }
}
