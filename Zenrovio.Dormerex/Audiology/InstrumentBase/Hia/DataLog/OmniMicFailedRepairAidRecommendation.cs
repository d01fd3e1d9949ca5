/*
 * Counsels repairing the instrument when self-diagnostics report the omni microphone as
 * SELF_TEST_OPEN and no memory has a directionality adjustment. It reads diagnostics and memories
 * afresh on each evaluation, and applying it changes no setting.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class OmniMicFailedRepairAidRecommendation : RecommendationBase
    {
        /// <summary>
        /// Only the loop uses this, and it keeps the last adjustment looked up.
        /// </summary>
        private IAdjustment _directionalityAdj;

        public OmniMicFailedRepairAidRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.RepairDevice
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Circuit
                | RecommendationCategory.DataLog;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.OmniMicFailedRepairAidRecommendation_DisplayText);
        }

        public override void ReevaluateRecommendation()
        {
            bool conditionMet =
                   AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed
                && AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood == SELF_TEST_OPEN;
            if (conditionMet)
            {
                // Every memory must lack a directionality adjustment. The first one that has one
                // ends the loop with the condition false, and an empty memory list keeps the
                // diagnostic result.
                var memories = AudiologyInstrument.GetAllMemories();
                foreach (IMemory memory in memories)
                {
                    _directionalityAdj = memory.Adjustments[AdjustmentTypeKeys.Directionality];
                    conditionMet = conditionMet && (_directionalityAdj == null);
                    if (!conditionMet)
                    {
                        break;
                    }
                }
            }

            ConditionMet = conditionMet;
        }

        public override void ApplyRecommendation()
        {
            //no-op, provides counseling only
        }
    }
}
