using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.NL2Wrapper;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Generates the prescribed target curves of the selected fitting rule from the client's inputs.
    /// </summary>
    public class Target
    {
        /// <summary>
        /// Level used for a frequency that carries no value.
        /// </summary>
        private const double InvalidLevel = -32767d;

        /// <summary>
        /// The entire fitting rule list
        /// </summary>
        private FittingRuleFactory m_ruleFactory;

        /// <summary>
        /// Gets or sets the target generation log data.
        /// </summary>
        /// <value>
        /// The target generation log.
        /// </value>
        public TargetGenerationLog TargetGenerationLog { get; private set; }

        /// <summary>
        /// The one fitting rule currently being selected by the client
        /// </summary>
        private FittingRule m_currentFittingRule;

        /// <summary>
        /// Any data the fitting rule needs from the client will be stored here.
        /// </summary>
        private TargetInputs m_targetInputs;

        /// <summary>
        /// These hold the outputs from the selected fitting rule.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private TargetData m_targetData;

        /// <summary>
        /// Starts as -1, which matches no real formula. Because of this, the first FittingRule
        /// assignment never takes the "same value" early return, and rule-dependent members stay
        /// null until a formula is chosen.
        /// </summary>
        private FittingFormula m_currentFittingFormula = (FittingFormula)(-1);

        /// <summary>
        /// These are the actual user display targets.
        /// </summary>
        private Curve[] m_targetOutputCurves;

        /// <summary>
        /// Controls if the targets should refresh when it's inputs have changed.  The default value is
        /// false because the client needs to control when the target is refreshed.  After the target
        /// is initialized with any input defaults, then call RefreshTargetOnInputChange = true and the
        /// target will refresh as it's inputs change.
        /// </summary>
        private bool m_refreshTargetOnInputChange;

        /// <summary>
        /// This the fitting rule generator interface implementation.  It will be the same of a different
        /// based upon the product family group since each PFG is represented in the firmware differently.
        /// </summary>
        private IFittingRuleGeneration _fittingRuleGenerator;

        /// <summary>
        /// This will override the target calculation results with a dynamic set of underlying target
        /// curves when it's set.
        /// </summary>
        private Curve[] m_overriddenTargetCurves;

        /// <summary>
        /// This will override the max target test calculation with a dynamic set of underlying test
        /// curve when it's set.
        /// </summary>
        private Curve _overriddenMaxTargetCurve;

        /// <summary>
        /// Turn the target data logging on or off.  Use this for debugging purposes only, because
        /// this will slow down the target calculations.
        /// </summary>
        private bool _enableTargetGenerationLogging;

        /// <summary>
        /// This is the target generation switch used to turn on the logging debugging.  It's set for
        /// trace.
        /// </summary>
        private static readonly TraceSwitch m_targetGenerationSwitch = new TraceSwitch("TargetGeneration", "Target information");

        /// <summary>
        ///Constructor of Target Calculation
        /// </summary>
        /// <param name="enableTargetGenerationLogging">if true the target generation and logging to file
        /// will be enable for all target generations.</param>
        /// <param name="isPelvitix">if true the targets are generated for the partner product fit range.</param>
        public Target(bool enableTargetGenerationLogging = false, bool isPelvitix = false)
        {
            // This flag is stored but nothing else in this class reads it.
            _enableTargetGenerationLogging = enableTargetGenerationLogging;
            // isPelvitix picks the product family. That family then decides the rule factory's
            // MedBone mode and which generator is used.
            var productFamily = isPelvitix ? ProductFamily.FireflyTwo : ProductFamily.TopazParadise;
            ConstructTargetOnCreation(productFamily, new EightkHzBandwidthFrequencySetProvider());
        }

        /// <summary>
        /// This method constructs the entire target using the appropriate fitting rule generator based on the passed
        /// in product family and frequency set provider.
        /// </summary>
        /// <param name="productFamily">The product family.</param>
        /// <param name="frequencySetProvider">The frequency set provider.</param>
        private void ConstructTargetOnCreation(ProductFamily productFamily, IFrequencySetProvider frequencySetProvider)
        {
            // Must be read before the factory is built, because the factory list depends on it for
            // the whole life of this instance.
            bool isMedBone = productFamily.IsPelvitixMedBoneProductFamily();
            m_ruleFactory = new FittingRuleFactory(isMedBone);
            m_targetData = new TargetData();
            m_targetInputs = new TargetInputs
            {
                ProductFamily = productFamily,
                FrequencySetProvider = frequencySetProvider
            };

            // These defaults are written into m_targetInputs before it is cloned below, so the
            // NAL-NL2 rule's copy carries the same DSL defaults.
            SetDSLIODefaultValues();

            // Setting target inputs for unified NAL
            if (m_ruleFactory.FittingRuleFactoryList[FittingFormula.NALNL2.ToString()] != null)
            {
                // The NAL-NL2 rule gets a clone of the inputs, not a shared reference. Later
                // setters on this Target do not reach that copy.
                m_ruleFactory.FittingRuleFactoryList[FittingFormula.NALNL2.ToString()].TargetInputs =
                    m_targetInputs.Clone() as TargetInputs;
            }

            m_targetOutputCurves = new Curve[3];
            // Setting the property also calls UpdateFittingRuleGenerator, and refreshes only if
            // refresh-on-change is on, which is false during construction. The explicit call on
            // the next line repeats that update.
            ProductFamily = productFamily;
            UpdateFittingRuleGenerator();

            // The placeholder curves need the generator's display frequencies, so this loop must
            // come after a generator exists. Until the first Refresh, they hold no calculated
            // values.
            for (int i = 0; i < 3; i++)
            {
                m_targetOutputCurves[i] = new Curve(_fittingRuleGenerator.Transformations.GetTargetDisplayFrequencies());
            }
        }

        /// <summary>
        /// These defaults are held in m_targetInputs only. GetSPLThresholdsInternal sets its own
        /// fixed DSL values on the wrapper and does not read most of these.
        /// </summary>
        private void SetDSLIODefaultValues()
        {
            m_targetInputs.AcousticTransformProcedureForRECD = Acoustic_Transform_Procedures.STANDARD;
            m_targetInputs.AcousticTransformProcedureForREUG = Acoustic_Transform_Procedures.Solts_1;
            m_targetInputs.TransducerTypeDSLIO_v5 = Transducer_Type.Insert_Earphone;
            m_targetInputs.ClientType = Client_Type.PEDIATRIC;
            m_targetInputs.BinauralType = Binaural_Type.Monaural;
            m_targetInputs.CircuitType = Circuit_Type.WDRC;
            m_targetInputs.VerificationFormat = Verification_Format.REAR;
            m_targetInputs.ProgramType = Program_Type.QUIET;
            m_targetInputs.VerificationSignal = Verification_Signal.CARROT_BRSA;
            m_targetInputs.VentingSize = Venting_Size.None;
            m_targetInputs.Gender = Gender.Male;
        }

        /// <summary>
        ///Property to get the Transfer Function of Fitting Formula
        /// </summary>
        public TransformationBase TransferFunction
        {
            get { return _fittingRuleGenerator.Transformations; }
        }

        /// <summary>
        /// Gets or sets the compression ratios.
        /// </summary>
        /// <value>
        /// The compression ratios.
        /// </value>
        public Curve CompressionRatios
        {
            get { return m_targetData.CompressionRatios; }
            set { m_targetData.CompressionRatios = value; }
        }

        /// <summary>
        /// Property to get or set the use_nHL value
        /// </summary>
        public bool Use_nHL
        {
            get { return m_targetInputs.Use_nHL; }
            set { m_targetInputs.Use_nHL = value; }
        }

        /// <summary>
        /// Property to get or set the custom REUG
        /// </summary>
        public bool UseCustomREUG
        {
            get
            {
                return m_targetInputs.UsingCustomReugData;
            }
            set
            {
                m_targetInputs.UsingCustomReugData = value;
            }
        }

        /// <summary>
        /// Property to check whether the standard roll low higher frequencies must be used
        /// </summary>
        public bool UseZenrovioRollHighAndLowFrequencyRollOff
        {
            get
            {
                return m_targetInputs.UseZenrovioRollHighAndLowFrequencyRollOff;
            }
            set
            {
                m_targetInputs.UseZenrovioRollHighAndLowFrequencyRollOff  = value;
            }
        }

        /// <summary>
        /// This flag toggles between using the in-house compression thresholds and using the fitting rule's target generator to calculate
        /// the compression thresholds.  If This is set to true, the Nal target generator will use the in-house thresholds for compression and
        /// Competitive fitting will use the Widex target compression ratio threshholds for low and high implementations.
        /// </summary>
        public bool UseZenrovioCompressionThresholds
        {
            get
            {
                return m_targetInputs.UseZenrovioCompressionThresholds;
            }
            set
            {
                m_targetInputs.UseZenrovioCompressionThresholds  = value;
            }
        }

        /// <summary>
        ///  Property to use the Long Term Average Speech Spectrum
        /// </summary>
        public bool UseZenrovioLTASS
        {
            get
            {
                return m_targetInputs.UseZenrovioLTASS;
            }
            set
            {
                m_targetInputs.UseZenrovioLTASS = value;
            }
        }

        /// <summary>
        ///Property to get or set the objects of Earhook
        /// </summary>
        public AcousticPlumbingItem Earhook
        {
            get
            {
                return m_targetInputs.Earhook;
            }
            set
            {
                m_targetInputs.Earhook = value;
            }
        }

        /// <summary>
        ///Property to get or set the objects of Acoustic Option with Vent
        /// </summary>
        public IAcousticOption AcousticOptionWithVent
        {
            get { return m_targetInputs.AcousticOptionWithVent; }
            set { m_targetInputs.AcousticOptionWithVent = value; }
        }

        /// <summary>
        /// The product family currently used to access our list of firmware fitting rules.
        /// </summary>
        public ProductFamily ProductFamily
        {
            get
            {
                return m_targetInputs.ProductFamily;
            }
            set
            {
                m_targetInputs.ProductFamily = value;
                UpdateFittingRuleGenerator();
                // Changing the family can swap the generator. The transformations and display
                // frequencies may change with it, so the refresh must come after the generator
                // update.
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get the product family group of the current product family.  This is a helper property that can be
        /// used to duck type the family group instead of constantly resolving it every time we need to access
        /// it.
        /// </summary>
        public ProductFamilyGroup ProductFamilyGroup
        {
            get
            {
                return m_targetInputs.ProductFamilyGroup;
            }
        }

        /// <summary>
        /// Get/ Set true when the output target reflects the change in clients inputs.For the default case (false)
        /// we need the client to provide the complete set of inputs before we can refresh the output target.
        /// </summary>
        public bool RefreshTargetOnInputChange
        {
            get
            {
                return m_refreshTargetOnInputChange;
            }
            set
            {
                m_refreshTargetOnInputChange = value;
            }
        }

        /// <summary>
        /// Is this a linear target?
        /// </summary>
        public bool IsLinear
        {
            get
            {
                return m_targetData.IsLinear;
            }
        }

        /// <summary>
        ///Property to get the SPL Threshold in Coupler (DSL 5)
        /// </summary>
        public Curve SPLThresholdCurve
        {
            get
            {
                return GetSPLThresholdsForDisplay(Coupler);
            }
        }

        /// <summary>
        ///Property to get the SPL Threshold in Coupler (DSL 5)
        /// </summary>
        public Curve SPLThresholdRawCurve
        {
            get
            {
                return GetSPLThresholds(Coupler);
            }
        }

        /// <summary>
        /// Replacing the inputs drops every value set earlier, including ProductFamily and
        /// FrequencySetProvider. The generator is not rebuilt here.
        /// </summary>
        internal TargetInputs Inputs
        {
            get
            {
                return m_targetInputs;
            }
            set
            {
                m_targetInputs = value;
            }
        }

        /// <summary>
        ///Method to set the inputs members of class
        /// </summary>
        /// <param name="target"></param>
        /// <param name="isCrosFitting"></param>
        public static void SetInputs(Target target, bool isCrosFitting)
        {
            // The new inputs carry only the CROS flag. All other fields keep the TargetInputs
            // defaults, and any product family or frequency set is lost.
            var _m_Inputs = new TargetInputs { IsCrosFitting = isCrosFitting };
            target.Inputs = _m_Inputs;
        }

        /// <summary>
        /// Maximum output input level where 0=65, 1=75, 2=90
        /// </summary>
        public int MaximumOutputType
        {
            get
            {
                return m_targetInputs.MaximumOutputType;
            }
            set
            {
                m_targetInputs.MaximumOutputType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the type of the speech spectrum to used by NAL and OGO.
        /// </summary>
        /// <value>
        /// The type of the speech spectrum.
        /// </value>
        public int SpeechSpectrumType
        {
            get { return m_targetInputs.SpeechSpectrumType; }
            set
            {
                m_targetInputs.SpeechSpectrumType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        public int CompressionType
        {
            get
            {
                return m_targetInputs.CompressionType;
            }
            set
            {
                m_targetInputs.CompressionType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Transducer Type
        /// 0 = Normal
        /// 1 = WhispHear
        /// 2 = EarlyLearner
        /// </summary>
        public int TransducerType
        {
            get
            {
                return m_targetInputs.TransducerType;
            }
            set
            {
                m_targetInputs.TransducerType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Hearing Aid Transform Type
        ///  0 = In-situ
        ///  1 = Audiological
        /// </summary>
        public int HearingAidTransformType
        {
            get
            {
                return m_targetInputs.HearingAidTransformType;
            }
            set
            {
                m_targetInputs.HearingAidTransformType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Prescription Type
        /// 0 = DSL
        /// 1 = NAL
        /// </summary>
        public int PrescriptionType
        {
            get
            {
                return m_targetInputs.PrescriptionType;
            }
            set
            {
                m_targetInputs.PrescriptionType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get the Max target output curve value
        /// </summary>
        /// <returns></returns>
        public Curve GetMaxTargetCurveForDisplay()
        {
            // The test compares the curve count with the index itself. When Length equals
            // MAX_LEVEL_INDEX, the check passes but GetTargetCurve is asked for one past the last
            // slot.
            if (m_currentFittingRule.TargetData.TargetCurves.Length >=
                Audiology.Constants.MAX_LEVEL_INDEX)
            {
                // The caller gets a clone, so edits to it do not reach the rule's stored target
                // data.
                return m_currentFittingRule.TargetData.GetTargetCurve(
                    Audiology.Constants.MAX_LEVEL_INDEX).CloneCurve();
            }

            return null;
        }

		/// <summary>
		/// Get the Max Target in the desired form - DSL 4 or DSL 5
		/// </summary>
		public Curve MaxTargetCurve
		{
			get
			{
                // An override set through OverrideMaxTargetCurve wins over the calculated curve.
                // It is returned as the stored clone and without AdjustMaxTargetCurve.
                if (!ReferenceEquals(_overriddenMaxTargetCurve, null))
                {
                    return _overriddenMaxTargetCurve;
                }

			    // With no formula chosen yet there is nothing to clone, so the result is null
			    // rather than an exception.
			    if (m_currentFittingRule == null) return null;

                var targetCurve = m_currentFittingRule.TargetData.GetTargetCurve(Audiology.Constants.MAX_LEVEL_INDEX).CloneCurve();
				// The generator adjusts a clone, which leaves the rule's own max curve untouched.
				return _fittingRuleGenerator.AdjustMaxTargetCurve(targetCurve);
            }
		}

        /// <summary>
        /// Mandatory target data for input calculations. also used in Prescriptive Gain for BTE cossover frequency
        /// </summary>
        /// <returns></returns>
        public double[] GetOCLs()
        {
            return m_targetData.OCLs;
        }

        /// <summary>
        /// Get/Set the MemoryEnvironment.  It holds the information about client listening enviroment
        /// information.  when setting this for firmware 1.9.4 and previous they only supports
        ///Off, On and DFS.
        /// </summary>
        public MemoryEnvironment MemoryEnvironment
        {
            get { return m_targetInputs.MemoryEnvironment; }
            set
            {
                m_targetInputs.MemoryEnvironment = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the receiver (speaker) part name.  Will have the following forms to match 1.9.4 naming conentions (M - M PP, S - SP)
        /// </summary>
        /// <remarks>
        /// - G - General
        /// - 1MXPP - 9M 102 PP P/I
        /// - 1MXSP - 9M 102 SP P/I
        /// - 1LPP - 9 102 PP PSI
        /// - 1LSP - 9 102 SP PSI
        /// - 1BPP - Birch 102 PP P/I
        /// - 1BSP - Birch 102 SP P/I
        /// - 1APP - Adash 102 PP P/I
        /// - 1ASP - Adash 102 SP P/I
        /// - 5MXPP - 9M 103 PP P/I
        /// - 5MXSP - 9M 103 SP P/I
        /// - 5S - 94
        /// - 5APP - Adash 13 PP P/I
        /// - 5ASP - Adash 13 SP P/I
        /// - 5LSP - 93 SP PSI
        /// - 5LPP - 93 PP PSI
        /// - 5BPP - Birch 13 PP P/I
        /// - 5BSP - Birch 13 SP P/I
        /// - 6MXPP - 9M 105 PP P/I
        /// - 6MXSP - 9M 105 SP P/I
        /// - 6S - 95
        /// - 6LPP - 95 PP PSI
        /// - 6LSP - 95 SP PSI
        /// - 6BPP - Birch 105 PP P/I
        /// - 6BSP - Birch 105 SP P/I
        /// - 6APP - Adash 105 PP P/I
        /// - 6ASP - Adash 105 SP P/I
        /// - 7MXPP - Birch 8 PP P/I
        /// - 7MXSP - Birch 8 SP P/I
        /// - 9MXPP - 9M 16 PP P/I
        /// - 9MXSP - 9M 16 SP P/I
        /// - 101MXPP - Adash 16 PP P/I
        /// - 101MXSP - Adash 16 SP P/I
        /// - 105MXPP - Birch 13 PP P/I
        /// - 105MXSP - Birch 13 SP P/I
        /// - 106MXPP - 9M 13 PP P/I
        /// - 106MXSP - 9M 13 SP P/I
        /// - 108MXPP - 9M 14 PP P/I
        /// - 108MXSP - 9M 14 SP P/I
        /// - 109MXPP - Adash 14 PP P/I
        /// - 114MXPP - 9M 17 PP P/I
        /// - 114MXSP - 9M 17 SP P/I
        /// - 115MXPP - Adash17 PP P/I
        /// - 115MXSP - Adash17 SP P/I
        /// - 118LPP - 19 102 PP PSI
        /// - 118LSP - 19 102 SP PSI
        /// - 119LPP - 13 PP PSI
        /// - 119LSP - 13 SP PSI
        /// - 120LPP - 14 PP PSI
        /// - 120LSP - 14 SP PSI
        /// - 121LPP - 19 103 PP PSI
        /// - 121LSP - 19 103 SP PSI
        /// - 122LPP - 15 PP PSI
        /// - 122LSP - 15 SP PSI
        /// - 123LPP - 19 104 PP PSI
        /// - 123LSP - 19 104 SP PSI
        /// - 124LPP - 16 PP PSI
        /// - 124LSP - 16 SP PSI
        /// - 125LPP - 19 105 PP P/I
        /// - 125LSP - 19 105 PSI
        /// - 126LPP - 95H PP PSI
        /// - 128LPP - 17 PP PSI
        /// - 128LSP - 17 PSI
        /// - 251LPP - Birch 8 PP PSI
        /// - 251LSP - Birch 8 PSI
        /// - 252LPP - Birch 9 PP PSI
        /// - 252LSP - Birch 9 PSI
        /// - 257LPP - Birch 16 PP PSI
        /// - 257LSP - Birch 16 PSI
        /// - 258LPP - Birch 17 PP PSI
        /// - 258LSP - Birch 17 PSI
        /// - 259LPP - Adash 8 PP PSI
        /// - 259LSP - Adash 8 PSI
        /// - 260LPP - Adash 16 PP PSI
        /// - 260LSP - Adash 16 PSI
        /// - 261LPP - Adash 17 PP PSI
        /// - 261LSP - Adash 17 PSI
        /// - 262LPP - 9M 8 PP PSI
        /// - 262LSP - 9M 8 PSI
        /// - 264LPP - 9M 16 PP PSI
        /// - 264LSP - 9M 16 PSI
        /// - 265LPP - 9M 17 PP PSI
        /// - 265LSP - 9M 17 PSI
        /// - 269LPP - 16 105 PP PSI
        /// - 269LSP - 16 105 PSI
        /// - 275LPP - 17 105 PP PSI
        /// - 275LSP - 17 105 PSI
        /// - 279LPP - 9M 105 PP PSI
        /// - 279LSP - 9M 305 PSI
        /// - SUPERPOWERSP - 14P SP
        /// - SUPERPOWERPP - 14P PP
        /// </remarks>
        public string ReceiverPartName
        {
            get { return m_targetInputs.ReceiverPartName; }
            set
            {
                m_targetInputs.ReceiverPartName = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the input stimulus.
        /// </summary>
        /// <value>
        /// The input stimulus.
        /// </value>
        public InputStimulus InputStimulus
        {
            get { return m_targetInputs.InputStimulus; }
            set
            {
                m_targetInputs.InputStimulus = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get/ Set the style type.
        /// </summary>
        public Style Style
        {
            get { return m_targetInputs.Style; }
            set
            {
                m_targetInputs.Style = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get/ Set the fit depth.
        /// </summary>
        public FitDepth FitDepth
        {
            get { return m_targetInputs.FitDepth; }
            set
            {
                m_targetInputs.FitDepth = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Speech in Noise.
        /// </summary>
        /// <remarks>This level is the low amplitude test level selected in the UI
        /// In future this should be generically called as the Low Amplitude Test Level.
        /// </remarks>
        public int SoftLevel
        {
            get { return m_targetInputs.SoftLevel; }
            set
            {
                // Any level under 45 is stored as 40, not as the value given. For example, 42
                // becomes 40, and 45 is kept as 45.
                if (value < 45)
                {
                    m_targetInputs.SoftLevel = 40;
                }
                else
                {
                    m_targetInputs.SoftLevel = value;
                }

                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Conversation.
        /// </summary>
        public int AverageLevel
        {
            get
            {
                return m_targetInputs.AverageLevel;
            }
            set
            {
                m_targetInputs.AverageLevel = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Loud Noisy Restaurant
        /// </summary>
        /// <remarks>This level is the high amplitude test level selected in the UI
        /// In future this should be generically called as the High Amplitude Test Level
        /// </remarks>
        public int LoudLevel
        {
            get { return m_targetInputs.LoudLevel; }
            set
            {
                m_targetInputs.LoudLevel = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Property to use the binaural correction
        /// </summary>
        public bool UseBinauralCorrection
        {
            get
            {
                return m_targetInputs.UsingBinCorretion;
            }
            set
            {
                m_targetInputs.UsingBinCorretion = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>Property to use the  rank matrix workflow offsets.
        /// 0  = None apply offsets
        /// 1  = In DSPL then apply offsets
        /// </summary>
        public bool ApplyOffsetsForMatrixRank
        {
            get
            {
                return m_targetInputs.ApplyOffsetsForMatrixRank;
            }
            set
            {
                m_targetInputs.ApplyOffsetsForMatrixRank = value;
            }
        }

        /// <summary>
        /// Setting this apply patient microphone offsets if applicable to the target for a applicable product family.
        /// </summary>
        public bool ApplySpatialHearingOffsets
        {
            get
            {
                return m_targetInputs.ApplySpatialHearingOffsets;
            }
            set
            {
                m_targetInputs.ApplySpatialHearingOffsets = value;
            }
        }

		/// <summary>
		/// Get/Set the wide band compression threshold
		/// </summary>
		public int WideBandCompressionThreshold
		{
			get
			{
				return m_targetInputs.WideBandCompressionThreshold;
			}
			set
			{
				m_targetInputs.WideBandCompressionThreshold = value;
			}
		}

        /// <summary>
        /// Setting this to true sets all OCLs to 112 for TatraTopaz.
        /// </summary>
        public bool IsWidebandOCL
        {
            get
            {
                return m_targetInputs.IsWidebandOCL;
            }
            set
            {
                m_targetInputs.IsWidebandOCL = value;
            }
        }

        /// <summary>
        /// Binaural correction allows the client to adjust the gain of this ear to the contralateral ear.
        /// </summary>
        /// <remarks>
        /// We are setting this to one as default to accomodate for the loudness difference at
        /// certain SPL frequencies when using a differnt SPL threshold curve in place of using  Audiogram frequencies
        /// </remarks>
        public int BinauralCorrection
        {
            get { return m_targetInputs.BinauralCorrection; }
            set
            {
                m_targetInputs.BinauralCorrection = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get/ Set the Reserve gain.
        /// </summary>
        public int ReserveGain
        {
            get
            {
                return m_targetInputs.ReserveGain;
            }

            set
            {
                m_targetInputs.ReserveGain = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get/Set Air Bone Gap Percentage
        /// </summary>
        public int AirBoneGapPercent
        {
            get
            {
                return (int)m_targetInputs.AirBoneGapPercent;
            }

            set
            {
                m_targetInputs.AirBoneGapPercent = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// The number of channels currently selected by the data source and needed for Firmware Fitting Rules calculations.
        /// </summary>
        public short Channels
        {
            get
            {
                return Convert.ToInt16(m_targetInputs.Channels);
            }

            set
            {
                m_targetInputs.Channels = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

		/// <summary>
		/// Get/ Set The UCL thread holds curve.
		/// </summary>
		public Curve UCLCurve
		{
			get { return m_targetInputs.UCLThreadHolds; }
			set
			{
				m_targetInputs.UCLThreadHolds = value;
				if (m_refreshTargetOnInputChange) Refresh();
			}
		}

		/// <summary>
		/// Gets the in-situ UCL tolerance levels based on UCL thresholds.
		/// </summary>
		/// <value>
		/// Returns Null if UCL threshold is not set.
		/// </value>
		public Curve UCLInSituCurve
		{
			get
			{
				return m_targetInputs.InSituUCLThreshHolds;
			}
		}

		/// <summary>
		/// Gets or sets the audiogram.
		/// </summary>
		/// <value>
		/// The audiogram.
		/// </value>
		public Curve Audiogram
		{
			get { return m_targetInputs.Audiogram; }
			set
			{
				m_targetInputs.Audiogram = value;
				if (m_refreshTargetOnInputChange) Refresh();
			}
		}

        /// <summary>
        /// Gets or sets the audiogram of the other side.
        /// </summary>
        /// <value>
        /// The audiogram of the other side.
        /// </value>
        public Curve OtherSideAudiogram
        {
            get { return m_targetInputs.OtherSideAudiogram; }
            set
            {
                m_targetInputs.OtherSideAudiogram = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

		/// <summary>
		/// Gets or sets the bone thresh hold curve.
		/// </summary>
		/// <value>
		/// The bone thresh hold curve.
		/// </value>
		public Curve BoneThreshholdCurve
		{
			get { return m_targetInputs.BoneThreshHolds; }
			set
			{
				m_targetInputs.BoneThreshHolds = value;
				if (m_refreshTargetOnInputChange) Refresh();
			}
		}

		/// <summary>
		/// Frequency Range -- EightkHzBandwidth = 0, TwelvekHzBandwidth = 2, SixteenkHzBandwidth = 3
		/// </summary>
		public IFrequencySetProvider FrequencySetProvider
		{
			get
			{
				return m_targetInputs.FrequencySetProvider;
			}
			set
			{
				m_targetInputs.FrequencySetProvider = value;
				if (m_refreshTargetOnInputChange) Refresh();
			}
		}

		/// <summary>
		/// The actual target curve with override.  If an override is set for the soft level target curve then
		/// we will return it once it's non null.
		/// </summary>
		public Curve SoftTargetCurve
		{
			get
			{
				// Once OverrideTargetCurves has run, its soft curve is returned even if it is
				// null. Calculated curves are hidden until StopOverridingTargetCurves.
				if (m_overriddenTargetCurves != null)
				{
					return m_overriddenTargetCurves[Audiology.Constants.SOFT_LEVEL_INDEX];
				}

				return m_targetOutputCurves[Audiology.Constants.SOFT_LEVEL_INDEX];
			}
		}

		/// <summary>
		/// The actual target curve with override.  If an override is set for the average level target curve then
		/// we will return it once it's non null.
		/// </summary>
		public Curve AverageTargetCurve
		{
			get
			{
				// Same rule as the soft curve: the override array takes precedence as a whole,
				// slot by slot.
				if (m_overriddenTargetCurves != null)
				{
					return m_overriddenTargetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX];
				}

				return m_targetOutputCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX];
			}
		}

		/// <summary>
		/// The actual target curve with override.  If an override is set for the loud level target curve then
		/// we will return it once it's non null.
		/// </summary>
		public Curve LoudTargetCurve
		{
			get
			{
				// Same rule as the soft curve: the override array takes precedence as a whole,
				// slot by slot.
				if (m_overriddenTargetCurves != null)
				{
					return m_overriddenTargetCurves[Audiology.Constants.LOUD_LEVEL_INDEX];
				}

				return m_targetOutputCurves[Audiology.Constants.LOUD_LEVEL_INDEX];
			}
		}

        /// <summary>
        /// Get the threshold SPL for DSL_v5
        /// </summary>
        [Obsolete("Please use SPLThresholdCurve or SPLThresholdRawCurve")]
        public Curve DSL5ThresholdSPLinREAR
        {
            get
            {
                return GetSPLThresholdsForDisplay(Coupler.REAR);
            }
        }

        /// <summary>
        /// Gets or sets the type of the standard aid coupler.  - legacy NAL, DSL
        /// </summary>
        /// <value>
        /// The type of the standard aid coupler.
        /// </value>
        public NAL_COUPLER_TYPE StandardAidCouplerType
        {
            get
            {
                return m_targetInputs.StandardAidCouplerType;
            }
            set
            {
                m_targetInputs.StandardAidCouplerType = value;
            }
        }

        /// <summary>
        /// Gets or sets the vent.
        /// </summary>
        /// <value>The vent.</value>
        public NalVent Vent
        {
            get
            {
                return m_targetInputs.Vent;
            }
            set
            {
                m_targetInputs.Vent = value;
            }
        }

        /// <summary>
        /// Gets or sets the tubing.
        /// </summary>
        public NalTubing Tubing
        {
            get
            {
                // The getter ignores the value stored by the setter. It works the tubing out from
                // the audiology metadata of the current formula instead.
                return CurveData.GetTubingForConfig(m_targetInputs.GetAudiologyMetadata(m_currentFittingFormula));
            }
            set
            {
                m_targetInputs.Tubing = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the limiting.
        /// </summary>
        public NalLimiting Limiting
        {
            get
            {
                return m_targetInputs.Limiting;
            }

            set
            {
                m_targetInputs.Limiting = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the type of the RECD coupler.
        /// </summary>
        /// <value>
        /// The type of the RECD coupler.   This is the full range of RECD couplers..defined in KRYO/FlashCue without 2.0 and 1.9.4 translations.
        /// </value>
        public Recd_Coupler_Type RECDCouplerType
        {
            get
            {
                return m_targetInputs.RECDCouplerType;
            }
            set
            {
                m_targetInputs.RECDCouplerType = value;
            }
        }

        public NalMic MicLocation
        {
            get
            {
                return m_targetInputs.MicLocation;
            }
            set
            {
                m_targetInputs.MicLocation = value;
            }
        }

        public NalDirectionality Directionality
        {
            get
            {
                return m_targetInputs.Directionality;
            }
            set
            {
                m_targetInputs.Directionality = value;
            }
        }

        public Nal_BandWidth BandWidth
        {
            get
            {
                return m_targetInputs.BandWidth;
            }
            set
            {
                m_targetInputs.BandWidth = value;
            }
        }

        /// <summary>
        /// Fitting Coupler
        /// </summary>
        public Coupler Coupler
        {
            get
            {
                return m_targetInputs.Coupler;
            }

            set
            {
                m_targetInputs.Coupler = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// eciCoupling or eRECD or eREAR target which is selected
        /// </summary>
        public CouplerTargetType CouplerTargetType
		{
            get
            {
                return m_targetInputs.CouplerTargetType;
            }
            set
            {
                m_targetInputs.CouplerTargetType = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Property to get or set the fitting rule and in turn assign the correct fitting rule
        /// </summary>
        public FittingFormula FittingRule
        {
            get
            {
                return m_currentFittingFormula;
            }

            set
            {
                // Setting the formula already selected returns at once, so the rule is not
                // recreated and no refresh runs. The value (FittingFormula)19 is also ignored,
                // which leaves the current rule and its targets as they were.
                if (m_currentFittingFormula == value || value == (FittingFormula)19)
                {
                    return;
                }

                // The formula must be stored before UpdateFittingRuleGenerator runs, because that
                // method reads FittingRule to decide whether to pick the competitive-fit
                // generator.
                m_currentFittingFormula = value;
                m_currentFittingRule = m_ruleFactory.CreateRule(value);
                UpdateFittingRuleGenerator();
                // A formula change always refreshes, whatever RefreshTargetOnInputChange says, so
                // the display curves never belong to the previous rule.
                Refresh();
            }
        }

        /// <summary>
        /// Get/ set the open ear value.
        /// </summary>
        public bool OpenEar
        {
            get
            {
                return m_targetInputs.OpenEar;
            }
            set
            {
                m_targetInputs.OpenEar = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get/ Set the TargetMode
        /// </summary>
        public TargetMode Mode
        {
            get
            {
                return m_targetInputs.Mode;
            }

            set
            {
                m_targetInputs.Mode = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets the ABANAL, CFIG and OSPEECH.
        /// </summary>
        /// <value>
        /// The ABANAL, CFIG and OSPEECH.
        /// </value>
        public FittingRuleList FittngRuleList
        {
            get
            {
                var retVal = new FittingRuleList();
                // The list key and the display name are both the formula's enum name, so two rules
                // with the same formula would collide on Add.
                foreach (FittingRule formula in m_ruleFactory.FittingRuleFactoryList)
                {
                    retVal.Add(formula.FittingFormula.ToString(), new FittingRuleItem(formula.FittingFormula.ToString(), formula.FittingFormula));
                }

                return retVal;
            }
        }

        /// <summary>
        /// Gets or sets the birth date.
        /// </summary>
        /// <value>
        /// The birth date.
        /// </value>
        public DateTime BirthDate
        {
            get
            {
                return m_targetInputs.BirthDate;
            }
            set
            {
                m_targetInputs.BirthDate = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the measured RECD curve.
        /// </summary>
        /// <value>
        /// The measured RECD curve.
        /// </value>
        public Curve MeasuredRECDCurve
        {
            get
            {
                return m_targetInputs.MeasuredRECDCurve;
            }
            set
            {
                m_targetInputs.MeasuredRECDCurve = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the compression thresholds.
        /// </summary>
        /// <value>
        /// The compression thresholds.
        /// </value>
        public Curve CompressionThresholds
        {
            get
            {
                return m_targetInputs.CompressionThresholds;
            }
            set
            {
                m_targetInputs.CompressionThresholds = value;
            }
        }

        /// <summary>
        /// Property to get and set a boolean value to use Custom RECD.
        /// </summary>
        public bool UseCustomRECDData
        {
            get
            {
                return m_targetInputs.UsingCustomRecdData;
            }
            set
            {
                m_targetInputs.UsingCustomRecdData = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom RECD target.
        /// </summary>
        /// <value>
        /// The custom RECD curve.
        /// </value>
        public Curve CustomRECDCurve
        {
            get
            {
                return m_targetInputs.CustomRecdCurve;
            }
            set
            {
                m_targetInputs.CustomRecdCurve = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the custom re ug curve.
        /// </summary>
        /// <value>
        /// The custom re ug curve.
        /// </value>
        public Curve CustomReugCurve
        {
            get { return m_targetInputs.CustomReugCurve; }
            set
            {
                m_targetInputs.CustomReugCurve = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the custom NHl to HL conversion curve.
        /// </summary>
        /// <value>
        /// The custom NHl to HL conversion curve.
        /// </value>
        public Curve CustomnHLToeHLConversionCurve
        {
            get
            {
                return m_targetInputs.CustomnHLToeHLConversionCurve;
            }
            set
            {
                m_targetInputs.CustomnHLToeHLConversionCurve = value;
                if (m_refreshTargetOnInputChange) Refresh();
            }
        }

        /// <summary>
        /// Get the raw MLE for the current firing rule selected
        /// </summary>
        public Curve CurrentMLECurve
        {
            get
            {
                if (m_currentFittingRule == null)
                {
                    return null;
                }

                return m_currentFittingRule.GetMLECurve();
            }
        }

        /// <summary>
        /// Get the raw REUG for the current fitting rule.
        /// </summary>
        public Curve CurrentREUGCurve
        {
            get
            {
                if (m_currentFittingRule == null)
                {
                    return null;
                }

                return m_currentFittingRule.GetREUGCurve();
            }
        }

        /// <summary>
        /// Retrieves the SPL thresholds.
        /// </summary>
        /// <param name="coupler"></param>
        /// <returns></returns>
        internal Curve GetSPLThresholds(Coupler coupler)
        {
            // GetSPLThresholdsInternal dereferences the inputs, the metadata and the data. These
            // checks turn a null into an AudiologyException with a readable message.
            if (m_targetInputs == null)
            {
                throw new AudiologyException("TargetInputs are NULL!");
            }

            // The metadata is looked up for the current formula, so before any formula is set this
            // uses the -1 placeholder.
            if (ReferenceEquals(m_targetInputs.GetAudiologyMetadata(this.FittingRule), null))
            {
                throw new AudiologyException("AudiologyMetaData is NULL!");
            }

            if (m_targetData == null)
            {
                throw new AudiologyException("TargetData is NULL!");
            }

            return GetSPLThresholdsInternal(coupler);
        }

        /// <summary>
        /// Retrieves the Uncomfortable Loudness level (UCL) thresholds.
        /// </summary>
        /// <param name="coupler">The coupler at which the SPL should be measured.</param>
        /// <returns>The UCL thresholds curve.</returns>
        internal Curve GetUCLThresholds(Coupler coupler)
        {
            // Unlike GetSPLThresholds, this has no null checks of its own. The static method
            // checks the inputs and metadata.
            return GetUCLThresholdsInternal(coupler, m_targetInputs, this.FittingRule, _fittingRuleGenerator.Transformations);
        }

        /// <summary>
        /// Retrieves the Uncomfortable Loudness level (UCL) thresholds.
        /// </summary>
        /// <param name="coupler">The coupler at which the SPL should be measured.</param>
        /// <returns>The UCL thresholds curve.</returns>
        internal Curve GetUCLThresholdsForDisplay(Coupler coupler)
        {
            var uclCurve = GetUCLThresholdsInternal(coupler, m_targetInputs, this.FittingRule, _fittingRuleGenerator.Transformations);
            // Only the display frequencies are copied. Points of the full UCL curve that fall
            // outside that set are dropped.
            var displayUclCurve = new Curve(Constants.DISPLAY_FREQUENCIES);
            foreach (var freq in Constants.DISPLAY_FREQUENCIES)
            {
                displayUclCurve[freq] = uclCurve[freq];
            }

            return displayUclCurve;
        }

        /// <summary>
        /// Get the threshold SPL for FEARAY - DSL 5 format
        /// </summary>
        internal Curve GetSPLThresholdsForDisplay(Coupler coupler)
        {
            //Thresholds for DSL4 Format for legacy code, for curve from the calculations
            var actualCurve = GetSPLThresholds(coupler);

            //Thresholds for DSL5 Format, for Displaying on SmartFit
            var curveForDisplay = new Curve(Audiology.Constants.SPL_DISPAY_FREQUENCIES);
            // Every SPL display frequency is read from the raw curve. The raw curve has already
            // had its gaps filled by log interpolation.
            foreach (var freq in Audiology.Constants.SPL_DISPAY_FREQUENCIES)
            {
                curveForDisplay[freq] = actualCurve[freq];
            }

            return curveForDisplay;
        }

        /// <summary>
        /// Static so the UCL can be worked out from any inputs, formula and transformation without
        /// a Target instance. Levels come from NAL-NL2's MPO, using air and bone thresholds on NAL
        /// frequencies.
        /// </summary>
        internal static Curve GetUCLThresholdsInternal(Coupler coupler, TargetInputs targetInputs, FittingFormula fittingFormula, TransformationBase transformation)
        {
            if (targetInputs == null)
            {
                throw new AudiologyException("TargetInputs are NULL!");
            }

            if (ReferenceEquals(targetInputs.GetAudiologyMetadata(fittingFormula), null))
            {
                throw new AudiologyException("AudiologyMetadata is NULL!");
            }

            // The converted style is discarded. Only whatever this call does inside Corrections
            // has any effect here.
            Corrections.ConvertAudiologyStyleToNal2Style(targetInputs.Style);

            var eHL = new Curve(Constants.NALFrequencies);
            // Both curves are cloned before copying, so the caller's audiogram and bone curves are
            // not changed by the replacements below.
            eHL.CopyNalThirdOctaveByIndex(targetInputs.Audiogram.CloneCurve());

            var boneThreshHolds = new Curve(Constants.NALFrequencies);
            boneThreshHolds.CopyNalThirdOctaveByIndex(targetInputs.BoneThreshHolds.CloneCurve());

            //NL2 Prescription Formula requires  Bone and Air to match at given frequencies.
            foreach (var idx in eHL.Keys)
            {
                // Where air is known but bone is missing, bone is set equal to air, for example
                // air 50 with bone missing gives bone 50. That gives NL2 a zero air-bone gap there
                // instead of an unknown value.
                if (eHL[idx] != InvalidLevel &&
                    boneThreshHolds[idx] == InvalidLevel)
                {
                    boneThreshHolds[idx] = eHL[idx];
                }
            }
            // Set the default level as 999
            eHL.Replace(InvalidLevel, 999);
            // Remaining gaps go to NL2 as 999, its own marker for "no value", not as -32767.
            boneThreshHolds.Replace(InvalidLevel, 999);

            // Get the Air conduction thresholds.
            var aHL = new double[Constants.NALFrequencies.Length];
            // The arrays are sized from NALFrequencies.Length, so a curve with more points than
            // that would overrun them.
            for (int i = 0; i < eHL.Count; i++)
            {
                aHL[i] = eHL.GetByIndex(i);
            }

            var bHL = new double[Constants.NALFrequencies.Length];
            for (int i = 0; i < boneThreshHolds.Count; i++)
            {
                bHL[i] = boneThreshHolds.GetByIndex(i);
            }
            double[] noise = new double[1];

            // NL2 is run as if single-channel, with a one-element noise array, no matter what
            // Channels is set to.
            int int_channels = 1;

            // We must use these odd sub-frequeny points in the NAL_NL2 code as it depends upon
            // constellation of freuency points to work.
            var CFs = new int[Constants.NALThirdOctaveFrequencies.Length];

            // The CFs result is filled but not read afterwards. The call only prepares NL2 state
            // before the MPO query.
            NalNonLinear2.CrossOverFrequencies_NL2(noise, int_channels, aHL, bHL, CFs);

            // Govern the MPO because setIO_NL2 doesnt give accurate MPO
            // Allocate memory to speechGain and Resl
            var speechGain = new double[Constants.NALThirdOctaveFrequencies.Length];
            int gainIndex = 0;
            // Each slot starts at -32767. Any frequency NL2 leaves unwritten then stays marked as
            // invalid.
            Array.ForEach(speechGain, r => speechGain[gainIndex++] = InvalidLevel);

            // Get the base speechgain.
            int MPOadjusted = 0;
            int int_Dynloudvers = 1;
            // Zero and one are passed as the MPO-adjusted and dynamic-loudness version flags.
            // Changing them changes the MPO that is used as the UCL.
            NalNonLinear2.getMPO_NL2(speechGain, MPOadjusted, aHL, bHL, int_channels, int_Dynloudvers);
            // The MPO values from NL2 become the UCL in SPL on third-octave frequencies.
            var uclInSPL = new Curve(Constants.NALThirdOctaveFrequencies, speechGain);

            //Set the empty value to NULL.
            uclInSPL.Replace(999, InvalidLevel);

            // Set the signal level to 200
            var outputCurve = Curve.SpectralConvert(uclInSPL, Audiology.Constants.DEFAULT_FREQUENCIES, ExtensionMethod.Zeroth);
            // Zeroth-order extension carries the nearest value onto default frequencies outside
            // the NAL range. The constant input is recorded as 200.
            outputCurve.ConstantInput = 200;

            return outputCurve;
        }

        private Curve GetSPLThresholdsInternal(Coupler coupler)
        {
            // The wrapper is reset to fixed defaults on each call, so thresholds do not depend on
            // earlier DSL state.
            var dsliov5 = m_targetInputs.GetAudiologyMetadata(this.FittingRule).DSLv5Wrapper;
            InitializeDSLv5ToDefaultSettings(dsliov5, m_targetInputs, _fittingRuleGenerator.Transformations, m_currentFittingFormula);

            // fix for the threshold values being greater than 115 dB. At some point we should find out what is wrong with DSLIO
            var calculatedCurve = Curve.ConvertFromSortedList(
                dsliov5.ReportThresholdSPL(m_targetInputs.Audiogram.ValidDataPointCurve(), (int)coupler,
                    Corrections.GetDSLHearingAidStyle(m_targetInputs.Style)));
            // Invalid DSL levels have to be marked first. Otherwise interpolation would spread
            // them into the neighbouring frequencies.
            Dslio5Rule.CheckForInvalidDSL5Levels(calculatedCurve); // You must check for an invalid level before interpolating
            // Gaps are filled by interpolation on a log-frequency scale.
            calculatedCurve.InterpolateMissingUsingLog10();
            return calculatedCurve;
        }

        private static void InitializeDSLv5ToDefaultSettings(DSLIOWrapper.DslioMain dslioWrapper, TargetInputs targetInputs, TransformationBase transformation, FittingFormula fittingFormula)
        {
            ////You must set the hearing aid style at the beginning of the target generation.
            dslioWrapper.SetHearinAidStyle(Corrections.GetDSLHearingAidStyle(targetInputs.Style));

            // The first amount of code here dictate how to setup the default DSL V5 settings. You can change this here.
            // It does not affect how targets are generated for other fitting rules.
            if (targetInputs.Style.StyleToShellCode() == ShellCode.Open_Style)
            {
                // Open-style shells get the SLOPE RECD transform and all others get STANDARD. This
                // ignores AcousticTransformProcedureForRECD in the inputs.
                dslioWrapper.SetAcousticTransformProceduresForRECD((int)Acoustic_Transform_Procedures.SLOPE); //Open.
            }
            else
            {
                dslioWrapper.SetAcousticTransformProceduresForRECD((int)Acoustic_Transform_Procedures.STANDARD); //Custom
            }

            // REUG always uses Tubarial_1, whatever AcousticTransformProcedureForREUG holds.
            dslioWrapper.SetAcousticTransformProceduresForREUG((int)Acoustic_Transform_Procedures.Tubarial_1);

            // Both variables start as the same empty curve. On Hydra firmware, DSL therefore gets
            // an empty custom RECD and an empty custom REUG.
            Curve realEarUnAidedGainValues = new Curve();
            Curve recdCurve = realEarUnAidedGainValues;

            if (Zenrovio.Dormerex.Audiology.Definition.ProductFamilyExtensions.ToFirmware(targetInputs.ProductFamily) != Firmware.Hydra)
            {
                var audiologyMetadata = targetInputs.GetAudiologyMetadata(fittingFormula);
                // Open style with connector 1 or 2 takes a RECD corrected from metadata.
                // Everything else takes the insert RECD on 100 Hz third-octave audiometric
                // frequencies.
                if (audiologyMetadata.ShellCode == ShellCode.Open_Style &&
                    (audiologyMetadata.ConnectorType == (Connector)1 || audiologyMetadata.ConnectorType == (Connector)2))
                {
                    recdCurve = transformation.CorrectAudilogyCurveUsingRECD(audiologyMetadata);
                }
                else
                {
                    recdCurve = new CurveData().GetRECDInsertCurve(audiologyMetadata, transformation.FrequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
                }
            }

            //Customized RECD Curve
            dslioWrapper.SetCustomRECDCurve(recdCurve);

            // The REUG is always passed empty, so the custom REUG inputs are not used here.
            dslioWrapper.SetCustomREUGCurve(realEarUnAidedGainValues);

            // Assuming no acoustic plumbing or code will be incorporated to change this.
            dslioWrapper.SetTransducer((int)Transducer_Type.Insert_Earphone);

            //Whether or not calibrated level speech or offset level (sir) should be used as test levels.
            dslioWrapper.SetVerificationSignal((int)Verification_Signal.CARROT_BRSA);

            // Assuming for the time being that you won't be taking venting into account
            dslioWrapper.SetVentingSize((int)Venting_Size.None);

            //Age in months
            int iAgeInMonths = Corrections.GetDSLIOAge(DateTime.Now, targetInputs.BirthDate);

            //Client type either pediatric or adult. Using age in months as input.
            dslioWrapper.SetClientType((int)Dslio5Rule.DSLClientType(iAgeInMonths));

            //Setting age
            dslioWrapper.SetAgeInMonths(Math.Max(iAgeInMonths, 1));

            //You must not use the binarual gain.
            dslioWrapper.SetBinaural(false);

            // DSL is always run as WDRC here, independent of CircuitType.
            dslioWrapper.SetCircuitType((int)Circuit_Type.WDRC);

            //This is very important since use_nHL helps producing correct in-situ targets. When you pass the audiogram curve, you must
            //deactivate the use_nHL flag
            dslioWrapper.SetnHL(false);

            // Only valid data points are passed. DSL must not receive -32767 gap markers as
            // thresholds.
            dslioWrapper.SetThresholdCurve(targetInputs.Audiogram.ValidDataPointCurve()); // Curve must be sorted

            // The UCL Curve must be sorted.
            dslioWrapper.SetUclCurve(targetInputs.UCLThreadHolds.CloneCurve());

            // Set the BC curve for DSLIO.
            dslioWrapper.SetBoneConductionCurve(targetInputs.BoneThreshHolds.CloneCurve());

            // Set the channel crossing frequencies.
            var tatraTransformations = new TatraTransformations(transformation.FrequencySetProvider);
            // N crossover frequencies define N+1 channels, for example 3 crossovers give 4
            // channels. The size must be set before the cut-offs are added.
            dslioWrapper.SetChannelSize(tatraTransformations.GetDSLChannelCrossOverFrequencies.Length + 1);

            // Ensure correct channel crossover frequencies
            dslioWrapper.AddCutOffFrequencies(tatraTransformations.GetDSLChannelCrossOverFrequencies);
        }

        /// <summary>
        /// Get the current RECD Curve
        /// </summary>
        public Curve CurrentRECDCurve
        {
            get
            {
                if (m_currentFittingRule == null)
                {
                    return null;
                }

                return m_currentFittingRule.GetRECDCurve();
            }
        }

        /// <summary>
        /// Venting Size
        /// </summary>
        /// <remarks>
        /// Venting size for use in the CalculateOutput function.
        /// 0=No_Vent
        /// 1=Small_Vent
        /// 2=Medium_Vent
        /// 3=Large_Vent
        /// </remarks>
        public Venting_Size VentingSize
        {
            get
            {
                return m_targetInputs.VentingSize;
            }
            set
            {
                m_targetInputs.VentingSize = value;
            }
        }

        /// <summary>
        /// Client Type
        /// </summary>
        /// <remarks>
        /// Values:
        ///           0 = Adult
        ///           1 = Pediatric
        /// </remarks>
        public Client_Type ClientType
        {
            get
            {
                return m_targetInputs.ClientType;
            }
            set
            {
                m_targetInputs.ClientType = value;
            }
        }

        /// <summary>
        /// Gender
        /// </summary>
        public Gender Gender
        {
            get
            {
                return m_targetInputs.Gender;
            }
            set
            {
                m_targetInputs.Gender = value;
            }
        }

        /// <summary>
        /// Transducer Type
        /// </summary>
        /// <remarks>
        /// Determines the type of conversion that must be done for
        /// the Real Ear to Coupler targets.
        /// Values:
        ///		0 = normal shell 13 and below &lt; 20 dB
        ///		1 = whispHears shell 16
        ///		2 = early learner shell 14 and shell 16 &gt; 20 dB
        /// </remarks>
        public Transducer_Type TransducerTypeDSLIO_v5
        {
            get
            {
                return m_targetInputs.TransducerTypeDSLIO_v5;
            }
            set
            {
                m_targetInputs.TransducerTypeDSLIO_v5 = value;
            }
        }

        /// <summary>
        ///     Type of acoustic transform used for determining the RECD.
        ///     In Version 4.14 several modifications were made to extend
        ///     the range of RECD from less than -5dB to greater than
        ///     25dB.
        ///     Also In Version 4.14 the
        ///     ability to reconstruct the transforms used to create the
        ///     cross-over frequencies has been added.
        ///     0 - STANDARD Standard behavior, uses an Magic Number of 1.51
        ///     1 - OPEN Open canal - fit,  uses an Magic Number of 1.83
        ///     2 - SLOPE 	Slope canal  fit,  uses an Magic Number of 2.33
        ///     3 - EXPANDEDRANGE	Expended range version of the custom transform,
        ///     RECD transform reconstruction not supported
        ///     4 - OPENEXPANDEDRANGE		 Expended range version of the open fit transform,
        ///     RECD transform reconstruction not supported
        ///     5 - SLOPEXPANDEDRANGE		 Expended range version of the close-slope transform,
        ///     RECD transform reconstruction not supported
        ///     </summary>
        public Acoustic_Transform_Type AcousticTransformType
        {
            get
            {
                return m_targetInputs.AcousticTransformType;
            }
            set
            {
                m_targetInputs.AcousticTransformType = value;
            }
        }

        /// <summary>
        /// Get/Set the Acoustic Transform Procedure for RECD,
        /// 0 = Standard
        /// 1 = Closed
        /// </summary>
        /// <remarks>This is being callback in DSL 5 rule to dislay the RECD and ignore the change in
        /// styles or other parameters.</remarks>
        public Acoustic_Transform_Procedures AcousticTransformProcedureForRECD
        {
            get
            {
                return m_targetInputs.AcousticTransformProcedureForRECD;
            }
            set
            {
                m_targetInputs.AcousticTransformProcedureForRECD = value;
            }
        }

        /// <summary>
        /// Get/Set the Acoustic Transform Procedure for REUG,
        /// 0 = Standard
        /// 1 = Open
        /// 2 = Slope
        /// </summary>
        public Acoustic_Transform_Procedures AcousticTransformProcedureForREUG
        {
            get
            {
                return m_targetInputs.AcousticTransformProcedureForREUG;
            }
            set
            {
                m_targetInputs.AcousticTransformProcedureForREUG = value;
            }
        }

        /// <summary>
        /// Get/Set the Circuit Type - 0 = Linear, 1 = WDRC
        /// </summary>
        public Circuit_Type CircuitType
        {
            get
            {
                return m_targetInputs.CircuitType;
            }
            set
            {
                m_targetInputs.CircuitType = value;
            }
        }

        /// <summary>
        /// Program Type
        /// </summary>
        public Program_Type ProgramType
        {
            get
            {
                return m_targetInputs.ProgramType;
            }
            set
            {
                m_targetInputs.ProgramType = value;
            }
        }

        public Binaural_Type BinauralType
        {
            get
            {
                return m_targetInputs.BinauralType;
            }
            set
            {
                m_targetInputs.BinauralType = value;
            }
        }

        /// <summary>
        /// Verification Format
        /// </summary>
        public Verification_Format VerificationFormat
        {
            get
            {
                return m_targetInputs.VerificationFormat;
            }
            set
            {
                m_targetInputs.VerificationFormat = value;
            }
        }

        /// <summary>
        /// Verification Signal
        /// </summary>
        public Verification_Signal VerificationSignal
        {
            get
            {
                return m_targetInputs.VerificationSignal;
            }
            set
            {
                m_targetInputs.VerificationSignal = value;
            }
        }

        /// <summary>
        /// Signal Level
        /// </summary>
        /// <remarks>
        /// Signal level for use with the verification signals.
        /// 0 = 65dB
        /// 1 = 75dB
        /// 2 = 90dB
        /// </remarks>
        public Signal_Level SignalLevel
        {
            get
            {
                return m_targetInputs.SignalLevel;
            }
            set
            {
                m_targetInputs.SignalLevel = value;
            }
        }

        /// <summary>
        /// Output Methods
        /// 0 - Complete
        /// 1 - Fast
        /// </summary>
        public Output_Methods OutputMethods
        {
            get
            {
                return m_targetInputs.OutputMethods;
            }
            set
            {
                m_targetInputs.OutputMethods = value;
            }
        }

        /// <summary>
        /// Coupling
        /// </summary>
        /// <remarks>
        /// 0 - ecicCoupling
        /// 1 - eRECD
        /// 2 - eREAR
        /// 3 - eArbirty
        /// </remarks>
        public Coupling Coupling
        {
            get
            {
                return m_targetInputs.Coupling;
            }
            set
            {
                m_targetInputs.Coupling = value;
            }
        }

        /// <summary>
        /// This should default to true and the replace the other transforms.  If you turn off the fitting formula
        /// transform functions using the (MS)DotNet System.Configuration App.config, you will not get the same results as
        /// the matrix tool.
        /// </summary>
        public bool UseFittingFormulaTransformFunctions
        {
            get { return m_targetInputs.UseFittingFormulaTransformFunctions; }
            set { m_targetInputs.UseFittingFormulaTransformFunctions = value; }
        }

        /// <summary>
        /// Enabling debugging controls the target curves cache which can impact the performance of targets.
        /// </summary>
        public bool DebugTarget
        {
            get { return m_targetInputs.DebugTarget; }
            set { m_targetInputs.DebugTarget = value; }
        }

        /// <summary>
        /// Gets or sets the OpenWorks safety rules
        /// </summary>
        public IDictionary<string, double[]> Max2ccGainAllowed
        {
            get
            {
                return m_targetInputs.Max2ccGainAllowed;
            }
            set
            {
                m_targetInputs.Max2ccGainAllowed = value;
            }
        }

        /// <summary>
        /// Allow our clients to overwrite the output target curves of our target.  Typically, this is for custom fitting.  This may
        /// simply need to have the values terminate when the Max level needs to be used for Primary and Secondary (Slope), but it's necessary
        /// to have this functionality to provide ReShaped Slope type targets.
        /// </summary>
        /// <param name="softTargetCurve"></param>
        /// <param name="averageTargetCurve"></param>
        /// <param name="loudTargetCurve"></param>
        public void OverrideTargetCurves(Curve softTargetCurve, Curve averageTargetCurve, Curve loudTargetCurve)
        {
            // A new array is built each time, so the three slots always come from one call. A null
            // argument still takes precedence over the calculated curve.
            m_overriddenTargetCurves = new Curve[3];
            m_overriddenTargetCurves[Audiology.Constants.SOFT_LEVEL_INDEX] = softTargetCurve;
            m_overriddenTargetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX] = averageTargetCurve;
            m_overriddenTargetCurves[Audiology.Constants.LOUD_LEVEL_INDEX] = loudTargetCurve;
        }

        /// <summary>
        /// Stop overriding the target curves and return everything to normal.
        /// </summary>
        public void StopOverridingTargetCurves()
        {
            m_overriddenTargetCurves = null;
            // Clears the max override too, even though it is set by its own method.
            _overriddenMaxTargetCurve = null;
        }

        /// <summary>
        /// Override the testing for max outputs by using the dynamically calculated test level targets (0, 5, 10, 15 , 20) for
        /// reshaped fitting.
        /// </summary>
        public void OverrideMaxTargetCurve(Curve maxTargetCurve)
        {
            // The curve is cloned, so later edits by the caller do not change the override. A null
            // argument throws here.
            _overriddenMaxTargetCurve = maxTargetCurve.CloneCurve();
        }

        /// <summary>
        /// Allow setting inputs radiocally new to help work around the Windows binding framework.
        /// </summary>
        public void SetInputLevels(int[] inputLevels)
        {
            // Refreshes only when at least one of the three levels differs. SoftLevel is written
            // directly, so the 45-to-40 clamp of the property does not apply.
            if (m_targetInputs.SoftLevel != inputLevels[Audiology.Constants.SOFT_LEVEL_INDEX] ||
                m_targetInputs.AverageLevel != inputLevels[Audiology.Constants.AVERAGE_LEVEL_INDEX] ||
                m_targetInputs.LoudLevel != inputLevels[Audiology.Constants.LOUD_LEVEL_INDEX])
            {
                m_targetInputs.SoftLevel = inputLevels[Audiology.Constants.SOFT_LEVEL_INDEX];
                m_targetInputs.AverageLevel = inputLevels[Audiology.Constants.AVERAGE_LEVEL_INDEX];
                m_targetInputs.LoudLevel = inputLevels[Audiology.Constants.LOUD_LEVEL_INDEX];
                // Refreshes regardless of RefreshTargetOnInputChange.
                Refresh();
            }
        }

        /// <summary>
        /// This command refreshes the target no matter what. No conditions will prevent
        /// this method from refreshing the target. This is critical for cases where you are
        /// simply using a calculated target and grabbing the output data from it, instead
        /// of modifying inputs.
        /// </summary>
        public void Refresh()
        {
            // Refresh does nothing until a formula is chosen, so setters called before then never
            // throw.
            if (m_currentFittingRule == null)
            {
                return;
            }

            // The type must be written into the inputs before the rule calculates, because the
            // rule reads DesiredTargetType.
            RefreshTargetType();
            CalculateTarget();
        }

        /// <summary>
        /// Calculates the target.
        /// </summary>
        private void CalculateTarget()
        {
            if (m_targetInputs == null || m_targetData == null)
            {
                throw new AudiologyException("Target Inputs or Target Data can not be null");
            }

            if (m_currentFittingRule == null)
            {
                throw new AudiologyException("We must have a valid fitting rules to calculate targets");
            }

            // The rule writes its results into m_targetData. The display curves below are built
            // from that data.
            m_currentFittingRule.CalculateTarget(m_targetInputs, m_targetData, _fittingRuleGenerator);

            // Later some fitting rules will not have the latest post-processing.
            if (m_currentFittingRule.FittingFormula == FittingFormula.NALNL1 && m_targetInputs.ProductFamilyGroup == ProductFamilyGroup.Firmware_Roxo)
            {
                // NAL-NL1 on Roxo firmware builds display curves from the rule itself. Every other
                // combination goes through the generator.
                m_targetOutputCurves = ((NALNonLinearRule)m_currentFittingRule).GetDisplayTargets(Constants.DISPLAY_FREQUENCIES);
            }
            else
            {
                // All the new targets go through here.
                m_targetOutputCurves = _fittingRuleGenerator.GetDisplayCurves(m_targetInputs, m_targetData, m_currentFittingRule);
            }
        }

        /// <summary>
        /// Refreshes the type of the target.
        /// </summary>
        private void RefreshTargetType()
        {
            if (m_targetInputs == null) throw new AudiologyException("Target Inputs cannot be null");

            TargetType type = TargetType.CouplerGain;
            // Gain mode gives insertion gain for Coupler.Coupling and SPL output otherwise. Any
            // other mode gives the inter-aural versions of these.
            if (m_targetInputs.Mode == TargetMode.Gain)
            {
                type = ((m_targetInputs.Coupler == Coupler.Coupling) ? TargetType.InsertionGain : TargetType.SPLOPO);
            }
            else
            {
                type = ((m_targetInputs.Coupler == Coupler.Coupling) ? TargetType.InterAuralInsertionGain : TargetType.InterAuralSplOpo);
            }

            m_targetInputs.DesiredTargetType = type;
        }

        /// <summary>
        /// Grab the fitting rule target generator for the given product family.  With the introduction of the Firmware Flex project, we are now faced with having to
        /// provide this level of granularity.
        /// </summary>
        private void UpdateFittingRuleGenerator()
        {
            // The generator follows the firmware of the product family, not the family group. The
            // exception text reports the group.
            switch (Zenrovio.Dormerex.Audiology.Definition.ProductFamilyExtensions.ToFirmware(ProductFamily))
            {
                case Firmware.Hydra:
                    _fittingRuleGenerator = new RoxoTargetVisitor(m_targetInputs.FrequencySetProvider);
                    break;
                case Firmware.Topaz:
                case Firmware.Tesla:
                case Firmware.Faraday:
                    // This depends on FittingRule, so changing the formula has to rerun this
                    // method, which the FittingRule setter does.
                    if (this.FittingRule.IsCompetitiveFit())
                    {
                        _fittingRuleGenerator = new CompetitiveFitTatraTargetVisitor(m_targetInputs.FrequencySetProvider);
                        break;
                    }

                    if (ProductFamily.IsTopazOneProductFamily() || ProductFamily.IsTopazTwoProductFamily())
                    {
                        _fittingRuleGenerator = new TatraTopazOneAndTwoTargetVisitor(m_targetInputs.FrequencySetProvider);
                    }
                    else
                    {
                        _fittingRuleGenerator = new TatraTargetVisitor(m_targetInputs.FrequencySetProvider);
                    }
                    break;
                default:
                    // An unsupported firmware throws here. In the constructor that means the
                    // Target is never built.
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "Unknown product family group: {0}", ProductFamilyGroup));
            }
        }

        /// <summary>
        /// Get the current target inputs for debug purposes.
        /// </summary>
        /// <returns></returns>
        public string GetDebugString()
        {
            var sb = new StringBuilder();

            sb.AppendLine(m_targetInputs.TargetInputsDump());
            return sb.ToString();
        }
    }
}
