
/*
 * Applies audiogram-dependent corrections to the real-ear insertion gain targets of the NAL2-based
 * rule, under the WFA 2012 formula tag. AdditionalCorrections overrides a Nal2Rule hook and edits
 * the gain curve in place, one frequency at a time, using the audiogram threshold at that
 * frequency.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class WfaRule : Nal2Rule
    {
        public WfaRule() : base()
        {
            // Runs after the base constructor, so this value replaces any formula set there.
            FittingFormula = FittingFormula.Wfa2012;
        }

        protected override void AdditionalCorrections(Curve realEarInsertionGain, Curve audiogram)
        {
            // Only severe low-frequency loss changes the targets; lower thresholds leave the gain
            // at 250 and 500 Hz untouched.
            if (audiogram[250] >= 70)
                realEarInsertionGain[250] += 13;

            if (audiogram[500] >= 75)
                realEarInsertionGain[500] += 10;

            // Lower thresholds cut gain and higher ones add it. For example, a 1000 Hz threshold
            // of 50 falls in the second band and lowers gain by 10, while 85 adds 10.
            if (audiogram[1000] <= 45)
                realEarInsertionGain[1000] -= 12;
            else if (audiogram[1000] > 45 && audiogram[1000] <= 55)
                realEarInsertionGain[1000] -= 10;
            else if (audiogram[1000] > 55 && audiogram[1000] <= 65)
                realEarInsertionGain[1000] -= 7;
            else if (audiogram[1000] == 70)
                realEarInsertionGain[1000] -= 5;
            else if (audiogram[1000] > 70 && audiogram[1000] <= 80)
                realEarInsertionGain[1000] += 5;
            else if (audiogram[1000] > 80)
                realEarInsertionGain[1000] += 10;


            // At 1500 and 2000 Hz, a threshold of exactly 70 leaves the gain unchanged, unlike
            // 1000 Hz, where it subtracts 5.
            if (audiogram[1500] <= 45)
                realEarInsertionGain[1500] -= 8;
            else if (audiogram[1500] > 45 && audiogram[1500] <= 55)
                realEarInsertionGain[1500] -= 6;
            else if (audiogram[1500] > 55 && audiogram[1500] <= 65)
                realEarInsertionGain[1500] -= 5;
            else if (audiogram[1500] != 70)
            {
                if (audiogram[1500] > 70 && audiogram[1500] <= 80)
                    realEarInsertionGain[1500] += 5;
                else if (audiogram[1500] > 80)
                    realEarInsertionGain[1500] += 10;
            }

            if (audiogram[2000] <= 45)
                realEarInsertionGain[2000] -= 8;
            else if (audiogram[2000] > 45 && audiogram[2000] <= 55)
                realEarInsertionGain[2000] -= 6;
            else if (audiogram[2000] > 55 && audiogram[2000] <= 65)
                realEarInsertionGain[2000] -= 5;
            else if (audiogram[2000] != 70)
            {
                if (audiogram[2000] > 70 && audiogram[2000] <= 80)
                    realEarInsertionGain[2000] += 5;
                else if (audiogram[2000] > 80)
                    realEarInsertionGain[2000] += 10;
            }

            // From 3000 Hz upward, gain rises by a flat 10 whatever the audiogram shows.
            realEarInsertionGain[3000] += 10;
            realEarInsertionGain[4000] += 10;
            realEarInsertionGain[6000] += 10;
            realEarInsertionGain[8000] += 10;

            // The flag is cleared on every call, whatever the audiogram, after all the gain
            // changes above.
            TargetData.EnforceUpperLimits = false;
        }
    }
}
