/*
 * Computes a linear insertion-gain target from the audiogram as one third of each threshold, less
 * a fixed offset at the low and high ends, then applies style corrections and records that the
 * result is a sinusoid gain target. Clone returns a new rule with no carried state.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class LibbyRule : LinearFittingRule
    {
        public LibbyRule()
        {
            FittingFormula = FittingFormula.Libby;
        }

        /// <summary>
        /// Calculate response for the linear rule
        /// </summary>
        /// <param name="audiogram">Audiogram</param>
        /// <param name="realEarInsertionGain">REIG curve</param>
        internal override void CalculateLinearTarget(Curve audiogram, Curve realEarInsertionGain)
        {
            // Seven frequencies are required; 1500 Hz is not, so it is the only point the loop
            // below can skip.
            if (audiogram[250] == Constants.UNUSED_DATA ||
                audiogram[500] == Constants.UNUSED_DATA ||
                audiogram[1000] == Constants.UNUSED_DATA ||
                audiogram[2000] == Constants.UNUSED_DATA ||
                audiogram[3000] == Constants.UNUSED_DATA ||
                audiogram[4000] == Constants.UNUSED_DATA ||
                audiogram[6000] == Constants.UNUSED_DATA)
            {
                throw new AudiologyException("Audiogram at 250,500,1k,2k,3k,4k,6k must have valid data points");
            }

            // Clearing first leaves every frequency outside the eight computed ones marked unused
            // rather than holding stale values.
            realEarInsertionGain.SetAllTo(Constants.UNUSED_DATA);


            foreach (var f in new[] { 250, 500, 1000, 1500, 2000, 3000, 4000, 6000 })
            {
                if (audiogram[f] == Constants.UNUSED_DATA)
                {
                    continue;
                }

                if (f == 250)
                {
                    // For example, a 60 dB threshold at 250 Hz gives 60/3 - 10 = 10 dB of gain.
                    realEarInsertionGain[f] = audiogram[f]/3 - 10;
                }
                else if (f == 500 || f == 6000)
                {
                    realEarInsertionGain[f] = audiogram[f]/3 - 5;
                }
                else
                {
                    realEarInsertionGain[f] = audiogram[f]/3;
                }

            }

            ApplyStyleCorrections(realEarInsertionGain, TargetInputs.Style);

            TargetInputs.NativeInputStimulus = InputStimulus.Sinusoid;
            TargetInputs.NativeTargetMode = TargetMode.Gain;
        }


        internal override FittingRule Clone()
        {
            return new LibbyRule();
        }
    }
}
