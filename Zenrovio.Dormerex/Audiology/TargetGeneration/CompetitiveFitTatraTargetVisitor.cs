/*
 * Builds the competitive fit targets. The competitor rule's speech insertion gains come from
 * PhonakTargetGenerator run on the air conduction audiogram, one curve per input level. Each curve
 * is style corrected and stored as a compression target. Every other rule goes through the
 * inherited Tatra generation.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// The Tatra target generator for a competitive fit: the competitor's rule gives its first-fit
    /// speech targets (insertion gain by input level) from the air conduction audiogram; the
    /// other rules are generated as by the Tatra generator.
    /// </summary>
    internal class CompetitiveFitTatraTargetVisitor : TatraTargetVisitor
    {
        public CompetitiveFitTatraTargetVisitor(IFrequencySetProvider frequencySetProvider)
            : base(frequencySetProvider)
        {
        }

        public override void GenerateTarget(PhonakNonLinearRule phonak)
        {
            TargetInputs inputs = phonak.TargetInputs;
            inputs.NativeInputStimulus = InputStimulus.Speech;
            inputs.NativeTargetMode = TargetMode.Gain;

            // Only measured points go in, each as air conduction; bone thresholds are not passed
            // to the competitor formulas.
            var audiogram = new AudiogramCurve();
            foreach (int frequency in inputs.Audiogram.Keys)
            {
                if (inputs.Audiogram[frequency] != Constants.UNUSED_DATA)
                {
                    audiogram.Add(frequency, new AudiogramPoint(inputs.Audiogram[frequency], AudiogramPointType.AC));
                }
            }

            int[] levels = inputs.InputLevels;
            SortedList<int, SortedList<int, double>> targets =
                new PhonakTargetGenerator(audiogram).GetReigSpeechTargetCurves(levels, Constants.DEFAULT_FREQUENCIES);

            for (int index = 0; index < levels.Length; index++)
            {
                // The result must hold every requested level as a key, because the SortedList
                // indexer throws on a missing one.
                SortedList<int, double> target = targets[levels[index]];
                var insertionGain = new Curve(target.Keys.ToArray(), target.Values.ToArray());
                insertionGain.ConstantInput = levels[index];
                // The level is set at every frequency as well, since display interpolation reads
                // each frequency's input before falling back to ConstantInput.
                insertionGain.Inputs.SetAllTo(levels[index]);
                phonak.ApplyStyleCorrections(insertionGain, inputs.Style);
                // Curves are stored by position, so slot index belongs to levels[index].
                phonak.TargetData.SetTargetCurve(index, insertionGain);
            }

            // These are the flags the base sets for its compression rules, so the display
            // interpolates between the stored levels.
            phonak.TargetData.CanInterpolate = true;
            phonak.TargetData.IsInputLevelSpecific = true;
            phonak.TargetData.EnforceUpperLimits = false;
            phonak.TargetData.IsLinear = false;
        }
    }
}
