/*
 * Turns a range position into a set of frequency translation parameters: knee frequency, warping
 * ratio and a splitting frequency with its filter table. The sets come from the ATL audiogram
 * curve through FrequencyTranslation.UniversalFittingAlgorithm. They are rebuilt on attach, on
 * every sync and on each AudiogramChanged event. Sync reads the splitting filter, knee and warping
 * ratio back from the firmware and picks the matching position. A position change writes a set
 * only when it differs from the one already applied. The audiogram subscription is tracked by a
 * flag and removed on dispose.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This adjustment allows the user to adjust the range of frequencies affected by Frequency Translation
    /// </summary>
    public class HIAFrequencyTranslationRangeAdjustment : HIAFrequencyTranslationBase, IFrequencyTranslationRangeAdjustment
    {
        /// <summary>
        /// Keeps the handler from being attached twice across OnParentSet and sync, and lets
        /// PerformDispose detach only what was attached.
        /// </summary>
        private bool _audiogramChangeSubscribed;

        /// <summary>
        /// Corresponds to FFT/Walsh Splitting Freq, but is switched so that SF = 2500 is a 5k CAS,
        /// and SF = 3000 is a 6k CAS; it was easier to expose the CAS frequency rather than the filter design.
        /// </summary>
        public Instrument.FrequencyTranslation.RangeParamSet RangeParamSet { get { return _rangeParamSet; } }

        /// <summary>
        /// The set last applied or matched. ChangeThingsThatAffectMyself compares the requested set
        /// with it by Equals.
        /// </summary>
        private Instrument.FrequencyTranslation.RangeParamSet _rangeParamSet;

        public HIAFrequencyTranslationRangeAdjustment()
        {
            m_name = "FrequencyTranslationRange";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.FrequencyTranslationRangeAdjustmentToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.FrequencyTranslationRangeAdjustmentUndoText);
            // Field initializers run before constructor bodies, so the dictionary exists when this
            // virtual call runs.
            InitializeSplittingFilter();
        }

        /// <summary>
        /// Registers a nine-entry filter table for each splitting frequency. The two tables differ
        /// only at indexes 4 and 5. Dictionary.Add throws on a duplicate key, so registering the
        /// same frequency again fails.
        /// </summary>
        protected virtual void InitializeSplittingFilter()
        {
            _splittingFreqTranslation.Add(2500, new int[] { -60, -40, -40, -40, -8, 0, 0, 0, 0 });
            _splittingFreqTranslation.Add(3000, new int[] { -60, -40, -40, -40, -40, -8, 0, 0, 0});
        }

        protected readonly Dictionary<int, int[]> _splittingFreqTranslation = new Dictionary<int, int[]>();

        /// <summary>
        /// Stays -1 until the first sync or range change sets it to 2500 or 3000.
        /// </summary>
        private int _splittingFrequency = -1;

        // for setting the param in engineering
        public int SplittingFrequency { get { return _splittingFrequency; } }

        /// <summary>
        /// Indexed by range position. Sync reaches index 6, so at least seven sets are expected.
        /// </summary>
        private Instrument.FrequencyTranslation.RangeParamSet[] _rangeParamSets;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // prime the sets
            IFittingMdaV1 fittingMda = (IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA;
            // Subscribes before the sets are first built, so audiogram edits after attach rebuild
            // them.
            fittingMda.AudiogramChanged += fittingMda_AudiogramChanged;
            _audiogramChangeSubscribed = true;
            AudiogramCurve audiogramCurve = fittingMda.GetAudiogramCopy(true).GetATLCurve(ParentMemory.ParentInstrument.Side);
            ResetRangeParams(audiogramCurve);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // calculate range params base on audiogram
            IFittingMdaV1 fittingMda = (IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA;
            AudiogramCurve audiogramCurve = fittingMda.GetAudiogramCopy(true).GetATLCurve(ParentMemory.ParentInstrument.Side);
            if (!_audiogramChangeSubscribed)
            {
                fittingMda.AudiogramChanged += fittingMda_AudiogramChanged;
                _audiogramChangeSubscribed = true;
                // The first subscription also runs the handler once. That rebuilds the sets and
                // reapplies the current position, which can write parameters.
                fittingMda_AudiogramChanged(this, new ACAudiogramChangedEventArgs(audiogramCurve));
            }
   
            // Retrieve current setting
            HIAInstrument hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID ftMemId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            int reflectSplittingIndex = GetSplittingFreqValuesIndexToDetermineReflectSplittingFrequency();
            // Reads one filter entry and rounds it half away from zero. Example: -7.6 becomes -8
            // and 0.4 becomes 0.
            int currentReflectSplittingValue = (int)Math.Round(hiaInstrument.GetParamValue(ftMemId, ParamIdentifier.FrequencyTranslationSplittingFilter, reflectSplittingIndex), MidpointRounding.AwayFromZero);
            int[] templateValues = _splittingFreqTranslation[2500];
            // Index 5 holds 0 in the 2500 table, so a rounded 0 means 2500. Any other value, such
            // as -8, is taken as 3000.
            _splittingFrequency = currentReflectSplittingValue == templateValues[reflectSplittingIndex] ? 2500 : 3000;

            // reset range params based on current splitting frequency
            ResetRangeParams(audiogramCurve);

            // determine new range position
            double targetKneeFrequency = hiaInstrument.GetParamValue(ftMemId, ParamIdentifier.FrequencyTranslationKneefrequency);
            double targetWarpingRatio = hiaInstrument.GetParamValue(ftMemId, ParamIdentifier.FrequencyTranslationWarpingRatio);
            int exactMatchIndex = -1;
            // Takes the first set whose knee lies within 5 of the firmware knee. The last set is
            // never examined.
            for (int i = 0; i < _rangeParamSets.Length - 1; i++)
            {
                if (Math.Abs(_rangeParamSets[i].KneeFrequency - targetKneeFrequency) < 5)
                {
                    exactMatchIndex = i;
                    break;
                }
            }

            int newRangePosition = 0;
            if (exactMatchIndex == -1)
            {
                // With no knee match, a knee above set 0's knee gives position 0 and anything else
                // gives 6. Example: if set 0's knee is 4000, a firmware knee of 4100 gives 0 and
                // 3100 gives 6.
                if (targetKneeFrequency > _rangeParamSets[0].KneeFrequency)
                {
                    newRangePosition = 0;
                }
                else
                {
                    newRangePosition = 6;
                }
            }
            else
            {
                // The next index is called low and the previous index high. Neither neighbour
                // exists past the ends of the range 0 to 6.
                int idxLow = exactMatchIndex + 1;
                int idxHigh = exactMatchIndex - 1;
                Instrument.FrequencyTranslation.RangeParamSet lowSet = exactMatchIndex < 6 ? _rangeParamSets[idxLow] : null;
                Instrument.FrequencyTranslation.RangeParamSet currSet = _rangeParamSets[exactMatchIndex];
                Instrument.FrequencyTranslation.RangeParamSet highSet = exactMatchIndex > 0 ? _rangeParamSets[idxHigh] : null;
                // The match tries the knee-matched set first, then the next index, then the
                // previous one. Each needs a warping ratio within 0.5 and the same splitting
                // frequency. If none qualifies, the knee match stands.
                if (Math.Abs(currSet.WarpingRatio - targetWarpingRatio) < .5 && _splittingFrequency == currSet.SplittingFrequency)
                {
                    newRangePosition = exactMatchIndex;
                }
                else if (lowSet != null && Math.Abs(lowSet.WarpingRatio - targetWarpingRatio) < .5 && _splittingFrequency == lowSet.SplittingFrequency)
                {
                    newRangePosition = idxLow;
                }
                else if (highSet != null && Math.Abs(highSet.WarpingRatio - targetWarpingRatio) < .5 && _splittingFrequency == highSet.SplittingFrequency)
                {
                    newRangePosition = idxHigh;
                }
                else
                {
                    newRangePosition = exactMatchIndex;
                }
            }

            // Storing the matched set here lets a later ChangeThingsThatAffectMyself for the same
            // position find no difference and skip rewriting.
            _rangeParamSet = _rangeParamSets[newRangePosition];

            int oldPosition = Position;
            if (oldPosition == newRangePosition)
            {
                // only send OnSetPositionInternally event if the value is changing...otherwise no setting was changed
                // and therefore it must be a User action
                if (trusted == false)
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newRangePosition, newRangePosition));
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newRangePosition);
                    // The hand scan attempts to set the parameters directly...so set the string extended properties manually here
                    CalculateAndSetPerformanceString(newRangePosition);
                    // The trusted path skips ChangeThingsThatAffectMyself, so it notifies the
                    // frequency translation change itself.
                    OnFrequencyTranslationChanged();
                }
                else
                {
                    SetPositionInternally(newRangePosition);
                }
            }
        }

        protected virtual int GetSplittingFreqValuesIndexToDetermineReflectSplittingFrequency()
        {
            // Index 5 is where the 2500 and 3000 tables differ, holding 0 and -8.
            return 5;
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID ftMemId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            // use exact equality check to see if adjustment setting has changed due to user function
            bool parameterChanged = false;

            if (e.NewPosition != e.OldPosition)
            {
                parameterChanged = true;
            }

            // The parameters are rewritten only when the requested set differs from the applied
            // one. A same-position call after the sets are rebuilt still writes if the set values
            // changed.
            if (!_rangeParamSets[e.NewPosition].Equals(_rangeParamSet))
            {
                _rangeParamSet = _rangeParamSets[e.NewPosition];
                parameterChanged = true;

                // Update new splitting values
                int[] splittingValues = _splittingFreqTranslation[_rangeParamSet.SplittingFrequency];
                for (int i = 0; i < splittingValues.Length; i++)
                {
                    // Each filter entry is written with refresh turned off. The knee and warping
                    // writes below use the overload without that flag.
                    hiaInstrument.SetParamValue(ftMemId, 
                                                ParamIdentifier.FrequencyTranslationSplittingFilter, 
                                                i, 
                                                splittingValues[i],
                                                false); // <- Bypass the Refresh(). We'll Refresh later.
                }
                // Updated here so the next sync compares against the frequency that was just
                // written.
                _splittingFrequency = _rangeParamSet.SplittingFrequency;

                // updated knee and warping
                hiaInstrument.SetParamValue(ftMemId, ParamIdentifier.FrequencyTranslationKneefrequency, _rangeParamSet.KneeFrequency);
                hiaInstrument.SetParamValue(ftMemId, ParamIdentifier.FrequencyTranslationWarpingRatio, _rangeParamSet.WarpingRatio);
            }

            // This runs when either the position or the set changed, but only once per call, not
            // once per filter entry.
            if (parameterChanged)
            {
                // Needs to be outside the loop...because of software limits...becuase not all settings for this
                // parameter are allowed
                CalculateAndSetPerformanceString(e.NewPosition);
                OnFrequencyTranslationChanged();
            }
        }

        protected override void PerformDispose()
        {
            // Detaches only when a subscription was made and the parent chain is still reachable.
            if (_audiogramChangeSubscribed
                && ParentMemory != null
                && ParentMemory.ParentInstrument != null
                && ParentMemory.ParentInstrument.FittingMDA != null)
            {
                ((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).AudiogramChanged -= fittingMda_AudiogramChanged;
            }
            base.PerformDispose();
        }

        void fittingMda_AudiogramChanged(object sender, ACAudiogramChangedEventArgs e)
        {
            UpdateRangeParamSets(e.ACAudiogramCurve);
        }

        private void UpdateRangeParamSets(AudiogramCurve audiogramCurve)
        {
            // firstly update the param sets
            ResetRangeParams(audiogramCurve);
            // fire the event so that adjustments update
            AdjustmentPositionChangeAttemptedEventArgs args = new AdjustmentPositionChangeAttemptedEventArgs(Position, Position, Position);
            // Reapplies the current position as both old and new. Only a change in the rebuilt set
            // for that position causes parameter writes.
            ChangeThingsThatAffectMyself(args);
        }

        private void ResetRangeParams(AudiogramCurve audiogramCurve)
        {   
            // Copies the audiogram levels into a plain curve keyed by the same frequencies, as
            // input to the fitting algorithm.
            Curve audioLevels = new Curve(audiogramCurve.Keys);
            foreach (int freq in audiogramCurve.Keys)
            {
                audioLevels[freq] = audiogramCurve[freq].Value;
            }
            _rangeParamSets = FrequencyTranslation.UniversalFittingAlgorithm(audioLevels);
        }

	}
}
