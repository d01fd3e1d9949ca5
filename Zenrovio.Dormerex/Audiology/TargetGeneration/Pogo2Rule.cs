using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class Pogo2Rule : LinearFittingRule
    {
        public Pogo2Rule()
        {
            FittingFormula = FittingFormula.Pogo;
        }

        /// <summary>
        /// Calculate response for the linear rule
        /// </summary>
        /// <param name="audiogram">Audiogram</param>
        /// <param name="realEarInsertionGain">REIG curve</param>
        internal override void CalculateLinearTarget(Curve audiogram, Curve realEarInsertionGain)
        {
            // Only 500, 1k and 2k are checked, yet 250, 1500, 3000 and 4000 are also read below.
            if (audiogram[500] == Constants.UNUSED_DATA ||
                audiogram[1000] == Constants.UNUSED_DATA ||
                audiogram[2000] == Constants.UNUSED_DATA)
            {
                throw new AudiologyException("Audiogram at 500, 1k and 2k must have valid data points");
            }

            realEarInsertionGain.SetAllTo(Constants.UNUSED_DATA);

            var pogTwoStandardFreqs = new[] { 250, 500, 1000, 1500, 2000, 3000, 4000 };
            // Despite the name, these are per-frequency dB subtractions lining up with the
            // frequencies above: 10 at 250 Hz, 5 at 500 Hz, none elsewhere.
            var pogTwoSpecialFreqs = new[] { 10, 5, 0, 0, 0, 0, 0 };
            var i = 0;
            foreach (var f in pogTwoStandardFreqs)
            {
                // The frequency parameter of CalculatePogo2Point actually receives this
                // subtraction.
                realEarInsertionGain[f] = CalculatePogo2Point(audiogram[f], pogTwoSpecialFreqs[i]);
                i++;
            }

            ApplyStyleCorrections(realEarInsertionGain, TargetInputs.Style);

            TargetInputs.NativeInputStimulus = InputStimulus.Sinusoid;
            TargetInputs.NativeTargetMode = TargetMode.Gain;
        }

        /// <summary>
        /// Create duplicate copy of the same rule.  Use for caching. 
        /// </summary>
        /// <returns></returns>
        internal override FittingRule Clone()
        {
            return new Pogo2Rule();
        }

        //Calculates the Pogo two point[special function for Pogo2]
        private static double CalculatePogo2Point(double threshold, int frequency)
        {
            //Check for invalid
            if (threshold == Constants.UNUSED_DATA)
            {
                return Constants.UNUSED_DATA;
            }

            //Perform a multiply
            var targetEquation = 0.5 * threshold - frequency;

            // Above 65 dB the slope doubles; for example 75 dB with 0 subtracted gives 37.5 + 5 =
            // 42.5 dB.
            if (threshold > 65)
            {
                //Add the 65 part of the curve equation
                targetEquation += 0.5 * (threshold - 65);
            }
            return targetEquation;
        }
    }
}
