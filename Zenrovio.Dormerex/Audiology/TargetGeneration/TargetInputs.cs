/*
 * Holds every setting a target calculation reads. The constructor fills defaults; SetATLCurve,
 * SetBoneCurve, SetUCLCurve and SetUCLInsituCurve load the threshold curves; the remaining inputs
 * are plain properties. Custom RECD, REUG and nHL-to-eHL curves are kept twice: as given, and
 * resampled onto a high-resolution frequency list chosen from the firmware and
 * FrequencySetProvider. Assigning FrequencySetProvider resamples whichever of those raw curves are
 * already stored. GetAudiologyMetadata packs a subset into an AudiologyMetadata, and
 * TargetInputsDump renders the state as text. Clone is a shallow MemberwiseClone, so a copy shares
 * its curves, dictionaries, input-level array and DSL wrapper with the original.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using DSLIOWrapper;

#endregion Using Directives

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Cloning goes through MemberwiseClone, so reference members are shared between copies. For
    /// example, setting SoftLevel on a clone writes into the same m_inputLevels array and changes
    /// the original too.
    /// </summary>
    internal class TargetInputs : ICloneable
    {
        #region Const Declarations

        /// <summary>
        /// Average year length, counting leap days. MonthsOld uses it with NUM_MONTHS_IN_YEAR to
        /// turn a day count into months.
        /// </summary>
        private const double NUM_DAYS_IN_YEAR = 365.25;
        private const int NUM_MONTHS_IN_YEAR = 12;
        /// <summary>
        /// Sentinel written into curves. MeasuredRECDCurve uses it to mark points before
        /// interpolation, and SetBoneCurve uses it for NoResponse points.
        /// </summary>
        private const double INVALID_THRESHOLD = -32767d;
        /// <summary>
        /// Upper cap applied to air-conduction values in SetATLCurve. A value of 130 is stored as
        /// 125.
        /// </summary>
        private const double MAX_THRESHOLD = 125d;

        #endregion

        #region Private Declarations

        /// <summary>
        /// Created on first read of DSLv5Wrapper and then reused. Clones share the same instance.
        /// </summary>
        private DslioMain m_dsl5Wrapper;
        /// <summary>
        /// Written only by SetUCLInsituCurve or by the InSituUCLThreshHolds getter. MeasuredUCL
        /// prefers it over m_UCLTresholds once it has at least two valid points.
        /// </summary>
        private Curve m_insituUCLTresholds;
        private Curve m_UCLTresholds;
        private Curve m_boneThresholds;
        private Curve m_otherSideBoneThresholds;
        private Curve m_measuredRECDCurve;
        private Curve m_customRECDCurve;
        /// <summary>
        /// Raw copy of the last CustomRecdCurve value. The FrequencySetProvider setter resamples
        /// from it when the frequency list changes.
        /// </summary>
        private Curve m_customRECDNonInterpolatedCurve;
        private Curve m_customReugCurve;
        private Curve m_customReugNonInterpolatedCurve;
        private ProductFamily m_productFamily = ProductFamily.INDOWS;
        /// <summary>
        /// Soft, average and loud levels, reached through the Constants index fields. SoftLevel,
        /// AverageLevel and LoudLevel read and write this array directly, so whatever InputLevels
        /// assigns must be long enough for those indices.
        /// </summary>
        private int[] m_inputLevels = new[] { 50, 70, 90 };
        private Curve m_nHLtoEhlConversionCurve;
        private Curve m_nHLtoEhlConversionNonInterpolatedCurve;
        /// <summary>
        /// Cache for DefaultHiResFrequencies. It is built once and then handed out as the same
        /// array on every call.
        /// </summary>
        private int[] _defaultHiResFrequencies;
        private IFrequencySetProvider _frequencySetProvider;
        /// <summary>
        /// Nullable backing fields. Their getters turn null into a stored false on first read.
        /// </summary>
        private bool? _isCrosFitting;
        private bool? _isWidebandOCL;
        private bool? _applySteepHighFrequencyRollOff;

        #endregion Private Declarations

        #region Constructors

        /// <summary>
        /// Every default is applied here, so a new instance is ready for target generation without
        /// further setup.
        /// </summary>
        public TargetInputs()
        {
            InitAllDefaultTargetInputData();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Properties not assigned here keep the C# defaults. For example, Use_nHL is false,
        /// ReserveGain is 0, CompressionThresholds is null and FrequencySetProvider is null.
        /// </summary>
        private void InitAllDefaultTargetInputData()
        {
            // Starts empty on the default frequency set. SetATLCurve replaces it.
            Audiogram = new Curve(Constants.DEFAULT_FREQUENCIES);
            PrescriptionType = (Int32)Prescription_Type.FirCat;
            SpeechSpectrumType = (Int32)Speech_Spectrum_Type.SSIF;
            UseZenrovioCompressionThresholds = true;
            UseZenrovioLTASS = true;
            UseZenrovioRollHighAndLowFrequencyRollOff = true;
            AcousticTransformType = Acoustic_Transform_Type.RECD;
            AcousticTransformProcedureForRECD = Acoustic_Transform_Procedures.ESTIMATE_RECD;
            TransducerTypeDSLIO_v5 = Transducer_Type.HA2;
            AcousticTransformProcedureForREUG = Acoustic_Transform_Procedures.ESTIMATE_REAG;
            CircuitType = Circuit_Type.WDRC;
            ProgramType = Program_Type.QUIET;
            BinauralType = Binaural_Type.Monaural;
            VerificationFormat = Verification_Format.REAR;
            VerificationSignal = Verification_Signal.FLAT;
            SignalLevel = Signal_Level.CONVERSATION;
            OutputMethods = Output_Methods.CHANNELIZED;
            Coupling = Coupling.EARMOLD;
            CouplerTargetType = CouplerTargetType.NoReserveGain;
            Coupler = Coupler.RECD;
            Mode = TargetMode.Output;
            Style = Style.ITE;
            FitDepth = FitDepth.Unknown;
            BirthDate = new DateTime(1970, 1, 1);
            MemoryEnvironment = MemoryEnvironment.Progam1;
            ApplyOffsetsForMatrixRank = false;
            Limiting = NalLimiting.LP_Off_OSPL90Power_Off;
            Channels = 8; // NOTE: Service used only 8 channels, set default to 8.
            InputStimulus = InputStimulus.HI_Linear;
            DesiredTargetType = TargetType.CouplerOutputSPL;
            ClientType = (Client_Type)(-1);
            VentingSize = Venting_Size.None;
            Gender = Gender.Unknown;
            RECDCouplerType = Recd_Coupler_Type.RECD2CC;
            MicLocation = NalMic.LinearMic;
            Directionality = NalDirectionality.OmniDirectionalMic;
            BandWidth = Nal_BandWidth.Wide;
            StandardAidCouplerType = NAL_COUPLER_TYPE.PLUS6;
            Vent = NalVent.NoVent;
            WideBandCompressionThreshold = 52;
            ReceiverPartName = string.Empty;
            ApplySpatialHearingOffsets = false;
            // Assigns the backing field explicitly, so _isWidebandOCL is false rather than null
            // from the start.
            IsWidebandOCL = false;
        }

        public bool UseZenrovioRollHighAndLowFrequencyRollOff { get; set; }

        public bool UseZenrovioLTASS { get; set; }

        internal bool UseZenrovioCompressionThresholds { get; set; }

        internal Int32 WideBandCompressionThreshold { get; set; }

        internal InputStimulus NativeInputStimulus { get; set; }

        internal TargetMode NativeTargetMode { get; set; }

        internal bool OpenEar { get; set; }

        internal bool UsingBinCorretion { get; set; }

        internal bool ApplyOffsetsForMatrixRank { get; set; }

        internal Int32 TransducerType { get; set; }

        internal Int32 TransformType { get; set; }

        internal Int32 Azimuth { get; set; }

        internal Int32 PrescriptionType { get; set; }

        #region NL2 Property

        internal Int32 HearingAidType { get; set; }

        internal Int32 HearingAidTransformType { get; set; }

        internal Int32 MaximumOutputType { get; set; }

        internal Int32 SpeechSpectrumType { get; set; }

        internal Int32 CompressionThreshold { get; set; }

        internal Int32 InputDynamicRange { get; set; }

        internal Int32 CompressionType { get; set; }

        #endregion NL2 Property

        /// <summary>
        /// Age in whole months, rounded to nearest, measured from BirthDate to the current clock.
        /// The result therefore changes over time and differs between calls made on different days.
        /// </summary>
        internal Int32 MonthsOld
        {
            get
            {
                double dateDifferenceInMonths = 0.0;

                // TimeSpan.Days drops the partial day. For example, 730 days gives 730 / 365.25 ×
                // 12 ≈ 23.98 months.
                dateDifferenceInMonths = ((DateTime.Now - BirthDate).Days / NUM_DAYS_IN_YEAR * NUM_MONTHS_IN_YEAR);
                // A BirthDate in the future would give a negative span. It is clamped to 0 months.
                dateDifferenceInMonths = Math.Max(0.0, dateDifferenceInMonths);

                // Adding 0.5 before the cast rounds to nearest, so 23.98 becomes 24 and 23.4
                // becomes 23. The cast goes through Int16 and is then widened to Int32.
                return (Int16)(dateDifferenceInMonths + 0.5);
            }
        }

        public Venting_Size VentingSize { get; set; }

        public Gender Gender { get; set; }

        public Client_Type ClientType { get; set; }

        /// <summary>
        ///  DSLIO API Version 5.0 is for the transducer type.
        /// </summary>
        public Transducer_Type TransducerTypeDSLIO_v5 { get; set; }

        /// <summary>
        ///  REUG or RECD
        /// </summary>
        public Acoustic_Transform_Type AcousticTransformType { get; set; }

        public Acoustic_Transform_Procedures AcousticTransformProcedureForRECD { get; set; }

        public bool DebugTarget { get; set; }

        public Acoustic_Transform_Procedures AcousticTransformProcedureForREUG { get; set; }

        public Boolean Use_nHL { get; set; }

        public Circuit_Type CircuitType { get; set; }

        public Program_Type ProgramType { get; set; }

        public Binaural_Type BinauralType { get; set; }

        public ProductFamily ProductFamily
        {
            get { return this.m_productFamily; }
            set { this.m_productFamily = value; }
        }

        public String ReceiverPartName { get; set; }

        /// <summary>
        /// Derived from m_productFamily on each read and never stored, so it always follows the
        /// current ProductFamily.
        /// </summary>
        public ProductFamilyGroup ProductFamilyGroup
        {
            get { return this.m_productFamily.GetProductFamilyGroup(); }
        }

        /// <summary>
        /// Also derived from m_productFamily on each read. GetHiResFrequencies checks the same
        /// ToFirmware result to choose a frequency list.
        /// </summary>
        public Firmware Firmware
        {
            get { return this.m_productFamily.ToFirmware(); }
        }

        public Verification_Format VerificationFormat { get; set; }

        public Verification_Signal VerificationSignal { get; set; }

        public Signal_Level SignalLevel { get; set; }

        // Determines whether to use CHANNELIZED or WideBand
        // Channelize = user from a list of frequency/threshold points.
        // WideBand is LTASS long-term average speech spectrum
        public Output_Methods OutputMethods { get; set; }

        public Coupling Coupling { get; set; }

        /// <summary>
        ///  Indicates to use _fittingFormulaTransformFunctions of CompensatqorForRECD or not.
        ///  Example:  True is to decompensate REUG using KBN without decompensating for diameter, length or frequency
        /// </summary>
        public bool UseFittingFormulaTransformFunctions { get; set; }

        public int AverageLevel
        {
            get { return this.m_inputLevels[Constants.AVERAGE_LEVEL_INDEX]; }
            set { this.m_inputLevels[Constants.AVERAGE_LEVEL_INDEX] = value; }
        }

        public int LoudLevel
        {
            get { return this.m_inputLevels[Constants.LOUD_LEVEL_INDEX]; }
            set { this.m_inputLevels[Constants.LOUD_LEVEL_INDEX] = value; }
        }

        public int SoftLevel
        {
            get { return this.m_inputLevels[Constants.SOFT_LEVEL_INDEX]; }
            set { this.m_inputLevels[Constants.SOFT_LEVEL_INDEX] = value; }
        }

        /// <summary>
        /// The getter returns the live array, so callers that change its elements change the three
        /// level properties. The setter swaps the array reference; a null or shorter array makes
        /// those properties throw.
        /// </summary>
        public int[] InputLevels
        {
            get { return this.m_inputLevels; }
            set { this.m_inputLevels = value; }
        }

        public Recd_Coupler_Type RECDCouplerType { get; set; }

        public CouplerTargetType CouplerTargetType { get; set; }

        public Coupler Coupler { get; set; }

        public TargetMode Mode { get; set; }

        public Style Style { get; set; }

        public FitDepth FitDepth { get; set; }

        public DateTime BirthDate { get; set; }

        public NalLimiting Limiting { get; set; }

        public NalMic MicLocation { get; set; }

        public NalDirectionality Directionality { get; set; }

        public Nal_BandWidth BandWidth { get; set; }

        internal NAL_COUPLER_TYPE StandardAidCouplerType { get; set; }

        internal NalTubing Tubing { get; set; }

        internal NalVent Vent { get; set; }

        public Int32 Channels { get; set; }

        public InputStimulus InputStimulus { get; set; }

        /// <summary>
        ///  Dictates which set of REAR or REEL data is sent to DSL.
        /// </summary>
        public MemoryEnvironment MemoryEnvironment { get; set; }

        public Int32 BinauralCorrection { get; set; }

        public Int32 ReserveGain { get; set; }

        public TargetType DesiredTargetType { get; set; }

        public Double AirBoneGapPercent { get; set; }

        public Int32 DesiredInputLevel { get; set; }

        public Curve CompressionThresholds { get; set; }

        /// <summary>
        /// Reading this getter creates an empty curve on the default frequencies if none exists.
        /// After that, MeasuredUCL sees a non-null in-situ curve, but still needs two valid points
        /// before preferring it.
        /// </summary>
        public Curve InSituUCLThreshHolds
        {
            get
            {
                if (m_insituUCLTresholds == null)
                {
                    m_insituUCLTresholds = new Curve(Constants.DEFAULT_FREQUENCIES);
                }
                return m_insituUCLTresholds;
            }
        }

        /// <summary>
        /// Picks in-situ UCLs when m_insituUCLTresholds has at least two valid points; otherwise it
        /// returns m_UCLTresholds. Unlike UCLThreadHolds, this getter does not create a curve, so
        /// it returns null if no UCL curve was ever set or read.
        /// </summary>
        public Curve MeasuredUCL
        {
            get
            {
                if (m_insituUCLTresholds != null && m_insituUCLTresholds.CountOfValid >= 2)
                    return m_insituUCLTresholds;

                return m_UCLTresholds;
            }
        }

        /// <summary>
        /// Creates an empty default-frequency curve on first read when none was set. Later reads
        /// and SetUCLCurve work on the stored field.
        /// </summary>
        public Curve UCLThreadHolds
        {
            get
            {
                if (m_UCLTresholds == null)
                {
                    m_UCLTresholds = new Curve(Constants.DEFAULT_FREQUENCIES);
                }
                return m_UCLTresholds;
            }
            set { m_UCLTresholds = value; }
        }

        public Curve Audiogram { get; set; }

        public Curve OtherSideAudiogram { get; set; }

        public Dictionary<int, AudiogramPointType> ThresholdTypes { get; set; }

        public Dictionary<int, AudiogramPointType> OtherSideThresholdTypes { get; set; }

        public Curve AdvancedRealEarModelError { get; set; }

        /// <summary>
        /// NOT INTERPOLATED before it is handed off to DSL.
        /// </summary>
        public Curve MeasuredRECDCurve
        {
            get { return this.m_measuredRECDCurve; }
            // The setter changes the caller's curve in place before storing the same instance. It
            // drops any 0 Hz point and adds 125, 250 and 750 Hz as invalid when absent. It always
            // overwrites 200, 300, 400, 600, 700, 800 and 900 Hz with the invalid marker, even if
            // measured values exist there. Then InterpolateMissingUsingLog10 is called on the
            // result. A null value is stored as null without changes.
            set
            {
                if (value != null)
                {
                    if (value.ContainsKey(0))
                        value.Remove(0);
                    if (!value.ContainsKey(125)) value.Add(125, INVALID_THRESHOLD);
                    if (!value.ContainsKey(250)) value.Add(250, INVALID_THRESHOLD);
                    if (!value.ContainsKey(750)) value.Add(750, INVALID_THRESHOLD);
                    value[200] = INVALID_THRESHOLD;
                    value[300] = INVALID_THRESHOLD;
                    value[400] = INVALID_THRESHOLD;
                    value[600] = INVALID_THRESHOLD;
                    value[700] = INVALID_THRESHOLD;
                    value[800] = INVALID_THRESHOLD;
                    value[900] = INVALID_THRESHOLD;
                    value.InterpolateMissingUsingLog10();
                }
                this.m_measuredRECDCurve = value;
            }
        }

        /// <summary>
        /// Interpolated before it is handed off to DSL.
        /// </summary>
        public Curve CustomRecdCurve
        {
            get { return this.m_customRECDCurve; }
            // Keeps the raw curve for export and for later resampling. The stored working curve is
            // the version resampled onto GetHiResFrequencies.
            set
            {
                this.m_customRECDNonInterpolatedCurve = value;
                this.m_customRECDCurve = CreateCustomHiResolutionCurve(value);
            }
        }

        /// <summary>
        /// NL1 firmware always gets the built-in list, even when a provider is set. Otherwise the
        /// provider's CurveFrequencies is used, with the built-in list as the fallback when no
        /// provider exists.
        /// </summary>
        private int[] GetHiResFrequencies()
        {
            if (ProductFamily.ToFirmware() == Firmware.NL1)
            {
                return DefaultHiResFrequencies();
            }

            if (FrequencySetProvider == null)
            {
                return DefaultHiResFrequencies();
            }

            return FrequencySetProvider.CurveFrequencies;
        }

        private Curve CreateCustomHiResolutionCurve(Curve input)
        {
            return CreateCustomHiResolutionCurve(input, GetHiResFrequencies());
        }

        /// <summary>
        /// Resamples only when the input has fewer points than the target list. For example, a
        /// 9-point curve against the 83-point default list becomes a new 83-point curve filled by
        /// Log10 interpolation. An input with as many points or more is returned as the same
        /// instance, whatever its frequencies. Null input returns null.
        /// </summary>
        private static Curve CreateCustomHiResolutionCurve(Curve input, int[] frequencies)
        {
            if (input == null) return null;

            if (input.Count < frequencies.Length)
            {
                var interpolate = new Curve(frequencies);
                interpolate.Copy(input, InterpolationType.Log10);

                return interpolate;
            }

            return input;
        }

        /// <summary>
        /// The built-in list runs in 100 Hz steps up to 8000 Hz, plus 125 and 750 Hz, for 83 points
        /// in total. Callers get the shared cached array, so they must not modify it.
        /// </summary>
        private int[] DefaultHiResFrequencies()
        {
            return _defaultHiResFrequencies
                   ??
                   (_defaultHiResFrequencies
                       = new[]
                       {
                           100, 125, 200, 250, 300, 400, 500, 600, 700, 750, 800, 900,
                           1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900,
                           2000, 2100, 2200, 2300, 2400, 2500, 2600, 2700, 2800, 2900,
                           3000, 3100, 3200, 3300, 3400, 3500, 3600, 3700, 3800, 3900,
                           4000, 4100, 4200, 4300, 4400, 4500, 4600, 4700, 4800, 4900,
                           5000, 5100, 5200, 5300, 5400, 5500, 5600, 5700, 5800, 5900,
                           6000, 6100, 6200, 6300, 6400, 6500, 6600, 6700, 6800, 6900,
                           7000, 7100, 7200, 7300, 7400, 7500, 7600, 7700, 7800, 7900,
                           8000
                       });
        }

        /// <summary>
        /// Not interpolated.  Potentially good for exporting
        /// </summary>
        public Curve CustomRecdNonInterpolatedCurve
        {
            get { return m_customRECDNonInterpolatedCurve; }
        }

        public Curve CustomnHLToeHLConversionCurve
        {
            get { return this.m_nHLtoEhlConversionCurve; }
            // Resampled onto the high-resolution list with 250 and 750 Hz added. Union removes
            // duplicates and OrderBy restores ascending order.
            set
            {
                this.m_nHLtoEhlConversionNonInterpolatedCurve = value;
                // With the default list, both extra frequencies are already present, so the 83
                // points stay unchanged. A provider list that lacks them gains one or two entries,
                // which also raises the point count CreateCustomHiResolutionCurve compares
                // against.
                var frequencies = GetHiResFrequencies().Union(new [] {250, 750}).OrderBy(f => f).ToArray();
                this.m_nHLtoEhlConversionCurve = CreateCustomHiResolutionCurve(value, frequencies);
            }
        }

        public Curve CustomnHLToeHLConversionNonInterpolatedCurve
        {
            get { return this.m_nHLtoEhlConversionNonInterpolatedCurve; }
        }

        public Curve CustomReugCurve
        {
            get { return this.m_customReugCurve; }
            // Same pairing as CustomRecdCurve: the raw REUG curve is stored first, then the
            // resampled version used as the working curve.
            set
            {
                this.m_customReugNonInterpolatedCurve = value;
                this.m_customReugCurve = CreateCustomHiResolutionCurve(value);

            }
        }

        /// <summary>
        /// Not interpolated.  Potentially good for exporting
        /// </summary>
        public Curve CustomReugNonInterpolatedCurve
        {
            get { return m_customReugNonInterpolatedCurve; }
        }

        public bool UsingCustomReugData { get; set; }

        public bool UsingCustomRecdData { get; set; }

        /// <summary>
        /// True only when the RECD procedure is MEASURED and a non-empty measured curve is stored.
        /// Any non-null curve assigned through MeasuredRECDCurve has at least the points that
        /// setter adds, so non-null already implies non-empty.
        /// </summary>
        public bool UsingMeasuredRECDData
        {
            get
            {
                if (AcousticTransformProcedureForRECD == Acoustic_Transform_Procedures.MEASURED && this.MeasuredRECDCurve != null && this.MeasuredRECDCurve.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ApplySpatialHearingOffsets { get; set; }

        /// <summary>
        /// Lazily creates an empty default-frequency curve. SetBoneCurve instead writes the backing
        /// field directly with a fresh curve.
        /// </summary>
        public Curve BoneThreshHolds
        {
            get
            {
                if (m_boneThresholds == null)
                {
                    m_boneThresholds = new Curve(Constants.DEFAULT_FREQUENCIES);
                }
                return m_boneThresholds;
            }
            set { this.m_boneThresholds = value; }
        }

        public Curve OtherSideBoneThreshHolds
        {
            get
            {
                if (m_otherSideBoneThresholds == null)
                {
                    m_otherSideBoneThresholds = new Curve(Constants.DEFAULT_FREQUENCIES);
                }
                return m_otherSideBoneThresholds;
            }
            set { this.m_otherSideBoneThresholds = value; }
        }

        public Dictionary<int, AudiogramPointType> BoneThresholdTypes { get; set; }

        public Dictionary<int, AudiogramPointType> OtherSideBoneThresholdTypes { get; set; }

        /// <summary>
        /// Fixed at 0; nothing in this class changes it.
        /// </summary>
        public int UserExperienceLevel
        {
            get { return 0; }
        }

        public AcousticPlumbingItem Earhook { get; set; }

        public IAcousticOption AcousticOptionWithVent { get; set; }

        /// <summary>
        /// The wrapper is created lazily and held for the object's lifetime. GetAudiologyMetadata
        /// passes this same instance on.
        /// </summary>
        internal DslioMain DSLv5Wrapper
        {
            get
            {
                if (m_dsl5Wrapper == null)
                {
                    m_dsl5Wrapper = new DslioMain();
                }
                return this.m_dsl5Wrapper;
            }
        }

        public IFrequencySetProvider FrequencySetProvider
        {
            get { return _frequencySetProvider; }
            // The provider is stored before the custom curves are resampled, so
            // GetHiResFrequencies already sees the new list. Each stored raw curve is reassigned
            // through its own setter, which rebuilds the working curve and leaves the raw one as
            // it was. Curves set before any provider use the default list until this setter runs;
            // setting null falls back to that list.
            set
            {
                _frequencySetProvider = value;
                if (this.CustomRecdNonInterpolatedCurve != null)
                {
                    this.CustomRecdCurve = this.CustomRecdNonInterpolatedCurve;
                }

                if (this.CustomReugNonInterpolatedCurve != null)
                {
                    this.CustomReugCurve = this.CustomReugNonInterpolatedCurve;
                }

                if (this.CustomnHLToeHLConversionNonInterpolatedCurve != null)
                {
                    this.CustomnHLToeHLConversionCurve = this.CustomnHLToeHLConversionNonInterpolatedCurve;
                }
            }
        }

        /// <summary>
        /// The key is the hardware platform.
        /// </summary>
        public IDictionary<string, double[]> Max2ccGainAllowed { get; set; }

        public bool IsCrosFitting
        {
            // On first read, the assignment stores false in the backing field and returns it, so
            // later reads skip the null check. A value set explicitly is returned as is.
            get { return _isCrosFitting ?? (_isCrosFitting = false).GetValueOrDefault(); }
            set { _isCrosFitting = value; }
        }

        public bool IsWidebandOCL
        {
            get { return _isWidebandOCL ?? (_isWidebandOCL = false).GetValueOrDefault(); }
            set { _isWidebandOCL = value; }
        }

        public bool ApplySteepHighFrequencyRollOff
        {
            get { return _applySteepHighFrequencyRollOff ?? (_applySteepHighFrequencyRollOff = false).GetValueOrDefault(); }
            set { _applySteepHighFrequencyRollOff = value; }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// MeasuredRECDCurve is passed as a clone, and the model-error curve is rebuilt by
        /// GetAREModelError. When AcousticOptionWithVent is null, vent, connector and earbud fall
        /// back to None, Standard and NotSpecified. The transducer argument is the literal HA2, not
        /// TransducerTypeDSLIO_v5.
        /// </summary>
        public AudiologyMetadata GetAudiologyMetadata(FittingFormula ff)
        {
            return new AudiologyMetadata(Earhook, Style, FitDepth, ProductFamily, ff, Corrections.GetRecdType(this.AcousticTransformProcedureForRECD),
                Corrections.GetReugType(this.AcousticTransformProcedureForREUG), this.ClientType, this.BirthDate,
                AcousticOptionWithVent == null ? ModelingVent.None : AcousticOptionWithVent.Vent,
                OpenEar, CloneCurve(MeasuredRECDCurve), GetAREModelError(), CustomRecdCurve, CustomReugCurve, this.DSLv5Wrapper, Gender,
                AcousticOptionWithVent == null ? Connector.Standard : AcousticOptionWithVent.ConnectorType, Transducer_Type.HA2)
            {
                ReceiverPartName = ReceiverPartName,
                EarbudType = this.AcousticOptionWithVent == null ? EarbudType.NotSpecified : this.AcousticOptionWithVent.EarbudType,
                ChannelCount = Channels
            };
        }

        /// <summary>
        /// Clones the stored error curve and converts it through a TatraCorrections built with the
        /// current FrequencySetProvider, which may be null. The stored AdvancedRealEarModelError
        /// stays as it was. Returns null when no error curve is set.
        /// </summary>
        private Curve GetAREModelError()
        {
            if (this.AdvancedRealEarModelError != null)
            {
                return new TatraCorrections(FrequencySetProvider)
                    .TransferCurveFromThirdOctaveTo100hz
                    (this.AdvancedRealEarModelError.Clone() as Curve);
            }

            return null;
        }

        private static Curve CloneCurve(ICloneable curve)
        {
            // Null in gives null out. A non-null value is cast back to Curve after Clone, so a
            // clone of another type also comes back as null.
            return curve != null ? curve.Clone() as Curve : null;
        }

        /// <summary>
        /// Replaces both audiograms and both type dictionaries on every call, so points from an
        /// earlier call never remain.
        /// </summary>
        public void SetATLCurve(AudiogramCurve curve, AudiogramCurve otherSideCurve)
        {
            Audiogram = new Curve(Constants.DEFAULT_FREQUENCIES);
            OtherSideAudiogram = new Curve(Constants.DEFAULT_FREQUENCIES);
            ThresholdTypes = new Dictionary<int, AudiogramPointType>();
            OtherSideThresholdTypes = new Dictionary<int, AudiogramPointType>();

            // A contralateral curve with no valid points is replaced by the primary curve. Both
            // sides then hold the same thresholds and types.
            if (otherSideCurve.CountOfValid == 0)
            {
                otherSideCurve = curve;
            }

            foreach (var frequency in curve.Keys)
            {
                // The cap is tested before the point type. For example, a NoResponse point at 130
                // is still stored as 125.
                if (curve[frequency].Value > MAX_THRESHOLD)
                {
                    Audiogram[frequency] = MAX_THRESHOLD;
                }
                else if (curve[frequency].AudiogramPointType == AudiogramPointType.NoResponse)
                {
                    // NoResponse points keep their measured value here. Only ThresholdTypes
                    // records that they were no response, unlike SetBoneCurve, which stores the
                    // invalid marker.
                    Audiogram[frequency] = curve[frequency].Value;
                }
                else
                {
                    Audiogram[frequency] = curve[frequency].Value;
                }
                // Each frequency's type is recorded once, from the first occurrence in the loop.
                if (!ThresholdTypes.ContainsKey(frequency))
                {
                    this.ThresholdTypes.Add(frequency, curve[frequency].AudiogramPointType);
                }
            }

            // Same capping and type recording as the primary loop, applied to the other side or to
            // the mirrored primary curve.
            foreach (var frequency in otherSideCurve.Keys)
            {
                if (otherSideCurve[frequency].Value > MAX_THRESHOLD)
                {
                    OtherSideAudiogram[frequency] = MAX_THRESHOLD;
                }
                else if (otherSideCurve[frequency].AudiogramPointType == AudiogramPointType.NoResponse)
                {
                    OtherSideAudiogram[frequency] = otherSideCurve[frequency].Value;
                }
                else
                {
                    OtherSideAudiogram[frequency] = otherSideCurve[frequency].Value;
                }

                if (!OtherSideThresholdTypes.ContainsKey(frequency))
                {
                    OtherSideThresholdTypes.Add(frequency, otherSideCurve[frequency].AudiogramPointType);
                }
            }
        }

        /// <summary>
        /// Sets the bone conduction thresholds for both sides.  No response points are stored as invalid thresholds.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="otherSideCurve"></param>
        public void SetBoneCurve(AudiogramCurve curve, AudiogramCurve otherSideCurve)
        {
            // Both bone curves and their type dictionaries are rebuilt from scratch. Unlike
            // SetATLCurve, an empty other-side curve is not replaced by the primary one.
            m_boneThresholds = new Curve(Constants.DEFAULT_FREQUENCIES);
            m_otherSideBoneThresholds = new Curve(Constants.DEFAULT_FREQUENCIES);
            BoneThresholdTypes = new Dictionary<int, AudiogramPointType>();
            OtherSideBoneThresholdTypes = new Dictionary<int, AudiogramPointType>();

            foreach (var frequency in curve.Keys)
            {
                // For example, a NoResponse bone point at 2000 Hz is stored as INVALID_THRESHOLD.
                // Its type still goes to BoneThresholdTypes, whatever the value was.
                if (curve[frequency].AudiogramPointType == AudiogramPointType.NoResponse)
                {
                    m_boneThresholds[frequency] = INVALID_THRESHOLD;
                }
                else
                {
                    m_boneThresholds[frequency] = curve[frequency].Value;
                }

                if (!BoneThresholdTypes.ContainsKey(frequency))
                {
                    this.BoneThresholdTypes.Add(frequency, curve[frequency].AudiogramPointType);
                }
            }

            foreach (var frequency in otherSideCurve.Keys)
            {
                if (otherSideCurve[frequency].AudiogramPointType == AudiogramPointType.NoResponse)
                {
                    m_otherSideBoneThresholds[frequency] = INVALID_THRESHOLD;
                }
                else
                {
                    m_otherSideBoneThresholds[frequency] = otherSideCurve[frequency].Value;
                }

                if (!OtherSideBoneThresholdTypes.ContainsKey(frequency))
                {
                    OtherSideBoneThresholdTypes.Add(frequency, otherSideCurve[frequency].AudiogramPointType);
                }
            }

        }

        /// <summary>
        /// Copies only the values. No cap is applied and no point types are kept. The previous
        /// curve is discarded.
        /// </summary>
        public void SetUCLCurve(AudiogramCurve curve)
        {
            m_UCLTresholds = new Curve(Constants.DEFAULT_FREQUENCIES);

            foreach (var frequency in curve.Keys)
            {
                m_UCLTresholds[frequency] = curve[frequency].Value;
            }
        }

        /// <summary>
        /// Filling this curve with at least two valid points makes MeasuredUCL return it instead of
        /// the standard UCL curve.
        /// </summary>
        public void SetUCLInsituCurve(AudiogramCurve curve)
        {
            m_insituUCLTresholds = new Curve(Constants.DEFAULT_FREQUENCIES);

            foreach (var frequency in curve.Keys)
            {
                m_insituUCLTresholds[frequency] = curve[frequency].Value;
            }
        }

        /// <summary>
        /// Shallow copy. Value-type properties are independent, but curves, dictionaries, the
        /// input-level array, the provider and the DSL wrapper are shared with the original.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Reading BoneThreshHolds, UCLThreadHolds and InSituUCLThreshHolds here creates empty
        /// curves if none exist, so a dump can change later MeasuredUCL and getter results.
        /// MonthsOld depends on the current time. InvariantCulture keeps numbers and dates
        /// formatted the same on every machine.
        /// </summary>
        public String TargetInputsDump()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Target Inputs"));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ProductFamily: {0}", ProductFamily));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ProductFamilyGroup: {0}", ProductFamilyGroup));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "SoftLevel: {0}", SoftLevel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AverageLevel: {0}", AverageLevel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "LoudLevel: {0}", LoudLevel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Style: {0}", Style));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "FitDepth: {0}", FitDepth));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Coupler: {0}", Coupler));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Mode: {0}", Mode));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "InputStimulus: {0}", InputStimulus));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "MemoryEnvironment: {0}", MemoryEnvironment));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UsingBinCorrection: {0}", UsingBinCorretion));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "BinauralCorrection: {0}", BinauralCorrection));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AirBoneGapPercent: {0}", AirBoneGapPercent));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "BirthDate: {0}", BirthDate.ToString("g", CultureInfo.InvariantCulture)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ApplyOffsetsForMatrixRank: {0}", ApplyOffsetsForMatrixRank));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AcousticOptionWithVent: {0}", AcousticOptionWithVent));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ApplySpatialHearingOffsets: {0}", ApplySpatialHearingOffsets));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "IsWidebandOCL: {0}", IsWidebandOCL));

            sb.AppendLine("Earhook");
            // Earhook is optional; a null earhook prints as the literal null instead of throwing.
            if (Earhook == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                sb.AppendLine(Earhook.ErrorString());
            }

            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UserExperienceLevel: {0}", UserExperienceLevel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ReserveGain: {0}", ReserveGain));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "DesiredTargetType: {0}", DesiredTargetType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "DesiredInputLevel: {0}", DesiredInputLevel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Channels: {0}", Channels));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "RECDCouplerType: {0}", RECDCouplerType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CouplerTargetType: {0}", CouplerTargetType));

            sb.AppendLine("DSLv5");
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UseZenrovioRollHighAndLowFrequencyRollOff: {0}", UseZenrovioRollHighAndLowFrequencyRollOff));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UseZenrovioLTASS: {0}", UseZenrovioLTASS));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UseZenrovioCompressionThresholds: {0}", UseZenrovioCompressionThresholds));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "WideBandCompressionThreshold: {0}", WideBandCompressionThreshold));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "TransducerType: {0}", TransducerType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AcousticTransformProcedureForRECD: {0}", AcousticTransformProcedureForRECD));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AcousticTransformProcedureForREUG: {0}", AcousticTransformProcedureForREUG));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "TransducerTypeDSLIO_v5: {0}", TransducerTypeDSLIO_v5));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "VerificationFormat: {0}", VerificationFormat));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "VerificationSignal: {0}", VerificationSignal));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "SignalLevel: {0}", SignalLevel));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UsingCustomReugData: {0}", UsingCustomReugData));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UsingCustomRecdData: {0}", UsingCustomRecdData));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UsingMeasuredRECDData: {0}", UsingMeasuredRECDData));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "NativeInputStimulus: {0}", NativeInputStimulus));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "NativeTargetMode: {0}", NativeTargetMode));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "OpenEar: {0}", OpenEar));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "TransformType: {0}", TransformType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Azimuth: {0}", Azimuth));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "PrescriptionType: {0}", PrescriptionType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "HearingAidType: {0}", HearingAidType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "HearingAidTransformType: {0}", HearingAidTransformType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "MaximumOutputType: {0}", MaximumOutputType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "SpeechSpectrumType: {0}", SpeechSpectrumType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CompressionThreshold: {0}", CompressionThreshold));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "InputDynamicRange: {0}", InputDynamicRange));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CompressionType: {0}", CompressionType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "MonthsOld: {0}", MonthsOld));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "VentingSize: {0}", VentingSize));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Gender: {0}", Gender));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ClientType: {0}", ClientType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AcousticTransformType: {0}", AcousticTransformType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Use_nHL: {0}", Use_nHL));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CircuitType: {0}", CircuitType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ProgramType: {0}", ProgramType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "BinauralType: {0}", BinauralType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "OutputMethods: {0}", OutputMethods));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Coupling: {0}", Coupling));

            sb.AppendLine("NL1");
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Limiting: {0}", Limiting));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "MicLocation: {0}", MicLocation));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Directionality: {0}", Directionality));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "BandWidth: {0}", BandWidth));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "StandardAidCouplerType: {0}", StandardAidCouplerType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Tubing: {0}", Tubing));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Vent: {0}", Vent));

            sb.AppendLine("Curves ");
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Audiogram:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(Audiogram)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "BoneThreshHolds:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(BoneThreshHolds)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "UCLThreadHolds:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(UCLThreadHolds)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CompressionThresholds:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(CompressionThresholds)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "InSituUCLThreshHolds:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(InSituUCLThreshHolds)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "MeasuredUCL:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(MeasuredUCL)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "AdvancedRealEarModelError:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(AdvancedRealEarModelError)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "MeasuredRECDCurve:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(MeasuredRECDCurve)));
            // Each custom curve is printed beside its raw counterpart, so the resampled and
            // stored-as-given values can be compared.
            sb.AppendLine(Curve.DumpFormattedCurve("CustomRecdCurve", CustomRecdCurve, "CustomRecdNonInterpolatedCurve", CustomRecdNonInterpolatedCurve));
            sb.AppendLine(Curve.DumpFormattedCurve("CustomnHLToeHLConversionCurve", CustomnHLToeHLConversionCurve,
                "CustomnHLToeHLConversionNonInterpolatedCurve", CustomnHLToeHLConversionNonInterpolatedCurve));
            sb.AppendLine(Curve.DumpFormattedCurve("CustomReugCurve", CustomReugCurve, "CustomReugNonInterpolatedCurve", CustomReugNonInterpolatedCurve));

            // Written only when the dictionary exists and has entries: one header line per
            // hardware key, then its values. For example, {1.5, 2} prints as "1.500,2.000," on one
            // line, with a trailing comma.
            if (Max2ccGainAllowed != null && Max2ccGainAllowed.Any())
            {
                foreach (var max2ccGainAllowed in Max2ccGainAllowed)
                {
                    sb.AppendLine("Max2ccGainAllowed " + max2ccGainAllowed.Key);
                    foreach (var hardwarePlatformMax2ccGainAllowed in max2ccGainAllowed.Value)
                    {
                        sb.Append(hardwarePlatformMax2ccGainAllowed.ToString("F3", CultureInfo.InvariantCulture) + ",");
                    }

                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        #endregion Private Methods
    }
}
