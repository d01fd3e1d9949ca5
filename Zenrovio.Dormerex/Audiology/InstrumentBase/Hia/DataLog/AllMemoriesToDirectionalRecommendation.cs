using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Class encapsulating the logic of recommending change of microphone to "Dir Only" for all memories.
    /// </summary>
    /// <remarks>
    /// If there is something wrong with the omnimicrophone, a directional-only pattern will be the best option.
    /// Note that we will not return an affirmative upon seeing a failing/skipped directional microphone, since
    /// there is presumably no need to switch to a microphone that's guaranteed to fail.
    /// </remarks>
    public class AllMemoriesToDirectionalRecommendation : RecommendationBase
    {
        /// <summary>
        /// This is reassigned for every memory in each loop, so it only holds the last memory's
        /// adjustment between calls.
        /// </summary>
        private IAdjustment _directionalityAdj;

        public AllMemoriesToDirectionalRecommendation(IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog)
            : base(audiologyInstrument, dataLog)
        {
            _Category = RecommendationCategory.AllMemoriesMask | RecommendationCategory.Counseling | RecommendationCategory.Equipment | RecommendationCategory.Tuning;
            _displayText = AudiologyTranslator.GetString(AudiologyStringKeys.allMemoriesToDirRecDisplayText);
        }

        /// <summary>
        /// Sets the ConditionMet flag for this recommendation.
        /// </summary>
        public override void ReevaluateRecommendation()
        {
            bool conditionMet = false;
            // The recommendation is considered only after a successful baseline with a failed
            // self-diagnostic.
            if (AudiologyInstrument.BaselineSucceededAndSelfDiagnosticFailed)
            {
                foreach (IMemory memory in AudiologyInstrument.GetAllMemories())
                {
                    _directionalityAdj = memory.Adjustments["Directionality"];
                    // Memories are OR-ed together, so one enabled memory not already at position 1
                    // is enough. A memory without a Directionality adjustment is skipped. The omni
                    // mic must be fully failed, and the directional mic must not be.
                    conditionMet |= _directionalityAdj != null &&
                                    _directionalityAdj.Enabled && memory.Enabled &&
                                    _directionalityAdj.Position != 1 &&
                                    AudiologyInstrument.SelfDiagnostics.OmniMicPercentGood == 0 &&
                                    AudiologyInstrument.SelfDiagnostics.DirMicPercentGood != 0;
                }
            }

            ConditionMet = conditionMet;
        }

        /// <summary>
        /// Applies all recommended changes.
        /// </summary>
        public override void ApplyRecommendation()
        {
            // This runs for every enabled memory, even ones already at position 1, and does not
            // check the self-diagnostic results again.
            foreach (IMemory memory in AudiologyInstrument.GetAllMemories())
            {
                _directionalityAdj = memory.Adjustments["Directionality"];
                if (_directionalityAdj != null &&
                    _directionalityAdj.Enabled && memory.Enabled)
                {
                    _directionalityAdj.Position = 1; // Dir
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
                // The undo text names the opposite switch, back to omni.
                return AudiologyTranslator.GetString(AudiologyStringKeys.allMemoriesToOmniRecUndoText);
            }
        }
    }
}
