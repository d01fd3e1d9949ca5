using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Base NAL non-linear rule; it handles the conversion between coupler, real-ear, gain and
    /// output forms and between sinusoid and speech stimuli.
    /// </summary>
    internal class NALNonLinearRule : NonLinearFittingRule
    {
        private const int NAL_RECDTYPE_HA2 = 2;
        private const int NAL_THIRD_OCTAVE_FREQ_COUNT = 19;
        private const int NAL_CENTER_FREQ_BASE = 1;
        private const int NAL_MAX_REASONABLE_TARGET = 200;
        private const int MAX_LEVEL_SPEECH = 120;
        private const int STARTING_SPEECH_COUNT = 20;
        /// <summary>
        /// Sentinel value for a missing point in NAL data, separate from the -32767 marker used in
        /// curves.
        /// </summary>
        public const int NAL_NODATA = 999;
        /// <summary>
        /// Packs a date as yyyymmdd, so year*10000 + month*100 + day.
        /// </summary>
        private const int NAL_YEAR_FACTOR = 10000;
        private const int NAL_MONTH_FACTOR = 100;

        private readonly int[] m_requiredNalFrequencies = { 250, 500, 1000, 2000, 4000 };

        public NALNonLinearRule()
        {
            FittingFormula = FittingFormula.NalNonLinear;
        }

        //Applies additional corrections
        public virtual void AdditionalCorrections(Curve realEarInsertionGain, int level)
        {
            
        }

        //Returns the speech conversion frequencies
        private int[] GetSpeechConversionFrequencies()
        {
            return _fittingRuleGenerator.Transformations.GetTargetDisplayFrequencies();
        }
        
        //Returns the coupler input and output levels
        private Curve GetCouplerIO(int frequency, int[] inputLevels, Curve[] targetCurves,
            System.Collections.Generic.IDictionary<int, double> maxOutputTargetResponseCurve)
        {
            //Checks the frequencies
            if (frequency < 0) return null;

            // i is the loud input level and idx the soft one; the pair spans the two-point
            // input/output line built below.
            int i = inputLevels[Audiology.Constants.LOUD_LEVEL_INDEX];
            int idx = inputLevels[Audiology.Constants.SOFT_LEVEL_INDEX];

            double inMin = 0;

            //Checks for the desired target type
            if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
            {
                // The output at the soft input is target plus input; for an insertion-gain target
                // the open-ear REUG is added to give ear output.
                inMin = targetCurves[Audiology.Constants.SOFT_LEVEL_INDEX][frequency] + idx + GetREUGCurve()[frequency];
            }
            else
            {
                inMin = targetCurves[Audiology.Constants.SOFT_LEVEL_INDEX][frequency] + idx;
            }
            

            double inMax = 0;

            //Checks for the desired target type
            if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
            {
                inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i + GetREUGCurve()[frequency];
            }
            else
            {
                inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i;
            }
            
            // The maximum output limit at this frequency caps the input/output line.
            double outMax = maxOutputTargetResponseCurve[frequency];

            double x = double.NaN;

            Curve inputOutput = new Curve(idx);
            inputOutput.Add(idx, inMin);


            // If the loud point stays under the limit, the line through the soft and loud points
            // is extended to find the input x where it reaches the limit.
            if(inMax < outMax)
            {
                double m = (inMax - inMin)/(i - idx);

                //Calculates the role of x at the intersection of max target and max output
                x = (outMax - inMin)/(m) + idx;
            }
            else
            {
                // Otherwise the loud input is stepped down 10 dB at a time until its output falls
                // under the limit, with a stop below zero input.
                while (inMax > outMax)
                {
                    //Decrements the input level by 10         
                    i -= 10;

                    //Checks for the desired target type
                    if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
                    {
                        inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i +
                                GetREUGCurve()[frequency];
                    }
                    else
                    {
                        inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i;
                    }

                    if (i < 0)
                    {
                        break;
                    }
                }

                // When stepping lands exactly on the soft level the slope would divide by zero, so
                // the loud point is moved up 1 dB first.
                if(i == idx)
                {
                    if(inMax <= outMax)
                    {
                        //Increments the input levels by 1
                        i++;

                        //Checks for the desired target type
                        if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
                        {
                            inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i + GetREUGCurve()[frequency];
                        }
                        else
                        {
                            inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i;
                        }

                        // If inMax was above outMax at the soft level, x stays NaN and its int cast
                        // is undefined.
                        double m = (inMax - inMin) / (i - idx);

                        //Calculates the role of x at the intersection of max target and max output
                        x = (outMax - inMin) / (m) + idx;
                    }
                }
                else
                {
                    //Checks for the desired target type
                    if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
                    {
                        inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i + GetREUGCurve()[frequency];
                    }
                    else
                    {
                        inMax = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] + i;
                    }

                    // Slope from the stepped-down loud point; x is where that line meets the
                    // maximum output.
                    double m = (inMax - inMin) / (i - idx);

                    //Calculates the role of x at the intersection of max target and max output
                    x = (outMax - inMin) / (m) + idx;
                }
            }

            //if X already exists increment the key by 1
            if (inputOutput.ContainsKey((int) x))
            {
                //Adds the role of max output to the corresponding role of x + 1
                inputOutput.Add((int)(x + 1), outMax);
            }
            else
            {
                //Adds the role of max output to the corresponding role of x
                inputOutput.Add((int)x, outMax);
            }

            // Result has two points: the soft input with its output, and the knee input x with the
            // maximum output. A duplicate key is shifted up by one.
            return inputOutput;
        }

        //Converts the compression target in sinusoid to speech
        private Curve ConvertCompressionTargetInSinusoidToSpeech(int inputLevel, int[] inputLevels, Curve[] targetCurves, Curve maxOutputTargetResponseCurve)
        {
            //Creates a dictionary
            var inputOutput = new System.Collections.Generic.Dictionary<int, Curve>();
            
            //Obtains the speech conversion frequencies
            var speechConversionFreqs = GetSpeechConversionFrequencies();

            //Contains the speech conversion frequencies
            Curve speechConversionResponse = new Curve(speechConversionFreqs);

            //Iterates through the speech conversion frequencies
            foreach(var f in GetSpeechConversionFrequencies())
            {
                //Obtains the curve containing the input-output response
                Curve inOutFreq = GetCouplerIO(f, inputLevels, targetCurves, maxOutputTargetResponseCurve);

                //Obtains the input levels
                int xMin = inOutFreq.GetKey(0);
                // Assumes exactly two points; the linear interpolation below extends that line
                // across 20 to 120 dB SPL input.
                int xMax = inOutFreq.GetKey(1);

                //Contains a list of 1 frequency
                Curve inOut = new Curve(new [] {xMin});

                //Contains input levels from 20 - 120 dB
                for (int soundPressureLevel = STARTING_SPEECH_COUNT; soundPressureLevel <= MAX_LEVEL_SPEECH; soundPressureLevel++)
                {
                    //Linear interpolation equation to calculate the speech targets
                    double newValue = (soundPressureLevel - xMax) * (inOutFreq[xMin] - inOutFreq[xMax]) / (xMin - xMax) + inOutFreq[xMax];

                    //Checks if the speech target already exists
                    if (inOut.ContainsKey(soundPressureLevel))
                    {
                        //Updates the speech target
                        inOut[soundPressureLevel] = newValue;
                    }
                    else
                    {
                        //Adds a new speech target
                        inOut.Add(soundPressureLevel, newValue);
                    }
                }

                // One input/output curve per display frequency, used to read the output at a
                // rounded speech input level.
                inputOutput.Add(f, inOut);
            }
                      
            //Obtains the speech offsets
            Curve speechOffsets = (_fittingRuleGenerator.Transformations as RoxoTransformations).GetSpeechOffsetsForAugmentedChannels();

            //Obtains the narrowband corrections
            Curve narrowbandFuncTable = Corrections.NarrowBandCorrections.Table;

            //Converts speech targets into workable numbers
            foreach (var f in speechConversionFreqs)
            {
                //Computes the input level that produces the max voice output level at this frequency
                //input level - speech offsets at resp freq
                
                //Obtains the input level at the referenced speech frequency
                double inputLevelAtFreq = inputLevel - speechOffsets[f];

                //Rounds to a whole input value
                int roundedInputLevelAtFreq = (int)Corrections.SmartRound(inputLevelAtFreq);

                //Computes the required input level correction
                double levelCorrection = inputOutput[f][roundedInputLevelAtFreq] - inputLevelAtFreq;

                //Adds the input level to the narrowband corrections
                double speechFreqResponse = inputLevel - narrowbandFuncTable[f] + levelCorrection;

                //Checks if the speech frequency response exists
                if (speechConversionResponse.ContainsKey(f))
                {
                    //Updates the speech frequency response
                    speechConversionResponse[f] = speechFreqResponse;
                }
                else
                {
                    //Adds a new speech frequency response
                    speechConversionResponse.Add(f, speechFreqResponse);
                }
            }

            //Interpolates the speech target in missing frequencies
            speechConversionResponse.InterpolateMissingUsingLog10();

            // Missing display frequencies are filled by interpolation on a log-frequency axis.
            return speechConversionResponse;
        }
        
        //Returns the target type
        internal TargetTransferCorrectionType GetTargetType()
        {
            //Checks if the target input is null
            if (TargetInputs == null)
            {
                //Displays an error to the user
                throw new AudiologyException("The target inputs must not be null");
            }

            //Checks for the method type
            if (TargetInputs.Mode == TargetMode.Output && TargetInputs.Coupler == Coupler.Standard)
                return TargetTransferCorrectionType.CouplerSPL;

            //Checks for the method type
            if (TargetInputs.Mode == TargetMode.Gain && TargetInputs.Coupler == Coupler.Standard)
                return TargetTransferCorrectionType.CouplerGain;

            //Checks for the method type
            if (TargetInputs.Mode == TargetMode.Output && TargetInputs.Coupler == Coupler.RealEar)
                return TargetTransferCorrectionType.RealEarAidedReponse;

            //Checks for the method type
            if (TargetInputs.Mode == TargetMode.Gain && TargetInputs.Coupler == Coupler.RealEar)
                return TargetTransferCorrectionType.RealEarInsertionGain;

            //Displays an error to the user
            throw new AudiologyException("Target does not support this type: " + TargetInputs.Mode + " " + TargetInputs.Coupler);
        }

        /// <summary>
        /// Returns display curves for the targets
        /// </summary>
        /// <param name="displayFrequencies"></param>
        /// <returns></returns>
        internal Curve[] GetDisplayTargets(int[] displayFrequencies)
        {
            //Gets the target curves
            var tc = TargetData.TargetCurves;
            // Sized by stored target curves but filled per input level, so the two counts are
            // assumed to match.
            var result = new Curve[tc.Length];

            //The current index of the target
            var i = 0;

            //Iterates through the list of input levels
            foreach(var inputLevel in TargetInputs.InputLevels )
            {
                //Applies the transfer corrections for this input level
                var target = ApplyTargetTransferCorrections(GetTargetType(), inputLevel);

                result[i] = new Curve(displayFrequencies);

                //Iterates through the display frequencies
                foreach(var f in displayFrequencies )
                {
                    //Checks if the frequency for the target is defined
                    if(target.ContainsKey(f))
                    {
                        result[i][f] = target[f];
                    }
                }

                i++;
            }
            
            return result;
        }
        
        //Determine what is the desired target generation
        internal void DetermineNativeTargetGeneration()
        {
            // Defaults to insertion gain with an HI-2cc coupler; most styles override this with
            // coupler output on HA-2cc.
            this.TargetInputs.DesiredTargetType = TargetType.RealEarInsertionGain;

            this.TargetInputs.StandardAidCouplerType = NAL_COUPLER_TYPE.HI_2CC;

            //BiCross BiSym 
            if (this.TargetInputs.Style.StyleToShellCode() != ShellCode.BiSym &&
                this.TargetInputs.Style.StyleToShellCode() != ShellCode.BiCross &&
                this.TargetInputs.Style.StyleToShellCode() != ShellCode.Boomset)
            {
                this.TargetInputs.DesiredTargetType = TargetType.CouplerOutputSPL;

                this.TargetInputs.StandardAidCouplerType = NAL_COUPLER_TYPE.HA_2CC;
                return;
            }
            else if (this.TargetInputs.OpenEar == false && this.TargetInputs.Style.StyleToShellCode() == ShellCode.BiCross
                    || this.TargetInputs.Style.StyleToShellCode() == ShellCode.Boomset)
            {
                this.TargetInputs.DesiredTargetType = TargetType.CouplerOutputSPL;

                this.TargetInputs.StandardAidCouplerType = NAL_COUPLER_TYPE.HA_2CC;
                return;
            }
            else if (this.TargetInputs.Earhook == null && this.TargetInputs.OpenEar == false &&
                     this.TargetInputs.Style.StyleToShellCode() == ShellCode.BiSym)
            {
                this.TargetInputs.DesiredTargetType = TargetType.CouplerOutputSPL;

                this.TargetInputs.StandardAidCouplerType = NAL_COUPLER_TYPE.HA_2CC;
                return;
            }
            else if (this.TargetInputs.OpenEar == false &&
                     this.TargetInputs.Style.StyleToShellCode() == ShellCode.BiSym &&
                     this.TargetInputs.Earhook.IsThinTube == false)
            {
                this.TargetInputs.DesiredTargetType = TargetType.CouplerOutputSPL;

                this.TargetInputs.StandardAidCouplerType = NAL_COUPLER_TYPE.HA_2CC;
                return;
            }
            else if (this.TargetInputs.OpenEar == false &&
                     this.TargetInputs.Style.StyleToShellCode() == ShellCode.BiSym &&
                     this.TargetInputs.Earhook.IsThinTube)
            {
                this.TargetInputs.DesiredTargetType = TargetType.CouplerOutputSPL;

                this.TargetInputs.StandardAidCouplerType = NAL_COUPLER_TYPE.HA_2CC;
                return;
            }
        }
        
        //Applies target transffer corrections
        internal Curve ApplyTargetTransferCorrections(TargetTransferCorrectionType correctionType, int inputLevel)
        {
            //Clones the target curve for the input level
            var target = TargetData.GetTargetCurve(Audiology.TargetGeneration.TargetData.InputLevelToTargetCurveIndex(inputLevel)).Clone() as Curve;

            //Sets the constant input level of the target
            target.ConstantInput = inputLevel;

            //Determine if we should include reserve gain
            if (TargetInputs.CouplerTargetType == CouplerTargetType.EarSimulator)
            {
                //Include reserve gain in the real ear target.
                target.AddCurve(TargetInputs.ReserveGain);
            }

            //Determine if speech target
            var isSpeechTargetInVoceo = TargetInputs.Mode == TargetMode.Output && TargetInputs.InputStimulus == InputStimulus.Speech;
            // Speech output targets are rebuilt from the sinusoid input/output curves, with soft,
            // average and loud in that fixed order.
            if (isSpeechTargetInVoceo)
            {
                target = ConvertCompressionTargetInSinusoidToSpeech(inputLevel, new[] { TargetInputs.SoftLevel, TargetInputs.AverageLevel, TargetInputs.LoudLevel }, TargetData.TargetCurves, TargetData.GetTargetCurve(Audiology.Constants.MAX_LEVEL_INDEX).CloneCurve());
                target.ConstantInput = inputLevel;
                if (TargetInputs.CouplerTargetType == CouplerTargetType.EarSimulator)
                {
                    target.AddCurve(TargetInputs.ReserveGain);
                }
            }
            // Each case converts from the rule's native form to the desired target type. Pure-tone
            // gain results add the input level back because output is target plus input.
            switch (correctionType)
            {
                //Sinusoid output SPL curve to linear gain curve
                case TargetTransferCorrectionType.CouplerSPL:
                    //Convert Coupler SPL target to gain
                    if (TargetInputs.DesiredTargetType == TargetType.CouplerOutputSPL ||
                        TargetInputs.DesiredTargetType == TargetType.CouplerGain)
                    {
                        //Speech targets are already in measured RECD-corrected SPL - don't add input level as we do for pure tones
                        return isSpeechTargetInVoceo ? target : target.AddCurve(inputLevel);
                    }
                    //Convert Coupler SPL to REIG
                    if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
                    {
                        if (isSpeechTargetInVoceo)
                        {
                            // The speech result is already an ear-level output, so only the RECD
                            // is removed.
                            target.SubtractCurve(GetRECDCurve());
                        }
                        else
                        {
                            //Add curve has all frequencies operator.
                            target.AddCurve(GetREUGCurve())
                                //Convert
                                .SubtractCurve(GetRECDCurve())
                                //Convert
                                .SubtractCurve(GetMLECurve())
                                //Undo'ing reference in gain
                                .AddCurve(inputLevel);
                        }
                        return target;
                    }
                    return target;
                //Linear gain output curve to linear gain curve
                case TargetTransferCorrectionType.CouplerGain:
                    //Convert Coupler gain target to REIG
                    if (TargetInputs.DesiredTargetType == TargetType.RealEarInsertionGain)
                    {
                        //Add curve has all frequencies operator.
                        target.AddCurve(GetREUGCurve())
                                //Convert
                                .SubtractCurve(GetRECDCurve())
                                //Convert
                                .SubtractCurve(GetMLECurve());
                    }
                    return target;
                // The reverse path: adding the RECD and microphone location effect turns real-ear
                // values into coupler values.
                case TargetTransferCorrectionType.RealEarAidedReponse:
                    //Convert real ear aided response to linear gain output curve
                    if (TargetInputs.DesiredTargetType == TargetType.CouplerOutputSPL ||
                        TargetInputs.DesiredTargetType == TargetType.CouplerGain)
                    {
                        //Speech targets are already in measured RECD-corrected SPL - don't add input level as we do for pure tones
                        if (isSpeechTargetInVoceo)
                        {
                            return target.AddCurve(GetRECDCurve())
                                .AddCurve(GetMLECurve());
                        }
                        return target.AddCurve(GetRECDCurve())
                            .AddCurve(GetMLECurve())
                            //Undo'ing reference in gain
                            .AddCurve(inputLevel);
                    }
                    //Convert Real ear aided response to real ear insertion gain
                    return isSpeechTargetInVoceo
                        ? target
                        : target.AddCurve(GetREUGCurve())
                            //Undo'ing reference in gain
                            .AddCurve(inputLevel);
                //REIG curve conversion
                case TargetTransferCorrectionType.RealEarInsertionGain:
                    // Insertion gain to coupler: add the RECD and MLE and take away the open-ear
                    // REUG.
                    if (TargetInputs.DesiredTargetType == TargetType.CouplerOutputSPL ||
                        TargetInputs.DesiredTargetType == TargetType.CouplerGain)
                    {
                        return target.AddCurve(GetRECDCurve())
                            .AddCurve(GetMLECurve()).SubtractCurve(GetREUGCurve());
                    }
                    //We don't handle other REIG conversions.
                    return target;
                default:
                    // Only the four transfer types have a path here.
                    throw new AudiologyException(
                        "The NHS formula does not support the parameters of generating this type of target: " +
                        correctionType);
            }
        }
        
        /// <summary>
        /// Performs the necessary calculations to generate target
        /// </summary>
        internal override void CalculateFormula()
        {
            //Generates target
            _fittingRuleGenerator.GenerateTarget(this);
        }

        /// <summary>
        /// Create duplicate copy of the same rule.  Use for caching. 
        /// </summary>
        /// <returns></returns>
        internal override FittingRule Clone()
        {
            return new NALNonLinearRule();
        }

        //Converts NAL2 band width type
        protected int NalBandWidthFromTargetSpectrumType(InputStimulus stimuli)
        {
            // NAL bandwidth code: 0 for a speech stimulus, otherwise 1.
            int bandWidthType = 1;

            if (stimuli == InputStimulus.Speech)
                bandWidthType = 0;

            return bandWidthType;
        }
        
        //Converts the desired target into NAL selection
        protected int NalSelectionFromTargetType(TargetType targetType)
        {
            //Defaults to Invalid Entry
            int nalSelectionType = 4;

            //Caller has defined the desired generation type.
            switch (targetType)
            {
                case TargetType.RealEarInsertionGain:
                    //Resultant is a gain target response.
                    nalSelectionType = 0;
                    break;
                case TargetType.RealEarAidedReponse:
                case TargetType.RealEarAidedGain:
                    //User wishes to apply target response to output stimulus.
                    nalSelectionType = 1;
                    break;
                case TargetType.CouplerGain:
                case TargetType.CouplerOutputSPL:
                    nalSelectionType = 2;
                    break;
            }

            return nalSelectionType;
        }

        //Obtains the NAL birth date
        protected int GetNALBirthDate()
        {
            //See if we have a birthdate
            int sentBirthDate = 19710903;
            if (TargetInputs != null)
            {
                int patientDay = TargetInputs.BirthDate.Day;
                int patientMonth = TargetInputs.BirthDate.Month;

                // For example a date of 1980-05-07 gives 19800507.
                sentBirthDate = TargetInputs.BirthDate.Year * NAL_YEAR_FACTOR + patientMonth * NAL_MONTH_FACTOR + patientDay;
            }

            return sentBirthDate;
        }
    }
}
