/*
 * Provides static arithmetic for fitting gains: linear gain at given input levels between two
 * threshold/gain points, and the compression ratio implied by two threshold/gain pairs.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class GainCalculator
    {
        /// <summary>
        /// This is a sentinel input level. An input equal to it skips its calculation and leaves
        /// the matching output at 0.
        /// </summary>
        private const int NO_DATA = -32767;

        /// <summary>
        /// The gain lies on the line through (compressionThreshold, gLO) and
        /// (noiseManagementThreshold, gHI). A soft input below compressionThreshold is held at gLO,
        /// but a loud input is never clamped. For example, with thresholds 50 and 80 and gains 20
        /// and 10, b = -1/3 and a ≈ 36.67, so a loud input of 80 gives 10.
        /// </summary>
        public static void CalculateAdjustmentsFromParams(double compressionThreshold,
        double noiseManagementThreshold, double gLO, double gHI,
        double softInput, double loudInput, out double gSoft, out double gLoud)
        {
            gSoft = 0;
            gLoud = 0;

            double b = 0;
            double a = 0;

            if (softInput != NO_DATA)
            {
                if (softInput < compressionThreshold)
                {
                    gSoft = gLO;
                }
                else
                {
                    b = (gLO - gHI) / (compressionThreshold - noiseManagementThreshold);
                    a = gLO - (b * compressionThreshold);
                    gSoft = (b * softInput) + a;
                }
            }

            if (loudInput != NO_DATA)
            {
                b = (gLO - gHI) / (compressionThreshold - noiseManagementThreshold);
                a = gLO - (b * compressionThreshold);
                gLoud = (b * loudInput) + a;
            }

        }

        /// <summary>
        /// The ratio is the input span divided by the output span, where output equals threshold
        /// plus gain. For example, TK 50/80 with G 20/10 gives 30 / (90 - 70) = 1.5.
        /// </summary>
        public static double GetCompressionRatio(double TKLO, double TKHI, double GLO, double GHI)
        {
            return (double)((TKHI - TKLO) / ((GHI + TKHI) - (GLO + TKLO)));
        }

    }
}
