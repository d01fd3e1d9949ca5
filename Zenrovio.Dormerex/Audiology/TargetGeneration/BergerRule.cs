/*
 * Builds a linear insertion-gain target by dividing the audiogram threshold at each frequency from
 * 500 Hz to 6 kHz by a fixed factor for that frequency. It then applies style corrections and
 * marks the result as speech-stimulus gain.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class BergerRule : LinearFittingRule
    {
        public BergerRule()
        {
            this.FittingFormula = FittingFormula.BergerNA;
        }
        internal override void CalculateLinearTarget(Curve audiogram, Curve realEarInsertionGain)
        {
            if (audiogram[500] == Constants.INVALID_DATAPOINT || audiogram[1000] == Constants.INVALID_DATAPOINT || audiogram[2000] == Constants.INVALID_DATAPOINT || audiogram[3000] == Constants.INVALID_DATAPOINT || audiogram[4000] == Constants.INVALID_DATAPOINT)
            {
                throw new AudiologyException("Audiogram at 250,500,1k,2k,3k,4k,6k must have valid data points");
            }
            // Clearing the curve first means every frequency that is not computed below stays
            // invalid, whatever the curve held before.
            realEarInsertionGain.SetAllTo(Constants.INVALID_DATAPOINT);

            realEarInsertionGain[500] = audiogram[500] / 2;
            // Example: a 40 dB threshold at 1 kHz gives 40 / 1.6 = 25 dB of gain.
            realEarInsertionGain[1000] = audiogram[1000] / 1.6;
            realEarInsertionGain[2000] = audiogram[2000] / 1.5;
            realEarInsertionGain[4000] = audiogram[4000] / 1.9;
            if (audiogram[3000] != Constants.INVALID_DATAPOINT) realEarInsertionGain[3000] = audiogram[3000] / 1.7;
            // 6 kHz is filled only for thresholds of 1 dB or more; lower thresholds leave it
            // invalid.
            if (audiogram[6000] >= 1) realEarInsertionGain[6000] = audiogram[6000] / 2;

            ApplyStyleCorrections(realEarInsertionGain, this.TargetInputs.Style);
            this.TargetInputs.NativeInputStimulus = InputStimulus.Speech;
            this.TargetInputs.NativeTargetMode = TargetMode.Gain;
        }

        internal override FittingRule Clone()
        {
            return new BergerRule();
        }
    }
}
