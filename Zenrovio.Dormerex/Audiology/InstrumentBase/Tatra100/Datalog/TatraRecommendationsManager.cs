/*
 * Builds the Tatra set of data-log recommendations and keeps the data-log reset proposal exclusive
 * of all the others. Two overrides fill the shared _recommendationsArray: one adds the whole-log
 * entries, including the reset, and one adds the entries for a given memory. The reset proposal is
 * also kept in its own field so later checks can reach it directly. On a change or a refresh, the
 * base conflict rules run first. Then either the reset is unchecked because another valid proposal
 * was checked, or every other proposal is unchecked because the valid reset is checked.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraRecommendationsManager : RecommendationsManager
    {
        /// <summary>
        /// This is the same instance as the reset entry in _recommendationsArray, so the reference
        /// comparisons in the conflict handlers pick out exactly that one entry.
        /// </summary>
        private TatraResetDataLogRecommendation resetDataLogRecommendation;
        public TatraRecommendationsManager(IAudiologyInstrument audiologyInstrument, IDataLog dataLog)
            : base(audiologyInstrument, dataLog)
        { }
        public TatraRecommendationsManager(IAudiologyInstrument audiologyInstrument, IDataLog dataLog, MemoryType memoryType)
            : base(audiologyInstrument, dataLog, memoryType)
        { }

        /// <summary>
        /// The reset counts as chosen only while its condition still holds, so a stale check after
        /// the log becomes valid is ignored.
        /// </summary>
        public override bool DataLogResetRecommendationIsChecked()
        {
            return resetDataLogRecommendation.Checked && resetDataLogRecommendation.ConditionMet;
        }

        /// <summary>
        /// The log is flagged before the check. ConditionMet still holds the value from the last
        /// ReevaluateRecommendation, so the flag only affects later evaluations, which then report
        /// the reset as no longer needed.
        /// </summary>
        public override void UpdateRecommendationsForDataLogReset()
        {
            ((TatraDataLogV1)_dataLog).ResetDataLogRecommendationHasBeenApplied = true;
            if (resetDataLogRecommendation.ConditionMet)
            {
                resetDataLogRecommendation.ApplyRecommendation();
                // Listeners are told only when the reset was actually offered and applied;
                // otherwise only the flag changes.
                OnRecommendationsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The base class must add its proposals first; this field is then set, and the conflict
        /// handlers below dereference it without a null check.
        /// </summary>
        protected override void AddAllNonMemoryRecommendations(IAudiologyInstrument audiologyInstrument)
        {
            base.AddAllNonMemoryRecommendations(audiologyInstrument);
            resetDataLogRecommendation = new TatraResetDataLogRecommendation(audiologyInstrument, _dataLog);
            // The reset entry is appended after every base entry, so it follows the other
            // whole-log proposals in the array.
            _recommendationsArray.Add(resetDataLogRecommendation);
        }
        /// <summary>
        /// Adds this memory's proposals in a fixed order: gain up and down, disable, then the SMNR
        /// or the speech-in-noise and noise ladders, then quiet if supported, and finally the wind
        /// and machine-noise ladders.
        /// </summary>
        protected override void AddMemoryRecommendations(IAudiologyInstrument audiologyInstrument, int memoryIndex)
        {
            _recommendationsArray.Add(new TatraIncreaseOverallGainRecommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraDecreaseOverallGainRecommendation(audiologyInstrument, _dataLog, memoryIndex));

            DisableMemoryRecommendation disableRecommendation = new DisableMemoryRecommendation(audiologyInstrument, _dataLog, memoryIndex);
            // Disable proposals are tracked in their own list as well as the main array.
            disableMemoryRecommendations.Add(disableRecommendation);
            _recommendationsArray.Add(disableRecommendation);
            // Instruments with SMNR get one SMNR proposal in place of all eight speech-in-noise
            // and noise steps, so the two sets never appear together.
            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SingleMicNoiseReduction))
            {
                // As with the quiet proposal, this cast to IDataLogV2 throws for a log that does
                // not implement it.
                _recommendationsArray.Add(new TatraSMNRActivationRecommendation(audiologyInstrument, (IDataLogV2)_dataLog, memoryIndex));
            }
            else
            {
                _recommendationsArray.Add(new TatraSpeechInNoiseActivationRecommendation(audiologyInstrument, _dataLog, memoryIndex));
                _recommendationsArray.Add(new TatraSpeechInNoiseToLevel2Recommendation(audiologyInstrument, _dataLog, memoryIndex));
                _recommendationsArray.Add(new TatraSpeechInNoiseToLevel3Recommendation(audiologyInstrument, _dataLog, memoryIndex));
                _recommendationsArray.Add(new TatraSpeechInNoiseToLevel4Recommendation(audiologyInstrument, _dataLog, memoryIndex));
                // The four noise steps each require a different current position (0, 1, 2 or 3),
                // so at most one of them can hold for a memory at a time.
                _recommendationsArray.Add(new TatraNoiseActivationRecommendation(audiologyInstrument, _dataLog, memoryIndex));
                _recommendationsArray.Add(new TatraNoiseToLevel2Recommendation(audiologyInstrument, _dataLog, memoryIndex));
                _recommendationsArray.Add(new TatraNoiseToLevel3Recommendation(audiologyInstrument, _dataLog, memoryIndex));
                _recommendationsArray.Add(new TatraNoiseToLevel4Recommendation(audiologyInstrument, _dataLog, memoryIndex));
            }
            // Quiet gain is decided separately from the SMNR choice, so it can accompany either
            // set.
            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.QuietGain))
            {
                // The cast to IDataLogV2 assumes every log reaching this branch implements it, and
                // it fails if one does not.
                _recommendationsArray.Add(new TatraQuietActivationRecommendation(audiologyInstrument, (IDataLogV2)_dataLog, memoryIndex));
            }
            // The wind and machine-noise ladders are added for every memory, with no feature
            // check.
            _recommendationsArray.Add(new TatraWindNoiseActivationRecommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraWindNoiseToLevel2Recommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraWindNoiseToLevel3Recommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraWindNoiseToLevel4Recommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraMachineNoiseActivationRecommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraMachineNoiseToLevel2Recommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraMachineNoiseToLevel3Recommendation(audiologyInstrument, _dataLog, memoryIndex));
            _recommendationsArray.Add(new TatraMachineNoiseToLevel4Recommendation(audiologyInstrument, _dataLog, memoryIndex));

        }
        /// <summary>
        /// Handles a single proposal whose checked state just changed; the reset rules below are
        /// applied on top of whatever the base rules decided.
        /// </summary>
        protected override void UpdateForRecommendationConflictsOnChange(RecommendationBase changedRecommendation)
        {
            //run hia logic
            base.UpdateForRecommendationConflictsOnChange(changedRecommendation);

            //Turn off reset recommendation if another recommendation is checked
            if (changedRecommendation.Checked && changedRecommendation.ConditionMet && changedRecommendation.GetType() != resetDataLogRecommendation.GetType())
            {
                // A checked reset whose condition has lapsed is left alone, since
                // DataLogResetRecommendationIsChecked already ignores it.
                if (resetDataLogRecommendation.ConditionMet && resetDataLogRecommendation.Checked)
                {
                    resetDataLogRecommendation.Checked = false;
                }
            }
            else if (changedRecommendation.Checked && changedRecommendation.ConditionMet && changedRecommendation.GetType() == resetDataLogRecommendation.GetType())
            {
                //Uncheck all other recommendations if reset recommendation is checked
                foreach (var recommendation in _recommendationsArray.Where(r => r != resetDataLogRecommendation))
                {
                    // The filter excludes only the reset instance, so every other entry, whether
                    // memory-specific or whole-log, is cleared when the valid reset is checked.
                    if (recommendation.Checked)
                        recommendation.Checked = false;
                }
            }
        }
        /// <summary>
        /// On a refresh only the reset-wins rule applies; a checked proposal of another kind never
        /// clears the reset here, unlike in the change handler.
        /// </summary>
        protected override void UpdateForRecommendationConflictsOnRefresh()
        {
            //run HIA logic
            base.UpdateForRecommendationConflictsOnRefresh();


            //if reset recommendation is checked, uncheck all other recommendations
            if (resetDataLogRecommendation.Checked && resetDataLogRecommendation.ConditionMet)
            {
                foreach (var recommendation in _recommendationsArray.Where(r => r != resetDataLogRecommendation))
                {
                    if (recommendation.Checked)
                        recommendation.Checked = false;
                }
            }
        }
    }
}
