/*
 * Counsels cleaning the instrument when the baseline succeeded but self-diagnostics failed and the
 * omni microphone result is exactly 50. It reads the instrument on each evaluation, keeps no state
 * of its own, and applying it changes no setting.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class OmniMicFailedCleanAidRecommendation : RecommendationBase
    {
        public OmniMicFailedCleanAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.RepairDevice
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Circuit
                | RecommendationCategory.DataLog;
            // Marks this as counseling, in line with the empty ApplyRecommendation.
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.OmniMicFailedCleanAidRecommendation_DisplayText);
        }

        public override void ReevaluateRecommendation()
        {
            // This is an exact equality test, so a result of 49 or 51 does not qualify.
            bool conditionMet =
                      AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed
                   && AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood == 50;

            ConditionMet = conditionMet;
        }

        public override void ApplyRecommendation()
        {
            //no-op, provides counseling only
        }
    }
}
