/*
 * Computes a position-change curve for a move between two experience levels. The star-normal
 * memory's average target is built through a new TargetManager and turned into one curve per level
 * with a coefficient. The new curve minus the old one is then halved, negated and rounded at each
 * frequency. The Try methods nest outward from TryGetTarget and each gives false and a null curve
 * on failure; any failure makes the caller return zeros on the requested frequencies.
 */
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using System;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public static class ExperienceLevelGeneration2Calculator
    {
        public static Curve GetPositionChangeCurve(IAudiologyInstrument ai, ExperienceLevelGeneration2 oldLevel,
            ExperienceLevelGeneration2 newLevel, int[] frequencies)
        {
            int starIndex = ai.FindStarNormalMemoryIndex();
            IMemory starMemory = ai.GetMemory(starIndex);
            Curve oldCurve, newCurve;

            // The single & runs both lookups, so a target is generated twice even when the first
            // lookup fails; the test passes only when both curves were found.
            if (!(TryGetExperienceLevelCurve(starMemory, oldLevel, out oldCurve) &
                TryGetExperienceLevelCurve(starMemory, newLevel, out newCurve)))
            {
                //There should always be a "Moderate" target that we can pull. If that fails, P-C is zeros.
                double[] zeroes = Enumerable.Repeat(0.0, frequencies.Length).ToArray();
                return new Curve(frequencies, zeroes);
            }

            Curve positionChangeCurve = newCurve.CloneCurve().SubtractCurve(oldCurve);
            // The result takes its frequencies from the difference curve; the frequencies argument
            // is used only on the all-zero path.
            Curve roundedPositionCurve = new Curve(positionChangeCurve.Keys);

            foreach (int freq in positionChangeCurve.Keys)
            {
                // Example: if the new curve is 7 above the old one at a frequency, 7 × -0.5 =
                // -3.5, which rounds away from zero to -4. A difference of -3 gives 1.5, which
                // rounds to 2.
                roundedPositionCurve[freq] = Math.Round(positionChangeCurve[freq]*-0.5, MidpointRounding.AwayFromZero);
            }

            return roundedPositionCurve;
        }

        private static bool TryGetExperienceLevelCurve(IMemory memory, ExperienceLevelGeneration2 experienceLevel,
            out Curve curve)
        {
            Curve moderateTargetCurve;

            if (!TryGetModerateTargetCurve(memory, out moderateTargetCurve))
            {
                curve = null;
                return false;
            }

            double coeff = Coefficient(experienceLevel);

            moderateTargetCurve = moderateTargetCurve.GetScaledCurve(coeff);

            curve = moderateTargetCurve;
            return true;
        }

        private static bool TryGetModerateTargetCurve(IMemory memory, out Curve curve)
        {
            Target target;

            if (!TryGetTarget(memory, out target))
            {
                curve = null;
                return false;
            }

            Curve moderateTargetCurve = target.AverageTargetCurve.CloneCurve();
            curve = moderateTargetCurve;
            return true;
        }

        private static bool TryGetTarget(IMemory memory, out Target target)
        {
            // The explicit cast throws InvalidCastException when the fitting MDA is not an
            // IFittingMdaV6.
            var fitting = (IFittingMdaV6) memory.ParentInstrument.FittingMDA;
            var creationParams = memory.ParentInstrument.ConstructTargetCreationParameters(memory.MemoryIndex, false);

            // Fixed input levels of 50, 65 and 80 with speech input and no ear mold, so both
            // experience levels are computed under the same conditions.
            var targetManager = new TargetManager(false)
            {
                Audiogram = fitting.GetAudiogramCopy(performProcessing: true),
                Mode = TargetMode.None,
                Coupler = Coupler.NoEarMold,
                LoudInputLevel = 80,
                AverageInputLevel = 65,
                SoftInputLevel = 50,
                InputStimulus = InputStimulus.Speech
            };

            Side side = memory.ParentInstrument.Side;
            FittingFormula formula = fitting.FittingFormula;
            targetManager.SetFittingFormula(side, formula);
            Target t = targetManager.GetTarget(creationParams);

            if (t == null)
            {
                target = null;
                return false;
            }

            target = t;
            return true;
        }

        /// <summary>
        /// Coefficients rise with the level. Third and any unlisted value give 1.0, which leaves
        /// the moderate curve as it is.
        /// </summary>
        private static double Coefficient(ExperienceLevelGeneration2 experienceLevel)
        {
            switch (experienceLevel)
            {
                case ExperienceLevelGeneration2.First: // New to hearing aids
                    return 0.75;
                case ExperienceLevelGeneration2.Second: // Hesitant
                    return 0.85;
                case ExperienceLevelGeneration2.Third: // The Moderate targets are already here.
                    return 1.0;
                case ExperienceLevelGeneration2.Fourth: // More than others.
                    return 1.10;

                default:
                    return 1.0;
            }
        }
    }
}
