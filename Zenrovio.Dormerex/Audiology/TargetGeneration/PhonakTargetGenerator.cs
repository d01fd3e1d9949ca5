/*
 * Turns an audiogram into prescriptive real-ear insertion gain targets for sinusoid inputs at 40,
 * 60 and 80 dB, and converts them to speech-level target curves when asked. The constructor
 * collects the air-conduction thresholds, fills any of the six octave points from 250 to 8000 Hz
 * that are absent, and clamps them to 5–90 dB. It then evaluates one fixed formula set per input
 * level over ten frequencies and stores each result in _calculatedSinusoidReigTargets, which every
 * public method reads afterwards. GetReigSpeechTargetCurves passes those stored targets to
 * PhonakSinusoidToSpeechTargetConverter, scales the curves it returns by 0.6, and reorders them so
 * soft gain is never below average and loud gain never above it. The AC properties and Level are
 * shared state that the formulas read, so the thresholds are assigned before any REIG formula
 * runs.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// All targets are computed once, in the constructor; later calls only read or post-process
    /// _calculatedSinusoidReigTargets.
    /// </summary>
    public class PhonakTargetGenerator : CompetitiveFirstFitTargetGeneratorBase
    {
        /// <summary>
        /// Order matters: the thresholds must exist before the REIG formulas read them, and the
        /// invalid-value check must see all three levels before the overlap correction runs.
        /// </summary>
        public PhonakTargetGenerator(AudiogramCurve audiogramCurve)
          : base(audiogramCurve)
        {
            // The values of this map drive the loop below, so these three levels are the only rows
            // ever stored; the switch in CalculateReigValues handles exactly 40, 60 and 80.
            this._TargetInputLevels["Soft"] = 40;
            this._TargetInputLevels["Average"] = 60;
            this._TargetInputLevels["Loud"] = 80;

            // These ten frequencies match the keys CalculateReigValues writes for each level, and
            // they become the frequency axis of every input-gain curve the converter builds.
            this._CompetitorTargetFrequencies = new SortedSet<int>(new int[] { 250, 500, 750, 1100, 1500, 2000, 3000, 4000, 6000, 8000 });

            this.CalculateAirConductionThresholds(this._internalAudiogram);

            foreach (int targetInputLevel in this._TargetInputLevels.Values)
            {
                this.CalculateReigValues(targetInputLevel);
            }

            // Any invalid value aborts construction, so a generator that exists always holds a
            // complete target set for all three levels.
            if(this.TargetCurvesContainInvalidValues(this._calculatedSinusoidReigTargets))
            {
                throw new AudiologyException("The Phonak Targets contain some invalid values for the audiogram: " + this._internalAudiogram.ToString());
            }

            // Correct the curves to remove any overlapping points on them
            this.CorrectOverlappingTargets();
        }

        #region Calculate AC Thresholds
        /// <summary>
        /// Output is the six AC properties; thresholds at other audiogram frequencies may help the
        /// conversion fill gaps but are never read afterwards.
        /// </summary>
        private void CalculateAirConductionThresholds(AudiogramCurve audiogramCurve)
        {
            // Curve is assigned to a SortedList<int, double> here, so keys stay sorted by
            // frequency, which keeps the arrays passed to ConvertFrequencySet in ascending order.
            SortedList<int, double> channelIndexedThresholds = new Curve();

            // Read out the Audiogram to determine which points have a valid value
            foreach (KeyValuePair<int, AudiogramPoint> kvp in ((SortedList<int, AudiogramPoint>)audiogramCurve))
            {
                // Only air-conduction points that carry a real value count; other point types and
                // points holding the invalid marker are skipped.
                if (kvp.Value.AudiogramPointType == AudiogramPointType.AC && kvp.Value.Value != Constants.INVALID_FREQUENCY_DOUBLE)
                {
                    channelIndexedThresholds.Add(kvp.Key, kvp.Value.Value);
                }
            }

            // add the points we need that don't exist
            int[] allPhonakFreqs = new int[] { 250, 500, 1000, 2000, 4000, 8000 };
            // Lists which of the six required frequencies the audiogram lacks, e.g. an audiogram
            // with 500, 1000, 2000 and 4000 Hz yields {250, 8000}.
            int[] missingPoints = allPhonakFreqs.Except(channelIndexedThresholds.Keys).ToArray();
            if (missingPoints.Length > 0)
            {
                // Estimates the missing thresholds from the measured ones, with linear extension
                // requested at both ends; results line up index by index with missingPoints.
                double[] interpolated = SpectralConverter.ConvertFrequencySet(channelIndexedThresholds.Keys.ToArray(), channelIndexedThresholds.Values.ToArray(), missingPoints.ToArray(), ExtensionMethod.Linear, ExtensionMethod.Linear);
                for (int i = 0; i < missingPoints.Length; i++)
                {
                    int f = missingPoints[i];
                    channelIndexedThresholds.Add(f, interpolated[i]);
                }
            }

            // Impose a hardcoded safety net for boundary
            this.LimitAudiogramToBetweenFiveAndNinety(channelIndexedThresholds);

            // NOW MAP IN THE CORRECT CHANNELS TO THE CORRECT METHODS
            this.AC250 = channelIndexedThresholds[250];
            // Each indexer lookup succeeds because every one of the six frequencies was either
            // measured or added just above.
            this.AC500 = channelIndexedThresholds[500];
            this.AC1000 = channelIndexedThresholds[1000];
            this.AC2000 = channelIndexedThresholds[2000];
            this.AC4000 = channelIndexedThresholds[4000];
            this.AC8000 = channelIndexedThresholds[8000];
        }
        /// <summary>
        /// Clamps every threshold to 5–90 dB in place, e.g. 0 becomes 5 and 100 becomes 90; the
        /// lower bound keeps formulas that divide by an AC value away from zero.
        /// </summary>
        private void LimitAudiogramToBetweenFiveAndNinety(SortedList<int, double> audiogram)
        {
            foreach (int freq in audiogram.Keys.ToArray())
            {
                // Keys are copied to an array first because assigning through the indexer while
                // enumerating the live key collection would invalidate the enumerator.
                audiogram[freq] = Math.Max(audiogram[freq], 5);
                audiogram[freq] = Math.Min(audiogram[freq], 90);
            }
        }
        #endregion
        #region Calculate REIG Values
        /// <summary>
        /// Each per-level method overwrites the shared REIG properties, which are then copied into
        /// a new row, so rows for different levels never share a list.
        /// </summary>
        private void CalculateReigValues(int targetInputLevel)
        {
            // Levels other than 40, 60 and 80 call no formula set and would store whatever REIG
            // values the previous call left behind.
            switch (targetInputLevel)
            {
                case 40:
                    this.CalculateReigValues_40_dB(targetInputLevel);
                    break;
                case 60:
                    this.CalculateReigValues_60_dB(targetInputLevel);
                    break;
                case 80:
                    this.CalculateReigValues_80_dB(targetInputLevel);
                    break;
            }

            SortedList<int, double> sortedListReigValues = new SortedList<int, double>(this._CompetitorTargetFrequencies.Count);
            sortedListReigValues[250] = this.REIG250;
            sortedListReigValues[500] = this.REIG500;
            sortedListReigValues[750] = this.REIG750;
            sortedListReigValues[1100] = this.REIG1100;
            sortedListReigValues[1500] = this.REIG1500;
            sortedListReigValues[2000] = this.REIG2000;
            sortedListReigValues[3000] = this.REIG3000;
            sortedListReigValues[4000] = this.REIG4000;
            sortedListReigValues[6000] = this.REIG6000;
            sortedListReigValues[8000] = this.REIG8000;

            // SortedList.Add throws on a duplicate key, so each input level can be computed and
            // stored only once per generator.
            this._calculatedSinusoidReigTargets.Add(targetInputLevel, sortedListReigValues);
        }
        private void CalculateReigValues_40_dB(int targetInputLevel)
        {
            // Level is set before the formulas because some of them read it; for example the 60 dB
            // REIG250 tests Level + AC500 against AC4000.
            this.Level = 40.0;
            this.REIG250 = round(0.006833244309 * AC250 * PTA512) + min(If(isSevere, 16.00003406, 0.1999996762 * AC250), 0.004443921434 * AC250 * AC500 + 0.004443921434 * AC250 * If(isSevere, -4.993516021, AC250)) - round(0.1262685049 * max(AC1000, AC2000 - 0.1262685049 * PTA512));
            this.REIG500 = round(0.002087998785 * AC250 * If(isSevere, 85.07467754, AC500) + 0.005217820748 * AC500 * max(PTA512 + 0.1674151573 * AC4000, 64.25769993));
            // The 2.637686827 / AC500 term stays finite because AC500 was clamped to at least 5
            // dB.
            this.REIG750 = round(3.073624111 * isSevere + 0.2102145376 * AC1000 + 2.637686827 / AC500 + 0.005085842991 * AC500 * PTA512);
            this.REIG1100 = round(isMild + 0.1990238072 * AC1000 + 0.05015006578 * AC4000 * isSevere + 0.004417159787 * AC1000 * PTA512 + 0.03471271433 * max(AC2000, AC1000 + isMild + round(0.05015006578 * AC4000 * isSevere)));
            this.REIG1500 = round(0.3161288503 * AC2000 + 0.004616683532 * max(AC1000, 0.3161288503 * AC2000) * max(PTA512, AC4000 - 40.47757392) - isModerate - greater(25.45798498, AC1000) - 0.08232843819 * PTA512);
            this.REIG2000 = round(0.0009338537075 * AC1000 * PTA512 + 0.05306740799 * min(AC4000, 84.61764692) + min(19.09917979 + AC500, isSevere + 0.4940020222 * AC2000)) - 7;
            this.REIG3000 = round(round(0.2505990058 * AC4000 + If(isModerate, 0.6719241261, isMild) + min(AC500, 0.2646290312 * AC2000) - 3.112550994 - greater_or_equal(50.89493098, AC4000)) - 0.02847372265 * AC4000 * isSevere);
            this.REIG4000 = -(AC8000 * less(AC500, 0.2442766656 * AC4000) * min(AC2000, AC8000 + -180.0537884 / AC8000)) / (180.0537884 + 6.607683648 * AC8000) + round(-180.0537884 / AC8000 + 0.500014873 * min(80.5692008, AC4000) - 6.607683648 * isSevere) - isNormal;
            this.REIG6000 = 2 * isSevere * greater(max(0.08703426373 * AC250 * PTA512 - 248.4641672, 50.93179322), AC4000) + ceil((2.347101415 + AC8000 - 0.07467243396 * PTA512) / (2.672861028 + isSevere * greater(max(0.08703426373 * AC250 * PTA512 - 248.4641672, 50.93179322), AC4000))) - 3 * greater(max(0.08703426373 * AC250 * PTA512 - 248.4641672, 50.93179322), AC4000);
            this.REIG8000 = round(min(max(181.874957 / PTA512, 73.25068988 + AC500 - AC4000), 90.93747849 / PTA512 + 0.3949944893 * min(AC8000, 82.4891163) - 14.72074811)) - 9.999988895 * isSevere;
        }

        private void CalculateReigValues_60_dB(int targetInputLevel)
        {
            this.Level = 60.0;
            // This is the only formula in the three sets that reads Level, so it depends on the
            // assignment just above.
            this.REIG250 = round(4.476462789 + 0.006951188949 * AC250 * PTA512 + greater(max(PTA512, AC250), min(60.82078357, PTA512)) - 0.1075194999 * max(AC2000, AC1000)) - min(AC2000 / AC250, 4) * less_or_equal(Level + AC500, AC4000);
            this.REIG500 = floor(0.002102917873 * AC500 * max(107.6901491 + AC250, 2.064645266 * PTA512 + min(7.868899152 + AC4000, AC250 + 13.66315463 * isSevere)));
            this.REIG750 = round(0.1542273197 * AC1000 + 0.05313490179 * AC4000 * isSevere + 0.003793888029 * AC500 * max(PTA512 + isSevere, AC1000) + greater_or_equal(AC500, PTA512 + 0.1542273197 * AC1000));
            this.REIG1100 = isMild + ceil(0.005815517301 * AC1000 * PTA512 + max(0.03661095277 * AC4000, 2.905367759) - isNormal) - less(isSevere, less_or_equal(If(isModerate, AC250, AC1000), AC500));
            this.REIG1500 = round(2.189554726 * isSevere + 0.003390188145 * AC1000 * AC2000 + 0.01407552708 * If(isModerate, AC2000, AC1000) * greater_or_equal(If(isModerate, AC2000, AC1000), AC2000) + 0.1575036782 * max(If(isModerate, AC2000 - 0.003390188145 * AC1000 * AC2000, AC2000), PTA512));
            this.REIG2000 = round(isSevere + max(8.290963487, 0.4064945446 * AC2000)) + floor(0.0006222163131 * max(AC4000 - AC2000, AC1000) * max(AC500 + AC4000 - AC2000, If(isSevere, 8.290963487, AC4000))) - 4.999999906;
            this.REIG3000 = 0.1999963999 * If(isSevere, 59.99985634, min(55.00019401 + AC500, AC4000)) + min(0.7999945188 * AC500, 0.1999963999 * AC2000 + If(less(min(PTA512, AC500), 59.99985634), greater_or_equal(AC4000, 59.99985634), -0.999863837)) - 4.999622186;
            this.REIG4000 = (21.01228877 * AC4000 - 351.164849) / (max(max(52.66224336, PTA512 + 0.399001019 * AC4000 + -1410.890647 / AC250 - 6.668247051), AC4000 + PTA512 - AC500 - AC1000) - log(AC250));
            this.REIG6000 = floor(min(AC4000, 60.17219723) / (1 + PTA512)) + min(13.00000199 * isSevere + floor(0.2554171384 * AC8000) + greater_or_equal(If(PTA512 - 60.17219723, 0.2554171384, AC4000), 60.17219723) - isSevere * floor(0.2554171384 * AC8000) - less(If(PTA512 - 60.17219723, 0.2554171384, AC4000), 60.17219723), AC500) - 2 * less(If(PTA512 - 60.17219723, 0.2554171384, AC4000), 48.32702301);
            this.REIG8000 = ceil(min(less_or_equal(PTA512, 79.81208287), isNormal + 0.2561571632 * AC8000 + greater_or_equal(38.16854306, PTA512) - 13.76565993) - isSevere) - less(79.81208287, PTA512);
        }

        private void CalculateReigValues_80_dB(int targetInputLevel)
        {
            this.Level = 80.0;
            this.REIG250 = 4 + less(AC250, AC500) + round(0.006189182472 * AC250 * PTA512 - 0.4302364482 * isModerate) - round(0.1927146354 * max(AC2000 + AC4000 - 45.17253309 - PTA512, If(isSevere, AC250, PTA512)));
            // The denominator AC250 − 287.3623831 is always negative, since AC250 is at most 90
            // after clamping, so it never reaches zero.
            this.REIG500 = round((min(16.45065864 * max(AC2000, AC1000) - 644.9580817, 644.9580817) - PTA512 * max(16.45065864, AC500)) / (AC250 - 287.3623831));
            this.REIG750 = round(0.003857709374 * AC500 * AC1000 + max(1.564010555, -218.7670842 / PTA512 + 0.08559872111 * AC4000 * isSevere));
            this.REIG1100 = ceil(isSevere + AC1000 / PTA512 + 0.004113716177 * AC1000 * PTA512 - 0.1674216643 - isModerate - greater_or_equal(19.88228117, PTA512));
            this.REIG1500 = round(0.7403958914 + 2.735730463 * isSevere + 0.002432154012 * AC1000 * AC2000 + 0.06979441548 * max(PTA512, AC2000 + isSevere)) - isNormal;
            this.REIG2000 = round(0.135242097 * AC2000 + 0.1363735416 * min(1.320730494 * PTA512, AC2000 + 60.41176702 / PTA512)) - 4;
            this.REIG3000 = round(0.1333680742 * min(AC4000, 11.40371016 * AC500 * AC500 / AC2000)) + floor(0.07957372963 * If(isSevere, 11.40371016 + AC2000 - AC4000, 1.444149235 * AC2000 - 0.4441492353 * AC500)) - 3;
            this.REIG4000 = If(greater(PTA512, 59.95041496), If(isModerate, 419.9974988 * AC4000 / (PTA512 * min(PTA512, AC250)), 1.999955492), round(5.492922568 + 0.2670869325 * min(AC500, AC4000 - 45.00259128)));
            this.REIG6000 = ceil(0.09542857226 * AC8000 + 1.601031861 * greater(AC4000, 57.24079934) - 4.127342525 - 2.173763546 * less(63.1944567, PTA512)) - isSevere * floor(0.001308936571 * AC250 * AC4000);
            this.REIG8000 = greater(6356.835875, AC4000 * min(AC250, PTA512)) - 16;
        }

        /// <summary>
        /// Adds all 10 REIG values for the specified target input level
        /// to the _calculatedSinusoidReigTargets SortedList
        /// </summary>
        /// <param name="targetInputLevel"></param>
        private void PopulateReigCurve(int targetInputLevel)
        {
            // Add in all 10 frequencies we calculated
            SortedList<int, double> slistReigTargetsForThisInput = new SortedList<int, double>(10);

            // Builds the same ten-point row as CalculateReigValues; because Add rejects
            // duplicates, calling it for a level already stored throws.
            slistReigTargetsForThisInput.Add(250, this.REIG250);
            slistReigTargetsForThisInput.Add(500, this.REIG500);
            slistReigTargetsForThisInput.Add(750, this.REIG750);
            slistReigTargetsForThisInput.Add(1100, this.REIG1100);
            slistReigTargetsForThisInput.Add(1500, this.REIG1500);
            slistReigTargetsForThisInput.Add(2000, this.REIG2000);
            slistReigTargetsForThisInput.Add(3000, this.REIG3000);
            slistReigTargetsForThisInput.Add(4000, this.REIG4000);
            slistReigTargetsForThisInput.Add(6000, this.REIG6000);
            slistReigTargetsForThisInput.Add(8000, this.REIG8000);

            this._calculatedSinusoidReigTargets.Add(targetInputLevel, slistReigTargetsForThisInput);
        }
        #endregion
        #region Return the sinusoid to speech converted target curves
        /// <summary>
        /// Builds a fresh converter on every call, so the result always reflects the current stored
        /// sinusoid targets, including any forced by the debug method.
        /// </summary>
        public override SortedList<int, SortedList<int, double>> GetReigSpeechTargetCurves(int[] requestedInputLevels, int[] requestedFrequencies)
        {
            SortedList<int, SortedList<int, double>> returnTargetCurves = new SortedList<int, SortedList<int, double>>(requestedInputLevels.Count());

            // The converter's constructor already builds one input-gain curve per frequency from
            // the sinusoid rows: the sinusoid gains at each level plus a threshold kneepoint and a
            // 50 dB speech-spectrum point.
            PhonakSinusoidToSpeechTargetConverter phonakSinToSpeechTargetConverter 
                = new PhonakSinusoidToSpeechTargetConverter(this._calculatedSinusoidReigTargets);

            // For each requested level the converter shifts the level by the 50 dB speech spectrum
            // value minus 50 at each target frequency, reads gain from that frequency's input-gain
            // curve, and then interpolates across log10 frequency to the requested frequencies.
            returnTargetCurves = phonakSinToSpeechTargetConverter.GetReigSpeechCurves(requestedInputLevels, requestedFrequencies);
            // Clean up the target curves after having them calculated (before returning them)
            this.ApplyCompetitiveTargetExperienceOffset(returnTargetCurves);
            // With at least three requested input levels, the lowest three, in ascending order,
            // are treated as soft, average and loud; fewer are left as they are.
            this.CorrectOverlappingTargets(returnTargetCurves);

            return returnTargetCurves;
        }
        #endregion
        #region Return the TRUE native REIG sinusoid target curves
        /// <summary>
        /// Returns copies of the stored rows, so a caller changing the result cannot alter the
        /// targets this generator uses later.
        /// </summary>
        public override SortedList<int, SortedList<int, double>> GetREIGSinusoidTargets()
        {
            SortedList<int, SortedList<int, double>> returnTargetCurves = new SortedList<int, SortedList<int, double>>();
            SortedList<int, SortedList<int, double>> inputLevelAndChannelIndexedReigTargets = this._calculatedSinusoidReigTargets;
            foreach (KeyValuePair<int, SortedList<int, double>> inputLevelKVP in inputLevelAndChannelIndexedReigTargets)
            {
                int inputLevel = inputLevelKVP.Key;

                // Create a curve by copying the key-value pairs to a new SortedList
                SortedList<int, double> tempSortedList = new SortedList<int, double>();
                // Values are doubles, so adding them to a new list gives an independent copy
                // rather than shared references.
                foreach (int channelIndex in inputLevelKVP.Value.Keys)
                {
                    tempSortedList.Add(channelIndex, inputLevelKVP.Value[channelIndex]);
                }

                // Add them into the returnTargetCurves object and continue
                returnTargetCurves.Add(inputLevel, tempSortedList);
            }
            return returnTargetCurves;
        }
        #endregion
        #region Return the input-gain curves
        /// <summary>
        /// The converter computes its input-gain curves in its constructor, so they are ready by
        /// the time they are requested on the next line.
        /// </summary>
        public SortedList<int, SortedList<double, double>> GetInputGainCurves(int[] requestedInputLevels)
        {
            PhonakSinusoidToSpeechTargetConverter phonakSinToSpeechTargetConverter 
                = new PhonakSinusoidToSpeechTargetConverter(this._calculatedSinusoidReigTargets);
            return phonakSinToSpeechTargetConverter.GetInputGainCurves();
        }
        #endregion

        /// <summary>
        /// Scales all of our gain values by 0.6
        /// </summary>
        private void ApplyCompetitiveTargetExperienceOffset(SortedList<int, SortedList<int, double>> targetCurves)
        {
            // At least one input level is required; indexing inputLevels[0] fails on an empty
            // collection.
            int[] inputLevels = targetCurves.Keys.ToArray();
            // The first curve's frequencies are used for every level, so each curve must contain
            // at least those keys.
            int[] testFrequencies = targetCurves[inputLevels[0]].Keys.ToArray();
            foreach (int inputLevel in inputLevels)
            {
                foreach (int freq in testFrequencies)
                {
                    // Scales in place, e.g. 20 dB becomes 12 dB and −10 dB becomes −6 dB; the
                    // curves the caller passed are modified directly.
                    targetCurves[inputLevel][freq] = (0.6 * targetCurves[inputLevel][freq]);
                }
            }
        }

        #region CorrectOverlappingTargets 
        /// <summary>
        /// Corrects the Phonak Competitive Targets generated by this class to ensure that the order of its
        /// curves are correct; ie: Soft > Average > Loud (and handle the case where they are the same...)
        /// </summary>
        protected void CorrectOverlappingTargets(SortedList<int, SortedList<int, double>> targetCurves)
        {
            // With fewer than three levels there is no soft, average and loud triple to compare,
            // so the curves are left untouched.
            if (targetCurves.Count < 3)
            {
                return;
            }
            // Overwrite the points in the soft curve that are below the average curve with the average curve points
            int softInputLevel = targetCurves.Keys[0];
            // Keys are sorted ascending, so indexes 0, 1 and 2 are the three lowest input levels;
            // any higher levels are never adjusted.
            int averageInputLevel = targetCurves.Keys[1];
            int loudInputLevel = targetCurves.Keys[2];
            SortedList<int, double> softCurve = targetCurves[softInputLevel];
            SortedList<int, double> averageCurve = targetCurves[averageInputLevel];
            SortedList<int, double> loudCurve = targetCurves[loudInputLevel];

            // Only the average curve's frequencies are visited, and the soft and loud curves must
            // contain each of them or the lookup throws.
            int[] channelIndexer = averageCurve.Keys.ToArray();
            foreach (int freq in channelIndexer)
            {
                // Soft is raised to average where lower, e.g. soft 10 and average 12 gives soft
                // 12; equal values are left alone, so ties survive.
                if (softCurve[freq] < averageCurve[freq])
                {
                    softCurve[freq] = averageCurve[freq];
                }
            }

            // Now set the points in the loud curve that are above the average curve with the average curve points
            foreach (int freq in channelIndexer)
            {
                // Loud is lowered to average where higher, e.g. loud 14 and average 12 gives loud
                // 12, so after both passes soft ≥ average ≥ loud at every average-curve frequency.
                if (loudCurve[freq] > averageCurve[freq])
                {
                    loudCurve[freq] = averageCurve[freq];
                }
            }
        }

        #endregion
        #region Debug Functions
        /// <summary>
        /// Overwrites the stored sinusoid targets with fixed tables, and every later conversion
        /// uses these values instead of the formula results.
        /// </summary>
        public void Debug_Force_Adrian_30_40_50_60_REIG_Values()
        {
            // These values force fixed REIG values for an independent algo verification
            double[] f40 = new double[] { 2.999994, 11, 15, 18, 20, 22, 26, 27, 26, 15 };
            double[] f60 = new double[] { 5, 8, 11, 14, 15, 16, 17.99998, 17.709330, 17.00, 1.00 };
            double[] f80 = new double[] { 2, 4, 6, 8, 9, 10, 9, 9, 5, -15 };

            double[] reigValues = f40;

            // A level other than 40, 60 or 80 gets whichever table was chosen last, starting with
            // the 40 dB one.
            int[] inputLvls = this._calculatedSinusoidReigTargets.Keys.ToArray();
            foreach (int lvl in inputLvls)
            {
                if (lvl == 40)
                {
                    reigValues = f40;
                }
                else if (lvl == 60)
                {
                    reigValues = f60;
                }
                else if (lvl == 80)
                {
                    reigValues = f80;
                }
                // Values are written by position: the i-th table entry goes to the i-th frequency
                // in ascending key order, so each table assumes a row of exactly ten frequencies.
                for (int i = 0; i < reigValues.Length; i++)
                {
                    // Assigning through the indexer to an existing key replaces that value without
                    // changing the row's set of frequencies.
                    int channelIndex = this._calculatedSinusoidReigTargets[lvl].Keys[i];
                    this._calculatedSinusoidReigTargets[lvl][channelIndex] = reigValues[i];
                }
            }
        }
        #endregion
    }
}
