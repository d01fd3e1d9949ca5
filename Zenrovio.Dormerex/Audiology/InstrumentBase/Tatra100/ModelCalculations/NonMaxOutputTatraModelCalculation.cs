/*
 * Builds the unaided input spectrum for one memory and runs the engineering model on it to produce
 * an instrument output curve for speech or broadband stimuli. The constructor derives two input
 * spectra: one on the frequencies that are multiples of 100, which is fed to the model, and one on
 * the full frequency list, which serves as the direct-path and gain-conversion input. Each
 * spectrum comes from a supplied third-octave speech curve, a cached speech spectrum or a flat
 * broadband level. Each then receives spatial hearing offsets and either non-acoustic input
 * filtering or microphone location correction. CalculateToInstrumentOutput replaces the result
 * with the model response, and ApplyModelModifications and ApplyDisplaySmoothing later adjust it
 * when their switches allow; correction curves are cached on the ModelCalculation under string
 * keys, with the "mle" key shared between the constructor and
 * CreateInputCalculationForConversionToGain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.ModelCalculations
{
    internal class NonMaxOutputTatraModelCalculation : ITatraModelCalculation
    {
        private readonly HIAInstrument m_hiaInstrument;
        private readonly int m_inputLevel;
        /// <summary>
        /// Model input on the multiples of 100 taken from the calculation's frequencies; it seeds
        /// CalculateToInstrumentOutput.
        /// </summary>
        private readonly FixedFrequencySetCurve m_inputSpectrum100Hz;
        /// <summary>
        /// Input on the calculation's full frequency list; it is returned for the direct path and
        /// used as the unaided input for gain conversion.
        /// </summary>
        private readonly FixedFrequencySetCurve m_inputSpectrum3rdOctave;
        /// <summary>
        /// Label made of the level class of the input level followed by "input".
        /// </summary>
        private readonly string inputStaticDescription;
        private readonly IFrequencySetProvider _frequencySetProvider;

        public NonMaxOutputTatraModelCalculation(HIAInstrument hiaInstrument, ModelCalculation modelCalculation,
            int inputLevel, AudiologyMetadata audMetaData, IFrequencySetProvider frequencySetProvider, bool canSoftLevelBeRaisedBy5AndStayBelowModerateLevel)
        {
            m_hiaInstrument = hiaInstrument;
            m_inputLevel = inputLevel;
            _frequencySetProvider = frequencySetProvider;
            int[] frequencies100Hz = modelCalculation.Frequencies;
            // Keeps only frequencies divisible by 100; for example 125, 160, 200, 250, 315, 400
            // and 500 yield 200, 400 and 500.
            int[] frequencies3rdOctaveOnOctaves =
                frequencies100Hz.Where(f => f % 100 == 0).ToArray();
            InputStimulus inputStimulus = modelCalculation.InputStimulus;
            Curve speech3rdOctaveCurve = modelCalculation.InputStimulus3rdOctaveCurve;
            int inputStimulusLevel = modelCalculation.InputStimulusLevel;
            TatraTransformations transformations = new TatraTransformations(_frequencySetProvider);
            TatraCorrections corrections = new TatraCorrections(_frequencySetProvider);
            // A supplied third-octave speech curve takes precedence over the stimulus type, but
            // only when a positive stimulus level was given.
            if (speech3rdOctaveCurve != null && inputStimulusLevel > 0)
            {
                Curve speechExtrapolated3rdOctaveCurve = corrections.ExtrapolateToFull3rdOctave(speech3rdOctaveCurve);
                // Shifts the curve by the gap between the requested and stimulus levels: with a
                // stimulus level of 65 and an input level of 55, every point drops by 10.
                speechExtrapolated3rdOctaveCurve.AddCurve(inputLevel - inputStimulusLevel);
                m_inputSpectrum3rdOctave = new FixedFrequencySetCurve(speechExtrapolated3rdOctaveCurve,
                    modelCalculation.Frequencies);
                // Bandwidth correction from third-octave to 100 Hz bands on the on-octave
                // frequencies, with no extension beyond its own data.
                Curve conversionCurve =
                    Curve.SpectralConvert(TatraCorrections.GetThirdOctaveTo100HzBandwidthConversionTransferFunction(),
                        frequencies3rdOctaveOnOctaves, ExtensionMethod.None);
                Curve speechConverted100HzCurve = new Curve(frequencies3rdOctaveOnOctaves);
                // Resamples the extrapolated speech curve onto the on-octave frequencies with
                // linear extension at both ends; the bandwidth correction is added afterwards.
                double[] convertedValues = SpectralConverter.ConvertFrequencySet(
                    speechExtrapolated3rdOctaveCurve.Keys.ToArray(),
                    speechExtrapolated3rdOctaveCurve.Values.ToArray(), speechConverted100HzCurve.Keys.ToArray(),
                    ExtensionMethod.Linearly, ExtensionMethod.Linearly);
                speechConverted100HzCurve.TransferValuesIn(speechConverted100HzCurve.Keys.ToArray(), convertedValues);
                speechConverted100HzCurve.AddCurve(conversionCurve);
                m_inputSpectrum100Hz = new FixedFrequencySetCurve(speechConverted100HzCurve);
            }
            else if (inputStimulus == InputStimulus.Speech)
            {
                IMemory memory = hiaInstrument.GetMemory(modelCalculation.MemoryIndex);
                // MDN75 may replace the metadata formula for music memories in the ear.
                FittingFormula fittingFormula = GetModeledFittingFormula(audMetaData, memory);
                // Spectra are cached per input level, so keys such as speech100Hz_65 and
                // speech100Hz_55 hold separate curves; the subsets restrict them to the two
                // frequency lists.
                m_inputSpectrum100Hz = modelCalculation
                    .GetAndCacheCorrectionCurve("speech100Hz_" + inputLevel.ToString(CultureInfo.InvariantCulture),
                        () => transformations.GetBroadbandInput100Hz(inputLevel, fittingFormula))
                    .GetSubset(frequencies3rdOctaveOnOctaves);
                m_inputSpectrum3rdOctave = modelCalculation.GetAndCacheCorrectionCurve(
                        "speech3rdOctave_" + inputLevel.ToString(CultureInfo.InvariantCulture),
                        () => transformations.GetBroadbandInput3rdOctave(inputLevel, fittingFormula))
                    .GetSubset(frequencies100Hz);
            }
            else if (inputStimulus == InputStimulus.Broadband)
            {
                // Broadband input is flat: at an input level of 65, every point of both spectra is
                // 65.
                m_inputSpectrum100Hz = new FixedFrequencySetCurve(frequencies3rdOctaveOnOctaves);
                m_inputSpectrum100Hz.SetAllTo(inputLevel);
                m_inputSpectrum3rdOctave = new FixedFrequencySetCurve(frequencies100Hz);
                m_inputSpectrum3rdOctave.SetAllTo(inputLevel);
            }
                // For HiN13+, Synch mics offset is needed
                if (((IFittingMdaV1)m_hiaInstrument.FittingMDA).FittingFormula.IsSpatialHearingSupported() &&
                    hiaInstrument.GetMemory(modelCalculation.MemoryIndex).Adjustments["SpatialHearingEnabled"] != null &&
                    (
                        hiaInstrument.GetMemory(modelCalculation.MemoryIndex).Adjustments["SpatialHearingEnabled"])
                    .Position == 1)
                    // 1 since the Position maps to enums UserTestState (Disable=0,Enable=1) present under Fitting.Instrument namespace. 
                {
                    //Get the spatial hearing offsets.
                    Curve spatialOffset100 = new CurveData().GetSpatialHearingOffsets(audMetaData, frequencies3rdOctaveOnOctaves);
                    // Each spectrum gets offsets sampled on its own frequency list, so the
                    // subtraction lines up point by point.
                    Curve spatialOffset3rdOctave = new CurveData().GetSpatialHearingOffsets(audMetaData, frequencies100Hz);                    
                    // Apply the Offset to complete the input stimulus.
                    m_inputSpectrum100Hz.SubtractCurve(new FixedFrequencySetCurve(spatialOffset100));
                    m_inputSpectrum3rdOctave.SubtractCurve(new FixedFrequencySetCurve(spatialOffset3rdOctave));
                }
            // Non-acoustic memories take the input filter path, and all other memories may take
            // the microphone location correction instead; no memory takes both.
            if (IsNonAcousticEnvironment(modelCalculation.MemoryIndex))
            {
                CurveData curveData = new CurveData();
                MemoryEnvironment memoryEnvironment =
                    hiaInstrument.GetMemory(modelCalculation.MemoryIndex).MemoryEnvironment;
                int dbIncreaseForNCE = 0;
                // The 5 dB raise applies only when firmware is at least Firmware100, the
                // environment is coil, loop or a non-acoustic receive stream, the caller allows it
                // and the input level counts as soft; otherwise the raise curve is all zeros.
                if (m_hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.ToFirmware()
                        .IsGreaterThanOrEqualTo(Firmware.Firmware100)
                    && (memoryEnvironment.IsCoilOrLoopEnvironment()
                        || memoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment())
                    && canSoftLevelBeRaisedBy5AndStayBelowModerateLevel &&
                    Corrections.DetermineInputLevel(inputLevel) == InputLevel.soft)
                {
                    dbIncreaseForNCE = 5;
                }

                Curve raiseInputCurve = new Curve(frequencies100Hz);
                raiseInputCurve.SetAllTo(dbIncreaseForNCE);
                ProductType productType = m_hiaInstrument.Definition.AudiologyInstrumentConfig.ProductType;
                // Filter data comes on the full list. The 100 Hz spectrum receives it spectrally
                // converted to the on-octave frequencies without extension, and the raise curve is
                // converted the same way.
                Curve nonAcousticInputFilterData = curveData.GetNonAcousticInputFilterData(memoryEnvironment,
                    productType, frequencies100Hz);
                FixedFrequencySetCurve nonAcousticInput3rdOctaveCurve = new FixedFrequencySetCurve(nonAcousticInputFilterData);
                FixedFrequencySetCurve nonAcousticInput100HZCurve =
                    new FixedFrequencySetCurve(Curve.SpectralConvert(nonAcousticInputFilterData,
                        frequencies3rdOctaveOnOctaves, ExtensionMethod.None));                
                m_inputSpectrum100Hz.AddCurve(nonAcousticInput100HZCurve);
                m_inputSpectrum100Hz.AddCurve(
                    new FixedFrequencySetCurve(Curve.SpectralConvert(raiseInputCurve,
                        frequencies3rdOctaveOnOctaves, ExtensionMethod.None)));
                m_inputSpectrum3rdOctave.AddCurve(nonAcousticInput3rdOctaveCurve);
                m_inputSpectrum3rdOctave.AddCurve(new FixedFrequencySetCurve(raiseInputCurve));              
            }
            else
            {
                IFittingMdaV1 fittingMda = (IFittingMdaV1) hiaInstrument.FittingMDA;
                // Microphone location correction is skipped while the aid or the user is in test
                // mode, or while a FOG50 calculation runs.
                if (!fittingMda.AidInTestMode && !fittingMda.UserTestMode && !hiaInstrument.FOG50CalcInProgress)
                {
                    // Both cache entries run the same correction and differ only in key and
                    // subset. The "mle" entry is also read by
                    // CreateInputCalculationForConversionToGain, so whichever method runs first
                    // fills it.
                    FixedFrequencySetCurve microphoneCalibration3RdOctave = modelCalculation
                        .GetAndCacheCorrectionCurve("mle", () => transformations.CorrectAudilogyCurveUsingMLE(audMetaData))
                        .GetSubset(frequencies100Hz);
                    FixedFrequencySetCurve microphoneCalibration100Hz = modelCalculation
                        .GetAndCacheCorrectionCurve("mle100Hz", () => transformations.CorrectAudilogyCurveUsingMLE(audMetaData))
                        .GetSubset(frequencies3rdOctaveOnOctaves);
                    m_inputSpectrum100Hz.AddCurve(microphoneCalibration100Hz);
                    m_inputSpectrum3rdOctave.AddCurve(microphoneCalibration3RdOctave);
                }
            }

            // Built from the original input level, so the 5 dB non-acoustic raise does not change
            // the label.
            inputStaticDescription = string.Format(CultureInfo.InvariantCulture, "{0} input",
                Corrections.DetermineInputLevel(m_inputLevel));
        }

        /// <summary>
        /// Determines the input stimulus calculation method for memory
        /// </summary>
        /// <param name="audMetaData">The aud meta data.</param>
        /// <param name="memory">Memory on which model had been run</param>
        /// <returns>The input stimulus calculation method for memory</returns>  
        private static FittingFormula GetModeledFittingFormula(AudiologyMetadata audMetaData, IMemory memory)
        {
            // MDN75 is used only for a music memory whose environment is InTheEar; any other
            // memory keeps the metadata formula.
            if (!memory.IsMusicMECOMemory() ||
                memory.MemoryEnvironment != MemoryEnvironment.InTheEar)
            {
                return audMetaData.FittingFormula;
            }
            return FittingFormula.MDN75;
        }

        /// <summary>
        /// Calculates the model output curve for tatra model calculation
        /// </summary>
        /// <param name="outputCalculation">output curve</param>
        /// <param name="modelCalculation">ModelCalculation</param>
        /// <param name="metadata">metadata</param>        
        public void CalculateToInstrumentOutput(CurveCalculation outputCalculation,
            ModelCalculation modelCalculation, AudiologyMetadata metadata)
        {
            EngineeringInstrument engrInstrument = (EngineeringInstrument)m_hiaInstrument;
            // setting GetAutoAccOffsets flag in Engineering instrument
            engrInstrument.GetAutoAccOffsets = modelCalculation.GetAutoAccOffsets;
            if (engrInstrument == null)
            {
                throw new NullReferenceException(
                    "Casting the audiology instrument to an engineering instrument failed.");
            }

            IModel model = engrInstrument.Model;
            // The 100 Hz input spectrum seeds the result and is passed to the model as its input
            // curve.
            outputCalculation.SetResult(new FixedFrequencySetCurveCalculation(m_inputSpectrum100Hz,
                inputStaticDescription, string.Format(CultureInfo.InvariantCulture, "{0} dB SPL {1}, {2}", m_inputLevel,
                    modelCalculation.InputStimulus, AnalysisBandwidth.Bandwidth100Hz)));

            // The curve cache must be started before CalculateResponse so the model's intermediate
            // curves are captured for tracking.
            if (CurveCalculation.TrackCalculations)
                model.ModelCurveCache.StartCache();
            // The model response is restricted to the calculation's frequencies and wrapped as a
            // single step.
            CurveCalculation curveCalculation = new FixedFrequencySetCurveCalculation(
                new FixedFrequencySetCurve(
                    model.CalculateResponse(ModelCalculationType.Ear, GetStimulusMode(modelCalculation.InputStimulus),
                        modelCalculation.MemoryIndex, outputCalculation.GetResult(), m_inputLevel,
                        modelCalculation.CacheEngineeringResult), modelCalculation.Frequencies),
                "Calculate Engineering Model", string.Empty);

            if (CurveCalculation.TrackCalculations)
            {
                // Each intermediate curve is tracked under the model step, with its units followed
                // by the bandwidth name unless the bandwidth is Undefined.
                foreach (CurveInformation curveInformation in model.ModelCurveCache.Curves)
                {
                    Curve curve = Curve.ConvertFromSortedList(curveInformation.Curve);
                    string str = curveInformation.Units;
                    if (curveInformation.AnalysisBandwidth != AnalysisBandwidth.Undefined)
                        str = str + ", " + curveInformation.AnalysisBandwidth.ToString();
                    curveCalculation.TrackCalculation(
                        new CurveCalculation(curve, curveInformation.Name, str));
                }
                // Stopping pairs with the StartCache above; both happen only while tracking is on.
                model.ModelCurveCache.StopCache();
            }

            // The model output replaces the input seed as the result.
            outputCalculation.SetResult(curveCalculation);

            // Only speech output is converted to third-octave bandwidth; broadband output is left
            // in 100 Hz bands.
            if (modelCalculation.InputStimulus == InputStimulus.Speech)
            {
                // model output needs to be converted from the 100 Hz band to 1/3 Octave bandwidth
                FixedFrequencySetCurve conversionFactorCurve =
                    new FixedFrequencySetCurve(new TatraTransformations(_frequencySetProvider)
                        .Get100HzToThirdOctaveBandwidthConversionTransferFunction(), modelCalculation.Frequencies);
                outputCalculation.Add(new FixedFrequencySetCurveCalculation(conversionFactorCurve,
                    string.Format(CultureInfo.InvariantCulture, "{0} -> {1} Conversion", AnalysisBandwidth.Bandwidth100Hz,
                        AnalysisBandwidth.Bandwidth3rdOctave), string.Empty));
            }
        }

        public FixedFrequencySetCurve GetInputForDirectPath(int[] frequencies)
        {
            // Ignores the requested frequencies and returns the third-octave input built in the
            // constructor.
            return m_inputSpectrum3rdOctave;
        }

        /// <summary>
        /// Does nothing, because CalculateToInstrumentOutput already restricts the model result to
        /// the calculation's frequencies.
        /// </summary>
        public void InterpolateToAllFrequencies(CurveCalculation outputCalculation, int[] frequencies) { }

        public void ApplyDisplaySmoothing(CurveCalculation outputCalculation, ModelCalculation modelCalculation)
        {
            // Smoothing is skipped when the calculation does not request it, the app setting
            // disables it or reduced point smoothing is in use.
            if (!modelCalculation.ApplyDisplaySmoothing || !SDKAppSettings.AudiologyApplyModelDisplaySmoothing
                || TatraModelAdaptor.UseReducedPointSmoothing)
            {
                return;
            }

            Curve results = outputCalculation.GetResult();

            // The result is cloned before smoothing only while tracking; otherwise the smoother
            // works on the curve returned by GetResult.
            if (CurveCalculation.TrackCalculations)
            {
                results = results.CloneCurve();
            }
            List<SmoothingMethod> smoothing = new List<SmoothingMethod>();
            // Speech gets low-slope reverse smoothing, broadband adds a low-pass filter after it,
            // and third-octave smoothing follows in both when enabled. Other stimuli are not
            // smoothed, but their result is still reset under this label.
            if (modelCalculation.InputStimulus == InputStimulus.Speech)
            {
                smoothing.Clear();
                smoothing.Add(SmoothingMethod.Low_Slope_Reverse_Smoothing);
                if (TatraModelAdaptor.Use3rdOctaveSmoothing)
                {
                    smoothing.Add(SmoothingMethod.Third_Octave_Smoothing);
                }
                CurveSmoother.SmoothCurve(results, smoothing);
            }
            else if (modelCalculation.InputStimulus == InputStimulus.Broadband)
            {
                smoothing.Clear();
                smoothing.Add(SmoothingMethod.Low_Slope_Reverse_Smoothing);
                smoothing.Add(SmoothingMethod.Low_Pass_Filter);
                if (TatraModelAdaptor.Use3rdOctaveSmoothing)
                {
                    smoothing.Add(SmoothingMethod.Third_Octave_Smoothing);
                }
                CurveSmoother.SmoothCurve(results, smoothing);
            }

            outputCalculation.SetResult(
                new FixedFrequencySetCurveCalculation(results, "Apply Model Smoothing", string.Empty));
        }

        public void ApplyModelModifications(CurveCalculation outputCalculation, ModelCalculation modelCalculation, AudiologyMetadata metadata)
        {
            // Uses the same gating as display smoothing, but with the model modification switches.
            if (!modelCalculation.ApplyModelModification || !SDKAppSettings.AudiologyApplyDefinedModelModifications
                || TatraModelAdaptor.UseReducedPointSmoothing)
            {
                return;
            }

            // The offset depends on the instrument configuration and the ear hook and is cached
            // under "modelMod" for the calculation.
            FixedFrequencySetCurve curve = modelCalculation.GetAndCacheCorrectionCurve("modelMod",
                () => new CurveData().GetModelModificationOffset(m_hiaInstrument.Definition.AudiologyInstrumentConfig, metadata.EarHook,
                modelCalculation.Frequencies));
            outputCalculation.Add(new FixedFrequencySetCurveCalculation(curve.GetSubset(modelCalculation.Frequencies),
                "Model Modification", string.Empty));
        }

        public CurveCalculation CreateInputCalculationForConversionToGain(ModelCalculation modelCalculation, AudiologyMetadata metadata)
        {
            // Starts from the third-octave unaided input; only the DTKEMC coupler gets further
            // corrections.
            CurveCalculation curveCalculation = new FixedFrequencySetCurveCalculation(m_inputSpectrum3rdOctave,
                "Unaided Input",
                AnalysisBandwidth.Bandwidth3rdOctave.ToString());
            if (modelCalculation.Coupler == Coupler.DTKEMC)
            {
                // Records the uncorrected input first, so the tracked history shows its level and
                // stimulus.
                curveCalculation.TrackCalculation(new FixedFrequencySetCurveCalculation(curveCalculation.GetResult(),
                    inputStaticDescription, string.Format(CultureInfo.InvariantCulture, "{0} dB SPL {1}, {2})", m_inputLevel,
                        modelCalculation.InputStimulus, AnalysisBandwidth.Bandwidth3rdOctave)));
                // Adds REUG and subtracts MLE, each cached per calculation; the "mle" key may
                // already hold the curve filled by the constructor.
                FixedFrequencySetCurve reugCurve =
                    modelCalculation.GetAndCacheCorrectionCurve("reug",
                        () => new TatraTransformations(_frequencySetProvider).CorrectAudilogyCurveUsingREUG(metadata));
                curveCalculation.Add(new FixedFrequencySetCurveCalculation(reugCurve.GetSubset(modelCalculation.Frequencies)
                    , "REUG", string.Empty));

                FixedFrequencySetCurve mleCurve =
                    modelCalculation.GetAndCacheCorrectionCurve("mle",
                        () => new TatraTransformations(_frequencySetProvider).CorrectAudilogyCurveUsingMLE(metadata));
                curveCalculation.Subtract(
                    new FixedFrequencySetCurveCalculation(mleCurve.GetSubset(modelCalculation.Frequencies), "MLE", string.Empty));
            }

            return curveCalculation;
        }

        private bool IsNonAcousticEnvironment(int memoryIndex)
        {
            // True only when the instrument supports non-acoustic control and the memory's
            // environment is non-acoustic.
            return m_hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NonAcoustic_Control) &&
                   m_hiaInstrument.GetMemory(memoryIndex).MemoryEnvironment.IsNonAcousticEnvironment();
        }

        private bool IsFromAcousticReceiveStreamEnvironment(int memoryIndex)
        {
            MemoryEnvironment memoryEnvironment = m_hiaInstrument.GetMemory(memoryIndex).MemoryEnvironment;

            return memoryEnvironment == MemoryEnvironment.RESTOverEar ||
                   memoryEnvironment == MemoryEnvironment.RESTOverEarAversiveSoundSuppression ||
                   memoryEnvironment == MemoryEnvironment.RESTOverEarFocused ||
                   memoryEnvironment == MemoryEnvironment.RESTOverEarFocusedNonAversion ||
                   memoryEnvironment == MemoryEnvironment.RESTOverEarNonAversion;
        }

        /// <summary>
        /// Called from CalculateToInstrumentOutput, so an unsupported stimulus fails before the
        /// model runs.
        /// </summary>
        private static StimulisMode GetStimulusMode(InputStimulus inputStimulus)
        {
            switch (inputStimulus)
            {
                case InputStimulus.Broadband:
                    // Broadband input maps to BroadBand and speech maps to SpeechIn3rdOctave. Any
                    // other stimulus throws.
                    return StimulisMode.BroadBand;
                case InputStimulus.Speech:
                    return StimulisMode.SpeechIn3rdOctave;
                default:
                    throw new ArgumentException("Cannot convert InputStimulus to StimulisMode: " + inputStimulus);
            }
        }
    }
}
