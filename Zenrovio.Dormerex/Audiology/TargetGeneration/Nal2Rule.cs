using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Linear NAL-R rule. Subclasses hook in through AdditionalCorrections, and style corrections
    /// and upper limits apply only when the formula is still NAL.
    /// </summary>
    internal class Nal2Rule : LinearFittingRule
    {
        public Nal2Rule()
        {
            FittingFormula = FittingFormula.NAL;
        }

        //Calculates the linear target
        internal override void CalculateLinearTarget(Curve audiogram, Curve realEarInsertionGain)
        {
            //Calculates NAL-R REIG
            CalculateNALRREIG(audiogram, realEarInsertionGain);
            
            //Performs additional corrections
            AdditionalCorrections(realEarInsertionGain, audiogram);

            //Checks for the formula
            if (FittingFormula == FittingFormula.NAL)
            {
                //Applies style corrections
                ApplyStyleCorrections(realEarInsertionGain, TargetInputs.Style);

                //Enforces the upper limits for NAL-R
                TargetData.EnforceUpperLimits = _fittingRuleGenerator.EnforceUpperLimitsForNAL_R;
            }
            
            TargetInputs.NativeInputStimulus = InputStimulus.Sinusoid;
            TargetInputs.NativeTargetMode = TargetMode.Gain;


        }
        
        //Creates a clone of the fitting rule
        internal override FittingRule Clone()
        {
            return new Nal2Rule();
        }

        //Called by the fitting rule
        protected virtual void AdditionalCorrections(Curve realEarInsertionGain, Curve audiogram)
        {
        }

        /// <summary>
        /// Fills the REIG only at audiogram frequencies that exist; other points in reig are left
        /// unchanged.
        /// </summary>
        public static void CalculateNALRREIG(Curve audiogram, Curve reig)
        {
            if (audiogram == null)
            {
                throw new System.ArgumentException("Audiogram invalid");
            }

            if (reig == null)
            {
                throw new System.ArgumentException("REIG curve input invalid");
            }

            if (audiogram[500] == Constants.UNUSED_DATA ||
                audiogram[1000] == Constants.UNUSED_DATA ||
                audiogram[2000] == Constants.UNUSED_DATA)
            {
                throw new AudiologyException("Audiogram at 500, 1k and 2k must have valid data points");
            }

            // Breakpoint of the three-frequency threshold sum where the slope changes.
            const int nalSpeechIntellegibility = 180;

            //NAL-R (SL) Calculation

            var totalAuditoryChip = audiogram[500] +
                                    audiogram[1000] +
                                    audiogram[2000];

            double nalLevelFunction;

            //NAL does a either a linear or piecewise approach to HTL to curve mapping
            if (totalAuditoryChip <= nalSpeechIntellegibility)
            {
                // Sum up to 180 scales by 0.05; for example 120 gives 6 dB. Above it, 9 + 0.116
                // per dB, so 200 gives 9 + 2.32 = 11.32 dB.
                nalLevelFunction = 0.05 * totalAuditoryChip;
            }
            else
            {
                nalLevelFunction = 9 + 0.116 * (totalAuditoryChip - nalSpeechIntellegibility);
            }

            var thresholdAt2k = audiogram[2000];

            int[] frequencies = { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

            //creates a Frequency array
            var frequencyLookupArray = new Curve(frequencies);
            // Maps each frequency to its position, giving the column index into the profound
            // table.
            for (var i = 0; i < frequencies.Length; i++)
            {
                //set index
                frequencyLookupArray.SetByIndex(i, i);
            }
            // Per-frequency offsets aligned by position with the frequencies array.
            int[] frequencyOffsets = { -17, -8, -3, 1, 1, -1, -2, -2, -2, -2 };

            var frequencyIndex = 0;
            //iterate through appropriate piecewise NAL-R constants
            foreach (var f in frequencies)
            {
                //Can we find the audiogram at this frequency
                if (audiogram.ContainsKey(f))
                {
                    //Yes
                    reig[f] = CalculateNalPoint(nalLevelFunction, audiogram[f],
                        frequencyOffsets[frequencyIndex], (int)frequencyLookupArray[f], thresholdAt2k);
                }
                //Bump the index
                frequencyIndex++;
            }
        }

        //Calculates the NalPoint
        private static double CalculateNalPoint(double audiogramNalLevel, double audiogramThreshold,
            int frequencyOffset, int frequency, double thresholdAt2000)
        {
            var profoundCorrection = 0;

            //Check for invalid
            if (audiogramThreshold == Constants.UNUSED_DATA)
            {
                return Constants.UNUSED_DATA;
            }

            //Threshold gte 95
            if (thresholdAt2000 >= 95)
            {
                //Generate 0 to 5 as index
                var profoundTableIndex = System.Convert.ToInt16((thresholdAt2000 - 95) / 5);

                // Capped at the last table row for thresholds of 120 dB and above.
                if (profoundTableIndex > 5)
                {
                    //Decrement below count
                    profoundTableIndex = 5;
                }

                profoundCorrection = Corrections.Profound_NAL_R_Table[profoundTableIndex, frequency];
            }
            // Example: a level of 6, a threshold of 50 and an offset of 1 give 6 + 15.5 + 1 = 22.5
            // dB.
            return audiogramNalLevel + 0.31 * audiogramThreshold + frequencyOffset +
                    profoundCorrection;
        }
    }
}
