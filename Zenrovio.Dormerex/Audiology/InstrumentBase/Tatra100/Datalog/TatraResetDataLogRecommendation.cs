/*
 * Flags a data log whose values cannot be right: an average daily use below 0 or above 24 hours,
 * or a start date after the end date. Logs that were retrieved or simulated are excluded, and so
 * is any log where the recommendation has already been applied. Applying it only sets that flag on
 * the log, so the next reevaluation finds the condition false. The recommendation covers the whole
 * log, not one memory.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    /// <summary>
    /// A recommendation to reset the data log when its data is invalid.
    /// </summary>
    class TatraResetDataLogRecommendation : RecommendationBase
    {
        public TatraResetDataLogRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            // The categories are fixed and include no memory flag, because the check is about the
            // log itself.
            _Category = RecommendationCategory.ClientComfort
                | RecommendationCategory.FittingAdjustment
                | RecommendationCategory.IoiSupport
                | RecommendationCategory.SupportedByBestFit
                | RecommendationCategory.SupportedByGuidedExamination
                | RecommendationCategory.SupportedByQuick;
            // This recommendation is not marked for counseling.
            _Counseling = false;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraResetDataLogRecommendation);
        }

        public override void ReevaluateRecommendation()
        {
            // For example, 25 hours or -1 hours per day counts as invalid, while exactly 0 or 24
            // passes.
            bool usageCheck = DataLog.AverageDailyUsageInHoursPerDay.TotalHours < 0 || DataLog.AverageDailyUsageInHoursPerDay.TotalHours > 24;
            bool dateCheck = DataLog.StartDate > DataLog.EndDate;
            // All three exclusions must be false for the condition to hold.
            ConditionMet = (usageCheck || dateCheck)
                && !DataLog.ResetDataLogRecommendationHasBeenApplied
                && !DataLog.IsDataRetrieved
                && !DataLog.IsDataSimulated;
        }

        public override void ApplyRecommendation()
        {
            ((TatraDataLogV1)DataLog).ResetDataLogRecommendationHasBeenApplied = true;
        }

        protected override int GetPriority(object recommendationObject, Type type)
        {
            if (type == typeof(TatraResetDataLogRecommendation))
            {
                // The priority is a fixed 150 with no memory factor, because the recommendation
                // belongs to no single memory.
                return 150;
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
