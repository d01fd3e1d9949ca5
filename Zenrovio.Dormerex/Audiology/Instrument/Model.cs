namespace Zenrovio.Dormerex.Audiology.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml.Serialization;
    using Zenrovio.Framework;
    using Zenrovio.Framework.Logging;
    using Zenrovio.Framework.Serialization;
    using Zenrovio.Dormerex.Audiology.Data;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Enumerable = System.Linq.Enumerable;

    /// <summary>
    /// Class to model instrument response to inputs
    /// </summary>
    public sealed class Model : IDisposable
    {
        private Func<float[]> _getAutoAccOffsets;

        /// <summary>
        /// The instrument that owns this model
        /// </summary>
        private readonly IAudiologyInstrument m_parentInstrument;

        private IModelAdapter m_modelAdapter;
        private bool _disposed;
        private bool _disposeInProgress;
        private Coupler m_coupler;
        private InputStimulus m_inputStimulus;
        private ViewMode m_viewMode;
        private Curve m_cachedInsertRECD;
        private bool m_ventInDataOff;
        private bool m_ventOutDataOff;
        private bool m_useMeasuredRECD;
        private bool m_subscribedToUseMeasuredRECDChangedEvent;
        private Curve m_measuredRawRECDFromAid;
        private Curve m_measuredRECDInterpolatedCurve;
        private bool m_useAdvancedRealEarModelError;
        private bool m_subscribedToUseAdvancedRealEarModelErrorChangedEvent;
        private Curve m_advancedRealEarModelError;
        private Dictionary<InputLevel, Curve> m_advancedRealEarResponses;
        private AcousticPlumbingItem m_acousticPlumbingItem;
        private bool? m_openEar;
        private AcousticPlumbingItems m_acousticPlumbingItems;
        private AcousticPlumbingCategories m_acousticPlumbingCategories;
        private bool m_subscribedToAcousticPlumbingItemChangedEvent;
        private bool m_suppressLevelUpdatesDuringAcousticPlumbingItemChange;
        private bool? _guard_baselineIsOccluded;
        private const int NumberOfMSGCurves = 6;
        private bool m_areMSGCurvesDirectlyFromAid;
        private const int SOFT_INPUT_LEVEL_INDEX = 0;
        private const int AVERAGE_INPUT_LEVEL_INDEX = 1;
        private const int LOUD_INPUT_LEVEL_INDEX = 2;
        private const int MODEL_SERIALIZE_DEFAULT_ARRAY_LENGTH = 6;
        private const int COUPLER_INDEX = 3;
        private const int STIMULUS_INDEX = 4;
        private const int VERSION_INDEX = 5;

        /// <summary>
        /// Marker written when the real ear data is not ready to be serialized
        /// </summary>
        public const string NotReadyToSerialize = "NotReadyToSerialize";

        private IAcousticOption _acousticOption;
        private IList<IAcousticOption> _allAvailableAcousticOptionsWithVent;
        private IList<IAcousticOption> _availableAcousticOptionsWithVent;
        private int m_ARE_LeakCheckLowFrequency = 200;
        private bool _preserveVentFlagDueToLackOfAudiogram = true;
        private double _guard_baselineAcousticNoiseGeneratorLevel = double.NaN;
        private double _guard_baselineSelfDiagStimuliLevel = double.NaN;
        private Curve[] m_outputCurvesMSGCached = new Curve[NumberOfMSGCurves];
        private DSLIOWrapper.DslioMain m_dslv5Wrapper = new DSLIOWrapper.DslioMain();
        private int _cacheEiId = -1;

        /// <summary>
        /// The frequencies used for the MSG curves
        /// </summary>
        public static readonly int[] MSG_FREQUENCIES = new int[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 };

        /// <summary>
        /// Creates the model for the given instrument
        /// </summary>
        /// <param name="parentInstrument">The instrument that owns the model</param>
        internal Model(IAudiologyInstrument parentInstrument)
        {
            this.m_parentInstrument = parentInstrument;
            this.CurrentRECDType = Recd_Type.Average;
            this.CurrentREUGType = Reug_Type.Average;
            this.CustomRECD = new CustomCurve(this);
            this.CustomREUG = new CustomCurve(this);
            this.CurrentClientType = Client_Type.Unknown;
            this.CurrentTransducerType = default(Transducer_Type);
            this.nHLtoeHL = ABR_nHL_eHL.eHL;
            this.nHLToeHLConversionCurve = Corrections.NHLToEHLConversionData.Value;
        }

        /// <summary>
        /// Gets or set the frequency set provider to use for versions of compatible engineering.
        /// </summary>
        public IFrequencySetProvider FrequencySetProvider { get; set; }

        /// <summary>
        /// Indicates that AutoAcc offsets are to be ignored by clients.  This flag is typically
        /// set by diagnostic file readers/writers which want to use real call values.
        /// </summary>
        public bool IgnoreAutoAccOffsets { get; set; }

        /// <summary>
        /// Returns a function which returns per-band curves offsets by clients to account for the AutoAcc values in the device.
        /// If IgnoreAutoAccOffset is set to true, the function will be null to avoid pre-baked AutoAcc offsets.
        /// </summary>
        public Func<float[]> GetAutoAccOffsets
        {
            get => IgnoreAutoAccOffsets ? null : _getAutoAccOffsets;
            set => _getAutoAccOffsets = value;
        }

        #region MSP Experimental Section

        /// <summary>
        /// Based on the input and output of the model plot, this will determine if a direct path needs to be added.
        /// </summary>
        /// <param name="inputLevel">This is the applicable input level</param>
        /// <param name="realEarResponse">This is the measured response for the applicable input level</param>
        /// <param name="inputStimulus">This is what input stimulus to use.</param>
        /// <param name="curveTracker">Used for Verification purpose</param>
        private void AddDirectPath(int inputLevel, Curve realEarResponse, InputStimulus inputStimulus, Dictionary<string, Curve> curveTracker)
        {
            // The response curve is changed in place. Callers pass clones so the stored responses
            // keep their raw values.
            if (realEarResponse != null)
            {
                //// Get the input of the model -- this may be a flat 75db curve, a 65 array curve, or a speech curve. 
                var modelInput = this.GetInputLevelsForDirectPathCalculation(inputLevel, realEarResponse.Keys.ToArray(), inputStimulus);

                //// get the REUG and VentIn curves which are used in the model calculation.
                var reug = m_parentInstrument.Model.GetCurrentlyUsedReugCurve;
                var ventIn = m_parentInstrument.Model.GetCurrentlyUsedVentInCurve;
                if (curveTracker != null)
                {
                    curveTracker["Input Level (for Direct Path Calculation)"] = modelInput.Clone() as Curve;
                    curveTracker["REUG (for Direct Path Calculation)"] = reug.Clone() as Curve;
                    curveTracker["Vent In"] = ventIn.Clone() as Curve;
                }

                // The keys are copied to an array first because the loop writes back into the same
                // curve.
                foreach (var frequency in realEarResponse.Keys.ToArray())
                {
                    var measuredResponse = realEarResponse[frequency];
                    // Points equal to -32767 are left untouched, so only real measured values get
                    // the direct path added.
                    if (measuredResponse != Constants.UNUSED_DATA)
                    {
                        // The three dB terms are summed first and converted to linear power once.
                        // For example, REUG 10 + vent-in -5 + input 45 gives 50 dB, which is 10^5
                        // in linear power.
                        double silenceInDB = CurveCalculation.DBtoLinear((reug[frequency] + ventIn[frequency] + modelInput[frequency]), 10);
                        // The measured level and the direct path are added as power, then
                        // converted back to dB. For example, a measured 60 dB (10^6) plus 10^5
                        // gives 1.1e6, which is about 60.4 dB, so a direct path 10 dB below the
                        // response adds only about 0.4 dB.
                        realEarResponse[frequency] = CurveCalculation.LinearToDB(CurveCalculation.DBtoLinear(measuredResponse, 10) + silenceInDB, 10);
                    }
                }
            }
        }

        /// <summary>
        /// For the given non-headroom input level:
        /// if speech is required, then we need to input the speech curve
        /// otherwise every freq has the same input level
        /// </summary>
        /// <param name="inputLevel">Input level</param>
        /// <param name="frequencies">All frequencies found in the REM data</param>
        /// <param name="inputStimulus">Either a Flat or Speech Curve</param>
        /// <returns>curve</returns>
        private Curve GetInputLevelsForDirectPathCalculation(int inputLevel, int[] frequencies, InputStimulus inputStimulus)
        {
            Curve input;

            // Headroom is checked before the stimulus. A headroom level therefore never uses the
            // speech curve, even when the stimulus is Speech.
            if (Corrections.DetermineInputLevel(inputLevel) == InputLevel.Headroom)
            {
                input = new Curve();
                foreach (int freq in frequencies)
                {
                    //// 90dB was chosen for headroom curves. Based the Tatra model, 
                    //// Beyond 90dB, there will be some curves where maxoutput is reached and some where the model curve remains below. 
                    input[freq] = 90;                   
                }
            }
            else if (inputStimulus == InputStimulus.Speech)
            {
                var fittingFormula = ((IFittingMdaV1)m_parentInstrument.FittingMDA).FittingFormula;
                // This cast only succeeds when the adapter's transformation is the
                // TatraTransformations type. With any other transformation the speech path throws
                // InvalidCastException.
                input = ((TatraTransformations)Transformation).GetSpeechInput3rdOctave(inputLevel, fittingFormula);
            }
            else
            {
                input = new Curve(frequencies);
                foreach (int freq in frequencies)
                {
                    input[freq] = inputLevel;
                }
            }

            return input;
        }

        #endregion

        /// <summary>
        /// Transformation instance
        /// </summary>
        public TransformationBase Transformation
        {
            get
            {
                return ModelAdapter.Transformation;
            }
        }

        /// <summary>
        /// The instantiated Model Adapter for: 
        /// Zenrovio.Hia.AudiologyInstrument/Model/Universal/<br />
        /// Zenrovio.Hia.AudiologyInstrument/Model/GabeD1/<br />
        /// Zenrovio.Hia.AudiologyInstrument/Model/Tatra/
        /// </summary>
        public IModelAdapter ModelAdapter
        {
            get
            {
                return this.m_modelAdapter;
            }

            set
            {
                this.m_modelAdapter = value;
                // Every assignment adds a handler, and the old adapter's handler is not removed. A
                // null value throws when subscribing.
                this.m_modelAdapter.ModelChanged += new ModelChangedEventHandler(this.m_modelAdapter_ModelChanged);
            }
        }

        /// <summary>
        /// Gets or sets the coupler used to test the instrument
        /// </summary>
        public Coupler Coupler
        {
            get
            {
                return this.m_coupler;
            }
            set
            {
                this.m_coupler = value;
                // The change event is raised before CouplerChanged, so model listeners update
                // first.
                this.GlobalInputHasChanged();
                OnCouplerChanged();
            }
        }

        /// <summary>
        /// Fires when Coupler is Changed
        /// </summary>
        public event EventHandler CouplerChanged;

        private void OnCouplerChanged()
        {
            CouplerChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// This method is to set the current copuler without causing the ModelCHanged event to fire.
        /// </summary>
        /// <param name="coupler">The coupler to set to without causing the ModelChanged event to fire</param>
        public void SetCouplerWithOutEvents(Coupler coupler)
        {
            this.m_coupler = coupler;
        }

        /// <summary>
        /// Gets or sets the input stimulus used to test the instrument
        /// </summary>
        public InputStimulus InputStimulus
        {
            get
            {
                return this.m_inputStimulus;
            }
            set
            {
                this.m_inputStimulus = value;
                this.GlobalInputHasChanged();
            }
        }

        /// <summary>
        /// This method is to set the current input stimulus without causing the ModelCHanged event to fire.
        /// </summary>
        /// <param name="stimuli">The input stimulus to set to without causing the ModelChanged event to fire</param>
        public void SetInputStimulusWithOutEvents(InputStimulus stimuli)
        {
            this.m_inputStimulus = stimuli;
        }

        /// <summary>
        /// Gets or sets the view mode used to test the instrument
        /// </summary>
        public ViewMode ViewMode
        {
            get
            {
                return this.m_viewMode;
            }
            set
            {
                this.m_viewMode = value;
                this.GlobalInputHasChanged();
            }
        }

        /// <summary>
        /// Sets the real ear mode but doesnt fire the model changed event. 
        /// This should only be used during a global update since it doesnt fire the ModelChanged Event
        /// </summary>
        /// <param name="mode">mode to set</param>
        public void SetViewModeWithNoEvents(ViewMode mode)
        {
            this.m_viewMode = mode;
        }

        /// <summary>
        /// 50 Input Level -- 60 self or automatic -- 45 --60 default
        /// </summary>
        private int m_softInputLevel = 50;

        /// <summary>
        /// 70 Input Level -- 85 self or automatic -- Turnkey 75 -- 90 default
        /// </summary>
        private int m_averageInputLevel = 70;

        /// <summary>
        /// 90 Input Level -- 110 --Turnkey 105 -- 90 default
        /// </summary>
        private int m_loudInputLevel = 90;

        /// <summary>
        /// Gets or sets the soft input level used to test the instrument
        /// </summary>
        public int SoftInputLevel
        {
            get
            {
                return this.m_softInputLevel;
            }
            set
            {
                this.m_softInputLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the average input level used to test the instrument
        /// </summary>
        public int AverageInputLevel
        {
            get
            {
                return this.m_averageInputLevel;
            }
            set
            {
                this.m_averageInputLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the loud input level used to test the instrument
        /// </summary>
        public int LoudInputLevel
        {
            get
            {
                return this.m_loudInputLevel;
            }
            set
            {
                this.m_loudInputLevel = value;
            }
        }

        /// <summary>
        /// HEADROOM_CURVE_INPUT is Headroom curve
        /// </summary>
        private const int HEADROOM_CURVE_INPUT = 200;

        /// <summary>
        /// Gets the headroom input level
        /// </summary>
        public int HeadRoomInputLevel
        {
            get
            {
                return Model.HEADROOM_CURVE_INPUT;
            }
        }

        /// <summary>
        /// This method sets the current input levels and fires the ModelChanged event.
        /// </summary>
        /// <param name="softInputLevel">Soft Input Level to set.</param>
        /// <param name="averageInputLevel">Average Input Level to Set.</param>
        /// <param name="loudInputLevel">Loud Input Level to Set.</param>
        public void SetInputLevels(int softInputLevel, int averageInputLevel, int loudInputLevel)
        {
            this.m_softInputLevel = softInputLevel;
            this.m_averageInputLevel = averageInputLevel;
            this.m_loudInputLevel = loudInputLevel;
            GlobalInputHasChanged();
        }

        /// <summary>
        /// This method sets the current input levels and fires the ModelChanged event.
        /// </summary>
        /// <param name="inputLevels">Input Levels to set</param>
        public void SetInputLevels(int[] inputLevels)
        {
            this.m_softInputLevel = inputLevels[Constants.SOFT_LEVEL_INDEX];
            this.m_averageInputLevel = inputLevels[Constants.AVERAGE_LEVEL_INDEX];
            this.m_loudInputLevel = inputLevels[Constants.LOUD_LEVEL_INDEX];
            GlobalInputHasChanged();
        }

        /// <summary>
        /// This method is to set the current input levels without causing the ModelChanged event to fire.
        /// </summary>
        /// <param name="inputLevels">Input Levels to set</param>
        public void SetInputLevelsNoEvents(int[] inputLevels)
        {
            this.m_softInputLevel = inputLevels[Constants.SOFT_LEVEL_INDEX];
            this.m_averageInputLevel = inputLevels[Constants.AVERAGE_LEVEL_INDEX];
            this.m_loudInputLevel = inputLevels[Constants.LOUD_LEVEL_INDEX];
        }

        /// <summary>
        /// Gets the input level based on which InputLevel is passed in.
        /// </summary>
        /// <param name="inputLevel">Which Input Level value we are looking for.</param>
        /// <returns>The Input Level.</returns>
        public int GetInputLevelFromEnum(InputLevel inputLevel)
        {
            switch (inputLevel)
            {
                case InputLevel.Soft:
                    return this.m_softInputLevel;
                case InputLevel.Average:
                    return this.m_averageInputLevel;
                case InputLevel.Loud:
                    return this.m_loudInputLevel;
                case InputLevel.Headroom:
                    return Model.HEADROOM_CURVE_INPUT;
            }

            // Unknown enum values throw instead of returning a level.
            throw new AudiologyException(
                string.Format(CultureInfo.CurrentCulture, "Could not find an Input Level for the enum value of {0}.", (int)inputLevel));
        }

        /// <summary>
        /// Gets the input level given a specific inputLevel type and memory index.
        /// </summary>
        /// <param name="inputLevel">Input Level type.</param>
        /// <param name="memoryIndex">Memory index to check.</param>
        /// <returns>The input level value of specified InputLevel type.</returns>
        public int GetInputLevelFromEnum(InputLevel inputLevel, int memoryIndex)
        {
            IMemory memory = this.m_parentInstrument.GetMemory(memoryIndex);
            // A missing memory is treated as not a music memory.
            bool isMusicMemory = memory != null ? memory.IsMusicMECOMemory() : false;

            switch (inputLevel)
            {
                case InputLevel.Soft:
                    return isMusicMemory ? Constants.SOFT_INPUT_LEVEL_MUSIC : this.m_softInputLevel;
                case InputLevel.Average:
                    return isMusicMemory ? Constants.AVERAGE_INPUT_LEVEL_MUSIC : this.m_averageInputLevel;
                case InputLevel.Loud:
                    return isMusicMemory ? Constants.LOUD_INPUT_LEVEL_MUSIC : this.m_loudInputLevel;
                case InputLevel.Headroom:
                    return Model.HEADROOM_CURVE_INPUT;
                case InputLevel.SPEECH:
                    return Corrections.SPEECH_LIMIT_INPUT_LEVEL;
            }

            throw new AudiologyException(
                string.Format(CultureInfo.CurrentCulture, "Could not find an Input Level for the enum value of {0}.", (int)inputLevel));
        }

        /// <summary>
        /// Date with no correction================== 8/8/1810
        /// </summary>
        private DateTime m_birthDate = new DateTime(1810, 8, 8);

        /// <summary>
        /// Gets or sets the birth date of the model
        /// </summary>
        public DateTime BirthDate
        {
            get
            {
                return this.m_birthDate;
            }
            set
            {
                // Setting the birth date invalidates the cached insert RECD. A null adapter would
                // throw before that cache is cleared.
                this.m_birthDate = value;
                this.m_modelAdapter.SetBirthdate(value);
                this.m_cachedInsertRECD = null;
                GlobalInputHasChanged();
            }
        }


        /// <summary>
        /// Gender of user
        /// </summary>
        private Gender m_gender;

        /// <summary>
        /// Gets or sets the gender that the device is fit for.
        /// </summary>
        public Gender Gender
        {
            get
            {
                return this.m_gender;
            }

            set
            {
                this.m_gender = value;
                m_cachedInsertRECD = null;
                this.GlobalInputHasChanged();
            }
        }

        private Curve GetCachedInsertRECD()
        {
            if (m_cachedInsertRECD == null)
            {
                AudiologyMetadata md = GetAudiologyMetadata();
                md.GetCachedInsertRECD = null;
                // The metadata's cache callback is removed so the calculation cannot call back
                // into this method while the cache is still empty.
                m_cachedInsertRECD = new CurveData().GetRECDInsertCurve(md, FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
            }

            return m_cachedInsertRECD;
        }

        /// <summary>
        /// To access the model.
        /// </summary>
        /// <param name="modelCalculation">model calculation type.</param>
        /// <returns>results.</returns>
        internal Dictionary<int, CurveCalculation> PerformModelCalculation(ModelCalculation modelCalculation)
        {
            return this.m_modelAdapter.PerformModelCalculation(modelCalculation, this.GetAudiologyMetadata());
        }

        /// <summary>
        /// An helper function, cuts down on pretty much all the duplicate code.  
        /// </summary>
        /// <param name="memoryIndex">The memory to calculate for</param>
        /// <param name="calculationType">calculation mode.</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="inputStimulus3rdOctaveCurve">3rd 1/-octave curve that represents the stimulus</param>
        /// <param name="inputStimulusLevel">Input stimulus level to override.</param>
        /// <param name="levelsAndCurves">Dictionary of input curves -- to set.</param>
        private void GetAcoustic_Common(int memoryIndex, AudiologyModelCalculationType calculationType, ModelConsumerType modelConsumerType, Curve inputStimulus3rdOctaveCurve, int inputStimulusLevel, Dictionary<int, Curve> levelsAndCurves)
        {
            // Only the first curve is checked for null or empty, and its keys decide the frequency
            // set for every curve in the dictionary. All curves passed together must therefore
            // share the same keys.
            Curve firstValue = levelsAndCurves.Values.First();
            if (firstValue == null)
            {
                throw new ArgumentException("Cannot pass a null curve into GetAcoustic_Common");
            }

            if (firstValue.Count == 0)
            {
                throw new ArgumentException("Passed an empty curve into GetAcoustic_Common");
            }

            bool useSameFrequencySet;
            IEnumerable<int> theSharedFrequencies;
            IEnumerable<int> theEsFrequencies;
            // On ES firmware the caller's own frequencies are used for both passes, so one
            // calculation is enough.
            if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.Firmware == Firmware.ES)
            {
                //// remove limiting CurveCalculation to key points between 200-7500Hz when input resolution is 500Hz (i.e. 2nd octave)
                int[] theFreqs = Enumerable.ToArray(firstValue.Keys);
                theSharedFrequencies = theFreqs;
                theEsFrequencies = theFreqs;

                useSameFrequencySet = true;
            }
            else
            {
                // On other firmware the model runs at the input-resolution frequencies. The
                // caller's keys are used only when they differ from that set.
                theSharedFrequencies = Enumerable.ToArray(this.GetInputResolutionCurve().Keys);
                theEsFrequencies = Enumerable.ToArray(firstValue.Keys);

                // SequenceEqual compares order as well as content. The same frequencies in a
                // different order count as a different set and cost a second calculation.
                useSameFrequencySet = (theSharedFrequencies).SequenceEqual(theEsFrequencies);
            }

            var modelCalculation = new ModelCalculation(this, calculationType, modelConsumerType, inputStimulus3rdOctaveCurve, inputStimulusLevel, memoryIndex, levelsAndCurves.Keys.ToArray())
                         {
                             Frequencies = theSharedFrequencies.ToArray(),
                             VentInDataOff = this.m_ventInDataOff,
                             VentOutDataOff = this.m_ventOutDataOff
                         };

            Dictionary<int, CurveCalculation> calculatedCurves;
            if (useSameFrequencySet)
            {
                // The shared frequencies are already optimized if the curves are the same
                calculatedCurves = modelCalculation.Calculate();
            }
            else
            {
                //// limit CurveCalculation to key points between 200-7500Hz when input resolution is 500Hz (i.e. 2nd octave)
                //// Let's do the calculation twice with the shared and specific frequency sets to insure minimum NormFreqsToEng
                modelCalculation.Calculate();
                modelCalculation.Frequencies = theEsFrequencies.ToArray();
                calculatedCurves = modelCalculation.Calculate();
            }

            //// try to do this the fastest way possible. 
            foreach (KeyValuePair<int, Curve> pair in levelsAndCurves)
            {
                //// the key is the input level, the value is the the "aid" 3rd octave data curve you are trying to manipulate
                pair.Value.Replace(calculatedCurves[pair.Key].GetResult(), InterpolationType.Linear);
            }
        }

        /// <summary>
        /// Takes and input level curve, and returns an output level curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="inputStimulus3rdOctaveCurve">Curve for the input stimulus, usually from 100-10000</param>
        /// <param name="inputStimulusLevel">inputStimulusLevel</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="level">The level of the input curves, defines the nature of the mode</param>
        /// <returns>The output level curve</returns>
        public Curve GetAcousticOutput(int memoryIndex, Curve inputStimulus3rdOctaveCurve, int inputStimulusLevel, ModelConsumerType modelConsumerType, double level)
        {
            Curve outputCurve = this.GetInputResolutionCurve();
            // The level is truncated to int for the dictionary key. For example, 65.7 becomes 65.
            this.GetAcoustic_Common(memoryIndex, AudiologyModelCalculationType.Output, modelConsumerType, inputStimulus3rdOctaveCurve, inputStimulusLevel, new Dictionary<int, Curve>() { { (int)level, outputCurve } });
            return outputCurve;
        }

        /// <summary>
        /// Takes and input level curve, and returns an output level curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="level">This is the level of the input curves</param>
        /// <returns>The output level</returns>
        public Curve GetAcousticOutput(int memoryIndex, ModelConsumerType modelConsumerType, double level)
        {
            Curve output = this.GetInputResolutionCurve();       

            GetAcousticOutput(memoryIndex, modelConsumerType, level, output);

            // The direct path measurement will not be used here as clients will require only the device's output levels.

            return output;
        }

        /// <summary>
        /// Gets the output curves for each input curve. An optimized way to get the output curves from the model.
        /// If called for speech in noise mode, then you do not need to pass in the input speech or noise curves as well.
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="softCurve">The curve with the soft values for each frequency</param>
        /// <param name="averageCurve">The curve with the average values for each frequency</param>
        /// <param name="loudCurve">The curve with the loud values for each frequency</param>
        public void GetAcousticOutput(int memoryIndex, ModelConsumerType modelConsumerType, Curve softCurve, Curve averageCurve, Curve loudCurve)
        {
            // The dictionary key is the input level, so two equal levels would make the collection
            // initializer throw ArgumentException for a duplicate key.
            this.GetAcoustic_Common(memoryIndex, AudiologyModelCalculationType.Output, modelConsumerType, null, 0, new Dictionary<int, Curve>() { { this.SoftInputLevel, softCurve }, { this.AverageInputLevel, averageCurve }, { this.LoudInputLevel, loudCurve } });
        }

        /// <summary>
        /// Gets the output curves for each input curve. An optimized way to get the output curves from the model.
        /// If called for speech in noise mode, then you do not need to pass in the input speech or noise curves as well.
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="softCurve">The curve with the soft values for each frequency</param>
        /// <param name="averageCurve">The curve with the average values for each frequency</param>
        /// <param name="loudCurve">The curve with the loud values for each frequency</param>
        /// <param name="headRoomCurve">The curve with the headroom values for each frequency</param>
        public void GetAcousticOutput(int memoryIndex, ModelConsumerType modelConsumerType, Curve softCurve, Curve averageCurve, Curve loudCurve, Curve headRoomCurve)
        {
            // These levels come from the memory-aware lookup. A music memory uses the music
            // constants instead of the model's soft, average and loud levels.
            this.GetAcoustic_Common(memoryIndex, AudiologyModelCalculationType.Output, modelConsumerType, null, 0, new Dictionary<int, Curve>() { { this.GetInputLevelFromEnum(InputLevel.Soft, memoryIndex), softCurve }, { this.GetInputLevelFromEnum(InputLevel.Average, memoryIndex), averageCurve }, { this.GetInputLevelFromEnum(InputLevel.Loud, memoryIndex), loudCurve }, { this.GetInputLevelFromEnum(InputLevel.Headroom, memoryIndex), headRoomCurve } });
        }

        /// <summary>
        /// GetAcousticOutput method
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="inputLevel">This is the level of the input curves, as an Enum</param>
        /// <param name="curve">The curve that will be updated or is the place holder/</param>
        public void GetAcousticOutput(int memoryIndex, ModelConsumerType modelConsumerType, InputLevel inputLevel, Curve curve)
        {
            double levelAsDouble = GetInputLevelFromEnum(inputLevel, memoryIndex);
            GetAcousticOutput(memoryIndex, modelConsumerType, levelAsDouble, curve);
        }

        /// <summary>
        /// Takes and input level curve, and returns an output level curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="level">This is the level of the input curves</param>
        /// <param name="curve">This is the referece to the curve that will be updated</param>
        public void GetAcousticOutput(int memoryIndex, ModelConsumerType modelConsumerType, double level, Curve curve)
        {
            this.GetAcoustic_Common(
                memoryIndex, 
                AudiologyModelCalculationType.Output, 
                modelConsumerType, 
                null, 
                0, 
                new Dictionary<int, Curve>() { { (int)level, curve } });
        }

        /// <summary>
        /// Takes and input level curve, and returns an ActualGain curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="level">This is the level of the input curves</param>
        /// <returns>The output level</returns>
        public Curve GetAcousticGain(int memoryIndex, ModelConsumerType modelConsumerType, double level)
        {
            Curve realGain = this.GetInputResolutionCurve();
            
            this.GetAcousticGain(memoryIndex, modelConsumerType, level, realGain);

            return realGain;
        }

        /// <summary>
        /// Takes and input level curve, and returns an ActualGain curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="level">This is the level of the input curves</param>
        /// <param name="curve">This is the curve that will be added</param>
        public void GetAcousticGain(int memoryIndex, ModelConsumerType modelConsumerType, double level, Curve curve)
        {
            this.GetAcoustic_Common(
                memoryIndex, 
                AudiologyModelCalculationType.ActualGain, 
                modelConsumerType, 
                null, 
                0, 
                new Dictionary<int, Curve>() { { (int)level, curve } });
        }

        /// <summary>
        /// Takes and input level curve, and returns an ActualGain curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="softCurve">the soft curve to use for calculating</param>
        /// <param name="averageCurve">the average curve to use for calculating</param>
        /// <param name="loudCurve">the loud curve to use for calculating</param>
        /// <param name="headRoomCurve">the headRoom curve to use for calculating</param>
        public void GetAcousticGain(int memoryIndex, ModelConsumerType modelConsumerType, Curve softCurve, Curve averageCurve, Curve loudCurve, Curve headRoomCurve)
        {
            this.GetAcoustic_Common(memoryIndex, AudiologyModelCalculationType.ActualGain, modelConsumerType, null, 0, new Dictionary<int, Curve>() { { this.GetInputLevelFromEnum(InputLevel.Soft, memoryIndex), softCurve }, { this.GetInputLevelFromEnum(InputLevel.Average, memoryIndex), averageCurve }, { this.GetInputLevelFromEnum(InputLevel.Loud, memoryIndex), loudCurve }, { this.GetInputLevelFromEnum(InputLevel.Headroom, memoryIndex), headRoomCurve } });
        }

        /// <summary>
        /// Method to get the AcousticGain from AidShapeTofit
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="inputLevel">This is the level of the input curves, as an Enum</param>
        /// <param name="frequency">This is frequency where we want to get the gain</param>
        /// <returns>The gain</returns>
        public double GetAcousticGain(int memoryIndex, ModelConsumerType modelConsumerType, InputLevel inputLevel, int frequency)
        {
            return GetAcousticGain(memoryIndex, modelConsumerType, GetInputLevelFromEnum(inputLevel, memoryIndex), frequency);
        }

        /// <summary>
        /// Method to get the AcousticGain from AidShapeTofit
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="inputLevel">This is the level of the input curves, as an Enum</param>
        /// <param name="curve">Curve to use for comparison</param>
        public void GetAcousticGain(int memoryIndex, ModelConsumerType modelConsumerType, InputLevel inputLevel, Curve curve)
        {
            GetAcousticGain(memoryIndex, modelConsumerType, GetInputLevelFromEnum(inputLevel, memoryIndex), curve);
        }

        /// <summary>
        /// Takes and input level curve, and returns an ActualGain curve, in respect to the requested memory
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="modelConsumerType">The type of model consumer Instrument or Client.</param>
        /// <param name="level">This is the level of the input curves</param>
        /// <param name="frequency">This is the frequency where we want to get the gain</param>
        /// <returns>The output level</returns>>
        public double GetAcousticGain(int memoryIndex, ModelConsumerType modelConsumerType, double level, int frequency)
        {
            Curve curve = new Curve();
            // A single-point curve makes the model calculate just this one frequency. The seeded 0
            // is what comes back if no value is written for it.
            curve.Add(frequency, 0d);// Hard coding to 0 just incase the key doesnt exist in the list.

            this.GetAcousticGain(memoryIndex, modelConsumerType, level, curve);

            return curve[frequency];
        }

        /// <summary>
        /// Method to get the MaxOutputOCLCurve curve shape
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <returns>Max Output OCL curve</returns>
        public Curve GetMaxOutputOCLCurve(int memoryIndex)
        {
            if (this.m_modelAdapter != null)
            {
                return this.m_modelAdapter.GetMaxOutputOCLDisplayCurve(memoryIndex);
            }

            return null;
        }

        /// <summary>
        /// Gets the current AudiologyMetaData
        /// </summary>
        /// <returns>Metadata object</returns>
        public AudiologyMetadata GetAudiologyMetadata()
        {
            // Vent, connector and earbud come from the acoustic option only for earwax-management
            // instruments that already have one. Otherwise the metadata uses Occluded and the
            // defaults.
            var useConnectorBasedLogic = this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement) && this.IsAcousticOptionWithVentInitialized;

            ModelingVent vent = ModelingVent.Occluded;
            Connector connector = default(Connector);
            EarbudType earbudType = default(EarbudType);

            if (useConnectorBasedLogic)
            {
                vent = this.AcousticOptionWithVent.Vent;
                connector = this.AcousticOptionWithVent.ConnectorType;
                earbudType = this.AcousticOptionWithVent.EarbudType;
            }

            var metaData = new AudiologyMetadata(
                this.AcousticPlumbingItem,
                (Style)this.m_parentInstrument.Definition.AudiologyInstrumentConfig.StyleID,
                (FitDepth)this.m_parentInstrument.Definition.AudiologyInstrumentConfig.FitDepthID,
                (ProductFamily)this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID,
                ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).FittingFormula,
                this.CurrentRECDType,
                this.CurrentREUGType,
                this.CurrentClientType,
                this.m_birthDate,
                vent,
                this.OpenEar,
                CloneMeasuredRECDInterpolatedCurve(),
                AdvancedRealEarModelError,
                this.CustomRECD.CustomCorrectionCurve,
                this.CustomREUG.CustomCorrectionCurve,
                this.m_dslv5Wrapper,
                this.Gender,
                connector,
                default(Transducer_Type));

            // Metadata gets a callback instead of a value, so the insert RECD is built only if a
            // calculation asks for it.
            metaData.GetCachedInsertRECD = GetCachedInsertRECD;
            metaData.ReceiverPartName = ((AudiologyInstrumentBase)this.m_parentInstrument).GetReceiverPartName();
            metaData.EarbudType = earbudType;
            metaData.ChannelCount = this.m_parentInstrument.Definition.ChannelCount;

            return metaData;
        }

        /// <summary>
        /// track the previously used REM curve type
        /// </summary>
        private Recd_Type _currentRECDType;

        /// <summary>
        /// Gets or sets the currenly used REM Type.
        /// This is used for which standard to use for clients <br />
        /// If you are providing data to the model you must use one of these as matching <br />
        /// clients will be using the average.
        /// </summary>
        public Recd_Type CurrentRECDType
        {
            get { return this._currentRECDType; }
            set
            {
                // The cached insert RECD is cleared only when the type actually changes.
                if (this._currentRECDType != value)
                {
                    this.m_cachedInsertRECD = null;
                }

                this._currentRECDType = value;
            }
        }

        /// <summary>
        /// Gets a curve with the RECD correction curve for the currently used REM TYPE
        /// This is used for which standard to use for clients <br />
        /// If you are providing data to the model you must use one of these as matching <br />
        /// clients will be using the average.
        /// </summary>
        public Curve GetCurrentlyUsedRecdCurve
        {
            get
            {
                return this.Transformation.CorrectAudilogyCurveUsingRECD(GetAudiologyMetadata());
            }
        }

        /// <summary>
        /// Gets a curve with the InsertRECD correction curve for the currently used REM TYPE.
        /// This will be identical to the GetCurrentlyUsedRecdCurve except when it is being used 
        /// with a Verifit 2 and the headset selected for measuring is "ITC Environmental Mic"
        /// </summary>
        public Curve GetCurrentlyUsedInsertRECDCurve
        {
            get
            {
                return GetCachedInsertRECD();
            }
        }

        /// <summary>
        /// Gets a curve with the VentInData correction curve for the currently REM TYPE.
        /// </summary>
        public Curve GetCurrentlyUsedVentInCurve
        {
            get
            {
                return this.Transformation.GetVentInData(GetAudiologyMetadata());
            }
        }

        /// <summary>
        /// Gets an average correction curve for the RECD.
        /// </summary>
        /// <returns>The Average Recd Correction Curve</returns>
        public Curve GetAverageRecdCurve()
        {
            AudiologyMetadata modelMetaData = this.GetAudiologyMetadata();
            modelMetaData.RecdType = Recd_Type.Average;
            return this.Transformation.CorrectAudilogyCurveUsingRECD(modelMetaData);
        }

        /// <summary>
        /// Gets or sets the currently used REUG Type.
        /// </summary>
        public Reug_Type CurrentREUGType { get; set; }

        /// <summary>
        /// Gets a curve with the REUG correction curve for the currently used REUG TYPE
        /// If you are providing data to the model you must use one of these as matching
        /// clients will be using average values.
        /// </summary>
        public Curve GetCurrentlyUsedReugCurve
        {
            get
            {
                return this.Transformation.CorrectAudilogyCurveUsingREUG(GetAudiologyMetadata());
            }
        }

        /// <summary>
        /// Gets an average correction curve for the REUG Curve.
        /// </summary>
        /// <returns>The Average REUG Correction Curve</returns>
        public Curve GetAverageReugCurve()
        {
            AudiologyMetadata modelMetaData = this.GetAudiologyMetadata();
            modelMetaData.ReugType = Reug_Type.Average;
            return this.Transformation.CorrectAudilogyCurveUsingREUG(modelMetaData);
        }

        /// <summary>
        /// Gets a curve with the MLE correction curve for the CIC enum in output
        /// </summary>
        public Curve GetMLE
        {
            get
            {
                return this.Transformation.CorrectAudilogyCurveUsingMLE(GetAudiologyMetadata());
            }
        }

        /// <summary>
        /// Method used for Realtime Data.
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <param name="inputLevels">The array of values representing each channel/band on the input</param>
        /// <param name="outputLevels">The array of values representing each channel/band on the output</param>
        /// <returns>The output levels, with the client corrections applied</returns>
        public double[] ApplyCorrectionsForRealTimeData(int memoryIndex, double[] inputLevels, double[] outputLevels)
        {
            return this.m_modelAdapter.ApplyCorrectionsForRealTimeData(this.GetAudiologyMetadata(), memoryIndex, inputLevels, outputLevels);
        }

        /// <summary>
        /// Method used for Realtime Data.
        /// </summary>
        /// <param name="inputLevels">The array of values representing each channel/band on the input</param>
        /// <param name="outputLevels">The array of values representing each channel/band on the output</param>
        /// <returns>The output levels, with the client corrections applied</returns>
        public double[] ApplyCorrectionsForRealTimeData(double[] inputLevels, double[] outputLevels)
        {
            return this.m_modelAdapter.ApplyCorrectionsForRealTimeData(this.GetAudiologyMetadata(), inputLevels, outputLevels);
        }

        /// <summary>
        /// Event to notify objects that the model has been changed
        /// </summary>
        public event ModelChangedEventHandler ModelChanged;

        /// <summary>
        /// Method called by the MECO/Turnkey view model when the reserve gain adjustment changes 
        /// to ensure to target information is recalculated and updated on the firmware.
        /// </summary>
        public void ForceMusicTargetRecalculationForReserveGainChange()
        {
            // Only music memories are marked for update and recalculated.
            foreach (var memory in this.m_parentInstrument.BaseMemories)
            {
                if (memory.IsMusicMECOMemory())
                {
                    memory.DoGainTargetsNeedUpdate = true;
                    memory.UpdateMusicMECOGainTargets();
                }
            }
        }

        /// <summary>
        /// Fire model change event<br />
        /// Anytime the Model is changed and you would like the graphs to reflect that change,<br />
        /// then you should call this method. You should never have to know about or call this<br />
        /// method in any fashion.
        /// </summary>
        private void GlobalInputHasChanged()
        {
            // Inside an adjustment transaction the adapter raises the change per memory, and this
            // model's own event is not raised directly.
            if (((AudiologyInstrumentBase)this.m_parentInstrument).CurrentlyInAdjustmentChangeTransaction)
            {
                foreach (IMemory memory in this.m_parentInstrument.Memories)
                {
                    this.m_modelAdapter.ManuallyFireModelChangedEvent(memory.MemoryIndex);
                }
                
                return;
            }

            if (this.ModelChanged != null)
            {
                foreach (IMemory memory in this.m_parentInstrument.Memories)
                {
                    this.ModelChanged.Invoke(this, new ModelChangedEventArgs(memory.MemoryIndex));
                }
            }
        }

        /// <summary>
        /// Forwards the model to notify listeners, anytime the Model has changed and 
        /// the graphs need to be updated.
        /// </summary>
        /// <param name="sender">Who is telling us</param>
        /// <param name="e">The Arguments...</param>
        private void m_modelAdapter_ModelChanged(object sender, ModelChangedEventArgs e)
        {
            if (this.ModelChanged != null)
            {
                this.ModelChanged.Invoke(this, e);
            }
        }
        /// <summary>
        /// Wires the model changed event
        /// </summary>
        /// <param name="memoryIndex">memory</param>
        public void OnSpatialHearingChanged(int memoryIndex)
        {
            this.FireEventsForSpatialHearingChanged(memoryIndex);
        }

        /// <summary>
        /// Event to notify objects that the SpatialHearingStatusChanged in3G has changed.
        /// </summary>
        public event ModelChangedEventHandler SpatialHearingStatusChanged;

        /// <summary>
        /// Method to fire MSG curve changed event and spatial hearing status event since the visibility of graph for 
        /// 3G Memory depends on both.For instance, if we update GRIN via EasyLink when spatial hearing is turned off, 
        /// no event get fired since the curves dont get calculated making everything dependent on the MSG curve buggy.
        /// </summary>
        private void FireEventsForSpatialHearingChanged(int memoryIndex)
        {
            if (this.SpatialHearingStatusChanged != null)
            {
                this.SpatialHearingStatusChanged.Invoke(this, new ModelChangedEventArgs(memoryIndex));
            }

            if (this.MSGCurvesChanged != null)
            {
                this.MSGCurvesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event to notify objects that the SpatialHearingEnabledChanged in3G has changed.
        /// </summary>
        public event ModelChangedEventHandler SpatialHearingEnabledChanged;

        /// <summary>
        /// Wires the spatial hearing enabled event
        /// </summary>
        /// <param name="memoryIndex">memory</param>
        public void OnSpatialHearingEnabledChanged(int memoryIndex)
        {
            if (this.SpatialHearingEnabledChanged != null)
            {
                this.SpatialHearingEnabledChanged.Invoke(this, new ModelChangedEventArgs(memoryIndex));
            }
        }

        /// <summary>
        /// Property that indicates whether or not to use the measured RECD
        /// </summary>
        public bool UseMeasuredRECD
        {
            get
            {
                // The first read subscribes to the MDA and copies its value in. Assigning that
                // value can write it back to the MDA and raise a model change, but only if it
                // differs from the field's default.
                if (!this.m_subscribedToUseMeasuredRECDChangedEvent)
                {
                    IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
                    fittingMda.UseMeasuredRECDChanged += this.FittingMda_UseMeasuredRECDChanged;
                    this.m_subscribedToUseMeasuredRECDChangedEvent = true;
                    this.UseMeasuredRECD = fittingMda.UseMeasuredRECD;
                }

                return this.m_useMeasuredRECD;
            }

            set
            {
                // Equal values return early. This stops the MDA changed event from writing back to
                // this setter in a loop.
                if (value != this.m_useMeasuredRECD)
                {
                    this.m_useMeasuredRECD = value;
                    ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).UseMeasuredRECD = this.m_useMeasuredRECD;
                    this.GlobalInputHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets the MSG frequencies
        /// </summary>
        public int[] MSGFrequencies
        {
            get { return this.ModelAdapter.MSGFrequencies; }
        }

        /// <summary>
        /// Gets the intepolated curve data that was obtained via real ear measurements of RECD.
        /// The interpolation is done using a linear tranform for the first two octaves and a log transform for everything above 1K
        /// </summary>
        public Curve MeasuredRECDInterpolatedCurve
        {
            get
            {
                return this.m_measuredRECDInterpolatedCurve;
            }
        }

        /// <summary>
        /// Gets the actual curve data that was obtained via real ear measurements of RECD.
        /// </summary>
        public Curve RECDMeasuredCurve
        {
            get
            {
                return this.m_measuredRawRECDFromAid;
            }
        }

        /// <summary>
        /// Method indicating that the UseMeasuredRECD property changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void FittingMda_UseMeasuredRECDChanged(object sender, EventArgs e)
        {
            IFittingMdaV1 fittingMda = (IFittingMdaV1)m_parentInstrument.FittingMDA;
            this.UseMeasuredRECD = fittingMda.UseMeasuredRECD;
        }

        /// <summary>
        /// Clears the RECD curve, should only be called when we want to clear all
        /// RECD measurement data, such as when the fitting formula is changed.
        /// </summary>
        public void ClearRECDMeasuredCurve()
        {
            // Nothing happens, and no event fires, when there is no raw curve. The interpolated
            // curve is not cleared in that case either.
            if (this.m_measuredRawRECDFromAid != null)
            {
                this.ModelAdapter.ClearRECDAvailableFlag();
                this.m_measuredRECDInterpolatedCurve = null;
                this.SetRECDMeasuredCurveAndFireChangedEvent(null);
            }
        }

        /// <summary>
        /// Given a curve sets in into engineering but does not pull it back out.
        /// </summary>
        /// <param name="RECDCurve">REM data (RECD)</param>
        public void PushRECDMeasuredCurveIntoEngineering(Curve RECDCurve)
        {
            this.ModelAdapter.PushRECDMeasuredCurveIntoEngineering(RECDCurve);
        }
        
        /// <summary>
        /// Loads the measured RECD curve from engineering and fires the changed event.
        /// </summary>
        public void LoadRECDMeasuredCurveFromEngineering()
        {
            Curve curve = null;
            curve = this.ModelAdapter.GetRECDMeasuredCurve();
            this.SetRECDMeasuredCurveAndFireChangedEvent(curve);
        }

        /// <summary>
        /// Sets the curve into Tatra and into the REM for REM Measured Data and Fires the Changed event
        /// </summary>
        /// <param name="curve">curve to set.</param>
        private void SetRECDMeasuredCurveAndFireChangedEvent(Curve curve)
        {
            this.m_measuredRawRECDFromAid = curve;

            if (this.m_measuredRawRECDFromAid != null)     
            {
                //// Set the interpolated curve - do not manipulate the actual measured curve 
                this.m_measuredRECDInterpolatedCurve = this.m_measuredRawRECDFromAid.Clone() as Curve;

                if (this.m_measuredRECDInterpolatedCurve != null)
                {
                    // The 125, 250 and 750 Hz points are only added when the measurement lacks
                    // them. Existing measured values there are kept.
                    if (!this.m_measuredRECDInterpolatedCurve.ContainsKey(125))
                    {
                        this.m_measuredRECDInterpolatedCurve.Add(125, Constants.UNUSED_DATA);
                    }

                    if (!this.m_measuredRECDInterpolatedCurve.ContainsKey(250))
                    {
                        this.m_measuredRECDInterpolatedCurve.Add(250, Constants.UNUSED_DATA);
                    }

                    if (!this.m_measuredRECDInterpolatedCurve.ContainsKey(750))
                    {
                        this.m_measuredRECDInterpolatedCurve.Add(750, Constants.UNUSED_DATA);
                    }

                    //// NOTE: Need to add a point in the interpolated curve so DevEasyLink reconizes it as a hand set RECD curve and not the 
                    //// AutoRECD
                    this.m_measuredRECDInterpolatedCurve[HEADROOM_CURVE_INPUT] = Constants.UNUSED_DATA;                    

                    //// There is a bug in DSLV5.sdll that makes it produce wrong values at these frequencies when the input is headroom.
                    //// Because headrrom produces low output values at low frequencies.
                    this.m_measuredRECDInterpolatedCurve[300] = Constants.UNUSED_DATA;
                    this.m_measuredRECDInterpolatedCurve[400] = Constants.UNUSED_DATA;
                    this.m_measuredRECDInterpolatedCurve[600] = Constants.UNUSED_DATA;
                    this.m_measuredRECDInterpolatedCurve[700] = Constants.UNUSED_DATA;
                    this.m_measuredRECDInterpolatedCurve[800] = Constants.UNUSED_DATA;
                    this.m_measuredRECDInterpolatedCurve[900] = Constants.UNUSED_DATA;               

                    // Interpolation runs after all the points above have been set to -32767, so it
                    // covers the added and overwritten points together.
                    this.m_measuredRECDInterpolatedCurve.InterpolateMissingUsingLog10();

                    // For an occluded fit, negative values at or below 1500 Hz are raised. They
                    // take the 1500 Hz value when that value is not positive, and 0 otherwise. For
                    // example, with -3 at 500 Hz and -1 at 1500 Hz, 500 Hz becomes -1; with +2 at
                    // 1500 Hz it becomes 0.
                    if (!this.OpenEar)
                    {
                        var occludedCurve = this.m_measuredRECDInterpolatedCurve.GetKeysInFrequencyRange(0, 1500);
                        foreach (var item in occludedCurve)
                        {
                            if (this.m_measuredRECDInterpolatedCurve[item] < 0)
                            {
                                // This reads the 1500 Hz key, which must be present after
                                // interpolation.
                                if (this.m_measuredRECDInterpolatedCurve[1500] <= 0)
                                {
                                    this.m_measuredRECDInterpolatedCurve[item] = this.m_measuredRECDInterpolatedCurve[1500];
                                }
                                else
                                {                                    
                                    this.m_measuredRECDInterpolatedCurve[item] = 0;
                                }
                            }
                        }
                    }
                }

                IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
                // The measured-RECD flag is re-read from the MDA only when a curve is present.
                // Clearing to null leaves the flag as it was.
                this.UseMeasuredRECD = fittingMda.UseMeasuredRECD;
            }

            if (this.RECDMeasuredCurveChanged != null)
            {
                this.RECDMeasuredCurveChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true if the curve exists in engineering
        /// </summary>
        /// <returns> True if the curve exists in engineering </returns>
        public bool IsRECDMeasuredCurveDataAvailable()
        {
            return this.ModelAdapter.IsRECDMeasuredCurveDataAvailable();
        }

        /// <summary>
        /// This method will copy all the relevant real ear measurement data
        /// from the soruce and copy to this model
        /// </summary>
        /// <param name="sourceModel">The model that contains data we want</param>
        public void CopyRealEarMeasurementDataInto(Model sourceModel)
        {
            if (sourceModel != null)
            {
                // The source serializes into an empty array, so its length cell is at index 0,
                // which is where the reader starts.
                string[] serializedData = new string[0];
                sourceModel.SerializeRECDMeasuredCurve(ref serializedData);
                this.DeserializeRECDMeasuredCurve(serializedData, 0);
            }
        }

        /// <summary>
        /// Process the Desired REM Response - Get the Desired Response from the AidshapeFile and
        /// run the calculations to determine the REUG, REUG Curve and the TargetRMLRefferenceCurve
        /// and push the values to Engineering    
        /// </summary>
        public void ProcessDesiredREMResponseQualityFile()
        {
            this.m_modelAdapter.ProcessDesiredREMResponseQualityFile();
        }

        /// <summary>
        /// Returns a clone of the interpolated curve
        /// </summary>
        /// <returns>cloned curve</returns>
        private Curve CloneMeasuredRECDInterpolatedCurve()
        {
            return this.m_measuredRECDInterpolatedCurve != null && this.m_measuredRECDInterpolatedCurve.Count > 0 ? this.m_measuredRECDInterpolatedCurve.Clone() as Curve : null;
        }

        #region Event Handlers

        /// <summary>
        /// This event is raised whenever the RECD data changes.
        /// </summary>
        public event EventHandler RECDMeasuredCurveChanged;

        #endregion

        #region Advanced Real Ear Measurements

        /// <summary>
        /// Gets the low frequency used for the advanced real ear leak check.
        /// </summary>
        public int ARE_LeakCheckLowFrequency
        {
            get { return this.m_ARE_LeakCheckLowFrequency; }
        }

        /// <summary>
        /// Gets a value indicating whether or not we have to use the advanced real ear model error.
        /// </summary>
        public bool UseAdvancedRealEarModelError
        {
            get
            {
                // The subscription is created lazily, as for UseMeasuredRECD. Reading the property
                // the first time may raise a model change.
                if (!this.m_subscribedToUseAdvancedRealEarModelErrorChangedEvent)
                {
                    IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
                    fittingMda.UseAdvancedRealEarModelErrorChanged += this.FittingMda_UseAdvancedRealEarModelErrorChanged;
                    this.m_subscribedToUseAdvancedRealEarModelErrorChangedEvent = true;
                    this.UseAdvancedRealEarModelError = fittingMda.UseAdvancedRealEarModelError;
                }

                return this.m_useAdvancedRealEarModelError;
            }

            set
            {
                // Equal values return early. This breaks the loop between this setter and the MDA
                // changed handler.
                if (value == this.m_useAdvancedRealEarModelError)
                {
                    return;
                }

                this.m_useAdvancedRealEarModelError = value;
                ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).UseAdvancedRealEarModelError = this.m_useAdvancedRealEarModelError;
                this.GlobalInputHasChanged();
            }
        }

        /// <summary>
        /// Method indicating that the UseAdvancedRealEarModelError property changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void FittingMda_UseAdvancedRealEarModelErrorChanged(object sender, EventArgs e)
        {
            IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
            this.UseAdvancedRealEarModelError = fittingMda.UseAdvancedRealEarModelError;
        }

        /// <summary>
        /// Gets the advanced real ear model error.
        /// </summary>
        public Curve AdvancedRealEarModelError
        {
            // A clone is returned so callers cannot change the stored error.
            // GetAdvancedRealEarModelError returns the stored instance itself.
            get { return this.m_advancedRealEarModelError != null ? this.m_advancedRealEarModelError.Clone() as Curve : null; }
        }

        /// <summary>
        /// Gets the advanced real ear model error.
        /// </summary>
        public Curve GetAdvancedRealEarModelError()
        {
            return this.m_advancedRealEarModelError;
        }


        /// <summary>
        /// OBLITER-1499: this is the dictionary that can have the pure SPL responses
        /// </summary>
        public IDictionary<InputLevel, Curve> AdvancedRealEarResponses
        {
            get
            {
                Dictionary<InputLevel, Curve> responses = null;
                if (this.m_advancedRealEarResponses != null)
                {
                    responses = new Dictionary<InputLevel, Curve>();
                    foreach (var kvp in this.m_advancedRealEarResponses)
                    {
                        // Each response is cloned before AddDirectPath changes it. The stored
                        // responses stay raw.
                        responses.Add(kvp.Key, kvp.Value.Clone() as Curve);
                    }
                }
                if (responses != null)
                {
                    foreach (InputLevel level in responses.Keys)
                    {
                        // GetInputLevelFromEnum without a memory index ignores music memories. It
                        // throws for a level enum it does not know.
                        AddDirectPath(this.GetInputLevelFromEnum(level), responses[level], this.m_inputStimulus, new Dictionary<string, Curve>());
                    }
                }

                return responses;
            }
        }

        /// <summary>
        /// Gets the Advanced Real Ear Responses without adding the direct path ("raw" advanced responses).
        /// </summary>
        /// <returns>A dictionary of Advanced Real Ear response curves.</returns>
        public Dictionary<InputLevel, Curve> GetAdvanceRealEarResponsesWithoutAddingDirectPath()
        {
            // This returns the live dictionary, not a copy. Changing it changes the model's stored
            // responses.
            return this.m_advancedRealEarResponses;
        }


        #region Advanced Real Ear Measurements: curve trackers for verification

        /// <summary>
        /// Gets or sets the most recent set of input stimulus curve trackers
        /// </summary>
        public AREInputStimulusCurveTrackers MostRecentAREInputStimulusCurveTrackers { get; set; }

        /// <summary>
        /// Gets the measure only trackers
        /// </summary>
        public MeasureOnlyCurveTrackers MeasureOnlyCurveTrackers { get; private set; }

        /// <summary>
        /// Gets the input stimulus trackers of the first pass
        /// </summary>
        public AREInputStimulusCurveTrackers AREInputStimulusCurveTrackers1 { get; private set; }

        /// <summary>
        /// Gets the input stimulus trackers of the second pass
        /// </summary>
        public AREInputStimulusCurveTrackers AREInputStimulusCurveTrackers2 { get; private set; }

        /// <summary>
        /// 1st Measure and Calcualte Error Curve Trackers
        /// </summary>
        public FirstMeasureAndCalculateErrorCurveTrackers FirstMeasureAndCalculateErrorCurveTrackers { get; private set; }

        /// <summary>
        /// Second Measure Curve Trackers
        /// </summary>
        public SecondMeasureCurveTrackers SecondMeasureCurveTrackers { get; private set; }

        /// <summary>
        /// Deserialize Response Curve Trackers
        /// </summary>
        public DeserializeResponseCurveTrackers DeserializeResponseCurveTrackers { get; private set; }

        /// <summary>
        /// Deserialize Error Curve Trackers
        /// </summary>
        public DeserializeErrorCurveTrackers DeserializeErrorCurveTrackers { get; private set; }

        /// <summary>
        /// Load ARE Values Curve Trackers
        /// </summary>
        public LoadAREFromReadCurveTrackers LoadAREFromReadCurveTrackers { get; private set; }

        /// <summary>
        /// Gets the reload ARE Model Error after Failure values curve trackers.
        /// </summary>
        public ReloadAREModelErrorAfterFailureCurveTrackers ReloadAREModelErrorAfterFailureCurveTrackers { get; private set; }

        #endregion

        /// <summary>
        /// Method that measures the ARE Curves and pushes it to the Eninering but doesnt do any calulations.
        /// </summary>
        public IDictionary<InputLevel, Curve> GetAdvancedRealEarMeasureOnlyResults()
        {
            this.MeasureOnlyCurveTrackers = new MeasureOnlyCurveTrackers();
            if (this.MostRecentAREInputStimulusCurveTrackers!=null)
            {
                this.MeasureOnlyCurveTrackers.StimulusFactors = this.MostRecentAREInputStimulusCurveTrackers.StimulusFactors;
            }            

            this.MeasureOnlyCurveTrackers.LoadResponses = new Dictionary<string, Curve>();
            IDictionary<InputLevel, Curve> advancedRealEarResponses = this.m_modelAdapter.GetAdvancedRealEarResponsesFromAREDataManager(true, this.MeasureOnlyCurveTrackers.LoadResponses);

            if (advancedRealEarResponses != null)
            {
                foreach (InputLevel level in advancedRealEarResponses.Keys)
                {
                    AddDirectPath(this.GetInputLevelFromEnum(level), advancedRealEarResponses[level], this.m_inputStimulus, new Dictionary<string, Curve>());
                }
            }

            return advancedRealEarResponses;
        }

        /// <summary>
        /// This method will procide the model such that it is all ready to perform the ARE measurment.
        /// This includes defaulting it to a stimulus of flat, since we do not want the stimulus factors applied.
        /// This also sets all of the single band adjustments to their nominal/prescription value, and removes any
        /// of the target gain being matched in real time while we measure the REM.
        /// </summary>
        public void InitModelForARE()
        {
            // All position changes happen inside one adjustment transaction. While it is open,
            // GlobalInputHasChanged only asks the adapter to fire per-memory events.
            using (var adjTransaction = this.m_parentInstrument.BeginAdjustmentChangeTransaction())
            {
                var tempRealEarMode = m_inputStimulus;
                var tempRealEarCoupler = m_coupler;
                try
                {
                    this.SetInputStimulusWithOutEvents(InputStimulus.Flat);
                    this.SetCouplerWithOutEvents(Coupler.REUM);

                    //need to make sure we dont move the FOG to take advantage of HH, since this is OBL specific. 
                    var gainInNfold = new Curve(new[] { HEADROOM_CURVE_INPUT });
                    this.GetAcousticGain(0, ModelConsumerType.Instrument, this.AverageInputLevel, gainInNfold);
                    var adjustment = this.m_parentInstrument.Memories[0].Bands[0].Adjustment;
                    var adjustmentDirectionChanged = false;
                    // The first band's position is stepped down one at a time until the gain at
                    // key HEADROOM_CURVE_INPUT (200) rises above 21 dB. HEADROOM_CURVE_INPUT is
                    // used here as a frequency key, not as an input level.
                    while (gainInNfold[HEADROOM_CURVE_INPUT] <= 21)
                    {
                        var oldHH = gainInNfold[HEADROOM_CURVE_INPUT];
                        adjustment.Position--;  
                        adjustmentDirectionChanged = true;

                        this.m_parentInstrument.Model.GetAcousticGain(0, ModelConsumerType.Instrument, this.AverageInputLevel, gainInNfold);
                        
                        // If the gain stops changing, the adjustment is taken to have reached its
                        // limit and the loop ends rather than spinning forever.
                        if (oldHH == gainInNfold[HEADROOM_CURVE_INPUT])
                        {
                            break;
                        }
                    }

                    //// Put HH back to what it was.
                    if (adjustmentDirectionChanged && gainInNfold[HEADROOM_CURVE_INPUT] > 21)
                    {
                        adjustment.Position++;
                    }

                    // same for MPO now...
                    gainInNfold = new Curve(new[] { 500 });
                    var mpoAdjustmentDirectionChanged = false;
                    this.GetAcousticGain(0, ModelConsumerType.Instrument, this.AverageInputLevel, gainInNfold);
                    var mpoAdjustment = this.m_parentInstrument.Memories[0].Bands[1].Adjustment;
                    // The same stepping is done on the second band, watching the gain at 500 Hz
                    // against 22 dB.
                    while (gainInNfold[500] <= 22)
                    {
                        var oldMPO = gainInNfold[500];
                        mpoAdjustment.Position--;
                        mpoAdjustmentDirectionChanged = true;

                        this.m_parentInstrument.Model.GetAcousticGain(0, ModelConsumerType.Instrument, this.AverageInputLevel, gainInNfold);                                             
                        if (oldMPO == gainInNfold[500])
                        {
                            break;
                        }
                    }

                    //// Put MPO back to what it was.
                    if (mpoAdjustmentDirectionChanged && gainInNfold[500] > 22)
                    {
                        mpoAdjustment.Position++;
                    }

                    // If the first band was moved, it is then stepped back up while the gain stays
                    // above 21 dB. The loop stops when a step no longer changes the gain.
                    if (adjustmentDirectionChanged)
                    {
                        // This time to to target
                        gainInNfold = new Curve(new[] { HEADROOM_CURVE_INPUT });
                        this.m_parentInstrument.Model.GetAcousticGain(0, ModelConsumerType.Instrument, this.AverageInputLevel, gainInNfold);
                        
                        // work up to target
                        while (gainInNfold[HEADROOM_CURVE_INPUT] > 21)
                        {
                            var HHResult = gainInNfold[HEADROOM_CURVE_INPUT];
                            adjustment.Position++;

                            this.m_parentInstrument.Model.GetAcousticGain(0, ModelConsumerType.Instrument, this.AverageInputLevel, gainInNfold);
                            
                            if (HHResult == gainInNfold[HEADROOM_CURVE_INPUT])
                            {
                                break;
                            }
                        }
                    }

                    // If this is an ML instrument, set its MaxOutput to max and make sure it stays there until it is done --
                    // so as not to mess up the measured RECD
                    foreach (var channel in
                        this.m_parentInstrument.Memories[0].Channels.Where(channel => channel.Adjustments["MaxOutput"] != null))
                    {
                        channel.Adjustments["MaxOutput"].SetToMax();
                    }
                }
                finally
                {
                    // The coupler and stimulus were switched without events, so they are put back
                    // the same way. Listeners never see the temporary Flat/REUM state.
                    this.SetCouplerWithOutEvents(tempRealEarCoupler);
                    this.SetInputStimulusWithOutEvents(tempRealEarMode);
                }
            }
        }

        /// <summary>
        /// This method will pull the 3 measurments from the REM Saftware (retrieve from DPQ)
        /// Then it will calculate the error between the different levels, and determine those that should be removed.
        /// It will also preform the basic Vent selection with Vent Out Off.
        /// </summary>
        /// <param name="memoryIndex">The index to use for calculations, this should always be 0.</param>
        /// <param name="level">This is the level to set the instrument to when calculating the Vent selection with Vent Out Off</param>
        public void ProcessAdvancedRealEarMeasureAndMatchFirstPass(int memoryIndex, double level)
        {
            var curveTracker = new FirstMeasureAndCalculateErrorCurveTrackers();

            IDictionary<InputLevel, Curve> responses = this.ModelAdapter.GetAdvancedRealEarResponsesFromAREDataManager(true, curveTracker.LoadResponses);
            // Only the average response is required; soft and loud may be missing.
            if (!responses.ContainsKey(InputLevel.Average))
            {
                throw new AudiologyException("Average measured response is null (this should never happen); cannot calculate Model Error curve.");
            }

            var measuredResponse = (Curve)responses[InputLevel.Average].Clone();
            curveTracker.CalculateError.Add("Measured Average", measuredResponse.Clone() as Curve);

            //// Find the Matching inpput level to use for the model prediction.
            var modelMatchingInputLevel = this.GetPredictedCurveForARE(measuredResponse.Keys.ToArray(), memoryIndex, level, true, true);
            curveTracker.CalculateError.Add("Predicted Average", modelMatchingInputLevel.Clone() as Curve);

            ////Subtract the measured response from the expected response to find the "error".                                        
            var errorCurve = measuredResponse.CloneCurve().SubtractCurve(modelMatchingInputLevel);
            curveTracker.CalculateError.Add("Predicted - Measured", errorCurve.Clone() as Curve);

            //// Normalize the error curve
            var normalizationFactor = this.DetermineNormalizationFactor(errorCurve);
            var normalizedErrorCurve = errorCurve.SubtractCurve(normalizationFactor);
            curveTracker.CalculateError.Add("Predicted - Measured (Normalized)", normalizedErrorCurve.Clone() as Curve);

            //// Determine the Vent Selection.
            ModelingVent selectedVent = DetermineVentSelection(normalizedErrorCurve[300]);
            // The setter changes the option only when a different instance is found.
            // GetAcousticOptionWithVent matches on the current option's connector and tube size,
            // so those stay as they were.
            this.AcousticOptionWithVent = this.GetAcousticOptionWithVent(selectedVent);

            //// Get the predicted with vent out off.
            measuredResponse = (Curve)responses[InputLevel.Average].Clone();
            var predictedAverageWithVentOpen = this.GetPredictedCurveForARE(measuredResponse.Keys.ToArray(), memoryIndex, level, true, false);
            curveTracker.CalculateError.Add("Predicted Average With Vent", predictedAverageWithVentOpen.Clone() as Curve);

            //// Subtract the measured response from the expected response to find the "error" with Vents Out On.                                        
            errorCurve = measuredResponse.SubtractCurve(predictedAverageWithVentOpen);
            // Every error point above 6000 Hz is flattened to the 6000 Hz value. For example,
            // errors of 3, 8 and -4 at 6000, 7000 and 8000 become 3, 3 and 3.
            foreach (var freq in errorCurve.Keys.ToArray().Where(freq => freq > 6000))
            {
                errorCurve[freq] = errorCurve[6000];
            }

            curveTracker.CalculateError.Add("Predicted - Measured w/ 6K limit", errorCurve.Clone() as Curve);

            //// Push the error curve into the diagnitics
            this.ModelAdapter.PushAdvancedRealEarModelErrorIntoAREDataManager(errorCurve, curveTracker.StoreError);

            //// Load it back.
            this.LoadAdvancedRealEarModelErrorFromAREDataManager(curveTracker.LoadError);

            this.FirstMeasureAndCalculateErrorCurveTrackers = curveTracker;
            this.AREInputStimulusCurveTrackers1 = this.MostRecentAREInputStimulusCurveTrackers;
        }

        /// <summary>
        /// Method to locate the acoustic option from a set with a given vent.
        /// </summary>
        /// <param name="vent">
        /// The vent desired.
        /// </param>
        /// <returns>
        /// The acoustic option will a vent that matches the vent parameter.
        /// </returns>
        private IAcousticOption GetAcousticOptionWithVent(ModelingVent vent)
        {
            AudiologyInstrumentConfig audiologyConfig = this.m_parentInstrument.Definition.AudiologyInstrumentConfig;
            // Custom products never take Vent5; it is lowered to Vent4 before the search.
            if (audiologyConfig.Style.ConvertToProductType() == ProductType.Custom && vent == ModelingVent.Vent5)
            {
                vent = ModelingVent.Vent4;
            }
            
            // Only options with the same connector and tube size as the current option are
            // considered. The first one with the wanted vent is used.
            foreach (var option in AvailableAcousticOptionsWithVent.Where(a => a.Vent == vent && a.ConnectorType == this.AcousticOptionWithVent.ConnectorType && string.Equals(a.TubeSizeString, this.AcousticOptionWithVent.TubeSizeString)))
            {
                return option; // just grab the first one
            }

            // If no option has the wanted vent, the first Vent4 option with the same connector and
            // tube size is used instead.
            foreach (var option in AvailableAcousticOptionsWithVent.Where(a => a.Vent == ModelingVent.Vent4 && a.ConnectorType == this.AcousticOptionWithVent.ConnectorType && string.Equals(a.TubeSizeString, this.AcousticOptionWithVent.TubeSizeString)))
            {
                return option; // just grab the first one
            }

            // Having neither the wanted vent nor Vent4 among matching options throws.
            throw new Exception("I could not find this vent! " + vent);
        }

        /// <summary>
        /// Method to predict the expected curve for a given input level.
        /// </summary>
        /// <param name="keys">The keys (frequencies) to calculate</param>
        /// <param name="memoryIndex">The memory index to use; this should always 0</param>
        /// <param name="level">The input level to put the instrument/model into.</param>
        /// <param name="ventInDataOff">
        /// Whether or not to turn vent in data off
        /// </param>
        /// <param name="ventOutDataOff">
        /// Whether or not to turn vent out data off
        /// </param>
        /// <returns>The predicted curve</returns>
        private Curve GetPredictedCurveForARE(int[] keys, int memoryIndex, double level, bool ventInDataOff, bool ventOutDataOff)
        {
            var predictedCurve = new Curve(keys);

            var tempRealEarMode = this.m_inputStimulus;
            var tempRealEarCoupler = this.m_coupler;
            var ventInOutDataHolder = this.m_ventInDataOff;
            var ventOutDataOffHolder = this.m_ventOutDataOff;
            this.m_ventOutDataOff = ventOutDataOff;
            this.m_ventInDataOff = ventInDataOff;
            try
            {               
                // The prediction always uses the speech stimulus and the REUM coupler. This is
                // what the measured average response is compared against, whatever the user has
                // selected.
                this.SetInputStimulusWithOutEvents(InputStimulus.Speech);
                this.SetCouplerWithOutEvents(Coupler.REUM);

                // Only the frequencies in keys are calculated. The result therefore lines up point
                // for point with the measured response it is subtracted from.
                this.GetAcousticOutput(memoryIndex, ModelConsumerType.Instrument, level, predictedCurve);                
            }
            finally
            {
                this.SetCouplerWithOutEvents(tempRealEarCoupler);
                this.SetInputStimulusWithOutEvents(tempRealEarMode);
            }

            this.m_ventInDataOff = ventInOutDataHolder;
            this.m_ventOutDataOff = ventOutDataOffHolder;

            return predictedCurve;
        }

        /// <summary>
        /// This method will calculate the Normalization factor used for Advanced Real Ear.
        /// It averages the error from 2500 to 3500 and returns that as a single value.
        /// </summary>
        /// <param name="advancedRealEarModelError">The combined Advanced Real Ear error with overall gain</param>
        /// <returns>A single average value</returns>
        private double DetermineNormalizationFactor(Curve advancedRealEarModelError)
        {
            double normCurveSum = 0.0;
            var normFactor = 0;

            // Eleven points are averaged: 2500, 2600, … 3500. Each must exist in the curve. For
            // example, if every point is -4, the factor is -44/11 = -4.
            for (int i = 2500; i <= 3500; i = i + 100)
            {
                normCurveSum += advancedRealEarModelError[i];
                normFactor++;
            }

            return normCurveSum / normFactor;
        }

        /// <summary>
        /// This method will calculate the appropriate vent given a value.
        /// </summary>
        /// <param name="ventOut">The value at 300 to For Vent Selection</param>
        /// <returns>The Selected Vent.</returns>
        private static ModelingVent DetermineVentSelection(double ventOut)
        {
            // The bands are open below and closed above. For example, -2 gives Vent2, -6 gives
            // Vent3VentOut, and -12 gives Vent4.
            if (ventOut > -2)
            {
                return ModelingVent.Vent1Occluded;
            }
            else if (ventOut > -6 && ventOut <= -2)
            {
                return ModelingVent.Vent2;
            }
            else if (ventOut > -12 && ventOut <= -6)
            {
                return ModelingVent.Vent3VentOut;
            }
            else if (ventOut > -20 && ventOut <= -12)
            {
                return ModelingVent.Vent4;
            }
            else if (ventOut < -20)
            {
                return ModelingVent.Vent5;
            }

            return ModelingVent.Occluded;
        }

        /// <summary>
        /// This method will pull the 3 measurements from the REM Software (retrieve from DPQ)
        /// </summary>
        public void ProcessAdvancedRealEarMeasureAndMatchSecondPass()
        {
            var curveTracker = new SecondMeasureCurveTrackers();
            this.LoadAdvancedRealEarResponsesFromAREDataManager(true, curveTracker.LoadResponses);
            this.SecondMeasureCurveTrackers = curveTracker;
            this.AREInputStimulusCurveTrackers2 = this.MostRecentAREInputStimulusCurveTrackers;

            // This reads m_advancedRealEarResponses directly. It relies on the load above having
            // produced responses, since a null dictionary here would throw.
            IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
            fittingMda.AverageAREInputLevel = this.AverageInputLevel;

            // The soft ARE level is written to the MDA only when a soft response was measured. The
            // average level is always written.
            if (this.m_advancedRealEarResponses.ContainsKey(InputLevel.Soft))
            {
                fittingMda.SoftAREInputLevel = this.SoftInputLevel;
            }                                                               

            this.CommitAdvancedRealEarDataToInstrument();
        }

        /// <summary>
        /// This method will reset the AREDataManageronly when ARE Failed. This is important to have clean model error and responses.
        /// Also this will update the ModelError curve tracker diagnotics.
        /// </summary>
        public void HandleAdvancedRealEarMeasureAndMatchFailure()
        {
            //reinitialize the AREDataManageronly
            this.ModelAdapter.ReInitializeAREDataManager();

            //// Update the curve tracker objects so that we can see the model error state.
            ReloadAREModelErrorAfterFailureCurveTrackers curveTracker = new ReloadAREModelErrorAfterFailureCurveTrackers();
            LoadAdvancedRealEarModelErrorFromAREDataManager(curveTracker.LoadError);
            this.ReloadAREModelErrorAfterFailureCurveTrackers = curveTracker;
           
        }


        /// <summary>
        /// Clears out the Advanced REM data.
        /// </summary>
        public void ClearAdvancedRealEarData()
        {            
            if (this.m_advancedRealEarModelError != null)
            {
                this.SetAdvancedRealEarModelError(null);
            }

            if (this.m_advancedRealEarResponses != null)
            {
                this.SetAdvancedRealEarResponseCurvesAndFireChangedEvent(null);
            }

            this.m_modelAdapter.ClearAdvancedRealEarDataFromAREDataManager();

            this.CommitAdvancedRealEarDataToInstrument();
        }

        /// <summary>
        /// This method will copy all the relevant advanced real ear measurement data
        /// from the soruce and copy to this model
        /// </summary>
        /// <param name="sourceModel">The model that contains data we want</param>
        public void CopyAdvancedRealEarMeasurementDataInto(Model sourceModel)
        {
            if (sourceModel != null)
            {
                IFittingMdaV1 sourceFittingMda = (IFittingMdaV1)sourceModel.m_parentInstrument.FittingMDA;
                IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
                // The ARE input levels are copied first, so the data committed below goes with
                // matching levels.
                fittingMda.SoftAREInputLevel = sourceFittingMda.SoftAREInputLevel;
                fittingMda.AverageAREInputLevel = sourceFittingMda.AverageAREInputLevel;

                // Responses and error are copied through the same string format used for saving.
                // NotReadyToSerialize in the source leaves this model's data unchanged.
                string[] serializedData = new string[0];
                sourceModel.SerializeAdvancedRealEarResponseCurves(ref serializedData);
                this.DeserializeAdvancedRealEarResponseCurves(serializedData, 0);

                serializedData = new string[0];
                sourceModel.SerializeAdvancedRealEarModelErrorCurve(ref serializedData);
                this.DeserializeAdvancedRealEarModelErrorCurve(serializedData, 0);

                this.CommitAdvancedRealEarDataToInstrument();
            }
        }

        /// <summary>
        /// Raised after the advanced real ear data has been pushed to the instrument.
        /// </summary>
        public event EventHandler AdvancedRealEarDataCommittedToInstrument;

        /// <summary>
        /// Takes the Real Ear Data that is in Tatra and saves it to the Instrument, this method should be used instead of the ones in FittingMda
        /// because if we ever need to re-institute patch data we only have to make one change to previeously save 2, but had to be 
        /// changed individually.
        /// </summary>
        private void CommitAdvancedRealEarDataToInstrument()
        {
            // Instruments without real-ear measurement support skip the push and raise no
            // committed event.
            if (!this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
            {
                return;
            }

            this.m_modelAdapter.PushAREDataManagerIntoFirmware();

            if (this.AdvancedRealEarDataCommittedToInstrument != null)
            {
                this.AdvancedRealEarDataCommittedToInstrument.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Load the Model error from Engineering when we Read the device
        /// </summary>    
        public void LoadAdvancedRealEarErrorFromEngineeringOnRead()
        {
            if (this.LoadAREFromReadCurveTrackers == null)
            {
                this.LoadAREFromReadCurveTrackers = new LoadAREFromReadCurveTrackers();
            }

            this.LoadAREFromReadCurveTrackers.LoadError = new Dictionary<string, Curve>();
            this.LoadAdvancedRealEarModelErrorFromAREDataManager(this.LoadAREFromReadCurveTrackers.LoadError);    
        }

        /// <summary>
        /// Load the response from Engineering when we Read the device
        /// </summary>      
        public void LoadAdvancedRealEarResponsesFromEngineeringOnRead()
        {
            if (this.LoadAREFromReadCurveTrackers == null)
            {
                this.LoadAREFromReadCurveTrackers = new LoadAREFromReadCurveTrackers();
            }

            this.LoadAREFromReadCurveTrackers.LoadResponses = new Dictionary<string, Curve>();
            this.LoadAdvancedRealEarResponsesFromAREDataManager(false, this.LoadAREFromReadCurveTrackers.LoadResponses);     
        }

        /// <summary>
        /// Loads the Advanced Real Ear Model Error from the AREDataManager
        /// </summary>
        private void LoadAdvancedRealEarModelErrorFromAREDataManager(Dictionary<string, Curve> curveTracker)
        {
            // This loads whatever the data manager holds; a null result clears the model's error
            // and turns off its use.
            Curve areModelError = this.ModelAdapter.GetAdvancedRealEarModelErrorFromAREDataManager(curveTracker);
            this.SetAdvancedRealEarModelError(areModelError);
        }

        /// <summary>
        /// This private will will give you back the Advanced REM curves after calculating it from the AREDataManager
        /// </summary>
        /// <param name="useModelInputLevels">
        /// Indicates whether or not the model input levels are to be used.
        /// </param>
        /// <param name="curveTracker">
        /// The curve tracker dictionary.
        /// </param>
        private void LoadAdvancedRealEarResponsesFromAREDataManager(bool useModelInputLevels, Dictionary<string, Curve> curveTracker)
        {
            IDictionary<InputLevel, Curve> areResponceCurves = this.ModelAdapter.GetAdvancedRealEarResponsesFromAREDataManager(useModelInputLevels, curveTracker);
            this.SetAdvancedRealEarResponseCurvesAndFireChangedEvent(areResponceCurves);
        }

        /// <summary>
        /// This method will store a curve into the Advance Real Ear Model Error Curve.
        /// </summary>
        /// <param name="modelError">
        /// The curve to set as the model error.
        /// </param>
        private void SetAdvancedRealEarModelError(ICloneable modelError)
        {
            if (modelError != null)
            {
                // A clone is stored, so later changes to the caller's curve do not reach the
                // model.
                this.m_advancedRealEarModelError = modelError.Clone() as Curve;

                IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
                this.UseAdvancedRealEarModelError = fittingMda.UseAdvancedRealEarModelError;
            }
            else
            {
                this.m_advancedRealEarModelError = null;
                // Clearing the error also switches off its use. The setter then writes false to
                // the MDA and raises a model change if it was on.
                this.UseAdvancedRealEarModelError = false;
            }
        }

        /// <summary>
        /// This method will stored a dictionary of responses and fire the changed event.
        /// Clone is called to ensure that the model holds its own copied.
        /// </summary>
        /// <param name="responses">
        /// Dictionary of response curves.
        /// </param>
        private void SetAdvancedRealEarResponseCurvesAndFireChangedEvent(IEnumerable<KeyValuePair<InputLevel, Curve>> responses)
        {
            if (responses != null)
            {
                this.m_advancedRealEarResponses = new Dictionary<InputLevel, Curve>();
                foreach (var response in responses)
                {
                    // Each curve is cloned so the model owns its copies. A null value in the input
                    // would throw here.
                    this.m_advancedRealEarResponses.Add(response.Key, response.Value.Clone() as Curve);
                }
            }
            else
            {
                this.m_advancedRealEarResponses = null;
            }

            if (this.AdvancedRealEarResponsesChanged != null)
            {
                this.AdvancedRealEarResponsesChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event to notify listeners that the responses have changed.
        /// </summary>
        public event EventHandler AdvancedRealEarResponsesChanged;

        #endregion

        #region TubeAttenuationFactor

        /// <summary>
        /// Get the tube attenuation factor (TAF) curve for the current metadata.
        /// </summary>
        /// <returns>
        /// The TAF curve.
        /// </returns>
        public Curve GetTubeAttenuationFactor()
        {
            CurveData curveData = new CurveData();
            return curveData.GetTAFCurve(this.GetAudiologyMetadata());
        }
        #endregion

        #region Acoustic Plumbing

        private bool m_loadParametersForAcousticPlumbingItem = true;
        /// <summary>
        /// Indicates if we should load wind andd gain parameters when the Acouspltic Plumbing Item Changes
        /// </summary>
        public bool LoadParamsOnAcousticPlumbingItemChange
        {
            get { return this.m_loadParametersForAcousticPlumbingItem; }
            set { this.m_loadParametersForAcousticPlumbingItem = value; }
        }

        /// <summary>
        /// The acoustic plumbing item (Earhook) that we are using
        /// </summary>
        public AcousticPlumbingItem AcousticPlumbingItem
        {
            get
            {
                if (!this.m_subscribedToAcousticPlumbingItemChangedEvent)
                {
                    ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).AcousticPlumbingItemChanged += this.FittingMda_AcousticPlumbingItemChanged;
                    this.m_subscribedToAcousticPlumbingItemChangedEvent = true;
                }

                return this.m_acousticPlumbingItem;
            }

            set
            {
                this.SetAcousticPlumbingItem(value);

                // MSP
                // Anytime the model sets the AcousticPlumbingItem, we need to synchronize the AcousticOptionWithVent with the api.
                if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
                {
                    this.SynchronizeAcousticOptionWithAcousticPlumbingItem(value);
                }
            }
        }


        /// <summary>
        /// Convenience method for setting the AcousticOptionWithVent based on the AcousticPlumbingItem.
        /// </summary>
        /// <param name="api">
        /// The acoustic plumbing item.
        /// </param>
        private void SynchronizeAcousticOptionWithAcousticPlumbingItem(AcousticPlumbingItem api)
        {
            if (api == null)
            {
                // A null item throws before any option is changed.
                throw new ArgumentNullException("api");
            }

            var allAvailableOptions = AvailableAcousticOptionsWithVent.ToList();
            // A single available option is set even if its plumbing item differs from the one
            // given.
            if (allAvailableOptions.Count == 1)
            {
                SetAcousticOption(allAvailableOptions.First());
                return;
            }

            var optionsWithMatchingApiId = allAvailableOptions.Where(o => o.AcousticPlumbingItem.Id == api.Id).ToList();
            if (optionsWithMatchingApiId.Count == 1)
            {
                SetAcousticOption(optionsWithMatchingApiId.First());
                return;
            }

            //// If we get here, there are multiple acoustic options with the same acoustic plumbing item

            if (!m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReceiverLengthMatrix))
            {
                // Open items default to Vent5 and occluded ones to Vent1Occluded when no
                // receiver-length matrix is supported.
                var defaultVent = api.IsOpen ? ModelingVent.Vent5 : ModelingVent.Vent1Occluded;
                List<IAcousticOption> options = optionsWithMatchingApiId.Where(o => o.Vent == defaultVent).ToList();
                if (options.Count > 1)
                {
                    var rct = this.m_parentInstrument.GetReceiverTypeForAcousticOptions();
                    // Options are narrowed to the current receiver type only when at least one
                    // matches. Otherwise all vent matches are kept.
                    if (options.Any(o => o.RICReceiverTypeEnum == rct))
                    {
                        options.RemoveAll(o => o.RICReceiverTypeEnum != rct);
                    }
                }
                // This throws if no option with the default vent exists for the item.
                SetAcousticOption(options.First());
                return;
            }

            // From here on out, we are only concerned if the we are a RIC or BTE.
            // In those cases, the AcousticOptionWithVent.IsOpen will be the desired member.
            var isOpen = api.IsOpen;
            var connector = ConvertAcousticPlumbingConnectorToConnector(api.AcousticPlumbingConnector);
            // A null tube size is compared as an empty string, so items without a tube size match
            // options whose tube size is empty.
            var tubeSize = api.TubeSizeString ?? string.Empty;
            // Options are ordered by DefaultWeighting, highest first. The heaviest option matching
            // the open state, connector and tube size is taken; none matching throws.
            var options2 = optionsWithMatchingApiId.Where(o => o.IsOpen == isOpen && o.ConnectorType == connector && o.TubeSizeString == tubeSize)
                .OrderByDescending(o => o.DefaultWeighting)
                .ToList();
            SetAcousticOption(options2.First());
        }


        private Connector ConvertAcousticPlumbingConnectorToConnector(AcousticPlumbingConnector apc)
        {
            switch (apc) {
                // None and AudHook both map to CIC. Any connector not listed throws
                // ArgumentOutOfRangeException.
                case AcousticPlumbingConnector.None:
                case AcousticPlumbingConnector.AudHook:
                    return Connector.CIC;
                case AcousticPlumbingConnector.CBHook:
                    return Connector.Classic;
                case AcousticPlumbingConnector.MiniWindsor:
                    return Connector.MicroClassic;
                case AcousticPlumbingConnector.FlexEarhook:
                    return Connector.ThinTube;
                default:
                    throw new ArgumentOutOfRangeException("apc", apc, null);
            }
        }


        /// <summary>
        /// Setting the Acoustic Plumbing item without firing gobal changed event because it causes the FittingMDA to update. If it gets updated we get stuck in an
        /// infinite loop since the FittingMDA fires its changed event which initializes the acoustiplumbingitem all over againg causing it to fire a changed event again.
        /// We need to give the Fitting MDA a chance to set the Value(due to Deserialize and recover) without firing this method which causes it to set the value again and fire its
        /// events which can cause an infinte loop.
        /// </summary>
        /// <param name="value">Value to set</param>
        private void SetAcousticPlumbingItem(AcousticPlumbingItem value)
        {
            if (value == null)
            {
                throw new AudiologyException("Setting the AcousticPlumbingItem to null in the Model is not allowed");
            }

            // Setting the item that is already current, by Id, returns early with no engineering
            // update and no event.
            if (this.m_acousticPlumbingItem!=null && this.m_acousticPlumbingItem.Id == value.Id)
            {
                return;
            }

            // The item must be one of the instrument's available items, compared by Id. Otherwise
            // this throws.
            if (!this.AvailableAcousticPlumbingItems.Any(t => t.Id == value.Id))
            {
                throw new AudiologyException(AudiologyTranslator.GetString(AudiologyStringKeys.String0971));
            }

            // oldValue is read through the property getter. That first read subscribes to the MDA
            // changed event, which later allows GlobalInputHasChanged to fire below.
            var oldValue = this.AcousticPlumbingItem;
            this.m_acousticPlumbingItem = value;

            var id = value.Id;
            // For earwax-management instruments, an open item is sent to engineering as its
            // occluded counterpart.
            if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement) && value.IsOpen)
            {
                id = this.FindCorrespondingOccludedAcousticPlumbingItemForEngineering(value).Id;
            }

            // Level updates are requested unless suppression is on. Suppression is set while
            // values are loaded from the MDA.
            this.m_modelAdapter.SetAcousticPlumbingItem(id, !this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange, this.m_loadParametersForAcousticPlumbingItem);
            ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).AcousticPlumbingItemId = this.m_acousticPlumbingItem.MdaIndex;

            if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
            {
                // On the first set there is no old value, so open-ear handling is skipped for
                // earwax-management instruments. SetAcousticOption performs it there.
                if (oldValue != null)
                {
                    bool isCurrentAPIOccluded = this.AcousticOptionWithVent.AcousticPlumbingItem.IsOccluded;
                    this.ChangeThingsAffectedByOpenEar(oldValue, isCurrentAPIOccluded, value.IsOccluded);
                }
            }
            else
            {
                // Without an old value, the old state counts as not occluded.
                this.ChangeThingsAffectedByOpenEar(oldValue, oldValue?.IsOccluded ?? false, value.IsOccluded);
            }

            if (this.AcousticPlumbingItemChanged != null)
            {
                this.AcousticPlumbingItemChanged.Invoke(this, EventArgs.Empty);
            }

            // No global change is raised until something has read AcousticPlumbingItem through its
            // getter and so subscribed to the MDA.
            if (this.m_subscribedToAcousticPlumbingItemChangedEvent)
            {
                this.GlobalInputHasChanged();
            }
        }

        /// <summary>
        /// This method gets fired anytime the AcousticPlumbingItem value in the ModelData changes, whether through a read from device
        /// or a retrieve from segment. Either way we need to process it to make sure all is well because we are UI Centric in this class.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void FittingMda_AcousticPlumbingItemChanged(object sender, EventArgs e)
        {
            // Earwax-management instruments ignore this event. Their item follows the acoustic
            // option instead.
            if (!this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
            {
                uint acousticPlumbingItemId = ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).AcousticPlumbingItemId;

                foreach (AcousticPlumbingItem api in this.m_parentInstrument.Model.AvailableAcousticPlumbingItems)
                {
                    if (api.MdaIndex == acousticPlumbingItemId)
                    {
                        this.SetAcousticPlumbingItem(api);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A version change for the AcousticPlumbingItem has happened, all UI components should take action, refresh, etc...
        /// </summary>
        public event EventHandler AcousticPlumbingItemChanged;

        /// <summary>
        /// A version change for the AcousticOptionWithVent has happened, all UI components should take action, refresh, etc...
        /// </summary>
        public event EventHandler AcousticOptionWithVentItemChanged;

        /// <summary>
        /// This method will set the acoustic plumbing ITEM without any events being fired.  It is used when we deserialize the model.
        /// </summary>
        /// <param name="bLoadParameters">
        /// A value indicting if the parameters are to be loaded.
        /// </param>
        public void SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(bool bLoadParameters)
        {
            try
            {
                //// Suppress level updates while the values are taken from the MDA.
                this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange = true;
                
                IFittingMdaV1 mda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;

                // The item is restored from the MDA only for RIC products.
                if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Ric)
                {
                    uint instrumentApiId = mda.AcousticPlumbingItemId;
                    AcousticPlumbingItem currentApi = this.AvailableAcousticPlumbingItems.FirstOrDefault(i => i.MdaIndex == instrumentApiId);
                    if (currentApi != null)
                    {
                        // The load-parameters flag is swapped for this one call and then restored.
                        // That restore is not in a finally, so an exception from
                        // SetAcousticPlumbingItem leaves the caller's value in place.
                        bool oldLoadParams = this.m_loadParametersForAcousticPlumbingItem;
                        this.m_loadParametersForAcousticPlumbingItem = bLoadParameters;

                        this.SetAcousticPlumbingItem(currentApi);

                        this.m_loadParametersForAcousticPlumbingItem = oldLoadParams;
                    }

                    // If no item matched the MDA index, the first available item is used to
                    // recover. Both cases are logged as warnings.
                    if (this.AcousticPlumbingItem == null)
                    {
                        IBasicLog log = BasicLogManager.GetLogger(typeof(IFittingMdaV1));
                        string errorMessage = string.Format(CultureInfo.InvariantCulture, "The device has a mis-matched acoustic plumbing item id:{0}.", instrumentApiId);
                        log.Warn(errorMessage);

                        AcousticPlumbingItem firstApi = this.AvailableAcousticPlumbingItems.FirstOrDefault();
                        if (firstApi != null)
                        {
                            errorMessage = string.Format(CultureInfo.InvariantCulture, "Attempting to recover the device using acoustic plumbing item id:{0}.", firstApi.Id);
                            log.Warn(errorMessage);

                            bool oldLoadParams = this.m_loadParametersForAcousticPlumbingItem;
                            this.m_loadParametersForAcousticPlumbingItem = bLoadParameters;

                            this.SetAcousticPlumbingItem(firstApi);

                            this.m_loadParametersForAcousticPlumbingItem = oldLoadParams;
                        }
                        else
                        {
                            errorMessage = string.Format(CultureInfo.InvariantCulture, "Unable to recover the device.  No suitable acoustic plumbing item available.");
                            log.Warn(errorMessage);
                        }
                    }
                }

                if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
                {
                    this.InitializeModelingVent(mda);
                }
            }
            finally
            {
                this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange = false;
            }
        }

        /// <summary>
        /// This method gets called from the view model startup, mostly for a restore segment.
        /// If the Mda is telling me the AcousticOptionWithVent was not set by inspire, then we will do our best to default it.
        /// </summary>
        public void InitializeModelingVent()
        {
            if (!m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
            {
                return;
            }

            var fem = (IFittingMdaV1)m_parentInstrument.FittingMDA;
            InitializeModelingVent(fem);
        }

        /// <summary>
        /// This method marks the modeling vent (and therfore the acoustic option (with vent) as having had the LimStop default incorrectly based on audiogram resolution.
        /// </summary>
        public void InitializeModelingVentDueToAudiogramResolution()
        {
            if (!m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
            {
                return;
            }

            this.PreserveVentFlagDueToLackOfAudiogram = false;
            this.InitializeModelingVent();
            this.ReevaluateAcousticOptionRecommendation();
        }

        /// <summary>
        /// Convenience method to convert an integer to a vent
        /// </summary>
        /// <param name="id">
        /// The vent id.
        /// </param>
        /// <returns>
        /// The vent, or the default vent when the id is not defined.
        /// </returns>
        private static ModelingVent ConvertIDToModelingVent(int id)
        {
            // Ids that are not defined in ModelingVent become the enum default rather than being
            // cast blindly.
            return (!Enum.IsDefined(typeof(ModelingVent), id)) ? default(ModelingVent) : (ModelingVent)id;
        }

        /// <summary>
        /// Convenience method to set the Acoustic Option from the Prisms Fitting MDA
        /// </summary>
        /// <param name="fittingMda">The MDA</param>
        private void InitializeModelingVent(IFittingMdaV1 fittingMda)
        {
            try
            {
                var fittingMdaVent = ConvertIDToModelingVent(fittingMda.VentID);

                bool fittingMdaVentSetByInspire = fittingMda.VentSetByInspire;

                bool selectVentBasedOnProductType = this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Ric;

                var fittingMdaV6 = fittingMda as IFittingMdaV6;
                // Non-RIC products always take the vent stored in the MDA.
                if (!selectVentBasedOnProductType)
                {
                    this.SetAcousticOptionBasedOnVent(fittingMdaVent);
                }
                else if (fittingMdaVentSetByInspire || m_suppressLevelUpdatesDuringAcousticPlumbingItemChange )
                {
                    if (fittingMdaV6 != null)
                    {
                        var ao = this.GetAcousticOptionFromMDA(fittingMdaV6);
                        if (ao != null)
                        {
                            SetAcousticOption(ao);
                            // If the V6 lookup finds nothing, nothing is set here and no fallback
                            // runs.
                            return;
                        }
                    }
                    else
                    {
                        this.SetAcousticOptionBasedOnVent(fittingMdaVent);
                    }
                }
                else if (!fittingMdaVentSetByInspire && !this.PreserveVentFlag && !m_suppressLevelUpdatesDuringAcousticPlumbingItemChange)
                {
                    this.SetDefaultAcousticOption(fittingMda);
                }
            }
            catch (Exception exception)
            {
                // Any failure is wrapped in VentModelingException, keeping the original as the
                // inner exception.
                throw new VentModelingException("Exception in InitializeModelingVent\n" + exception.Message, exception);
            }
        }

        /// <summary>
        /// This method will perform a MDA dump, then set the acoustic option with vent based on the transducer type
        /// (BTE -> Connector/Earbud , RIC -> ReceiverType/Earpiece)
        /// </summary>
        /// <param name="fittingMda">Prisms Fitting MDA</param>
        private void SetDefaultAcousticOption(IFittingMdaV1 fittingMda)
        {
            var fittingMdaV6 = fittingMda as IFittingMdaV6;
            if (fittingMdaV6 != null)
            {
                AudiologyInstrumentConfig audiologyConfig = m_parentInstrument.Definition.AudiologyInstrumentConfig;

                ////Upgrade: avoid the case of starting the upgrade for a RIC without knowing which receiver to select.
                ////      In the worst case scenario, the fitting formula is being upgraded AND the 2 receivers are attached which makes MatrixRank fail due to DR profiles.
                IAcousticOption ao = audiologyConfig.ShellCode == ShellCode.RIC3x && m_parentInstrument.GetReceiverTypeForAcousticOptions() != RICReceiverTypeEnum.NoReceiver
                        ? GetDefaultAcousticOptionUsingAudiogramAndReceiverType(m_parentInstrument)
                        : GetDefaultAcousticOptionUsingAudiogram(m_parentInstrument);
                if (ao != null)
                {
                    SetAcousticOption(ao);
                    return;
                }
            }

            // Without a V6 MDA, or when no option was found, the vent comes from the common
            // default logic using both ears' audiograms.
            var audiogram = fittingMda.GetAudiogramCopy(true);

            var otherInstrumentProvider = m_parentInstrument.ExternalServices.GetService<IOtherInstrumentProvider>();
            if (otherInstrumentProvider != null)
            {
                IAudiologyInstrument otherInstrument = otherInstrumentProvider.GetOtherInstrument(m_parentInstrument);
                if (otherInstrument != null)
                {
                    Audiogram otherThresholds = ((IFittingMdaV1)otherInstrument.FittingMDA).GetAudiogramCopy(true);
                    // The other instrument's thresholds replace that side of the copy, so both
                    // ears are current for the default.
                    audiogram.ReplaceSide(otherInstrument.Side, otherThresholds, otherInstrument.Side);
                }
            }

            Matrix matrix = m_parentInstrument.Definition.AudiologyInstrumentConfig.Matrix;
            RICReceiverTypeEnum receiverType = m_parentInstrument.GetReceiverTypeForAcousticOptions();
            int styleId = m_parentInstrument.Definition.AudiologyInstrumentConfig.StyleID;
            Side side = m_parentInstrument.Side;
            Side earSide = side;
            ProductFamily productFamily = (ProductFamily)m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID;
            
            //// Default stuff to Occluded and Open RICs to Vent 1.
            ModelingVent fittingMdaDefaultModelingVent = CommonFunctions.GetDefaultModelingVent(audiogram, matrix, styleId, receiverType, side, earSide, productFamily);

            // For pre-V6 MDAs an Occluded default becomes Vent1Occluded.
            if (fittingMdaDefaultModelingVent == ModelingVent.Occluded && fittingMdaV6 == null)
            {
                fittingMdaDefaultModelingVent = ModelingVent.Vent1Occluded;
            }

            SetAcousticOptionBasedOnVent(fittingMdaDefaultModelingVent);
        }

        /// <summary>
        /// Given an IFittingMdaV6 object, get an IAcousticOption that matches the relevant characteristics.
        /// This method consolidates logic to achieve an appropriate: possibly reducing the need for the callers to
        /// apply additional logic.
        /// </summary>
        /// <returns>An IAcousticOption that satisfied the desired constraints.</returns>
        private IAcousticOption GetAcousticOptionFromMDA(IFittingMdaV6 fittingMdaV6)
        {
            ShellCode shellCode = m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode;
            AcousticPlumbingItem api = null;
            api = this.AvailableAcousticPlumbingItems.Where(aapi => aapi.MdaIndex == fittingMdaV6.AcousticPlumbingItemId).FirstOrDefault();

            RICReceiverTypeEnum ricReceiverType = m_parentInstrument.GetReceiverTypeForAcousticOptions();
            EarpieceType earpiece = fittingMdaV6.EarpieceType;
            EarbudType earbud = fittingMdaV6.EarbudType;
            ModelingVent vent = ConvertIDToModelingVent(fittingMdaV6.VentID);

            Connector connector = default(Connector);
            string tubeSize = string.Empty;

            if (api != null)
            {
                connector = ConvertAcousticPlumbingConnectorToConnector(api.AcousticPlumbingConnector);
                tubeSize = api.TubeSizeString ?? string.Empty;
            }

            List<IAcousticOption> options = this.AvailableAcousticOptionsWithVent.ToList();

            // With a single available option, no MDA values are consulted.
            if (options.Count == 1)
            {
                return options.First();
            }

            // Every narrowing step keeps a backup. A filter that removes everything falls back to
            // the previous list.
            var backupOptions = options.ToList();

            ////To Narrow based on style-driven enums
            if ((shellCode == ShellCode.RIC3x) && (earpiece == EarpieceType.None) && (earbud == EarbudType.None))
            {
                options.RemoveAll(o => (o.Vent != vent || (o.RICReceiverTypeEnum != ricReceiverType)));
                if (ricReceiverType == RICReceiverTypeEnum.Telecoil)
                {
                    options.RemoveAll(o => o.EarpieceType != EarpieceType.None);
                }

                // RIC3x with neither earpiece nor earbud set is narrowed by vent and receiver
                // first. Telecoil receivers keep only options without an earpiece.
                if (options.Count == 0)
                {
                    options = backupOptions;
                }
                else if (options.Count == 1)
                {
                    return options.First();
                }
            }
            else if ((shellCode == ShellCode.BTE) && (earpiece == EarpieceType.None) && (earbud == EarbudType.None))
            {
                // BTE with neither earpiece nor earbud set is narrowed by connector, tube size,
                // vent and earbud. Thin tube is also narrowed by earpiece.
                options.RemoveAll(o => (o.ConnectorType != connector) || (o.TubeSizeString != tubeSize) || (o.Vent != vent) || (o.EarbudType != earbud));
                if (connector == Connector.ThinTube)
                {
                    options.RemoveAll(o => o.EarpieceType != earpiece);
                }

                if (options.Count == 0)
                {
                    options = backupOptions;
                }
                else if (options.Count == 1)
                {
                    return options.First();
                }
            }

            backupOptions = options.ToList();

            ////use api to narrow list
            if (api != null)
            {
                options.RemoveAll(o => o.AcousticPlumbingItem == null || (o.AcousticPlumbingItem.Id != api.Id));
                if (options.Count == 0)
                {
                    // From here on, a filter that empties the list returns the heaviest option
                    // from the list before that filter.
                    return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
                }
                
                if (options.Count == 1)
                {
                    return options.First();
                }
            }

            backupOptions = options.ToList();

            //// Narrow it using remaining style-driven enums
            options.RemoveAll(o => o.RICReceiverTypeEnum != ricReceiverType);
            if (options.Count == 0)
            {
                return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
            }

            if (options.Count == 1)
            {
                return options.First();
            }

            backupOptions = options.ToList();

            options.RemoveAll(o => o.ConnectorType != connector);
            if (options.Count == 0)
            {
                return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
            }

            if (options.Count == 1)
            {
                return options.First();
            }

            backupOptions = options.ToList();

            options.RemoveAll(o => o.TubeSizeString != tubeSize);
            if (options.Count == 0)
            {
                return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
            }

            if (options.Count == 1)
            {
                return options.First();
            }

            backupOptions = options.ToList();

            options.RemoveAll(o => o.EarpieceType != earpiece);
            if (options.Count == 0)
            {
                return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
            }

            if (options.Count == 1)
            {
                return options.First();
            }

            backupOptions = options.ToList();

            options.RemoveAll(o => o.EarbudType != earbud);
            if (options.Count == 0)
            {
                return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
            }

            if (options.Count == 1)
            {
                return options.First();
            }

            backupOptions = options.ToList();

            options.RemoveAll(o => o.Vent != vent);
            if (options.Count == 0)
            {
                return backupOptions.OrderByDescending(o => o.DefaultWeighting).First();
            }
            else if (options.Count == 1)
            {
                return options.First();
            }

            // Null means several options still tie after every filter. The caller then sets
            // nothing.
            return null;
        }

        /// <summary>
        /// There are 2 methods called GetDefaultAcousticOptionUsingAudiogram. 
        /// This is useful overload of the method to hide logical complexity at the calling/inner-state-dependent level/
        /// </summary>
        private IAcousticOption GetDefaultAcousticOptionUsingAudiogram(IAudiologyInstrument ai)
        {
            AudiogramCurve curve = GetATLCurveForDefaultAcousticOptionLogic(ai);

            return GetDefaultAcousticOptionUsingAudiogram(curve);
        }

        /// <summary>
        /// Given an instrument, look up all the available options based on the attached receivers, and use the audiogram atl to 
        /// determine which option to use and return the receiver type.
        /// </summary>
        private RICReceiverTypeEnum GetDefaultRICReceiverTypeEnumUsingAudiogram(IAudiologyInstrument ai)
        {
            AudiogramCurve curve = GetATLCurveForDefaultAcousticOptionLogic(ai);

            var ao = GetDefaultAcousticOptionUsingAudiogram(curve, false);
            // NoReceiver is returned when no option can be chosen from the audiogram.
            return (ao == null) ? RICReceiverTypeEnum.NoReceiver : ao.RICReceiverTypeEnum;
        }

        /// <summary>
        /// This method is added to handle the working of getting acoustic options used for Inspire/Prisms upgrade scenario.
        /// It picks the best option among those matching the instrument's receiver type.
        /// </summary>
        /// <param name="ai">The instrument</param>
        /// <returns>The best acoustic option</returns>
        private IAcousticOption GetDefaultAcousticOptionUsingAudiogramAndReceiverType(IAudiologyInstrument ai)
        {
            AudiogramCurve curve = GetATLCurveForDefaultAcousticOptionLogic(ai);

            RICReceiverTypeEnum recieverType = ai.GetReceiverTypeForAcousticOptions();

            List<IAcousticOption> acousticOptions = AvailableAcousticOptionsWithVent.Where(option => option.RICReceiverTypeEnum == recieverType).ToList();

            // A telecoil receiver with no options of its own falls back to the speaker options.
            if (acousticOptions.Count == 0 && recieverType == RICReceiverTypeEnum.Telecoil)
            {
                recieverType = RICReceiverTypeEnum.Speaker;
                acousticOptions = AvailableAcousticOptionsWithVent.Where(option => option.RICReceiverTypeEnum == recieverType).ToList();
            }
            // An empty candidate list makes this throw AudiologyException.
            return DetermineBestAcousticOptionFromListOfCandidates(acousticOptions);
        }

        /// <summary>
        /// Method to determine the default acoutic option to be selected for the device using audiogram
        /// </summary>
        /// <param name="thresholdCurve">Audiogram Theshold Curve </param>
        ///<param name="useEngineeringID">flag used to turn check for exact engineering instrument id (engineering html tables are out of sync when this flag is false)</param>
        /// <returns>Default Acoustic Option to be chosen for fitting</returns>
        private IAcousticOption GetDefaultAcousticOptionUsingAudiogram(AudiogramCurve thresholdCurve, bool useEngineeringID = true)
        {
            ShellCode shellCode = m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode;

            IAcousticOption defaultOption = null;

            if (shellCode == ShellCode.RIC3x)
            {
                defaultOption = GetDefaultAcousticOptionForRICUsingAudiogram(thresholdCurve);
            }
            else
            {
                defaultOption = GetDefaultAcousticOptionForBTEUsingAudiogram(thresholdCurve);
            }

            if (defaultOption != null)
            {
                var masterFilteredOptions = AllAvailableAcousticOptionsWithVent.ToList();

                // One escape hatch for lincorrcetly working html tables
                if (useEngineeringID)
                {
                    // Candidates are limited to the same engineering instrument as the
                    // audiogram-based default. Passing false skips that limit.
                    masterFilteredOptions.RemoveAll(o => o.EngineeringInstrumentId != defaultOption.EngineeringInstrumentId);
                }

                var filteredOptions = PickAcousticOptions(defaultOption, masterFilteredOptions);

                if (filteredOptions.Count >= 1)
                {
                    return filteredOptions.First();
                }
            }

            return null;
        }

        /// <summary>
        /// Given a picked Acoustic Option, pick the best across for the given constraints.
        /// Picking the best across works well when the instrument does not support Earwax Managementn
        /// and it does not support tunneling.
        /// </summary>
        /// <returns>a list that meets all the constraints.</returns>
        private static List<IAcousticOption> PickAcousticOptions(IAcousticOption option, IEnumerable<IAcousticOption> masterOptions)
        {
            var options = masterOptions.ToList();

            // Each constraint is applied only if some option meets it. A constraint no option
            // meets is ignored instead of emptying the list.
            if (options.Any(o => o.Vent == option.Vent))
            {
                options.RemoveAll(o => o.Vent != option.Vent);
            }

            if (options.Any(o => o.EarpieceType == option.EarpieceType))
            {
                options.RemoveAll(o => o.EarpieceType != option.EarpieceType);
            }

            if (options.Any(o => o.EarbudType == option.EarbudType))
            {
                options.RemoveAll(o => o.EarbudType != option.EarbudType);
            }

            if (options.Any(o => o.TubeSizeString == option.TubeSizeString))
            {
                options.RemoveAll(o => o.TubeSizeString != option.TubeSizeString);
            }

            if (options.Any(o => o.ConnectorType == option.ConnectorType))
            {
                options.RemoveAll(o => o.ConnectorType != option.ConnectorType);
            }

            if (options.Any(o => o.RICReceiverTypeEnum == option.RICReceiverTypeEnum))
            {
                options.RemoveAll(o => o.RICReceiverTypeEnum != option.RICReceiverTypeEnum);
            }

            // The result is ordered by DefaultWeighting, highest first, so callers taking First
            // get the heaviest match.
            return options.OrderByDescending(o => o.DefaultWeighting).ToList();
        }

        /// <summary>
        /// Logic to determine the Default Acoustic Option for BTE.
        /// </summary>
        /// <param name="thresholdCurve">Input Audiogram</param>
        /// <returns>Default Acoustic Option</returns>
        private IAcousticOption GetDefaultAcousticOptionForBTEUsingAudiogram(AudiogramCurve thresholdCurve)
        {
            int threshold250 = (int)thresholdCurve[250].Value;
            int threshold500 = (int)thresholdCurve[500].Value;

            int threshold1000 = (int)thresholdCurve[1000].Value;
            int threshold2000 = (int)thresholdCurve[2000].Value;

            // Thresholds are in the order 1000 Hz above 60, then 250 or 500 Hz above 50, then 250
            // or 500 Hz above 30. For example, 1000 Hz at 65 gives an earhook with a standard
            // earpiece even when the low frequencies are mild.
            if (threshold1000 > 60)
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.NoReceiver)
                {
                    ConnectorType = this.GetAgeAppropriateEarhook(),
                    TubeSizeString = this.GetDefaultTubeSizeGivenConnectorType(Connector.Classic),
                    EarpieceType = EarpieceType.Standard,
                    Vent = GetDefaultVentSizeForStandardBTEMold(threshold1000, threshold2000)
                };
            }
            else if (threshold250 > 50 || threshold500 > 50)
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.NoReceiver)
                {
                    ConnectorType = this.GetAgeAppropriateEarhook(),
                    TubeSizeString = this.GetDefaultTubeSizeGivenConnectorType(Connector.Classic),
                    EarpieceType = EarpieceType.Standard,
                    Vent = GetDefaultVentSizeForStandardBTEMold(threshold1000, threshold2000)
                };
            }
            else if ((threshold250 > 30 && threshold250 <= 50) || (threshold500 > 30 && threshold500 <= 50))
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.NoReceiver)
                {
                    ConnectorType = Connector.ThinTube,
                    TubeSizeString = this.GetDefaultTubeSizeGivenConnectorType(Connector.ThinTube),
                    EarpieceType = EarpieceType.Mould,
                    EarbudType = EarbudType.SlimTip
                };
            }
            else
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.NoReceiver)
                {
                    ConnectorType = Connector.ThinTube,
                    TubeSizeString = this.GetDefaultTubeSizeGivenConnectorType(Connector.ThinTube),
                    EarpieceType = EarpieceType.Mould,
                    EarbudType = EarbudType.ConventionalEarbud
                };
            }
        }

        /// <summary>
        /// Logic to determine the Default Acoustic Option for RIC.
        /// </summary>
        /// <param name="thresholdCurve">Input Audiogram</param>
        /// <returns>Default Acoustic Option</returns>
        private IAcousticOption GetDefaultAcousticOptionForRICUsingAudiogram(AudiogramCurve thresholdCurve)
        {
            int threshold250 = (int)thresholdCurve[250].Value;
            int threshold500 = (int)thresholdCurve[500].Value;

            int threshold1000 = (int)thresholdCurve[1000].Value;
            int threshold2000 = (int)thresholdCurve[2000].Value;

            if (threshold1000 > 60)
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.Speaker)
                {
                    EarpieceType = EarpieceType.CustomEarmold,
                    Vent = GetDefaultVentSizeForCustomRic(threshold1000, threshold2000)
                };
            }
            else if (threshold250 > 50 || threshold500 > 50)
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.Speaker)
                {
                    EarpieceType = EarpieceType.CustomEarmold,
                    Vent = GetDefaultVentSizeForCustomRic(threshold1000, threshold2000)
                };
            }
            else if ((threshold250 > 30 && threshold250 <= 50) || (threshold500 > 30 && threshold500 <= 50))
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.Telecoil)
                {
                    EarpieceType = EarpieceType.Mould,
                    EarbudType = EarbudType.SlimTip
                };
            }
            else
            {
                return new AcousticOptionWithVent(m_parentInstrument.Model.ModelAdapter.GetEngineeringInstrumentId(), RICReceiverTypeEnum.Telecoil)
                {
                    EarpieceType = EarpieceType.Mould,
                    EarbudType = EarbudType.ConventionalEarbud
                };
            }
        }

        /// <summary>
        /// OBLITER-788 certain constraints must be used to determine the "appropriate" fields of
        /// the Acoustic Options. See WI for more details.
        /// </summary>
        /// <param name="candidates">Broad set of equally valid acoustic options.</param>
        /// <returns>The best option given that the instrument supports limited latitude with the acoustic options.</returns>
        public IAcousticOption DetermineBestAcousticOptionFromListOfCandidates(IEnumerable<IAcousticOption> candidates)
        {
            List<IAcousticOption> options = candidates.ToList();
            if (options.Count == 0)
            {
                throw new AudiologyException("Could not determine default acoustic option from empty list of candidates");
            }

            if (options.Count == 1)
            {
                return options.First();
            }

            IAcousticOption specializedOption = null;

            ////Expectations Driven by OBLITER-788
            if (m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC3x)
            {
                ////All RICs use the default selected via AudiologyInstrumentFittingOffice.SetDefaultEarpiece().
                ////candidates have been constrained via the RICReceiverTypeEnum / ReceiverType that is in the MDA.
                ////They are NOT the default selection set in PRISMS? AudiologyInstrumentFittingOffice.SelectedReceiverType
                ////setter.They can vary from the ReceiverType (and maybe from the other instrument).

                if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReceiverLengthMatrix))
                {
                    specializedOption = this.DetermineDefaultAcousticOptionFromListOfCandidatesRIC(options);
                }
                else
                {
                    var fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;                    
                    RICReceiverTypeEnum currentRicRcType = fittingMda.RICReceiverType;
                    // The MDA's receiver type narrows the list only when it matches at least one
                    // candidate.
                    if (options.Any(o => o.RICReceiverTypeEnum == currentRicRcType))
                    {
                        options.RemoveAll(o => o.RICReceiverTypeEnum != currentRicRcType);
                    }

                    specializedOption = options.First();
                }                
            }
            else if (m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.BTE)
            {
                if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReceiverLengthMatrix))
                {
                    specializedOption = this.DetermineDefaultAcousticOptionFromListOfCandidatesBTE(options);
                }
                else
                {
                    specializedOption = options.First();
                }
            }
            else
            {
                var firstOption = options.First();
                specializedOption = firstOption;
            }

            return specializedOption;
        }

        /// <summary>
        /// Given a set of candidates that satisfy the instrument concept driven constraints
        /// this method will provide specialize logic to determine the default.
        /// </summary>
        /// <param name="candidates">Receiver candidates for RIC</param>
        ///<returns>Default Acoustic Option to be chosen for fitting for RIC</returns>
        private IAcousticOption DetermineDefaultAcousticOptionFromListOfCandidatesRIC(List<IAcousticOption> candidates)
        {
            RICReceiverTypeEnum defaultReceiverType = RICReceiverTypeEnum.NoReceiver;
            EarpieceType defaultEarpieceType = EarpieceType.None;
            EarbudType defaultEarbudType = default(EarbudType);
            ModelingVent defaultVent = default(ModelingVent);

            AudiogramCurve thresholdCurve = GetATLCurveForDefaultAcousticOptionLogic(m_parentInstrument);

            RICReceiverTypeEnum receiverType = candidates.First().RICReceiverTypeEnum;
            ////1 can change the receiver
            ////2 cannot change the receiver
            if (!candidates.All(o => o.RICReceiverTypeEnum == receiverType))
            {
                defaultReceiverType = this.GetDefaultRICReceiverTypeEnumUsingAudiogram(m_parentInstrument);
                candidates.RemoveAll(o => o.RICReceiverTypeEnum != defaultReceiverType);
            }
            else
            {
                defaultReceiverType = receiverType;
            }

            EarpieceType earpieceType = candidates.First().EarpieceType;

            ////1 can change the earpiece
            ////2 cannot change the earpiece

            if (!candidates.All(o => o.EarpieceType == earpieceType))
            {
                defaultEarpieceType = this.GetDefaultEarpieceGivenRICReceiverType(defaultReceiverType, thresholdCurve);
                candidates.RemoveAll(o => o.EarpieceType != defaultEarpieceType);
            }
            else
            {
                defaultEarpieceType = earpieceType;
            }

            // Mould earpieces are decided by earbud, others by vent. Only one of the two is
            // narrowed.
            if (defaultEarpieceType == EarpieceType.Mould)
            {
                EarbudType earbudType = candidates.First().EarbudType;
                ////1 can change the earbud
                ////2 cannot change the earbud

                if (!candidates.All(o => o.EarbudType == earbudType))
                {
                    defaultEarbudType = this.GetDefaultEarbudFromAudiogram(thresholdCurve);
                    candidates.RemoveAll(o => o.EarbudType != defaultEarbudType);
                }
            }
            else
            {
                ModelingVent ventSize = candidates.First().Vent;
                ////1 can change the vent
                ////2 cannot change the vent

                if (!candidates.All(o => o.Vent == ventSize))
                {
                    defaultVent = GetDefaultVentSizeForCustomRic((int)thresholdCurve[1000].Value, (int)thresholdCurve[2000].Value);
                    candidates.RemoveAll(o => o.Vent != defaultVent);
                }
            }

            // If a chosen default matches no candidate, the list is empty and First throws.
            return candidates.First();
        }

        /// <summary>
        /// Given a set of candidates that satisfy the instrument concept driven constraints
        /// this method will provide specialize logic to determine the default.
        /// </summary>
        /// <param name="candidates">Receiver candidates for BTE</param>
        ///<returns>Default Acoustic Option to be chosen for fitting for BTE</returns>
        private IAcousticOption DetermineDefaultAcousticOptionFromListOfCandidatesBTE(List<IAcousticOption> candidates)
        {
            Connector defaultConnectorType = default(Connector);
            string defaultTubeSize = "";
            EarpieceType defaultEarpieceType = default(EarpieceType);
            EarbudType defaultEarbudType = default(EarbudType);
            ModelingVent defaultVent = default(ModelingVent);

            AudiogramCurve thresholdCurve = GetATLCurveForDefaultAcousticOptionLogic(m_parentInstrument);

            Connector connectorType = candidates.First().ConnectorType;
            ////1 can change the connector
            ////2 cannot change the connector
            if (!candidates.All(o => o.ConnectorType == connectorType))
            {
                defaultConnectorType = this.GetDefaultAcousticOptionForBTEUsingAudiogram(thresholdCurve).ConnectorType;
                candidates.RemoveAll(o => o.ConnectorType != defaultConnectorType);
            }
            else
            {
                defaultConnectorType = connectorType;
            }

            string tubeSize = candidates.First().TubeSizeString;
            ////1 can change the tube size
            ////2 cannot change the tube size

            if (!candidates.All(o => o.TubeSizeString == tubeSize))
            {
                defaultTubeSize = this.GetDefaultTubeSizeGivenConnectorType(defaultConnectorType);
                candidates.RemoveAll(o => o.TubeSizeString != defaultTubeSize);
            }
            else
            {
                defaultTubeSize = tubeSize;
            }

            EarpieceType earpieceType = candidates.First().EarpieceType;
            ////1 can change the earpiece
            ////2 cannot change the earpiece

            if (!candidates.All(o => o.EarpieceType == earpieceType))
            {
                defaultEarpieceType = this.GetDefaultEarpieceGivenConnectorType(defaultConnectorType);
                candidates.RemoveAll(o => o.EarpieceType != defaultEarpieceType);
            }
            else
            {
                defaultEarpieceType = earpieceType;
            }

            if (defaultEarpieceType == EarpieceType.Mould)
            {
                EarbudType earbudType = candidates.First().EarbudType;
                ////1 can change the earbud
                ////2 cannot change the earbud

                if (!candidates.All(o => o.EarbudType == earbudType))
                {
                    defaultEarbudType = this.GetDefaultEarbudFromAudiogram(thresholdCurve);
                    candidates.RemoveAll(o => o.EarbudType != defaultEarbudType);
                }
            }
            else
            {
                ModelingVent ventSize = candidates.First().Vent;
                ////1 can change the vent
                ////2 cannot change the vent

                if (!candidates.All(o => o.Vent == ventSize))
                {
                    // Thin tube BTEs use the custom RIC vent table; other connectors use the
                    // standard mould table.
                    if (defaultConnectorType == Connector.ThinTube)
                    {
                        defaultVent = GetDefaultVentSizeForCustomRic((int)thresholdCurve[1000].Value, (int)thresholdCurve[2000].Value);
                    }
                    else
                    {
                        defaultVent = GetDefaultVentSizeForStandardBTEMold((int)thresholdCurve[1000].Value, (int)thresholdCurve[2000].Value);
                    }

                    candidates.RemoveAll(o => o.Vent != defaultVent);
                }
            }

            return candidates.First();
        }

        /// <summary>
        /// Earhook for BTE is chosen based on age of the user.
        /// </summary>
        /// <returns>Default Connector Type</returns>
        private Connector GetAgeAppropriateEarhook()
        {
            PediatricGroup pediatricGroup = ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).PediatricGroup;
            return (pediatricGroup == PediatricGroup.Newborn || pediatricGroup == PediatricGroup.Infants) ? Connector.MicroClassic : Connector.Classic;
        }

        /// <summary>
        /// Gets the default Vent Size that should be selected for the acoustic options for the give audiogram. (For Standard BTE Mold only)
        /// </summary>
        /// <param name="threshold1000">The 1000Hz Threshold</param>
        /// <param name="threshold2000">The 2000Hz Threshold</param>
        /// <returns>The ModelingVent.</returns>
        private ModelingVent GetDefaultVentSizeForStandardBTEMold(int threshold1000, int threshold2000)
        {
            // The tables differ only in the middle. Standard mould keeps Vent3VentOut up to 59 and
            // ties at 60; custom RIC ties at 40. For example, 1000 Hz at 50 gives Vent3VentOut
            // here and Vent2 for a custom RIC.
            if (threshold1000 <= 19)
            {
                return ModelingVent.Vent4;
            }
            else if (threshold1000 == 20)
            {
                return this.ChooseVentBasedOnThresholdDifference(ModelingVent.Vent3VentOut, ModelingVent.Vent4, threshold1000, threshold2000);
            }
            else if (threshold1000 >= 21 && threshold1000 <= 59)
            {
                return ModelingVent.Vent3VentOut;
            }
            else if (threshold1000 == 60)
            {
                return this.ChooseVentBasedOnThresholdDifference(ModelingVent.Vent2, ModelingVent.Vent3VentOut, threshold1000, threshold2000);
            }
            else if (threshold1000 >= 61 && threshold1000 <= 69)
            {
                return ModelingVent.Vent2;
            }
            else if (threshold1000 == 70)
            {
                return this.ChooseVentBasedOnThresholdDifference(ModelingVent.Vent1Occluded, ModelingVent.Vent2, threshold1000, threshold2000);
            }
            else
            {
                return ModelingVent.Vent1Occluded;
            }
        }

        /// <summary>
        /// Gets the default Vent Size that should be selected for the acoustic options for the give audiogram. (For Custom RIC only)
        /// </summary>
        /// <param name="threshold1000">The 1000Hz Threshold</param>
        /// <param name="threshold2000">The 2000Hz Threshold</param>
        /// <returns>The ModelingVent.</returns>
        private ModelingVent GetDefaultVentSizeForCustomRic(int threshold1000, int threshold2000)
        {
            if (threshold1000 <= 19)
            {
                return ModelingVent.Vent4;
            }
            else if (threshold1000 == 20)
            {
                return this.ChooseVentBasedOnThresholdDifference(ModelingVent.Vent3VentOut, ModelingVent.Vent4, threshold1000, threshold2000);
            }
            else if (threshold1000 >= 21 && threshold1000 <= 39)
            {
                return ModelingVent.Vent3VentOut;
            }
            else if (threshold1000 == 40)
            {
                return this.ChooseVentBasedOnThresholdDifference(ModelingVent.Vent2, ModelingVent.Vent3VentOut, threshold1000, threshold2000);
            }
            else if (threshold1000 >= 41 && threshold1000 <= 69)
            {
                return ModelingVent.Vent2;
            }
            else if (threshold1000 == 70)
            {
                return this.ChooseVentBasedOnThresholdDifference(ModelingVent.Vent1Occluded, ModelingVent.Vent2, threshold1000, threshold2000);
            }
            else
            {
                return ModelingVent.Vent1Occluded;
            }
        }

        /// <summary>
        /// Gets the default Earpiece Type given the Receiver Type and the threshold Curve
        /// </summary>
        /// <param name="receiverType">Reciver Type</param>
        /// <param name="thresholdCurve">Threshold Curve</param>
        /// <returns>Default Earpiece Type</returns>
        private EarpieceType GetDefaultEarpieceGivenRICReceiverType(RICReceiverTypeEnum receiverType, AudiogramCurve thresholdCurve)
        {
            if (receiverType == RICReceiverTypeEnum.Speaker)
            {
                return EarpieceType.CustomEarmold;
            }

            int threshold250 = (int)thresholdCurve[250].Value;
            int threshold500 = (int)thresholdCurve[500].Value;

            int threshold1000 = (int)thresholdCurve[1000].Value;

            if (threshold250 <= 50 && threshold500 <= 50 && threshold1000 <= 60)
            {
                return EarpieceType.Mould;
            }
            else
            {
                return EarpieceType.Standard;
            }
        }

        /// <summary>
        /// Gets the default Earpiece Type given the Type of Connector used.
        /// </summary>
        /// <param name="connectorType">Connector Type</param>
        /// <returns>Default Earpiece Type</returns>
        private EarpieceType GetDefaultEarpieceGivenConnectorType(Connector connectorType)
        {
            return (connectorType == Connector.ThinTube) ? EarpieceType.Mould : EarpieceType.Standard;
        }

        /// <summary>
        /// Gets the default Tube size given the connectorType
        /// </summary>
        /// <param name="connectorType">Connector Type</param>
        /// <returns>Default Tube Size</returns>
        public string GetDefaultTubeSizeGivenConnectorType(Connector connectorType)
        {
            bool matchThinTube = connectorType == Connector.ThinTube;
            // The first category-default item of the matching thin-tube kind supplies the size.
            // None existing makes First throw.
            return this.AvailableAcousticOptionsWithVent.Where(o => o.AcousticPlumbingItem != null && o.AcousticPlumbingItem.IsThinTube == matchThinTube && o.AcousticPlumbingItem.IsCategoryDefault).First().TubeSizeString;
        }

        /// <summary>
        /// Gets the default Earbud (Given Mould) given the audiogram
        /// </summary>
        /// <param name="thresholdCurve">Audiogram Threshold Curve</param>
        /// <returns>Default Earbud per audiogram</returns>
        private EarbudType GetDefaultEarbudFromAudiogram(AudiogramCurve thresholdCurve)
        {
            int threshold250 = (int)thresholdCurve[250].Value;
            int threshold500 = (int)thresholdCurve[500].Value;
            int threshold1000 = (int)thresholdCurve[1000].Value;

            if (threshold250 <= 30 && threshold500 <= 30 && threshold1000 <= 60)
            {
                return EarbudType.ConventionalEarbud;
            }
            else
            {
                return EarbudType.SlimTip;
            }
        }

        /// <summary>
        /// This method will determine if the threshold difference between the 1000Hz and the 2000Hz Value is 
        /// less than 15. When this is true, we will use the larger vent size.
        /// </summary>
        /// <param name="smallerVent">When the threshold difference is greater than 15.</param>
        /// <param name="largerVent">When the threshold difference is less than 15.</param>
        /// <param name="threshold1000">The 1000Hz Threshold</param>
        /// <param name="threshold2000">The 2000Hz Threshold</param>
        /// <returns>The desired ModelingVent.</returns>
        private ModelingVent ChooseVentBasedOnThresholdDifference(ModelingVent smallerVent, ModelingVent largerVent, int threshold1000, int threshold2000)
        {
            // For example, with 1000 Hz at 20 and 2000 Hz at 30, the difference of 10 chooses the
            // larger vent. A difference of exactly 15 chooses the smaller one.
            if ((threshold2000 - threshold1000) < 15)
            {
                return largerVent;
            }
            else
            {
                return smallerVent;
            }
        }

        /// <summary>
        /// Method to get the audiogram used by logic that determines the default acoustic option
        /// </summary>
        private AudiogramCurve GetATLCurveForDefaultAcousticOptionLogic(IAudiologyInstrument ai)
        {
            // A copy of the audiogram is filled, so the MDA's own audiogram is not changed.
            AudiogramCurve thresholdCurve = ((IFittingMdaV1)ai.FittingMDA).GetAudiogramCopy(true).GetATLCurve(ai.Side);
            return FillMissingAudiogramData(thresholdCurve);
        }


        /// <summary>
        /// OBLITER-1587 automatically add row data that is missing so return nominal values.
        /// </summary>
        /// <param name="thresholdCurve">The curve to modify.</param>
        /// <returns>A curve without missing audiogram data.</returns>
        private AudiogramCurve FillMissingAudiogramData(AudiogramCurve thresholdCurve)
        {
            ////Use 500Hz for a missing 250Hz and 1000Hz for a missing 2000Hz
            if (thresholdCurve.ContainsKey(500) && !thresholdCurve.ContainsKey(250))
            {
                // A missing 250 Hz copies the 500 Hz point, and a missing 2000 Hz copies the 1000
                // Hz point, before the fixed fallback.
                thresholdCurve.Add(250, thresholdCurve[500]);
            }

            if (thresholdCurve.ContainsKey(1000) && !thresholdCurve.ContainsKey(2000))
            {
                thresholdCurve.Add(2000, thresholdCurve[1000]);
            }

            //// Default assume 50!
            int[] neededFreqs = { 250, 500, 1000, 2000 };
            foreach (int freq in neededFreqs)
            {
                if (!thresholdCurve.ContainsKey(freq))
                {
                    // Any key frequency still missing is filled with 50. The default logic can
                    // then always index 250, 500, 1000 and 2000.
                    thresholdCurve.Add(freq, new AudiogramPoint(50d));
                }
            }

            return thresholdCurve;
        }

        /// <summary>
        /// The SetAcousticOption is not publicly exposed.  This allows for external recommendataion of an acoustic option
        /// to be accomplished without causing problems with recovery etc...
        /// </summary>
        public void ReevaluateRecommendedAcousticOptionDueToAudiogramChange()
        {
            if (!this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReceiverLengthMatrix))
            {
                return;
            }

            this.ReevaluateAcousticOptionRecommendation();
        }
        
        /// <summary>
        /// Method to reevaluate the Acoustic Option recommdentaion.
        /// </summary>
        public void ReevaluateRecommendedAcousticOptionFromSelectedAcousticOption(IAcousticOption selectedAcousticOption)
        {
            this.ReevaluateAcousticOptionRecommendation(selectedAcousticOption);
        }

        /// <summary>
        /// Verifies that a fitting's audiogram has all the required thresholds for the acoustic option recommendation engine.
        /// Uses 250, 500, 1000 and 2000 Hz as required to result in a valid etermination.
        /// </summary>
        /// <returns>True if the audiogram is missing one or more of the desired thresholds.</returns>
        private bool AudiogramIsMissingAnyKeyThresholds()
        {
            // This checks the unfilled curve. With any key threshold missing, the recommendation
            // is marked as not applicable instead of being guessed.
            AudiogramCurve theCurve = ((IFittingMdaV1)this.m_parentInstrument.FittingMDA).GetAudiogramCopy(true).GetATLCurve(this.m_parentInstrument.Side);
            return (!theCurve.ContainsKey(250) || !theCurve.ContainsKey(500) || !theCurve.ContainsKey(1000) || !theCurve.ContainsKey(2000));
        }

        /// <summary>
        /// Default method to do the reevaluation based on the currently selected acoustic option.
        /// </summary>
        private void ReevaluateAcousticOptionRecommendation()
        {
            if (!this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReceiverLengthMatrix))
            {
                return;
            }

            this.ReevaluateAcousticOptionRecommendation(this.AcousticOptionWithVent);
        }

        /// <summary>
        /// Method to do the reevaluation.
        /// </summary>
        /// <param name="selectedAcousticOption">
        /// The currently selected acoustic option.
        /// </param>
        private void ReevaluateAcousticOptionRecommendation(IAcousticOption selectedAcousticOption)
        {
            if (!this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReceiverLengthMatrix))
            {
                return;
            }

            AcousticOptionWithVentRecommendation recommendation = null;

            if (AudiogramIsMissingAnyKeyThresholds())
            {
                recommendation = new AcousticOptionWithVentRecommendation
                {
                    RICReceiverType = new AcousticOptionRecommendationItem<RICReceiverTypeEnum>(default(RICReceiverTypeEnum), false),
                    ConnectorType = new AcousticOptionRecommendationItem<Connector>(default(Connector), false),
                    Matrix = new AcousticOptionRecommendationItem<Matrix>(null, false),
                    TubeSizeString = new AcousticOptionRecommendationItem<string>(string.Empty, false),
                    EarpieceType = new AcousticOptionRecommendationItem<EarpieceType>(default(EarpieceType), false),
                    EarbudType = new AcousticOptionRecommendationItem<EarbudType>(default(EarbudType), false),
                    Vent = new AcousticOptionRecommendationItem<ModelingVent>(default(ModelingVent), false)
                };
            }
            else if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC3x)
            {
                recommendation = this.ReevaluateAcousticOptionRecommendationForRIC(selectedAcousticOption);
            }
            else if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.BTE)
            {
                recommendation = this.ReevaluateAcousticOptionRecommendationForBTE(selectedAcousticOption);
            }
            else if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Custom)
            {
                recommendation = this.ReevaluateAcousticOptionRecommendationForCustomProduct(selectedAcousticOption);
            }

            // Product types matching none of the branches leave the previous recommendation in
            // place.
            if (recommendation != null)
            {
                this.RecommendedAcousticOption = recommendation;
            }
        }

        /// <summary>
        /// Method to do the reevaluation for the RIC device.
        /// </summary>
        /// <param name="selectedAcousticOption">
        /// The currently selected acoustic option.
        /// </param>
        /// <returns>
        /// The recommended acoustic option with vent.
        /// </returns>
        private AcousticOptionWithVentRecommendation ReevaluateAcousticOptionRecommendationForRIC(IAcousticOption selectedAcousticOption)
        {
            var receiverItem = new AcousticOptionRecommendationItem<RICReceiverTypeEnum>(this.GetDefaultRICReceiverTypeEnumUsingAudiogram(this.m_parentInstrument), true);

            int matrixIndex;
            bool receiversAreMismatched;

            AudiogramCurve audiogramCurve = this.GetATLCurveForDefaultAcousticOptionLogic(this.m_parentInstrument);
            AudiologyInstrumentConfig audiologyConfig = this.m_parentInstrument.Definition.AudiologyInstrumentConfig;
            var matrices = AudiologyInstrumentBuilder.GetAvailableRICMatrices(
                audiologyConfig.ProductFamily,
                audiologyConfig.Style,
                (CircuitFeaturePackageID)audiologyConfig.CircuitFeaturePackageID,
                1, // ML does not use this refactored logic, set up for 1 memory
                audiologyConfig.Matrix,
                selectedAcousticOption.RICReceiverTypeEnum).Keys.ToList();
            matrices.RemoveAll(m => m.RICRcvrType != selectedAcousticOption.RICReceiverTypeEnum);
            var matrixStrings = matrices.Select(matrix => matrix.ToString()).ToArray();

            // MatrixRank chooses among matrices filtered to the selected receiver type. The index
            // it returns is used on that same filtered list.
            MatrixRank.Rank(audiogramCurve, matrixStrings, audiologyConfig.Style, out matrixIndex, out receiversAreMismatched);
            var matrixItem = new AcousticOptionRecommendationItem<Matrix>(matrices[matrixIndex], true);

            var earpieceItem = new AcousticOptionRecommendationItem<EarpieceType>(this.GetDefaultEarpieceGivenRICReceiverType(selectedAcousticOption.RICReceiverTypeEnum, audiogramCurve), true);
            AcousticOptionWithVentRecommendation recommendation = null;

            EarpieceType earpieceType = selectedAcousticOption.EarpieceType;
            var earbudItem = new AcousticOptionRecommendationItem<EarbudType>(default(EarbudType), false);
            var ventItem = new AcousticOptionRecommendationItem<ModelingVent>(default(ModelingVent), false);
            if (earpieceType == EarpieceType.Mould)
            {
                earbudItem = new AcousticOptionRecommendationItem<EarbudType>(this.GetDefaultEarbudFromAudiogram(audiogramCurve), true);
                recommendation = new AcousticOptionWithVentRecommendation(receiverItem, matrixItem, earpieceItem, earbudItem);
            }
            else
            {
                ventItem = new AcousticOptionRecommendationItem<ModelingVent>(this.GetDefaultVentSizeForCustomRic((int)audiogramCurve[1000].Value, (int)audiogramCurve[2000].Value), true);
                recommendation = new AcousticOptionWithVentRecommendation(receiverItem, matrixItem, earpieceItem, ventItem);
            }
            
            return recommendation;
        }

        /// <summary>
        /// Method to do the reevaluation for the BTE device.
        /// </summary>
        /// <param name="selectedAcousticOption">
        /// The currently selected acoustic option.
        /// </param>
        /// <returns>
        /// The recommended acoustic option with vent.
        /// </returns>
        private AcousticOptionWithVentRecommendation ReevaluateAcousticOptionRecommendationForBTE(IAcousticOption selectedAcousticOption)
        {
            var connectorItem = new AcousticOptionRecommendationItem<Connector>(this.GetDefaultAcousticOptionUsingAudiogram(this.m_parentInstrument).ConnectorType, true);
            
            string tubeSize = this.GetDefaultTubeSizeGivenConnectorType(selectedAcousticOption.ConnectorType);
            // The tube size item counts as applicable only when it equals the classic connector's
            // default size.
            var tubeSizeStringItem = new AcousticOptionRecommendationItem<string>(tubeSize, tubeSize == this.GetDefaultTubeSizeGivenConnectorType(Connector.Classic));

            AcousticOptionRecommendationItem<EarpieceType> earpieceItem = new AcousticOptionRecommendationItem<EarpieceType>(this.GetDefaultEarpieceGivenConnectorType(selectedAcousticOption.ConnectorType), true);
            AcousticOptionWithVentRecommendation recommendation = null;

            EarpieceType selectedEarpieceType = selectedAcousticOption.EarpieceType;
            Connector selectedConnectorType = selectedAcousticOption.ConnectorType;
            var earbudItem = new AcousticOptionRecommendationItem<EarbudType>(default(EarbudType), false);
            var ventItem = new AcousticOptionRecommendationItem<ModelingVent>(default(ModelingVent), false);
            AudiogramCurve audiogramCurve = this.GetATLCurveForDefaultAcousticOptionLogic(this.m_parentInstrument);
            if (selectedEarpieceType == EarpieceType.Mould)
            {
                earbudItem = new AcousticOptionRecommendationItem<EarbudType>(this.GetDefaultEarbudFromAudiogram(audiogramCurve), true);
                recommendation = new AcousticOptionWithVentRecommendation(connectorItem, tubeSizeStringItem, earpieceItem, earbudItem);
            }
            else if (selectedEarpieceType == EarpieceType.Standard && selectedConnectorType == Connector.ThinTube)
            {
                ventItem = new AcousticOptionRecommendationItem<ModelingVent>(GetDefaultVentSizeForCustomRic((int)audiogramCurve[1000].Value, (int)audiogramCurve[2000].Value), true);
                recommendation = new AcousticOptionWithVentRecommendation(connectorItem, tubeSizeStringItem, earpieceItem, ventItem);
            }
            else
            {
                ventItem = new AcousticOptionRecommendationItem<ModelingVent>(GetDefaultVentSizeForStandardBTEMold((int)audiogramCurve[1000].Value, (int)audiogramCurve[2000].Value), true);
                recommendation = new AcousticOptionWithVentRecommendation(connectorItem, tubeSizeStringItem, earpieceItem, ventItem);
            }
            
            return recommendation;
        }

        /// <summary>
        /// Method to do the reevaluation for the Custom Product.
        /// </summary>
        /// <param name="selectedAcousticOption">
        /// The currently selected acoustic option.
        /// </param>
        /// <returns>
        /// The recommended acoustic option with vent.
        /// </returns>
        private AcousticOptionWithVentRecommendation ReevaluateAcousticOptionRecommendationForCustomProduct(IAcousticOption selectedAcousticOption)
        {
            AcousticOptionWithVentRecommendation ventRecommendation = null;
            
            // Simulated devices get a vent from the common default logic. Real devices get one
            // only if no recommendation exists yet, and that vent is taken from the MDA.
            if (this.m_parentInstrument.IsSimulatedDevice())
            {
                IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
                Audiogram audiogram = fittingMda.GetAudiogramCopy(true);
                AudiologyInstrumentConfig audiologyConfig = this.m_parentInstrument.Definition.AudiologyInstrumentConfig;
                var modelingVentItem = new AcousticOptionRecommendationItem<ModelingVent>(
                    CommonFunctions.GetDefaultModelingVent(audiogram, audiologyConfig.Matrix, audiologyConfig.StyleID, fittingMda.RICReceiverType, this.m_parentInstrument.Side, this.m_parentInstrument.Side, audiologyConfig.ProductFamily),
                        true);

                ventRecommendation = new AcousticOptionWithVentRecommendation(modelingVentItem);
            }
            else if (this.RecommendedAcousticOption == null)
            {
                //// No valid option previously sent to FE. We want to ensure new models and standard mold instruments have a default Modeling Vent
                var mldm = (ModelingVent)((IFittingMdaV1)this.m_parentInstrument.FittingMDA).VentID;
                var modelingVentItem = new AcousticOptionRecommendationItem<ModelingVent>(mldm, true);
                
                ventRecommendation = new AcousticOptionWithVentRecommendation(modelingVentItem);
            }

            return ventRecommendation;
        }

        /// <summary>
        /// Set the AcousticOptionWithVent based on the dependent variable (Modeling Vent) or the AcousticPlumbingItem.
        /// </summary>
        /// <param name="vent">
        /// The modeling vent defined.
        /// </param>
        private void SetAcousticOptionBasedOnVent(ModelingVent vent)
        {
            AcousticPlumbingItem api = this.AcousticPlumbingItem;
            IList<IAcousticOption> allAvailableOptions = this.AvailableAcousticOptionsWithVent;

            // A single available option is set regardless of the vent asked for.
            if (allAvailableOptions.Count == 1)
            {
                SetAcousticOption(allAvailableOptions.First());
                return;
            }

            // An Occluded request does not filter. A vent with no matching options also leaves the
            // full list.
            if (vent != ModelingVent.Occluded)
            {
                var optionsWithMatchingVent = allAvailableOptions.Where(o => o.Vent == vent).ToList();
                if (optionsWithMatchingVent.Any())
                {
                    allAvailableOptions = optionsWithMatchingVent;
                }
            }

            var optionToBeSet = this.DetermineAcousticOptionToBeSet(allAvailableOptions, api);
            Assert(optionToBeSet != null, "impossible: option cannot be null at this point");
            SetAcousticOption(optionToBeSet);
        }

        /// <summary>
        /// Picks the acoustic option to set from a list of candidates and the current acoustic plumbing item.
        /// </summary>
        /// <param name="options">The candidate options.</param>
        /// <param name="api">The current acoustic plumbing item.</param>
        /// <returns>The option to set.</returns>
        private IAcousticOption DetermineAcousticOptionToBeSet(IList<IAcousticOption> options, AcousticPlumbingItem api)
        {
            if (options.Count == 1)
            {
                return options.First();
            }

            if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Custom)
            {
                // Custom products take the heaviest option and need no plumbing item.
                return options.OrderByDescending(o => o.DefaultWeighting).First();
            }

            if (api == null)
            {
                throw new ArgumentNullException("api");
            }

            Assert(this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductType != ProductType.EarMold, "ProductType cannot be EarMold");
            Assert(options.Count >= 1, "Must have at least one RIC / BTE Acoustic Option in the list.");

            RICReceiverTypeEnum receiverType = this.m_parentInstrument.GetReceiverTypeForAcousticOptions();
            // Every option is expected to carry a plumbing item here. An option without one would
            // throw when its connector is read.
            var matchingOptions = options
                .Where(o => o.RICReceiverTypeEnum == receiverType && o.AcousticPlumbingItem.AcousticPlumbingConnector == api.AcousticPlumbingConnector)
                .OrderByDescending(o => o.DefaultWeighting)
                .ToList();

            if (this.m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC3x)
            {
                if (matchingOptions.Any())
                {
                    return matchingOptions.First();
                }

                var optionsWithMatchingApi = options.Where(o => o.AcousticPlumbingItem.Id == api.Id).ToList();
                if (optionsWithMatchingApi.Count == 1)
                {
                    return optionsWithMatchingApi.First();
                }

                // On RIC, if nothing matches by receiver and connector and several options share
                // the item, Vent5 is preferred, then Vent1Occluded.
                return optionsWithMatchingApi.FirstOrDefault(o => o.Vent == ModelingVent.Vent5)
                    ?? optionsWithMatchingApi.First(o => o.Vent == ModelingVent.Vent1Occluded);
            }

            if (!api.IsThinTube)
            {
                return matchingOptions.First();
            }

            // Thin tube options must also match the item's tube size; no match makes First throw.
            return matchingOptions
                .Where(ao => ao.AcousticPlumbingItem.TubeSizeString == api.TubeSizeString)
                .OrderByDescending(o => o.DefaultWeighting)
                .First();
        }

        /// <summary>
        /// Throws a vent modeling exception when the assertion does not hold.
        /// </summary>
        /// <param name="assertion">The condition that must hold.</param>
        /// <param name="message">The message of the exception.</param>
        private static void Assert(bool assertion, string message)
        {
            if (!assertion)
            {
                throw new VentModelingException(message);
            }
        }

        /// <summary>
        /// Finds the occluded acoustic plumbing item that corresponds to an open one, for use by engineering.
        /// </summary>
        /// <param name="api">The open acoustic plumbing item.</param>
        /// <returns>The corresponding occluded acoustic plumbing item.</returns>
        private AcousticPlumbingItem FindCorrespondingOccludedAcousticPlumbingItemForEngineering(AcousticPlumbingItem api)
        {
            // The counterpart is found by removing the word "Open" from the description and taking
            // the first occluded item whose description contains the rest. No match throws.
            string strDescriptionWithOpenRemoved = api.Description.Replace("Open", "");
            return this.AvailableAcousticPlumbingItems
                .Where(xApi => xApi.Description.Contains(strDescriptionWithOpenRemoved))
                .Where(xApi => xApi.IsOccluded)
                .First();
        }

        /// <summary>
        /// Gets a value indicating whether the fitting is an open ear fitting.
        /// </summary>
        public bool OpenEar
        {
            get
            {
                // Until it is set, open ear comes from the instrument configuration and is then
                // cached. ResetBaselineLevelsAndReapplyOpenEar clears the cache.
                if (!this.m_openEar.HasValue)
                {
                    this.m_openEar = !this.IsInitialNoiseGeneratorLevelOccluded();
                }

                return this.m_openEar.Value;
            }

            private set
            {
                this.m_openEar = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the configuration asks to preserve the vent.
        /// </summary>
        private bool PreserveVentFlag
        {
            get
            {
                string preserveVentFlag = ConfigurationManagerProxy.GetConfigurationValue("PreserveVentFlag");
                // A missing setting means false. A value that is not "true" or "false" makes
                // bool.Parse throw.
                return preserveVentFlag != null && bool.Parse(preserveVentFlag);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the vent is preserved because the audiogram is lacking.
        /// </summary>
        private bool PreserveVentFlagDueToLackOfAudiogram
        {
            get { return this._preserveVentFlagDueToLackOfAudiogram; }
            set { this._preserveVentFlagDueToLackOfAudiogram = value; }
        }

        /// <summary>
        /// Sets the open ear value without firing any events.
        /// </summary>
        /// <param name="openEar">The open ear value.</param>
        public void SetOpenEarDirectPathWithOutEvents(bool openEar)
        {
            this.OpenEar = openEar;
        }

        /// <summary>
        /// Updates the open ear state and the levels that depend on it.
        /// </summary>
        /// <param name="oldApi">The previous acoustic plumbing item.</param>
        /// <param name="bOldValueIsOccluded">Whether the previous fitting was occluded.</param>
        /// <param name="bNewValueIsOccluded">Whether the new fitting is occluded.</param>
        private void ChangeThingsAffectedByOpenEar(AcousticPlumbingItem oldApi, bool bOldValueIsOccluded, bool bNewValueIsOccluded)
        {
            // Baselines are captured before any level is changed, so later offsets are measured
            // from the first state seen.
            this.InitializeNoiseLevelGuards(bOldValueIsOccluded);
            try
            {
                ((AudiologyInstrumentBase)this.m_parentInstrument).FireUndoTransactionBegin(string.Empty);

                bool newOpenEar = !bNewValueIsOccluded;
                // The measured RECD is reloaded when open ear changes, because its low-frequency
                // clamp depends on open ear.
                if (this.OpenEar != newOpenEar)
                {
                    this.OpenEar = newOpenEar;
                    this.LoadRECDMeasuredCurveFromEngineering();
                    this.OpenEarChanged?.Invoke(this, EventArgs.Empty);
                }

                // With no previous item, only the open-ear flag is updated; levels stay as they
                // are.
                if (oldApi == null)
                {
                    return;
                }

                // A change between occluded and open resets directionality and quiet expansion and
                // shifts levels from the baseline. Otherwise the levels are re-applied without a
                // shift.
                if (bOldValueIsOccluded != bNewValueIsOccluded)
                {
                    this.UpdateOpenEarDependentParametersIfUpdatingLevels(bNewValueIsOccluded);
                    this.MakeAdjustmentsForOccluded_OpenTransition();
                    return;
                }

                double noiseGeneratorLevel = this.m_modelAdapter.GetAcousticNoiseGeneratorLevel();
                double openEarOffset = 0;
                if (!this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange)
                {
                    // Normally the noise generator is re-applied from its baseline with an offset.
                    // While loading from the MDA, the current level is kept with no offset.
                    noiseGeneratorLevel = this._guard_baselineAcousticNoiseGeneratorLevel;
                    openEarOffset = this.GetOpenEarOffset(bNewValueIsOccluded);
                }

                this.m_modelAdapter.AdjustNoiseGeneratorLevelForOpenEar(noiseGeneratorLevel, openEarOffset);

                if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnostics))
                {
                    double selfDiagStimuliLevel = this.m_modelAdapter.GetAcousticSelfDiagStimuliLevel();
                    // The self-diagnostics level is re-applied at its current value with no
                    // offset.
                    this.m_modelAdapter.AdjustSelfDiagnosticsLevelForOpenEar(selfDiagStimuliLevel, 0);
                }
            }
            finally
            {
                ((AudiologyInstrumentBase)this.m_parentInstrument).FireUndoTransactionAbort();
            }
        }

        /// <summary>
        /// Adjusts the noise generator and self diagnostics levels for the new occlusion, unless level updates are suppressed.
        /// </summary>
        /// <param name="newValueIsOccluded">Whether the new fitting is occluded.</param>
        private void UpdateOpenEarDependentParametersIfUpdatingLevels(bool newValueIsOccluded)
        {
            if (!this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange)
            {
                double openEarOffset = this.GetOpenEarOffset(newValueIsOccluded);
                this.m_modelAdapter.AdjustNoiseGeneratorLevelForOpenEar(this._guard_baselineAcousticNoiseGeneratorLevel, openEarOffset);
                if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnostics))
                {
                    this.m_modelAdapter.AdjustSelfDiagnosticsLevelForOpenEar(this._guard_baselineSelfDiagStimuliLevel, openEarOffset);
                }
            }
        }

        /// <summary>
        /// Resets the adjustments that depend on an occluded/open transition.
        /// </summary>
        private void MakeAdjustmentsForOccluded_OpenTransition()
        {
            AudiologyInstrumentConfig audiologyConfig = this.m_parentInstrument.Definition.AudiologyInstrumentConfig;
            if (audiologyConfig.Style == Style.RicOpen || audiologyConfig.ProductFamilyGroup == ProductFamilyGroup.Primary)
            {
                this.ResetPositionDirectionality();
            }

            if (audiologyConfig.ShellCode == ShellCode.RIC3x || audiologyConfig.ShellCode == ShellCode.BTE)
            {
                this.ResetPositionQuietExpansion();
            }
        }

        /// <summary>
        /// Resets the quiet gain reduction or expansion adjustment of every enabled memory.
        /// </summary>
        private void ResetPositionQuietExpansion()
        {
            foreach (IMemory memory in this.m_parentInstrument.GetAllMemories())
            {
                if (memory.Enabled)
                {
                    string adjustmentKey = string.Empty;
                    if (memory.Adjustments["QuietGainReduction"] != null)
                    {
                        adjustmentKey = "QuietGainReduction";
                    }
                    else if (memory.Adjustments["Expansion"] != null)
                    {
                        adjustmentKey = "Expansion";
                    }

                    if (adjustmentKey != string.Empty)
                    {
                        memory.Adjustments[adjustmentKey]?.PositionReset();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the directionality adjustment of every enabled memory.
        /// </summary>
        private void ResetPositionDirectionality()
        {
            foreach (IMemory memory in this.m_parentInstrument.GetAllMemories())
            {
                if (memory.Enabled)
                {
                    memory.Adjustments["Directionality"]?.PositionReset();
                }
            }
        }

        /// <summary>
        /// Gets the level offset for the current occlusion compared to the baseline.
        /// </summary>
        /// <param name="isCurrentlyOccluded">Whether the fitting is occluded.</param>
        /// <returns>The offset in dB.</returns>
        private double GetOpenEarOffset(bool isCurrentlyOccluded)
        {
            // With no baseline yet, the baseline counts as occluded. For example, going from an
            // occluded baseline to open gives -5 dB, and back to occluded gives 0.
            if (isCurrentlyOccluded == (this._guard_baselineIsOccluded ?? true))
            {
                return 0;
            }

            return isCurrentlyOccluded ? 5 : -5;
        }

        /// <summary>
        /// Determines whether the initial noise generator level is for an occluded fitting.
        /// </summary>
        /// <returns>True if occluded.</returns>
        private bool IsInitialNoiseGeneratorLevelOccluded()
        {
            if (this.m_parentInstrument == null || this.m_parentInstrument.Definition == null)
            {
                return true;
            }

            AudiologyInstrumentConfig audiologyConfig = this.m_parentInstrument.Definition.AudiologyInstrumentConfig;
            // Only RIC3x with an output below 123 and not in the family checked by
            // IsVelradexProductFamily starts open. Everything else, including a missing parent or
            // definition, counts as occluded.
            return audiologyConfig.ShellCode != ShellCode.RIC3x || audiologyConfig.Matrix.Output >= 123 || audiologyConfig.ProductFamily.IsVelradexProductFamily();
        }

        /// <summary>
        /// Captures the baseline levels the first time they are needed.
        /// </summary>
        /// <param name="isCurrentlyOccluded">Whether the fitting is occluded.</param>
        private void InitializeNoiseLevelGuards(bool isCurrentlyOccluded)
        {
            // Baselines are not captured while loading from the MDA, so values read from the
            // device are not taken as the baseline.
            if (this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange)
            {
                return;
            }

            // NaN marks a baseline not yet captured. Each baseline is taken only once, until the
            // reset method sets it back to NaN.
            if (double.IsNaN(this._guard_baselineAcousticNoiseGeneratorLevel))
            {
                this._guard_baselineAcousticNoiseGeneratorLevel = this.m_modelAdapter.GetAcousticNoiseGeneratorLevel();
            }

            if (double.IsNaN(this._guard_baselineSelfDiagStimuliLevel))
            {
                // 94 is the baseline used when self-diagnostics is not supported.
                this._guard_baselineSelfDiagStimuliLevel = 94;
                if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnostics))
                {
                    this._guard_baselineSelfDiagStimuliLevel = this.m_modelAdapter.GetAcousticSelfDiagStimuliLevel();
                }
            }

            if (!this._guard_baselineIsOccluded.HasValue)
            {
                this._guard_baselineIsOccluded = isCurrentlyOccluded;
            }
        }

        /// <summary>
        /// Raised when the open ear value changes.
        /// </summary>
        public event EventHandler OpenEarChanged;

        /// <summary>
        /// Gets the acoustic plumbing items available for the instrument.
        /// </summary>
        public AcousticPlumbingItems AvailableAcousticPlumbingItems
        {
            get
            {
                if (this.m_acousticPlumbingItems == null)
                {
                    // The engineering id is stored with the list. EnsureValidCache compares
                    // against it to know when to rebuild.
                    this.m_acousticPlumbingItems = this.m_modelAdapter.GetAvailableAcousticPlumbingItems(true);
                    this._cacheEiId = this.m_modelAdapter.GetEngineeringInstrumentId();
                }

                return this.m_acousticPlumbingItems;
            }
        }

        /// <summary>
        /// Gets the categories of the available acoustic plumbing items.
        /// </summary>
        public AcousticPlumbingCategories AvailableAcousticPlumbingCategories
        {
            get
            {
                if (this.m_acousticPlumbingCategories == null)
                {
                    this.m_acousticPlumbingCategories = new AcousticPlumbingCategories(this.AvailableAcousticPlumbingItems.ToArray());
                }

                return this.m_acousticPlumbingCategories;
            }
        }

        /// <summary>
        /// Gets the acoustic option with vent that is in use.
        /// </summary>
        public IAcousticOption AcousticOptionWithVent
        {
            get
            {
                // The option is initialised lazily, but not during a firmware upgrade or after a
                // factory reset. In those cases null is returned.
                if (this._acousticOption == null
                    && this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement)
                    && !((IFittingMdaV1)this.m_parentInstrument.FittingMDA).HAFirmwareUpgradeInProgress
                    && !this.m_parentInstrument.NotProcessedDueToFactoryReset)
                {
                    this.InitializeModelingVent();
                }

                return this._acousticOption;
            }

            set
            {
                // The comparison is by reference. Setting the same instance does nothing, and
                // there is no global change.
                if (value != this._acousticOption)
                {
                    this.SetAcousticOption(value);
                    this.GlobalInputHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the acoustic option with vent has been set.
        /// </summary>
        public bool IsAcousticOptionWithVentInitialized
        {
            get { return this._acousticOption != null; }
        }

        /// <summary>
        /// Sets the acoustic plumbing item of the given acoustic option, if it has one.
        /// </summary>
        /// <param name="ao">The acoustic option.</param>
        private void SynchronizeAcousticPlumbingItemWithAcousticOptionWithVent(IAcousticOption ao)
        {
            if (ao.AcousticPlumbingItem != null)
            {
                this.SetAcousticPlumbingItem(ao.AcousticPlumbingItem);
            }
        }

        /// <summary>
        /// Internal "set" method that pulls together fragments used to update multiple related member variables.
        /// This method does not fire events (side effect) because it is typically called from within the context of other methods
        /// that that fire events when they are done.
        /// </summary>
        /// <param name="value">The option to set.</param>
        private void SetAcousticOption(IAcousticOption value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Options not in the available list for the current engineering instrument are ignored
            // without error.
            if (!this.AvailableAcousticOptionsWithVent.Contains(value))
            {
                return;
            }

            var fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;

            var oldValue = this._acousticOption;
            this._acousticOption = value;

            // The receiver type is written to the MDA and the configuration only on the first set
            // or when it changes. The configuration is written back through
            // SetAudiologyInstrumentConfig to keep it in sync.
            if (oldValue == null || (oldValue.RICReceiverTypeEnum != this._acousticOption.RICReceiverTypeEnum))
            {
                fittingMda.RICReceiverType = this._acousticOption.RICReceiverTypeEnum;

                // Need to keep the config in sync
                var config = this.m_parentInstrument.Definition.AudiologyInstrumentConfig;
                config.RICReceiverType = this._acousticOption.RICReceiverTypeEnum;

                this.m_parentInstrument.Definition.SetAudiologyInstrumentConfig(config);
            }

            fittingMda.VentID = (int)this._acousticOption.Vent;

            //// These values are only available using the V6 interface!
            var fittingMdaV6 = this.m_parentInstrument.FittingMDA as IFittingMdaV6;
            if (fittingMdaV6 != null)
            {
                fittingMdaV6.EarpieceType = this._acousticOption.EarpieceType;
                fittingMdaV6.EarbudType = this._acousticOption.EarbudType;
            }

            // VentSetByInspire is set only when neither preserve flag is on. The audiogram flag
            // starts true, so this stays unset until
            // InitializeModelingVentDueToAudiogramResolution clears it.
            if (!this.PreserveVentFlag && !this.PreserveVentFlagDueToLackOfAudiogram)
            {
                fittingMda.VentSetByInspire = true;
            }

            this.m_modelAdapter.AdjustLFROForOpenClosedFitting(this.VentIsOccluded(this._acousticOption));

            AcousticPlumbingItem oldAPI = null;
            if (oldValue != null)
            {
                oldAPI = oldValue.AcousticPlumbingItem;
            }

            bool isOldOccluded = true; 
            if (oldValue == null)
            {
                // With no previous option, the old occlusion comes from the current open-ear
                // value.
                isOldOccluded = !this.OpenEar;
            }
            else
            {
                isOldOccluded = this.VentIsOccluded(oldValue);
            }

            this.ChangeThingsAffectedByOpenEar(oldAPI, isOldOccluded, this.VentIsOccluded(this._acousticOption));

            this.m_modelAdapter.SetFitTypeParameter(this.VentIsOccluded(this._acousticOption));

            // The plumbing item is synchronised after the open-ear handling. Its own open-ear pass
            // then sees the updated state and usually finds no change.
            this.SynchronizeAcousticPlumbingItemWithAcousticOptionWithVent(this._acousticOption);
            this.ReevaluateAcousticOptionRecommendation();

            // The changed event is held back while loading from the MDA.
            if (!this.m_suppressLevelUpdatesDuringAcousticPlumbingItemChange)
            {
                this.OnAcousticOptionWithVentItemChanged();
            }
        }

        /// <summary>
        /// Informs subscribers of the model that the acoustic option changed.
        /// </summary>
        private void OnAcousticOptionWithVentItemChanged()
        {
            if (this.AcousticOptionWithVentItemChanged != null)
            {
                this.AcousticOptionWithVentItemChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reset the base lines and re-applt the open ear dependencies.
        /// </summary>
        public void ResetBaselineLevelsAndReapplyOpenEar()
        {
            // The cached open ear and every baseline are cleared first. They are captured again on
            // the next use, even for instruments that return early below.
            this.m_openEar = default(bool?);
            this._guard_baselineSelfDiagStimuliLevel = double.NaN;
            this._guard_baselineAcousticNoiseGeneratorLevel = double.NaN;
            this._guard_baselineIsOccluded = default(bool?);

            if (!this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
            {
                return;
            }

            // After the baseline is set these methods update settings for the current occlusion and AR.
            // Method ChangeThingsAffectedByOpenEar adjust noise generator level and also determines if the AR applies to this fitting.

            if (!this.IsAcousticOptionWithVentInitialized)
            {
                return;
            }

            // selected option/change has already been made so the old option is NOT occlued and the selected option should be occluded if
            // the accessible occluded options are used to create the table.
            this.ChangeThingsAffectedByOpenEar(this.AcousticPlumbingItem, !this.OpenEar, this.VentIsOccluded(this.AcousticOptionWithVent));
        }

        /// <summary>
        /// Indicates if the specified acoustic option is occluded.
        /// </summary>
        /// <param name="option">
        /// The specified acoustic option.
        /// </param>
        /// <returns>True if the modeling vent is an occluded vent.  False otherwise.</returns>
        public bool VentIsOccluded(IAcousticOption option)
        {
            if (option == null)
            {
                throw new ArgumentNullException("option");
            }

            // A null IsOpen counts as occluded.
            return option.IsOpen == false;
        }

        /// <summary>
        /// Indicates if the AcousticOptionWithVent is occluded.
        /// </summary>
        /// <returns>
        /// True if the modeling vent is an occluded vent.  False otherwise.
        /// </returns>
        public bool VentIsOccluded()
        {
            return this.VentIsOccluded(this.AcousticOptionWithVent);
        }

        /// <summary>
        /// Gets the list of all possible acoustic options matching the current engineering instrument id.
        /// </summary>
        public IList<IAcousticOption> AvailableAcousticOptionsWithVent
        {
            get
            {
                EnsureValidCache();

                // This filter uses the id cached when the plumbing items were loaded, which
                // EnsureValidCache has just brought up to date.
                if (this._availableAcousticOptionsWithVent == null)
                {
                    this._availableAcousticOptionsWithVent = AllAvailableAcousticOptionsWithVent.Where(o => o.EngineeringInstrumentId == this._cacheEiId).ToList();
                }

                return this._availableAcousticOptionsWithVent;
            }
        }

        #region EIID Reset

        /// <summary>
        /// Ensures that the DDAS IAcousticOption and HTML AcousticPlumbingItem are all synchronized. Watches for EIID changes and
        /// resets the cached values.
        /// </summary>
        /// <remarks>Invoked when calling AvailableAcousticOptionsWithVent</remarks>
        private void EnsureValidCache()
        {
            int eiId = this._cacheEiId;
            int currentEiId = this.m_modelAdapter.GetEngineeringInstrumentId();

            // A change of engineering instrument clears the option list and the plumbing items,
            // and rebuilds the categories at once.
            if (eiId != currentEiId)
            {
                this._availableAcousticOptionsWithVent = null;
                this.m_acousticPlumbingItems = null;
                this.m_acousticPlumbingCategories = new AcousticPlumbingCategories(this.AvailableAcousticPlumbingItems.ToArray());

                // The full option list and the selected option are dropped only if no cached
                // option belongs to the new instrument. Otherwise the full list is kept and only
                // filtered again.
                if (null != this._allAvailableAcousticOptionsWithVent && this._allAvailableAcousticOptionsWithVent.All(o => o.EngineeringInstrumentId != currentEiId))
                {
                    this._allAvailableAcousticOptionsWithVent = null;
                    this._acousticOption = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns all the available acoustic options with vent for a given EIID
        /// </summary>
        public IList<IAcousticOption> AllAvailableAcousticOptionsWithVent
        {
            get
            {
                // The full list is loaded once and kept until EnsureValidCache finds it belongs to
                // no option of the new instrument.
                return this._allAvailableAcousticOptionsWithVent ?? (this._allAvailableAcousticOptionsWithVent = this.m_modelAdapter.GetAvailableAcousticOptions());
            }
        }

        /// <summary>
        /// Available ModelingVents for an Engineering Instrument not loaded by the instrument
        /// </summary>
        /// <param name="matrix">Audiology enumerations used in identifying the architecture of the device</param>
        /// <returns>A list of ModelingVents</returns>
        public List<ModelingVent> GetAvailableVentsForOtherReceiver(Matrix matrix)
        {
            List<ModelingVent> result = new List<ModelingVent>();
            if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MslamtaEarwaxManagement))
            {
                AudiologyInstrumentConfig audiologyInstrumentConfig = m_parentInstrument.Definition.AudiologyInstrumentConfig;
                
                int eiid = ((IAudiologyAdapterData)new AudiologyDataFactory().Create("IAudiologyAdapterData")).AudiologyConfigToEngineeringInstrumentID(audiologyInstrumentConfig.ProductFamilyID, audiologyInstrumentConfig.StyleID, matrix.Output, matrix.Gain, matrix.Slope, audiologyInstrumentConfig.DesignGroupID, audiologyInstrumentConfig.CircuitFeaturePackageID);
                // The matrix and engineering id are written to standard output each time this
                // runs.
                Console.WriteLine("Matrix = {0}, EI = {1}", matrix, eiid);

                // A list of vents is returned only for earwax-management instruments; otherwise it
                // is empty.
                result = m_modelAdapter.GetAvailableVentsForARelatedInstrument(eiid);
            }

            return result;
        }

        /// <summary>
        /// Gets the recommended acoustic option.
        /// </summary>
        public IAcousticOptionRecommendation RecommendedAcousticOption { get; private set; }
        #endregion

        #region MSG Curves

        /// <summary>
        /// Gets or sets the cached MSG curves.
        /// </summary>
        public Curve[] MSGCurves
        {
            get
            {
                return this.m_outputCurvesMSGCached;
            }

            set
            {
                // A list assigned from outside counts as not read from the aid.
                this.m_areMSGCurvesDirectlyFromAid = false;
                this.m_outputCurvesMSGCached = value;
                this.MSGCurvesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the MSG curves were read directly from the aid.
        /// </summary>
        public bool AreMSGCurvesDirectlyFromAid
        {
            get { return this.m_areMSGCurvesDirectlyFromAid; }
            set { this.m_areMSGCurvesDirectlyFromAid = value; }
        }

        /// <summary>
        /// Reads the MSG curves from the model adapter and caches them.
        /// </summary>
        public void SaveMSGCurves()
        {
            Curve[] curves = new Curve[NumberOfMSGCurves];
            this.ModelAdapter.GetMSGCurves(curves);
            this.m_areMSGCurvesDirectlyFromAid = true;
            this.m_outputCurvesMSGCached = curves;
            this.MSGCurvesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the MSG curves from the memory region when the device is read and caches them.
        /// </summary>
        public void SaveMSGCurvesOnRead()
        {
            Curve[] curves = new Curve[NumberOfMSGCurves];
            this.ModelAdapter.GetMSGCurvesFromMemoryRegion(curves);
            this.m_areMSGCurvesDirectlyFromAid = true;
            this.m_outputCurvesMSGCached = curves;
            this.MSGCurvesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the cached MSG curves.
        /// </summary>
        public void ClearMSGCurves()
        {
            if (this.m_outputCurvesMSGCached != null)
            {
                this.m_areMSGCurvesDirectlyFromAid = false;
                // The array is cleared in place rather than replaced, so holders of the same array
                // see the nulls too.
                for (int index = this.m_outputCurvesMSGCached.Length - 1; index >= 0; index--)
                {
                    this.m_outputCurvesMSGCached[index] = null;
                }

                this.MSGCurvesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the MSG curves change.
        /// </summary>
        public event EventHandler MSGCurvesChanged;

        #endregion

        #region Feedback Canceller and Gain

        /// <summary>
        /// Gets the feedback canceller tracking data.
        /// </summary>
        /// <returns>The tracking data.</returns>
        public string GetFBCDataTrackingData()
        {
            return this.ModelAdapter.GetFBCDataTrackingData();
        }

        /// <summary>
        /// Gets a value indicating whether the feedback canceller has been run.
        /// </summary>
        public bool HasFBCBeenRun
        {
            get { return this.ModelAdapter.HasFBCBeenRun(); }
        }

        /// <summary>
        /// Gets the serialized digital gain.
        /// </summary>
        /// <returns>The serialized digital gain.</returns>
        public string GetSerializedDigitalGain()
        {
            return this.ModelAdapter.GetSerializedDigitalGain();
        }

        /// <summary>
        /// Gets the full on gain soft curve of memory zero from a copy of the instrument.
        /// </summary>
        /// <returns>The full on gain curve.</returns>
        public Curve GetFOGSoftCurveFromInstrumentForMemoryZero()
        {
            // Full-on gain is measured on a clone, so test mode never touches the live instrument.
            IAudiologyInstrument instrumentCopy = (IAudiologyInstrument)((ICloneable)this.m_parentInstrument).Clone();
            instrumentCopy.EnterTestMode(TestMode.FullOnGain);
            Curve fullOnGain = instrumentCopy.Model.GetAcousticGain(0, ModelConsumerType.TestMode, 50);
            instrumentCopy.ExitTestMode();

            // For open fits, negative full-on gain values are raised to 0.
            if (this.OpenEar)
            {
                for (int index = 0; index < fullOnGain.Count; index++)
                {
                    int frequency = fullOnGain.GetKey(index);
                    fullOnGain[frequency] = Math.Max(fullOnGain[frequency], 0);
                }
            }

            return fullOnGain;
        }

        /// <summary>
        /// Gets the maximum acoustic gain for each band of the given memory.
        /// </summary>
        /// <param name="memoryIndex">The memory to use</param>
        /// <returns>A curve with a point per band.</returns>
        public Curve GetMaxAcousticGainForEachBand(int memoryIndex)
        {
            Curve maxGain = new Curve();
            foreach (Band band in this.m_parentInstrument.GetMemory(memoryIndex).Bands)
            {
                // Each band contributes one point at its display frequency. Bands sharing a
                // frequency would make Add throw for a duplicate key.
                maxGain.Add(band.DisplayFrequency, 0);
            }

            this.m_modelAdapter.GetMaxAcousticGain(memoryIndex, maxGain);
            return maxGain;
        }

        #endregion

        #region Curve Resolutions

        /// <summary>
        /// Gets an empty curve at the resolution used for corrections.
        /// </summary>
        /// <returns>The curve.</returns>
        public Curve GetHighResolutionCurve()
        {
            return this.Transformation.CreateHighResolutionCurveForCorrections();
        }

        /// <summary>
        /// Gets an empty curve at the resolution used for display.
        /// </summary>
        /// <returns>The curve.</returns>
        public Curve GetDisplayResolutionCurve()
        {
            return this.Transformation.CreateLowResolutionCurveForDisplay();
        }

        /// <summary>
        /// Gets an empty curve at the resolution used for input.
        /// </summary>
        /// <returns>The curve.</returns>
        public Curve GetInputResolutionCurve()
        {
            return this.Transformation.CreateCurveForInput();
        }

        #endregion

        #region Corrections

        /// <summary>
        /// Gets the custom RECD curve.
        /// </summary>
        public CustomCurve CustomRECD { get; private set; }

        /// <summary>
        /// Gets the custom REUG curve.
        /// </summary>
        public CustomCurve CustomREUG { get; private set; }

        /// <summary>
        /// Gets or sets the current transducer type.
        /// </summary>
        public Transducer_Type CurrentTransducerType { get; set; }

        /// <summary>
        /// Gets or sets the current client type.
        /// </summary>
        public Client_Type CurrentClientType { get; set; }

        /// <summary>
        /// Gets or sets the nHL to eHL conversion curve.
        /// </summary>
        public Curve nHLToeHLConversionCurve { get; set; }

        /// <summary>
        /// Gets or sets the nHL to eHL mode.
        /// </summary>
        public ABR_nHL_eHL nHLtoeHL { get; set; }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes the model.
        /// </summary>
        /// <returns>The serialized model.</returns>
        public string Serialize()
        {
            return this.Serialize(false);
        }

        /// <summary>
        /// Fills the fixed leading part of the serialized data.
        /// </summary>
        /// <param name="undo">Whether the data is serialized for undo.</param>
        /// <param name="modelConfigurationData">The data to fill.</param>
        private void InitSerialization(bool undo, string[] modelConfigurationData)
        {
            if (!undo)
            {
                modelConfigurationData[SOFT_INPUT_LEVEL_INDEX] = this.SoftInputLevel.ToString(CultureInfo.InvariantCulture);
                modelConfigurationData[AVERAGE_INPUT_LEVEL_INDEX] = this.AverageInputLevel.ToString(CultureInfo.InvariantCulture);
                modelConfigurationData[LOUD_INPUT_LEVEL_INDEX] = this.LoudInputLevel.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // For undo the levels are written as empty strings. The deserializer then keeps
                // the current levels.
                modelConfigurationData[SOFT_INPUT_LEVEL_INDEX] = string.Empty;
                modelConfigurationData[AVERAGE_INPUT_LEVEL_INDEX] = string.Empty;
                modelConfigurationData[LOUD_INPUT_LEVEL_INDEX] = string.Empty;
            }

            // Stimulus and coupler are always written as "0"; the deserializer does not read them
            // back.
            modelConfigurationData[STIMULUS_INDEX] = "0";
            modelConfigurationData[COUPLER_INDEX] = "0";
            // "11" is the format version. DeserializeInto reads blocks conditionally on it, so any
            // change to the layout written below needs a new number and a matching branch there.
            modelConfigurationData[VERSION_INDEX] = "11";
        }

        /// <summary>
        /// Serializes the model.
        /// </summary>
        /// <param name="serializingFromUndo">Whether the data is serialized for undo.</param>
        /// <returns>The serialized model.</returns>
        public string Serialize(bool serializingFromUndo)
        {
            // Layout: indices 0–2 hold the levels, 3 the coupler, 4 the stimulus and 5 the
            // version. Then come, in order, the MSG block, the measured RECD block, four type
            // values, the custom RECD, custom REUG and nHL blocks, the ARE responses, the ARE
            // error and the client type. Every block starts with its own length, and
            // DeserializeInto must read them in exactly this order.
            string[] serializedData = new string[MODEL_SERIALIZE_DEFAULT_ARRAY_LENGTH];
            this.InitSerialization(serializingFromUndo, serializedData);
            this.SerializeMSGCurves(ref serializedData, serializingFromUndo);
            this.SerializeRECDMeasuredCurve(ref serializedData);

            Array.Resize(ref serializedData, serializedData.Length + 1);
            serializedData[serializedData.Length - 1] = ((int)this.CurrentRECDType).ToString(CultureInfo.InvariantCulture);
            Array.Resize(ref serializedData, serializedData.Length + 1);
            serializedData[serializedData.Length - 1] = ((int)this.CurrentREUGType).ToString(CultureInfo.InvariantCulture);
            Array.Resize(ref serializedData, serializedData.Length + 1);
            serializedData[serializedData.Length - 1] = ((int)this.nHLtoeHL).ToString(CultureInfo.InvariantCulture);
            Array.Resize(ref serializedData, serializedData.Length + 1);
            serializedData[serializedData.Length - 1] = ((int)this.CurrentTransducerType).ToString(CultureInfo.InvariantCulture);

            this.SerializeCustomRECDCurve(ref serializedData, serializingFromUndo);
            this.SerializeCustomREUGCurve(ref serializedData, serializingFromUndo);
            this.SerializenHLThresholdCurve(ref serializedData);
            this.SerializeAdvancedRealEarResponseCurves(ref serializedData);
            this.SerializeAdvancedRealEarModelErrorCurve(ref serializedData);

            Array.Resize(ref serializedData, serializedData.Length + 1);
            serializedData[serializedData.Length - 1] = ((int)this.CurrentClientType).ToString(CultureInfo.InvariantCulture);

            // Values are joined with commas. Every element must therefore be free of commas, which
            // the invariant culture number formats used here are.
            return string.Join(",", serializedData);
        }

        /// <summary>
        /// Restores the model from GPB state data.
        /// </summary>
        /// <param name="stateData">The state data.</param>
        public void DeserializeInto(IGpbSerializable stateData)
        {
            ModelStateForGPBSerialization modelState = (ModelStateForGPBSerialization)stateData;
            // A zero level in the state means not set, and the current level is kept.
            int softInputLevel = modelState.SoftInputLevel != 0 ? modelState.SoftInputLevel : this.SoftInputLevel;
            int averageInputLevel = modelState.AverageInputLevel != 0 ? modelState.AverageInputLevel : this.AverageInputLevel;
            int loudInputLevel = modelState.LoudInputLevel != 0 ? modelState.LoudInputLevel : this.LoudInputLevel;

            this.DeserializeMSGCurves(modelState);
            this.DeserializeRECDMeasuredCurve(modelState);
            this.CurrentRECDType = (Recd_Type)modelState.RECDType;
            this.CurrentREUGType = (Reug_Type)modelState.REUGType;
            this.nHLtoeHL = (ABR_nHL_eHL)modelState.nHlToEHl;
            this.CurrentTransducerType = (Transducer_Type)modelState.TransducerType;

            if (modelState.CustomRECDCurve != null)
            {
                this.CustomRECD.SetCustomCurve(modelState.CustomRECDCurve);
            }

            if (modelState.CustomREUGCurve != null)
            {
                this.CustomREUG.SetCustomCurve(modelState.CustomREUGCurve);
            }

            this.DeserializeAdvancedRealEarResponseCurves(modelState);
            this.DeserializeAdvancedRealEarModelErrorCurve(modelState);
            // Restored real-ear data is pushed to the instrument before the input levels are set.
            this.CommitAdvancedRealEarDataToInstrument();
            this.CurrentClientType = (Client_Type)modelState.ClientType;

            if (this.m_parentInstrument != null)
            {
                this.SetInputLevels(softInputLevel, averageInputLevel, loudInputLevel);
            }

            this.Deserialized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Restores the MSG curves from GPB state data.
        /// </summary>
        /// <param name="serializedData">The state data.</param>
        private void DeserializeMSGCurves(ModelStateForGPBSerialization serializedData)
        {
            if (serializedData.MSGCurves == null)
            {
                return;
            }

            this.ClearMSGCurves();
            this.m_areMSGCurvesDirectlyFromAid = false;

            Curve curve;
            // Only MSG slots 0–3 are restored from GPB state, even though the cache holds six.
            for (int index = 0; index < 4; index++)
            {
                if (serializedData.MSGCurves.TryGetValue(index, out curve))
                {
                    this.m_outputCurvesMSGCached[index] = curve;
                }
            }

            this.MSGCurvesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Restores the model from its serialized string.
        /// </summary>
        /// <param name="serializedData">The serialized model.</param>
        public void DeserializeInto(string serializedData)
        {
            if (serializedData != string.Empty)
            {
                string[] data = serializedData.Split(new char[] { ',' });

                int version = 1;
                // Strings without a version field are read as version 1: levels only.
                if (data.Length > VERSION_INDEX && data[VERSION_INDEX] != string.Empty)
                {
                    version = Convert.ToInt32(data[VERSION_INDEX], CultureInfo.InvariantCulture);
                }

                int softInputLevel = data[SOFT_INPUT_LEVEL_INDEX] != string.Empty ? Convert.ToInt32(data[SOFT_INPUT_LEVEL_INDEX], CultureInfo.InvariantCulture) : this.SoftInputLevel;
                int averageInputLevel = data[AVERAGE_INPUT_LEVEL_INDEX] != string.Empty ? Convert.ToInt32(data[AVERAGE_INPUT_LEVEL_INDEX], CultureInfo.InvariantCulture) : this.AverageInputLevel;
                int loudInputLevel = data[LOUD_INPUT_LEVEL_INDEX] != string.Empty ? Convert.ToInt32(data[LOUD_INPUT_LEVEL_INDEX], CultureInfo.InvariantCulture) : this.LoudInputLevel;

                if (version >= 2)
                {
                    int index = MODEL_SERIALIZE_DEFAULT_ARRAY_LENGTH;
                    // Each block reader returns the length of its data, not counting its length
                    // cell. The "+ 1" steps over that cell. For example, a MSG block of length 10
                    // moves the index from 6 to 17.
                    index += this.DeserializeMSGCurves(data, index) + 1;

                    if (version >= 4)
                    {
                        index += this.DeserializeRECDMeasuredCurve(data, index) + 1;

                        if (version >= 5)
                        {
                            // The four type readers return 0, so each advances by exactly one
                            // cell.
                            index += this.DeserializeRECD_TYPE(data, index) + 1;
                            index += this.DeserializeREUG_TYPE(data, index) + 1;
                            index += this.DeserializenHLtoEhl_TYPE(data, index) + 1;
                            index += this.DeserializeTransducer_TYPE(data, index) + 1;

                            // Versions 5–6 hold a single custom RECD curve. Versions 7–8 hold a
                            // dictionary of curves for each type. Version 9 and later hold
                            // separate RECD and REUG curves.
                            if (version < 7)
                            {
                                index += this.DeserializeCustomRECDCurve(data, index) + 1;
                            }
                            else if (version <= 8)
                            {
                                var recdCurves = new Dictionary<Recd_Type, Curve>();
                                index += DeserializeADictionaryOfCurves(data, index, recdCurves) + 1;
                                if (Corrections.GetRealEarMode(this.CurrentRECDType) == RealEarMode.Custom)
                                {
                                    // Only the curve for the current type is kept. A missing entry
                                    // for that type throws KeyNotFoundException.
                                    this.CustomRECD.SetCustomCurve(recdCurves[this.CurrentRECDType]);
                                }

                                var reugCurves = new Dictionary<Reug_Type, Curve>();
                                index += DeserializeADictionaryOfCurves(data, index, reugCurves) + 1;
                                if (this.CurrentREUGType != Reug_Type.Average)
                                {
                                    this.CustomREUG.SetCustomCurve(reugCurves[this.CurrentREUGType]);
                                }
                            }
                            else
                            {
                                index += this.DeserializeCustomRECDCurve(data, index) + 1;
                                index += this.DeserializeCustomREUGCurve(data, index) + 1;
                            }

                            index += DeserializenHLThresholdCurve(data, index) + 1;
                        }

                        if (version >= 8)
                        {
                            if (version < 11)
                            {
                                // Versions 8–9 use 500 Hz as the leak-check low frequency and
                                // version 10 uses 200. Version 11 and later keep the current
                                // value.
                                this.m_ARE_LeakCheckLowFrequency = version >= 10 ? 200 : 500;
                            }

                            index += this.DeserializeAdvancedRealEarResponseCurves(data, index) + 1;
                            index += this.DeserializeAdvancedRealEarModelErrorCurve(data, index) + 1;
                            this.CommitAdvancedRealEarDataToInstrument();
                        }

                        // This test comes after the ARE blocks because the client type is written
                        // last.
                        if (version >= 6)
                        {
                            index += this.DeserializeClientType(data, index) + 1;
                        }
                    }
                }

                // Levels are set last, which raises one global model change for all memories.
                if (this.m_parentInstrument != null)
                {
                    this.SetInputLevels(softInputLevel, averageInputLevel, loudInputLevel);
                }
            }

            this.Deserialized?.Invoke(this, EventArgs.Empty);
        }

        private int DeserializeRECD_TYPE(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                this.CurrentRECDType = (Recd_Type)Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
            }

            return 0;
        }

        private int DeserializeREUG_TYPE(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                this.CurrentREUGType = (Reug_Type)Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
            }

            return 0;
        }

        private int DeserializenHLtoEhl_TYPE(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                this.nHLtoeHL = (ABR_nHL_eHL)Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
            }

            return 0;
        }

        private int DeserializeTransducer_TYPE(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                this.CurrentTransducerType = (Transducer_Type)Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
            }

            return 0;
        }

        private int DeserializeClientType(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                this.CurrentClientType = (Client_Type)Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
            }

            return 0;
        }

        /// <summary>
        /// Serializes a curve as its count, its keys and its values.
        /// </summary>
        /// <param name="curveHandle">The curve.</param>
        /// <returns>The serialized curve, or null for a null curve.</returns>
        private static string[] SerializeACurve(Curve curveHandle)
        {
            string[] serializedCurve = null;
            if (curveHandle != null)
            {
                int count = curveHandle.Count;
                // The layout is the count, then every key, then every value. For example, {500:
                // 10, 1000: 12} becomes "2,500,1000,10,12", which is 2·count + 1 cells.
                serializedCurve = new string[count * 2 + 1];
                serializedCurve[0] = count.ToString(CultureInfo.InvariantCulture);

                for (int index = 0; index < count; index++)
                {
                    serializedCurve[index + 1] = curveHandle.GetKey(index).ToString(CultureInfo.InvariantCulture);
                }

                for (int index = 0; index < count; index++)
                {
                    serializedCurve[index + count + 1] = curveHandle.GetByIndex(index).ToString(CultureInfo.InvariantCulture);
                }
            }

            return serializedCurve;
        }

        /// <summary>
        /// Deserializes a curve written by SerializeACurve.
        /// </summary>
        /// <param name="serializedData">The serialized data.</param>
        /// <param name="curveIndex">The index of the curve's count.</param>
        /// <returns>The curve.</returns>
        private static Curve DeserializeACurve(string[] serializedData, int curveIndex)
        {
            // A cell that is not a number throws FormatException. There is no recovery from
            // malformed data.
            int count = Convert.ToInt32(serializedData[curveIndex], CultureInfo.InvariantCulture);

            int[] keys = new int[count];
            for (int index = 0; index < count; index++)
            {
                keys[index] = Convert.ToInt32(serializedData[curveIndex + index + 1], CultureInfo.InvariantCulture);
            }

            double[] values = new double[count];
            for (int index = 0; index < count; index++)
            {
                values[index] = Convert.ToDouble(serializedData[curveIndex + index + count + 1], CultureInfo.InvariantCulture);
            }

            // The curve is built from keys, then values are copied in the same order. Counts and
            // indices must match SerializeACurve.
            Curve curve = new Curve(keys);
            curve.TransferValuesIn(keys, values);
            return curve;
        }

        /// <summary>
        /// Serializes a dictionary of curves as its count, then for each entry the key and the curve.
        /// </summary>
        /// <typeparam name="TEnum">The key type.</typeparam>
        /// <param name="dictionaryOfCurves">The curves.</param>
        /// <returns>The serialized dictionary.</returns>
        private static string[] SerializeADictionaryOfCurves<TEnum>(IDictionary<TEnum, Curve> dictionaryOfCurves)
        {
            // Each entry takes one key cell plus its curve cells. For example, two 3-point curves
            // need 1 + 2·(1 + 7) = 17 cells. The block length cell is written by the caller, not
            // here.
            int length = 1;
            foreach (Curve curve in dictionaryOfCurves.Values)
            {
                length += curve.Count * 2 + 1;
                length++;
            }

            string[] serializedData = new string[length];
            serializedData[0] = dictionaryOfCurves.Count.ToString(CultureInfo.InvariantCulture);

            int index = 1;
            foreach (TEnum key in dictionaryOfCurves.Keys)
            {
                string[] serializedCurve = SerializeACurve(dictionaryOfCurves[key]);
                // Keys must be enums or ints, because they are boxed and cast to int.
                serializedData[index] = ((int)(object)key).ToString(CultureInfo.InvariantCulture);
                index++;
                Array.Copy(serializedCurve, 0, serializedData, index, serializedCurve.Length);
                index += serializedCurve.Length;
            }

            return serializedData;
        }

        /// <summary>
        /// Deserializes a dictionary of curves.
        /// </summary>
        /// <typeparam name="TEnum">The key type.</typeparam>
        /// <param name="serializedData">The serialized data.</param>
        /// <param name="startingIndex">The index of the block length.</param>
        /// <param name="dictionaryToBuild">The dictionary to fill.</param>
        /// <returns>The block length.</returns>
        private static int DeserializeADictionaryOfCurves<TEnum>(string[] serializedData, int startingIndex, IDictionary<TEnum, Curve> dictionaryToBuild)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                // The reader expects the block length at startingIndex and the entry count at the
                // next cell. That is why callers put the length in front of what
                // SerializeADictionaryOfCurves returns.
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    int entryCount = Convert.ToInt32(serializedData[startingIndex + 1], CultureInfo.InvariantCulture);
                    int index = startingIndex + 2;
                    for (int entry = 0; entry < entryCount; entry++)
                    {
                        TEnum key = (TEnum)(object)Convert.ToInt32(serializedData[index], CultureInfo.InvariantCulture);
                        index++;
                        Curve curve = DeserializeACurve(serializedData, index);
                        index += Convert.ToInt32(serializedData[index], CultureInfo.InvariantCulture) * 2 + 1;

                        // A duplicate key in the data overwrites the earlier curve instead of
                        // throwing.
                        if (dictionaryToBuild.ContainsKey(key))
                        {
                            dictionaryToBuild[key] = curve;
                        }
                        else
                        {
                            dictionaryToBuild.Add(key, curve);
                        }
                    }

                    return length;
                }
            }

            return 0;
        }

        /// <summary>
        /// Appends the MSG curves to the serialized data.
        /// </summary>
        private void SerializeMSGCurves(ref string[] serializedData, bool serializeForUndo)
        {
            Array.Resize(ref serializedData, serializedData.Length + 1);
            int countIndex = serializedData.Length - 1;
            serializedData[countIndex] = "0";

            if (!serializeForUndo)
            {
                string[] serializedCurve = null;
                foreach (MSGCurveIdentifer identifier in Enum.GetValues(typeof(MSGCurveIdentifer)))
                {
                    // Null slots are skipped without a marker. The reader fills slots in enum
                    // order from whatever curves follow, so a gap shifts later curves into earlier
                    // slots.
                    if (this.m_outputCurvesMSGCached[(int)identifier] != null)
                    {
                        serializedCurve = SerializeACurve(this.m_outputCurvesMSGCached[(int)identifier]);
                        Array.Resize(ref serializedData, serializedData.Length + serializedCurve.Length);
                        serializedCurve.CopyTo(serializedData, serializedData.Length - serializedCurve.Length);
                    }
                }

                if (serializedCurve != null)
                {
                    // The block length is written only if at least one curve was written.
                    // Otherwise it stays "0".
                    serializedData[countIndex] = Convert.ToString(serializedData.Length - countIndex - 1, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Restores the MSG curves from the serialized data.
        /// </summary>
        /// <returns>The block length.</returns>
        private int DeserializeMSGCurves(string[] serializedData, int startingIndex)
        {
            int remaining = 0;
            if (serializedData.Length > startingIndex)
            {
                // A zero length returns at once and leaves the current MSG curves untouched.
                remaining = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (remaining == 0)
                {
                    return 0;
                }
            }

            int length = remaining;
            startingIndex++;
            this.ClearMSGCurves();
            this.m_areMSGCurvesDirectlyFromAid = false;

            foreach (MSGCurveIdentifer identifier in Enum.GetValues(typeof(MSGCurveIdentifer)))
            {
                // Curves are read while the declared length lasts. Slots after that are left
                // cleared.
                if (serializedData.Length > startingIndex && remaining > 0)
                {
                    int curveCount = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                    // Points at frequencies outside the adapter's MSG frequencies are dropped. A
                    // null frequency list keeps them all.
                    this.m_outputCurvesMSGCached[(int)identifier] = DeserializeAnMSGCurve(serializedData, startingIndex, curveCount, this.MSGFrequencies);
                    startingIndex += curveCount * 2 + 1;
                    remaining -= curveCount * 2 + 1;
                }
            }

            this.MSGCurvesChanged?.Invoke(this, EventArgs.Empty);
            return length;
        }

        private int DeserializeCustomRECDCurve(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    this.CustomRECD.SetCustomCurve(DeserializeACurve(serializedData, startingIndex + 1));
                    return length;
                }
            }

            return 0;
        }

        private int DeserializeCustomREUGCurve(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    this.CustomREUG.SetCustomCurve(DeserializeACurve(serializedData, startingIndex + 1));
                    return length;
                }
            }

            return 0;
        }

        private void SerializeCustomRECDCurve(ref string[] serializedData, bool serializingFromUndo)
        {
            Array.Resize(ref serializedData, serializedData.Length + 1);
            int countIndex = serializedData.Length - 1;
            serializedData[countIndex] = "0";

            // The custom RECD, custom REUG and nHL blocks are written only for DSLv5. Other
            // formulas leave a "0" length.
            if (((IFittingMdaV1)this.m_parentInstrument.FittingMDA).FittingFormula != FittingFormula.DSLv5)
            {
                return;
            }

            if (this.CustomRECD.CustomDisplayCurve == null)
            {
                return;
            }

            // Unless this is an undo, an Average type writes an empty curve, which takes one cell
            // ("0"). The length is then 1, and the reader finds a zero count and sets an empty
            // custom curve.
            string[] serializedCurve = SerializeACurve(serializingFromUndo || this.CurrentRECDType != Recd_Type.Average ? this.CustomRECD.CustomDisplayCurve : new Curve());
            Array.Resize(ref serializedData, serializedData.Length + serializedCurve.Length);
            serializedCurve.CopyTo(serializedData, serializedData.Length - serializedCurve.Length);
            if (serializedCurve.Length != 0)
            {
                serializedData[countIndex] = serializedCurve.Length.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void SerializeCustomREUGCurve(ref string[] serializedData, bool serializingFromUndo)
        {
            Array.Resize(ref serializedData, serializedData.Length + 1);
            int countIndex = serializedData.Length - 1;
            serializedData[countIndex] = "0";

            if (((IFittingMdaV1)this.m_parentInstrument.FittingMDA).FittingFormula != FittingFormula.DSLv5)
            {
                return;
            }

            if (this.CustomREUG.CustomDisplayCurve == null)
            {
                return;
            }

            string[] serializedCurve = SerializeACurve(serializingFromUndo || this.CurrentREUGType != Reug_Type.Average ? this.CustomREUG.CustomDisplayCurve : new Curve());
            Array.Resize(ref serializedData, serializedData.Length + serializedCurve.Length);
            serializedCurve.CopyTo(serializedData, serializedData.Length - serializedCurve.Length);
            if (serializedCurve.Length != 0)
            {
                serializedData[countIndex] = serializedCurve.Length.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void SerializenHLThresholdCurve(ref string[] serializedData)
        {
            Array.Resize(ref serializedData, serializedData.Length + 1);
            int countIndex = serializedData.Length - 1;
            serializedData[countIndex] = "0";

            if (((IFittingMdaV1)this.m_parentInstrument.FittingMDA).FittingFormula != FittingFormula.DSLv5)
            {
                return;
            }

            if (this.nHLtoeHL != ABR_nHL_eHL.nHL)
            {
                return;
            }

            // The fixed conversion data is written, not the instance's nHLToeHLConversionCurve.
            // The reader only skips over this block.
            string[] serializedCurve = SerializeACurve(Corrections.NHLToEHLConversionData.Value);
            Array.Resize(ref serializedData, serializedData.Length + serializedCurve.Length);
            serializedCurve.CopyTo(serializedData, serializedData.Length - serializedCurve.Length);
            if (serializedCurve.Length != 0)
            {
                serializedData[countIndex] = serializedCurve.Length.ToString(CultureInfo.InvariantCulture);
            }
        }

        private static int DeserializenHLThresholdCurve(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    return length;
                }
            }

            return 0;
        }

        private void SerializeRECDMeasuredCurve(ref string[] serializedData)
        {
            Array.Resize(ref serializedData, serializedData.Length + 1);
            int countIndex = serializedData.Length - 1;
            serializedData[countIndex] = "0";

            string[] serializedCurve = null;
            // The raw curve is written only while engineering still reports RECD data as
            // available.
            if (this.m_measuredRawRECDFromAid != null && this.IsRECDMeasuredCurveDataAvailable())
            {
                serializedCurve = SerializeACurve(this.m_measuredRawRECDFromAid);
                Array.Resize(ref serializedData, serializedData.Length + serializedCurve.Length);
                serializedCurve.CopyTo(serializedData, serializedData.Length - serializedCurve.Length);
            }

            if (serializedCurve != null && serializedCurve.Length != 0)
            {
                serializedData[countIndex] = serializedCurve.Length.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Deserializes an MSG curve, keeping only the MSG frequencies when they are known.
        /// </summary>
        private static Curve DeserializeAnMSGCurve(string[] serializedData, int curveIndex, int curveCount, int[] msgFrequencies)
        {
            // The capacity is only a hint; points are still added one by one below.
            Curve curve = msgFrequencies == null || curveCount == 0 ? new Curve(curveCount) : new Curve(msgFrequencies.Length);

            for (int index = 0; index < curveCount; index++)
            {
                int frequency = Convert.ToInt32(serializedData[curveIndex + index + 1], CultureInfo.InvariantCulture);
                if (msgFrequencies == null || msgFrequencies.Contains(frequency))
                {
                    double value = Convert.ToDouble(serializedData[curveIndex + index + curveCount + 1], CultureInfo.InvariantCulture);
                    curve.Add(frequency, value);
                }
            }

            return curve;
        }

        private int DeserializeRECDMeasuredCurve(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    Curve measuredCurve = DeserializeACurve(serializedData, startingIndex + 1);
                    // The curve goes through engineering and is read back, so the model holds what
                    // engineering stores.
                    this.PushRECDMeasuredCurveIntoEngineering(measuredCurve);
                    this.LoadRECDMeasuredCurveFromEngineering();
                    return length;
                }
            }

            // An absent or empty block clears engineering's RECD flag on instruments that measure
            // RECD.
            if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RECDMeasurement))
            {
                this.ModelAdapter.ClearRECDAvailableFlag();
            }

            return 0;
        }

        private void DeserializeRECDMeasuredCurve(ModelStateForGPBSerialization serializedData)
        {
            if (serializedData.RECDMeasuredCurve != null)
            {
                Curve measuredCurve = serializedData.RECDMeasuredCurve;
                this.PushRECDMeasuredCurveIntoEngineering(measuredCurve);
                this.LoadRECDMeasuredCurveFromEngineering();
                return;
            }

            if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RECDMeasurement))
            {
                this.ModelAdapter.ClearRECDAvailableFlag();
            }
        }

        private void SerializeAdvancedRealEarResponseCurves(ref string[] serializedData)
        {
            List<string> data = new List<string>(serializedData) { "0" };
            int countIndex = data.Count - 1;
            List<string> responseData = null;

            // When the memory block is not valid, a single NotReadyToSerialize marker is written
            // on instruments that support real-ear measurement. The reader skips over it and keeps
            // the current data.
            if (((AudiologyInstrumentBase)this.m_parentInstrument).IsMemoryBlockValidToSerialize(SerializationMemoryBlock.RealEarMeasurement))
            {
                if (this.m_advancedRealEarResponses != null)
                {
                    Dictionary<int, Curve> responsesByLevel = new Dictionary<int, Curve>();
                    foreach (KeyValuePair<InputLevel, Curve> response in this.m_advancedRealEarResponses)
                    {
                        // Responses are keyed by input level value when written. The reader maps
                        // each value back through DetermineInputLevel, so the levels at load time
                        // decide which enum each curve returns to.
                        responsesByLevel[this.GetInputLevelFromEnum(response.Key)] = response.Value;
                    }

                    responseData = new List<string>(SerializeADictionaryOfCurves(responsesByLevel));
                }
            }
            else if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
            {
                responseData = new List<string>() { NotReadyToSerialize };
            }

            if (responseData != null)
            {
                data.AddRange(responseData);
                data[countIndex] = responseData.Count.ToString(CultureInfo.InvariantCulture);
            }

            serializedData = data.ToArray();
        }

        private int DeserializeAdvancedRealEarResponseCurves(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    if (length == 1 && serializedData[startingIndex + 1] == NotReadyToSerialize)
                    {
                        return length;
                    }

                    Dictionary<int, Curve> responsesByLevel = new Dictionary<int, Curve>();
                    // The length returned by the dictionary reader replaces the one read above.
                    // Both come from the same cell.
                    length = DeserializeADictionaryOfCurves(serializedData, startingIndex, responsesByLevel);

                    Dictionary<InputLevel, Curve> responses = new Dictionary<InputLevel, Curve>();
                    foreach (KeyValuePair<int, Curve> response in responsesByLevel)
                    {
                        InputLevel inputLevel = Corrections.DetermineInputLevel(response.Key);
                        responses[inputLevel] = response.Value;
                    }

                    this.StoreAndReloadAREResponses(responses);
                    return length;
                }
            }

            return 0;
        }

        private void DeserializeAdvancedRealEarResponseCurves(ModelStateForGPBSerialization serializedData)
        {
            if (serializedData != null && serializedData.AREResponseCurves != null && serializedData.AREResponseCurves.Count > 0)
            {
                this.StoreAndReloadAREResponses(serializedData.AREResponseCurves);
            }
        }

        private void SerializeAdvancedRealEarModelErrorCurve(ref string[] serializedData)
        {
            List<string> data = new List<string>(serializedData) { "0" };
            int countIndex = data.Count - 1;
            List<string> errorData = null;

            if (((AudiologyInstrumentBase)this.m_parentInstrument).IsMemoryBlockValidToSerialize(SerializationMemoryBlock.RealEarMeasurement))
            {
                if (this.m_advancedRealEarModelError != null)
                {
                    errorData = new List<string>(SerializeACurve(this.m_advancedRealEarModelError));
                }
            }
            else if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
            {
                errorData = new List<string>() { NotReadyToSerialize };
            }

            // An empty error list is treated as absent, leaving a length of "0".
            if (errorData != null && errorData.Count > 0)
            {
                data.AddRange(errorData);
                data[countIndex] = errorData.Count.ToString(CultureInfo.InvariantCulture);
            }

            serializedData = data.ToArray();
        }

        private void DeserializeAdvancedRealEarModelErrorCurve(ModelStateForGPBSerialization serializedData)
        {
            // GPB state marked as not ready leaves the current error untouched.
            if (!serializedData.AREReadyToSerialize)
            {
                return;
            }

            Curve modelError = serializedData.AREModelErrorCurve;
            if (modelError != null)
            {
                this.StoreAREModelErrorCurve(modelError);
                return;
            }

            if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
            {
                this.ClearAdvancedRealEarData();
            }
        }

        private int DeserializeAdvancedRealEarModelErrorCurve(string[] serializedData, int startingIndex)
        {
            if (serializedData != null && serializedData.Length > startingIndex)
            {
                int length = Convert.ToInt32(serializedData[startingIndex], CultureInfo.InvariantCulture);
                if (length > 0)
                {
                    if (length == 1 && serializedData[startingIndex + 1] == NotReadyToSerialize)
                    {
                        return length;
                    }

                    Curve modelError = DeserializeACurve(serializedData, startingIndex + 1);
                    this.StoreAREModelErrorCurve(modelError);
                    return length;
                }

                // An explicit zero length clears all advanced real-ear data and commits that to
                // the instrument. A field past the end of the data does not.
                if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
                {
                    this.ClearAdvancedRealEarData();
                }
            }

            return 0;
        }

        /// <summary>
        /// Pushes a deserialized model error curve into the AREDataManager and reloads it.
        /// </summary>
        /// <param name="deserializedCurve">The model error curve.</param>
        private void StoreAREModelErrorCurve(Curve deserializedCurve)
        {
            DeserializeErrorCurveTrackers curveTracker = new DeserializeErrorCurveTrackers();
            this.ModelAdapter.PushAdvancedRealEarModelErrorIntoAREDataManager(deserializedCurve, curveTracker.StoreError);
            this.LoadAdvancedRealEarModelErrorFromAREDataManager(curveTracker.LoadError);
            this.DeserializeErrorCurveTrackers = curveTracker;

            // The responses are pushed again after the error, so the data manager holds both
            // together.
            if (this.m_advancedRealEarResponses != null)
            {
                this.StoreAndReloadAREResponses(this.m_advancedRealEarResponses);
            }
        }

        /// <summary>
        /// Pushes response curves into the AREDataManager and reloads them.
        /// </summary>
        /// <param name="areResponseCurves">The response curves.</param>
        private void StoreAndReloadAREResponses(Dictionary<InputLevel, Curve> areResponseCurves)
        {
            DeserializeResponseCurveTrackers curveTracker = new DeserializeResponseCurveTrackers();
            this.ModelAdapter.PushAdvancedRealEarResponsesIntoAREDataManager(areResponseCurves, curveTracker.StoreResponses);
            this.LoadAdvancedRealEarResponsesFromAREDataManager(false, curveTracker.LoadResponses);
            this.DeserializeResponseCurveTrackers = curveTracker;
        }

        /// <summary>
        /// Raised after the model has been deserialized.
        /// </summary>
        public event EventHandler Deserialized;

        #endregion

        #region IDisposable

        /// <summary>
        /// Unsubscribes from the fitting MDA and releases the model adapter.
        /// </summary>
        public void Dispose()
        {
            // The in-progress flag stops re-entry from handlers raised during disposal.
            if (this._disposed || this._disposeInProgress)
            {
                return;
            }

            this._disposeInProgress = true;

            IFittingMdaV1 fittingMda = (IFittingMdaV1)this.m_parentInstrument.FittingMDA;
            if (fittingMda != null)
            {
                if (this.m_subscribedToUseMeasuredRECDChangedEvent)
                {
                    fittingMda.UseMeasuredRECDChanged -= this.FittingMda_UseMeasuredRECDChanged;
                }

                if (this.m_subscribedToUseAdvancedRealEarModelErrorChangedEvent)
                {
                    fittingMda.UseAdvancedRealEarModelErrorChanged -= this.FittingMda_UseAdvancedRealEarModelErrorChanged;
                }

                if (this.m_subscribedToAcousticPlumbingItemChangedEvent)
                {
                    fittingMda.AcousticPlumbingItemChanged -= this.FittingMda_AcousticPlumbingItemChanged;
                }
            }

            // Handler lists are dropped so subscribers are not kept alive by this model.
            // SpatialHearing, RECD, ARE and Deserialized events are not cleared here.
            this.ModelChanged = null;
            this.AcousticPlumbingItemChanged = null;
            this.OpenEarChanged = null;
            this.MSGCurvesChanged = null;
            this.CouplerChanged = null;

            if (this.m_modelAdapter != null)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler added in the ModelAdapter setter.
                this.m_modelAdapter.ModelChanged -= new ModelChangedEventHandler(this.m_modelAdapter_ModelChanged);
                this.m_modelAdapter.Dispose();
                this.m_modelAdapter = null;
            }

            this._disposed = true;
        }

        #endregion

        #region GPB Serialization

        /// <summary>
        /// Gets or sets a value indicating whether or not to reflect effects of Real Tone, for Model Plot only.
        /// </summary>
        public PrintMode PrintMode { get; set; }

        #endregion
    }
}
