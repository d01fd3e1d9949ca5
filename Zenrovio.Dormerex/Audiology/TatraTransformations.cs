namespace Zenrovio.Dormerex.Audiology
{
    using Definition;
    using Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class provides transformation functionality
    /// </summary>
    public class TatraTransformations : TransformationBase
    {
        /// <summary>
        /// Marked as an error so no code can compile against it. It would leave
        /// FrequencySetProvider null, and the corrections and arrays unset.
        /// </summary>
        [Obsolete("Use the constructor with the frequencySetProvider. This provider is part of the Model in the AudiologyInstrument", true)]
        public TatraTransformations()
            : base(null)
        {
        }

        public TatraTransformations(IFrequencySetProvider frequencySetProvider)
            : base(frequencySetProvider)
        {
            // Sixteen values, one per entry of m_dsl5CompressionExpansionFrequencies at the same
            // index. The two arrays must stay the same length and in the same order.
            m_dsl5CompressionExpansionValues = new[] { 40.27, 48.67, 39.84, 34.18, 30.91, 27.09, 27.76, 24.34, 23.68, 23.22, 21.43, 20.75, 20.42, 22.5, 22.32, 20.16 };
            // These match FirmwareChannelCenterFrequencies of the 8 kHz provider: 200 Hz, then 500
            // to 7500 Hz in steps of 500.
            m_dsl5CompressionExpansionFrequencies = new[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 };

            // These are the channel edges. Each lies halfway between neighbouring centres, for
            // example 750 between 500 and 1000. They also match the band limits of the real-time
            // and tinnitus bands.
            m_dslChannelCrossOverFrequencies = new[] { 250.0, 750.0, 1250.0, 1750.0, 2250.0, 2750.0, 3250.0, 3750.0, 4250.0, 4750.0, 5250.0, 5750.0, 6250.0, 6750.0, 7250.0, 7750.0 };

            // The corrections object gets the same provider, so speech and noise spectra come out
            // on the same frequency sets as this class's curves.
            _tatraCorrections = new TatraCorrections(frequencySetProvider);
        }

        public override Curve CreateHighResolutionCurveForCorrections()
        {
            return new Curve(FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
        }

        public override Curve CreateLowResolutionCurveForDisplay()
        {
            return new Curve(FrequencySetProvider.ModeledResponseFrequencies);
        }

        public override Curve CreateCurveForInput()
        {
            // Always create curves at 100Hz input
            return new Curve(FrequencySetProvider.CurveFrequencies);
        }

        public override int[] GetTargetDisplayFrequencies()
        {
            return m_targetDisplayFrequencies;
        }

        public override int[] GetDSL5CompressionExpansionFrequencies
        {
            get { return m_dsl5CompressionExpansionFrequencies; }
        }

        public override double[] GetDSLChannelCrossOverFrequencies
        {
            get { return m_dslChannelCrossOverFrequencies; }
        }

        public override double[] GetDSL5CompressionExpansionValues
        {
            get { return m_dsl5CompressionExpansionValues; }
        }

        public override Verification_Signal VerificationSignal
        {
            get
            {
                return Verification_Signal.SPEECH;
            }
        }

        public override Curve GetVentInData(AudiologyMetadata filter)
        {
            return new CurveData().GetVentInCurve(filter, FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
        }

        private readonly double[] m_dsl5CompressionExpansionValues;
        private readonly int[] m_dsl5CompressionExpansionFrequencies;

        private readonly double[] m_dslChannelCrossOverFrequencies;

        private readonly TatraCorrections _tatraCorrections;

        /// <summary>
        /// Method to compute/return RECD-HA curve for An audiology config.  Is acceptable for calling multiple times.
        /// </summary>
        /// <param name="config"></param>
        public override Curve CorrectAudilogyCurveUsingRECD(AudiologyMetadata config)
        {          
            // The dummy cache always runs the curve factory, but the finished calculation is still
            // cached in _recdCurveCache by config. Repeated calls therefore return a curve from
            // the same stored calculation.
            return  GetRECD_HA_CurveCalculation(config, _dummyCorrectionCacheInstance, false, FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies).GetResult();
        }

        private DummyCorrectionCache _dummyCorrectionCacheInstance = new DummyCorrectionCache();

        /// <summary>
        /// This cache never stores anything and rebuilds the correction curve on every request. The
        /// cast assumes the Curve built by CurveData is a SortedList&lt;int, double&gt;.
        /// </summary>
        private class DummyCorrectionCache : ICorrectionCache
        {
            public FixedFrequencySetCurve GetAndCacheCorrectionCurve(string correctionName, Func<Curve> getCurveIfNotAlreadyCached)
            {
                return new FixedFrequencySetCurve(getCurveIfNotAlreadyCached());
            }
        }

        /// <summary>
        /// The cache is keyed by config, vent flag and frequency set, and entries are never
        /// removed. It has no locking, so concurrent callers can race on ContainsKey and Add.
        /// </summary>
        private readonly Dictionary<string, FixedFrequencySetCurveCalculation> _recdCurveCache = new Dictionary<string, FixedFrequencySetCurveCalculation>();

        public FixedFrequencySetCurveCalculation GetRECD_HA_CurveCalculation(AudiologyMetadata config, ICorrectionCache correctionCache, bool noVentOutData, int[] frequencies)
        {
            // The frequency set is identified only by its count, first and last value. Two
            // different sets sharing all three would collide. Example: 80 frequencies from 100 to
            // 8000 give "80_100_8000". This relies on config.ToString() telling configs apart.
            string cacheKey = config.ToString() + noVentOutData.ToString() + frequencies.Length + "_" + frequencies[0] + "_" + frequencies[frequencies.Length - 1];

            if (!_recdCurveCache.ContainsKey(cacheKey))
            {
                // Tracking is switched on so the named sub-calculations below are recorded as they
                // are added. The previous value is restored afterwards.
                bool previous = CurveCalculation.TrackCalculations;
                CurveCalculation.TrackCalculations = true;
                //try through finally is used to ensure TrackCalculations is set back to whatever it was
                //when we are done setting the calculations order
                try
                {
                    // Each factory runs on the requested frequencies, and GetSubset trims a cached
                    // curve that may have been built on a larger set.
                    var insertRECD = correctionCache.GetAndCacheCorrectionCurve("insertRECD", () => { return new CurveData().GetRECDInsertCurve(config, frequencies); }).GetSubset(frequencies);
                    var inertToMoldConstant = correctionCache.GetAndCacheCorrectionCurve("InsertToMold", () => { return new CurveData().GetInsertToMoldConstantCurve(config, frequencies); }).GetSubset(frequencies);
                    var idc = correctionCache.GetAndCacheCorrectionCurve("idc", () => { return new CurveData().GetIDCCurve(config, frequencies); }).GetSubset(frequencies);
                    var ventOut = correctionCache.GetAndCacheCorrectionCurve("ventOut", () => { return new CurveData().GetVentOutCurve(config, frequencies); }).GetSubset(frequencies);
                    var tubing = correctionCache.GetAndCacheCorrectionCurve("tubing", () => { return new CurveData().GetTube(config, frequencies); } ).GetSubset(frequencies);

                    // Create the result calculation with the Insert RECD being the base
                    var resultCalculation = new FixedFrequencySetCurveCalculation(new Curve(frequencies), "RECD_HA", string.Empty);
                    // Insert RECD is the starting value, and each Add below stacks a further
                    // correction term on top of it.
                    resultCalculation.SetResult(new FixedFrequencySetCurveCalculation(insertRECD, "Insert RECD", string.Empty));

                    resultCalculation.Add(new FixedFrequencySetCurveCalculation(idc, "IDC", string.Empty));
                    resultCalculation.Add(new FixedFrequencySetCurveCalculation(inertToMoldConstant, "InsertToMold", string.Empty));
                    resultCalculation.Add(new FixedFrequencySetCurveCalculation(tubing, "Tubing", string.Empty));

                    // Callers that already account for venting pass true so the vent-out term is
                    // not counted twice.
                    if (!noVentOutData)
                    {
                        resultCalculation.Add(new FixedFrequencySetCurveCalculation(ventOut, "Vent Out", string.Empty));
                    }

                    // The model error is added only for ARE-type RECD, and only when a curve
                    // exists. It is resampled onto the requested frequencies with log-frequency
                    // interpolation.
                    if ((config.RecdType == Recd_Type.ARE) && (config.AdvancedRealEarModelError != null))
                    {
                        var modelError = new Curve(frequencies);
                        modelError.Copy(config.AdvancedRealEarModelError, InterpolationType.UseLog10Interpolation);
                        
                        resultCalculation.Add(new FixedFrequencySetCurveCalculation(modelError, "ARE Model Error", string.Empty));
                    }
                    // The entry is added only when the whole build succeeds. If a step throws,
                    // nothing is cached and the next call tries again.
                    _recdCurveCache.Add(cacheKey, resultCalculation);
                }
                finally
                {
                    CurveCalculation.TrackCalculations = previous;
                }
            }

            return _recdCurveCache[cacheKey];
            
        }

        /// <summary>
        /// Method to compute/return REUG curve for An audiology config.
        /// </summary>
        /// <param name="config"></param>
        public override Curve CorrectAudilogyCurveUsingREUG(AudiologyMetadata config)
        {
            return new CurveData().GetREUGCurve(config, FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
        }
        /// <summary>
        /// Method to compute/return MLE curve for An audiology config.
        /// </summary>
        /// <param name="config"></param>
        public override Curve CorrectAudilogyCurveUsingMLE(AudiologyMetadata config)
        {
            return new CurveData().GetConsolidatedMLECurve(config, FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
        }

        /// <summary>
        /// This will convert a DSL gain curve to speech
        /// </summary>
        /// <param name="curve">Linear sinusoid to speech gain values</param>
        /// <returns>gain curve for speech</returns>
        public override Curve ConvertLinearTargetInSinusoidToSpeech(Curve curve)
        {
            // If Speech conversion for linear targets, then input should be treated as speech
            Curve conversion = _tatraCorrections.GetSpeechNarrowBand();
            foreach (int i in curve)
            {
                // -32767 marks a point with no value, so it is left unchanged rather than shifted.
                // Frequencies missing from the conversion curve are also skipped.
                if (conversion.ContainsKey(i) && curve[i] != Constants.INVALID_FREQUENCY_DOUBLE)
                {   // subtract wideband 70dB Speech input from sinusoid target
                    // This changes the given curve in place and returns the same instance.
                    curve[i] -= conversion[i];
                }
            }

            return curve;
        }

        /// <summary>
        /// This will convert a sinusoid to speech target based on the compression ratio
        /// for a single bad
        /// </summary>
        /// <param name="curveToConvertFromSinusoid">Curve to convert</param>
        /// <param name="compressionRatios">Compression ratios</param>
        /// <param name="inputLevel">input level for speech </param>
        public void ConvertCompressionTargetInSinusoidToSpeech(SortedList<int, double> curveToConvertFromSinusoid, IDictionary<int, double> compressionRatios, int inputLevel)
        {
            // If Speech conversion for linear targets, then input should be treated as speech
            Curve conversion = _tatraCorrections.GetSpeechLTASSInThirdOctaves(inputLevel);
            // The ContainsKey check is always true here, since the keys come from the same
            // dictionary. Every band must be present in both the conversion curve and the target
            // curve, otherwise the indexer throws.
            foreach (var band in compressionRatios.Keys)
            {
                if (compressionRatios.ContainsKey(band))
                {   // subtract wideband 70dB Speech input from sinusoid target
                    // Example: input 65, band level 55, ratio 2 lowers the target by (65 - 55) / 2
                    // = 5 dB.
                    curveToConvertFromSinusoid[band] -= ((inputLevel - conversion[band]) / compressionRatios[band]);
                }
            }
        }

        /// <summary>
        /// This will convert a speech target into a sinusoid target based on the compression ratio
        /// for a single bad
        /// </summary>
        /// <param name="curveToConvertFromSpeech">Curve to convert</param>
        /// <param name="compressionRatios">Compression ratios</param>
        /// <param name="inputLevel">input level for speech </param>
        public void ConvertCompressionSpeechCurveToSinusoid(SortedList<int, double> curveToConvertFromSpeech, IDictionary<int, double> compressionRatios, int inputLevel)
        {
            // If Speech conversion for linear targets, then input should be treated as speech
            Curve conversion = _tatraCorrections.GetSpeechLTASSInThirdOctaves(inputLevel);
            // The keys are copied with ToArray so that writing values does not change the
            // collection during enumeration. Every key must exist in both compressionRatios and
            // the conversion curve.
            foreach (int band in curveToConvertFromSpeech.Keys.ToArray())
            {
                // This is the inverse of ConvertCompressionTargetInSinusoidToSpeech: it adds back
                // the same (input - band) / ratio term for the same input level.
                curveToConvertFromSpeech[band] = curveToConvertFromSpeech[band] + (inputLevel - conversion[band]) / compressionRatios[band];
            }
        }

        /// <summary>
        /// Given a linear target, this method will interpolate it up to higher frequencies for that device
        /// </summary>
        /// <param name="curve">curve to interpolate</param>
        /// <returns>interpolated gain curve</returns>
        public override Curve InterpolateLinearTarget(Curve curve)
        {
            // Do nothing since 8k is the high frequency for this product
            return curve;
        }

        public override void InterpolateMissing(Curve curve)
        {
            curve.InterpolateMissingUsingLog10();
        }

        /// <summary>
        /// Returns the speech spectrum for a 100Hz frequency resolution normalized to 80dB SPL
        /// </summary>
        /// <returns>100Hz Speech Spectrum</returns>
        public Curve Get100HzToThirdOctaveBandwidthConversionTransferFunction()
        {
            return TatraCorrections.Get100HzToThirdOctaveBandwidthConversionTransferFunction();
        }

        private static readonly int[] m_targetDisplayFrequencies = new[] { 250, 500, 1000, 1500, 2000, 3000, 4000, 5000, 6000 };

        /// <summary>
        /// Only MusicZenrovio gets a music spectrum. Every other formula falls back to speech.
        /// </summary>
        public Curve GetBroadbandInput100Hz(int overallInputLevel, FittingFormula fittingFormula)
        {
            if (fittingFormula == FittingFormula.MusicZenrovio)
            {
                return _tatraCorrections.MusicSpectrumHundredHz(overallInputLevel, this.FrequencySetProvider);
            }
            else
            {
                return GetSpeechInput100Hz(overallInputLevel, fittingFormula);
            }
        }

        public Curve GetSpeechInput100Hz(int overallInputLevel, FittingFormula fittingFormula)
        {
            // Undefined selects the default speech spectrum. The DSL v5 variant is used only when
            // the formula is Dslio5Rule and the configuration flag is true.
            FittingFormula tempFittingFormula = FittingFormula.Undefined;
            if (fittingFormula == FittingFormula.Dslio5Rule)
            {
                if (UseDSLv5SpeechForTargets() == true)
                {//using DSL5 version of Speech for DSL Target Equation
                    tempFittingFormula = FittingFormula.Dslio5Rule;
                }
            }

            return _tatraCorrections.SpeechSpectrumHundredHzSpecificOverallInput(
                InputStimuliSpectrumType.Bryne, overallInputLevel, tempFittingFormula, this.FrequencySetProvider);
        }

        /// <summary>
        /// Unlike GetSpeechInput3rdOctave, the speech branch here ignores fittingFormula and never
        /// uses the DSL v5 speech spectrum.
        /// </summary>
        public Curve GetBroadbandInput3rdOctave(int overallInputLevel, FittingFormula fittingFormula)
        {
            if (fittingFormula == FittingFormula.MusicZenrovio)
            {
                return _tatraCorrections.MusicSpectrumInThirdOctaves(overallInputLevel, this.FrequencySetProvider);
            }
            else
            {
                return Get3rdOctaveInput(overallInputLevel);
            }
        }

        private Curve Get3rdOctaveInput(int inputLevel)
        {
            // Return LTASS as thrid Octaves
            return _tatraCorrections.GetLTASSIn3rdOctaveFrom100Hz(inputLevel, this.FrequencySetProvider);
        }

        public Curve GetSpeechInput3rdOctave(int overallInputLevel, FittingFormula fittingFormula)
        {
            // Note for DSL 5, that the input SPeech signal is different
            Curve retVal;
            // The spectrum is fetched at 70 dB and then shifted. Example: an overall input of 55
            // adds -15 dB to every band.
            if (fittingFormula == FittingFormula.Dslio5Rule && UseDSLv5SpeechForTargets() == true)
            {
                retVal = _tatraCorrections.GetSpeechForDSL5(70);
            }
            else
            {
                // The curve is cloned because AddCurve changes it in place. GetSpeechForDSL5 is
                // not cloned here, so its result is assumed to be a fresh curve.
                retVal = _tatraCorrections.GetSpeechLTASSInThirdOctaves(70).CloneCurve();
            }

            // Offset for Overall level
            retVal.AddCurve(overallInputLevel - 70);

            return retVal;
        }

        /// <summary>
        /// Determines if we should use DSL5 speech for DSLv5 target calculations
        /// </summary>
        /// <returns></returns>
        private static bool UseDSLv5SpeechForTargets()
        {
            bool retVal;
            // A missing or unparsable setting counts as false. The setting is read again on every
            // call.
            if (bool.TryParse(ConfigurationManagerProxy.GetConfigurationValue("UseDSL5DefaultSpeechForTargets"), out retVal) == false)
            {
                retVal = false;
            }

            return retVal;
        }

        public Curve GetEnvironmentalDetectionDefaultNoiseSpectrum(double offset = 0)
        {
            return GetFullFrequencyCurve(_tatraCorrections.GetDefaultNoiseInputSpectrum(), offset);
        }

        public Curve GetEnvironmentalDetectionWindNoiseDirectionalSpectrum(double offset = 0)
        {
            return GetFullFrequencyCurve(_tatraCorrections.GetDirectionalWindNoiseNoiseInputSpectrum(), offset);
        }

        public Curve GetDTMFInputSpectrum()
        {
            // The DTMF input is the default noise spectrum raised by 3 dB.
            return GetFullFrequencyCurve(_tatraCorrections.GetDefaultNoiseInputSpectrum(), 3);
        }

        private Curve GetFullFrequencyCurve(Curve inputCurve, double offset)
        {
            var fullFrequencySet = this.FrequencySetProvider.CurveFrequencies;
            // Resamples the sparse input spectrum onto the full 100 Hz grid before the offset is
            // added.
            var retVal = new Curve(fullFrequencySet, SpectralConverter.ConvertFrequencySet(inputCurve.Keys.ToArray(), inputCurve.Values.ToArray(), fullFrequencySet));

            retVal.AddCurve(offset);

            return retVal;
        }
    }
}
