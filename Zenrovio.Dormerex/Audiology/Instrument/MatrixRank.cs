/*
 * Chooses which of a set of matrix strings best suits an audiogram. It first averages the usable
 * audiogram points. It then scales that average by an instrument-style multiplier to get a target
 * gain. Last, it picks the filtered matrix whose gain is closest at or above that target, or else
 * the highest below it. It reports the matrix's index in the input array and whether its gain
 * comes within 10 dB of the target.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Audiology.Definition;
    using Audiology.TargetGeneration;

    public class MatrixRank
    {
        /// <summary>
        /// Takes a collection of the matrix space that is being considered for rank applied to an instrument
        /// type.  This is used to determine the amount of gain someone would receive max output of the instrument
        /// based on their given thresholds.
        /// </summary>
        public static void Rank(AudiogramCurve audiogramCurve, string[] matrices, Style style, out int matrixIndex, out bool isAppropriate)
        {
            // Argument checks come first, so a null or empty array throws before the audiogram is
            // read.
            if (matrices == null)
            {
                throw new ArgumentNullException("matrices", "Param 'matrices' cannot be null within MatrixRank.RankMonaural() for matrix ranking to occur.");
            }

            if (matrices.Length <= 0)
            {
                throw new ArgumentOutOfRangeException("matrices", matrices, "param 'matrices' is empty within MatrixRank.RankMonaural(). Matrix ranking cannot occur when 'matrices' are empty.");
            }

            // Example: Air 40 and Air 60 plus one uncomfortable-level point average to
            // (40+60+130)/3 ≈ 76.67. For BTE that gives a target of 0.726 × 76.67 ≈ 55.66.
            double average = MatrixRank.GetAverageAudiogramPointValue(audiogramCurve);
            double targetGain = MatrixRank.ComputeTargetGainByStyle(style, average);
            MatrixRank.FindClosestMatrixMatch(targetGain, matrices, out matrixIndex, out isAppropriate);
        }

        private static double GetAverageAudiogramPointValue(AudiogramCurve audiogramCurve)
        {
            // Only points at these frequencies in Hz count toward the average. Any other frequency
            // is ignored even if it holds valid data.
            var supportedFrequencies = new HashSet<int> { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
            // A null curve and a curve with no qualifying point both fall back to 50, so the
            // ranking always has a number to scale.
            if (audiogramCurve == null || !audiogramCurve.Any(c => MatrixRank.IsValidAudiogramPointForRanking(c, supportedFrequencies)))
            {
                // Without any usable measured data an average of 50 is assumed.
                return 50.0;
            }

            return audiogramCurve.Where(c => MatrixRank.IsValidAudiogramPointForRanking(c, supportedFrequencies)).Average(c => MatrixRank.ExtractValue(c.Value));
        }

        private static bool IsValidAudiogramPointForRanking(KeyValuePair<int, AudiogramPoint> frequencyPointPair, IEnumerable<int> supportedFrequencies)
        {
            // A point qualifies only when three things hold: its frequency is supported, its type
            // is Air or UncomfortableLevel, and its value is not the no-data marker. The same test
            // filters the average, so both stay in step.
            if (supportedFrequencies.Contains(frequencyPointPair.Key) &&
                ((frequencyPointPair.Value.AudiogramPointType == AudiogramPointType.Air) || (frequencyPointPair.Value.AudiogramPointType == AudiogramPointType.UncomfortableLevel)) &&
                frequencyPointPair.Value.Value != Constants.UNUSED_DATA)  // -32767 == no data was entered.
            {
                return true;
            }
            return false;
        }

        private static double ExtractValue(AudiogramPoint audiogramPoint)
        {
            if (audiogramPoint.AudiogramPointType == AudiogramPointType.Air)
            {
                return audiogramPoint.Value;
            }
            // An uncomfortable-level point always adds 130 to the average, whatever value it
            // holds, and so pulls the target gain up.
            if (audiogramPoint.AudiogramPointType == AudiogramPointType.UncomfortableLevel)
            {
                return 130.0;
            }
            return 0.0;
        }

        private static void FindClosestMatrixMatch(double targetGain, string[] matrices, out int matrixIndex, out bool isAppropriate)
        {
            // Each string is parsed into a Matrix so its Output and Gain can be compared.
            var possibleMatrices = matrices.Select(m => new Matrix(m)).ToList();
            // Matrices with output 119 and gain 60 are never candidates.
            possibleMatrices.RemoveAll((Matrix m) => m.Output == 119 && m.Gain == 60);
            // If every matrix is filtered out, the result is index -1 and not appropriate.
            if (possibleMatrices.Count == 0)
            {
                matrixIndex = -1;
                isAppropriate = false;
                return;
            }

            Matrix closestMatrixMatch;
            
            // The test uses the input length, not the filtered list. A lone matrix is chosen
            // without a gain comparison.
            if (matrices.Length == 1)
            {
                matrixIndex = 0;
                closestMatrixMatch = possibleMatrices.First();
            }
            else
            {
                // Takes the lowest gain at or above the target, or else the highest gain below it.
                // Example: gains 30, 45 and 55 with target 50 pick 55. The same gains with target
                // 60 also pick 55, because no gain reaches 60.
                closestMatrixMatch = 
                    possibleMatrices.Where(m => m.Gain >= targetGain).OrderBy(m => m.Gain).FirstOrDefault()
                    ?? possibleMatrices.Where(m => m.Gain < targetGain).OrderByDescending(m => m.Gain).First();
                // The index comes from the unfiltered input array by matching the Matrix's
                // ToString text. This relies on ToString giving back the original string; if no
                // string matches, Array.IndexOf returns -1.
                matrixIndex = Array.IndexOf(matrices, closestMatrixMatch.ToString());
            }

            var closestMatrixMatchGain = closestMatrixMatch.Gain;
            
            if (targetGain > closestMatrixMatchGain)
            {
                // The chosen matrix may fall short of the target gain by up to 10 dB and still be appropriate.
                const int BandDeviation = 10;
                // Example: target 52 with gain 45 gives 42 ≤ 45, so it is appropriate. Gain 40
                // would not be.
                isAppropriate = (targetGain - BandDeviation) <= closestMatrixMatchGain;
            }
            else
            {
                // A matrix at or above the target gain is always appropriate.
                isAppropriate = true;
            }
        }

        /// <summary>
        /// Converts the average audiogram value into a target gain with a fixed multiplier for each
        /// style. ThinTube and MiniCanal share one multiplier.
        /// </summary>
        private static double ComputeTargetGainByStyle(Style style, double average)
        {
            const double FullCosmeticsBTEMultiplier = 0.739;
            const double ITEMultiplier = 0.741;
            const double ThinTubeMinicanalMultiplier = 0.689;
            const double BTEMultiplier = 0.726;
            const double MinimumLoudnessMultiplier = 0.8;
            const double MinimumLoudnessThreshold = 87;

            double targetGain;
            switch (style)
            {
                case Style.FullCosmeticsBTE:
                {
                    targetGain = FullCosmeticsBTEMultiplier * average;
                    break;
                }
                case Style.ITE:
                {
                    targetGain = ITEMultiplier * average;
                    break;
                }
                case Style.ThinTube:
                case Style.MiniCanal:
                {
                    targetGain = ThinTubeMinicanalMultiplier * average;
                    break;
                }
                case Style.BTE:
                {
                    // Only BTE switches to the 0.8 multiplier at an average of 87 or more. For
                    // example, an average of 90 gives 72, while 80 gives 0.726 × 80 = 58.08.
                    targetGain = average >= MinimumLoudnessThreshold
                                    ? MinimumLoudnessMultiplier * average
                                    : BTEMultiplier * average;
                    break;
                }
                default:
                {
                    // Styles not listed use the BTE multiplier, without the loudness threshold.
                    targetGain = BTEMultiplier * average;
                    break;
                }
            }
            return targetGain;
        }
    }
}
