namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// Topaz16 Specific performance taper methods
    /// </summary>
    public class Topaz16TaperLookup : Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.TatraTaperLookup
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Topaz16TaperLookup() : base()
        {
        }

        /// <summary>
        /// Factory Method to create the list of Strings for the Performance
        /// </summary>
        /// <param name="adjustmentName">Name of the Adjustment</param>
        /// <param name="taperForThisAdjustment"> For Climate Control, we will pass the whole taper bacause the Strings are different on the Extremes</param>
        /// <returns></returns>
        public override string[] FillPerformanceStringList(string adjustmentName, Taper taperForThisAdjustment)
        {
            // One label is produced per taper step, so the array length follows the taper passed
            // in; the performance names below fill indices 0 to 4 and assume a taper of at least
            // five steps, otherwise the assignments throw IndexOutOfRangeException.
            string[] strList = new string[taperForThisAdjustment.Count];
            {
                switch (adjustmentName)
                {
                    // These names share one five-step label set, Off, Less, Medium, More, Most,
                    // read in the same order as the taper values returned by GetAdjustmentTaper
                    // for the same name.
                    case "Expansion":
                    case "QuietGainReduction":
                    case "QuietGainReduction_ProAkustik":
                    case "MachineNoiseGainReduction":
                    case "WindNoiseGainReduction_ProAkustik":
                    case "WindNoiseGainReduction":
                    case "OtherSpeechGainReduction":
                    case "NoiseOnlyGainReduction":
                        // Index 0 is always the Off label, which matches the first taper step that
                        // leaves gain unchanged, 1.00 for expansion or 0.00 for the wind and
                        // machine reductions.
                        strList[0] = AudiologyTranslator.GetString(AudiologyStringKeys.AGC_Performance_Off);
                        strList[1] = AudiologyTranslator.GetString(AudiologyStringKeys.AGC_Performance_Less);
                        strList[2] = AudiologyTranslator.GetString(AudiologyStringKeys.AGC_Performance_Medium);
                        strList[3] = AudiologyTranslator.GetString(AudiologyStringKeys.AGC_Performance_More);
                        strList[4] = AudiologyTranslator.GetString(AudiologyStringKeys.AGC_Performance_Most);
                        return strList;
                        
                    // Any name not listed falls through to the base lookup, so a new performance
                    // adjustment must be added here to get these labels.
                    default:
                        // Use base class to handle non-Performance strings.
                        return base.FillPerformanceStringList(adjustmentName, taperForThisAdjustment);
                }
            }
        }
        /// <summary>
        /// Factory Method to create the taper of this adjustment 
        /// </summary>
        /// <param name="adjustmentName">Name of the Adjustment</param>
        /// <returns></returns>
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            // Names are matched exactly, including suffixes such as RIC, CUSTOM and _ProAkustik; a
            // name with no case here is resolved by the base class.
            switch (adjustmentName)
            {   
                //FAST/SLOW taper
                case "FastOCL_FAST":
                    // The FAST and SLOW variants differ only in the first value, 0.20 against
                    // 0.75; the second value stays at 0.05 in both.
                    return new Taper(new double[] { 0.20, 0.05 });
                case "FastOCL_SLOW":
                    return new Taper(new double[] { 0.75, 0.05 });
                // Taper for Expansion

                case "Expansion":
                // The OTE and RIC variants share the expansion taper; steps come in pairs, so weak
                // and medium both give 0.77, and strong and stronger both give 0.55.
                case "ExpansionOTE":
                case "ExpansionRIC":
                    // OrderNumber/enumeration for tapers : None, weak, medium, strong, and stronger respectively
                    return new Taper(new double[] { 1.00, 0.77, 0.77, 0.55, 0.55 });

                // Taper for quiet GR
                case "QuietGainReductionCUSTOM":
                // The CUSTOM style uses the same curve as expansion.
                case "QuietGainReductionCUSTOM_ProAkustik":
                    return new Taper(new double[] { 1.00, 0.77, 0.77, 0.55, 0.55 });
                
                case "QuietGainReductionRIC":
                case "QuietGainReductionRIC_ProAkustik":
                    // The RIC style differs from CUSTOM only in the middle pair, 0.70 in place of
                    // 0.77.
                    return new Taper(new double[] { 1.00, 0.70, 0.70, 0.55, 0.55 });

                // Taper for Other PKi in dB
                case "WindNoiseGainReduction":
                case "WindNoiseGainReduction_ProAkustik":
                // Each value is a fraction of NF, following the comment below; for example
                // 2.669/NF gives 0.2224, which makes NF about 12 and matches 4/12 giving 0.3333.
                case "MachineNoiseGainReduction":
                    // equivalent to parameter fractions of {0,1.000/NF,2.000/NF,2.669/NF,4.000/NF} 
                    return new Taper(new double[] { 0.00, 0.083335, 0.16667, 0.2224, 0.3333 });

                // Taper for Otherspeech and NoiseOnly GR. ConversationNoise
                case "OtherSpeechGainReduction":
                case "NoiseOnlyGainReduction":
                    // These values are negative and fall by 5 per step from -5 to -20, while the
                    // first step is -1 rather than 0.
                    return new Taper(new double[] { -1.00, -5.00, -10.00, -15.00, -20.00 });
                default:
                    return base.GetAdjustmentTaper(adjustmentName);
            }
        }
      }
}
