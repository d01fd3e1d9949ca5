using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    ///     Tweaks the settings for a memory. This is a counseling tip
    /// </summary>
    public class InitializeAFIRecommendation : RecommendationBase
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="audiologyInstrument">audiologyInstrument associated with this instance</param>
        /// <param name="dataLog">associated data log</param>
        public InitializeAFIRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.GenReports | RecommendationCategory.EnvironmentAdjustments | RecommendationCategory.SettingsOptimization | RecommendationCategory.DirectionalityCharacteristics |
                RecommendationCategory.Compression | RecommendationCategory.HearingAlerts;
            // Counseling only; ApplyRecommendation makes no change.
            _Counseling = true;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.InitializeAFIBtn);
            // Any firmware other than XgD1_THH gets the alternate display text.
            if(AudiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware != Zenrovio.Dormerex.Audiology.Definition.Firmware.XgD1_THH)
            {
                _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.InitializeAFIBtnUnk);
            }
        }

        /// <summary>
        ///     Conditions to evaluate whether this recommendation should appear or not
        /// </summary>
        /// <returns>true if conditions are met, false otherwise</returns>
        public override void ReevaluateRecommendation()
        {
            var conditionMet = true;
            foreach(var memory in AudiologyInstrument.GetAllMemories())
            {
                // Shown only when every memory is AFI-initialized; with no memories it stays true.
                conditionMet &= memory.FeedbackCancellationState == FeedbackCancellationState.AFIInitialized;
            }
            ConditionMet = conditionMet;
        }

        /// <summary>
        ///     The part of the adjustment which reevaluates the recommendation
        /// </summary>
        public override void ApplyRecommendation()
        {
        }
    }
}
