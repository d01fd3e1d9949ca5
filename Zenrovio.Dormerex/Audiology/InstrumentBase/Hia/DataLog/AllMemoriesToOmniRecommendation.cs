using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending change of microphone to "Omni Only" for all memories.
    /// </summary>
    /// <remarks>
    /// If there is something wrong with the directional microphone, an omnimax pattern will be the best option.
    /// Note that we will not return an affirmative upon seeing a failing/skipped omnimicrophone, since
    /// there is presumably no need to switch to a microphone that's guaranteed to fail.
    /// </remarks>
    public class AllMemoriesToOmniRecommendation : RecommendationBase
    {
        /// <summary>
        /// This is reassigned for every memory in each loop. Only the last memory's adjustment is
        /// held afterwards.
        /// </summary>
        private IAdjustment _directionalityAdj;

        public AllMemoriesToOmniRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.AllMemoriesMask | RecommendationCategory.Counseling | RecommendationCategory.Equipment | RecommendationCategory.Tuning;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.allMemoriesToOmniRecDisplayText);
        }

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            bool conditionMet = false;
            // The recommendation applies only when the baseline succeeded and the self-diagnostic
            // then failed.
            if (AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed)
            {
                foreach (IMemory memory in AudiologyInstrument.GetAllMemories())
                {
                    _directionalityAdj = memory.Adjustments["Directionality"];
                    // Memories are OR-ed together, so any enabled memory not already at position 0
                    // triggers it. The directional mic must be fully failed while the omni mic
                    // still has some good result.
                    conditionMet |= _directionalityAdj != null &&
                                    _directionalityAdj.Enabled && memory.Enabled &&
                                    _directionalityAdj.Position != 0 &&
                                    AudiologyInstrument.SelfDiagnostics.DirMicPercentGood == 0 &&
                                    AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood != 0;
                }
            }

            ConditionMet = conditionMet;
        }

        /// <summary>
        /// Applies all recommended changes.
        /// </summary>
        public override void ApplyRecommendation()
        {
            // Every enabled memory with a Directionality adjustment is set to position 0,
            // regardless of the diagnostic results.
            foreach (IMemory memory in AudiologyInstrument.GetAllMemories())
            {
                _directionalityAdj = memory.Adjustments["Directionality"];
                if (_directionalityAdj != null &&
                    _directionalityAdj.Enabled && memory.Enabled)
                {
                    _directionalityAdj.Position = 0; // Omni
                }
            }
        }

        /// <summary>
        /// Gets the text to display when undoing this recommendation, and when another recommendation effectively
        /// negates the results of this one.
        /// </summary>
        public override string UndoText
        {
            get
            {
                // The undo text names the opposite switch, back to directional.
                return AudiologyTranslator.GetString(AudiologyStringKeys.allMemoriesToDirRecUndoText);
            }
        }
    }
}
