/*
 * Counsels considering repair when self-diagnostics report the omni microphone as SELF_TEST_OPEN
 * but not the directional one, and no enabled memory has directionality active. The diagnostics
 * are checked first, and the memories are walked only if that check passes. The first memory that
 * fails ends the walk. Applying it changes no setting.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class OmniMicFailedConsiderRepairRecommendation : RecommendationBase
    {
        /// <summary>
        /// Holds the directionality adjustment of the last memory examined, and each loop pass
        /// overwrites it.
        /// </summary>
        private IAdjustment _directionalityAdj;

        public OmniMicFailedConsiderRepairRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.RepairDevice
                | RecommendationCategory.Upgrade
                | RecommendationCategory.Circuit
                | RecommendationCategory.DataLog;
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.OmniMicFailedConsiderRepairRecommendation_DisplayText);
        }

        public override void ReevaluateRecommendation()
        {
            bool conditionMet =
                   AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed
                && AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood == SELF_TEST_OPEN
                && AudiologyInstrument.SelfDiagnostics.DirMicPercentGood != SELF_TEST_OPEN;

            if (conditionMet)
            {
                var memories = AudiologyInstrument.GetAllMemories();
                foreach (IMemory memory in memories)
                {
                    _directionalityAdj = memory.Adjustments[AdjustmentTypeKeys.Directionality];
                    // A memory passes only if it has a directionality adjustment that is at
                    // MinActive or disabled, or if the memory itself is disabled. A memory with no
                    // such adjustment fails. With no memories at all, the diagnostic result alone
                    // decides.
                    conditionMet = conditionMet &&
                        (    _directionalityAdj != null
                          && (_directionalityAdj.Position == AdjustmentPositionNames.MinActive
                                || !_directionalityAdj.Enabled
                                || !memory.Enabled)
                        );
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
