/*
 * Keeps the per-ear inputs for hearing-aid target generation and turns them into Target objects
 * through one TargetSideWrapper per ear. Callers fill the inputs through per-side accessors or
 * through properties that write one value to both ears, then set an Audiogram. GetTarget or
 * GetMaxGainTarget then copies call-specific settings onto that ear's TargetInputs, hands the
 * inputs to the wrapper and returns the wrapper's Target. Inputs and wrappers live in dictionaries
 * keyed by Side and are changed in place, so settings written by one call remain for later calls.
 * Audiogram changes and reserve-gain grid changes raise the left and right change events, which
 * StartTransaction and EndTransaction can hold back and replay.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Class that represents a collection of all the Target profile values 
    /// required to generate a target for a given 
    /// </summary>
    public class TargetManager : IDisposable
    {
        #region Members

        /// <summary>
        /// One wrapper per ear, built with exactly the Left and Right keys. The per-side accessors
        /// index it directly, so any other Side value throws KeyNotFoundException. After Dispose it
        /// is null until the Audiogram setter rebuilds it.
        /// </summary>
        private Dictionary<Side, TargetSideWrapper> m_targetWrappers;
        /// <summary>
        /// Sides whose change events were held back during a transaction. Only the keys matter;
        /// every stored value is true.
        /// </summary>
        private Dictionary<Side, bool> m_sidesChangedInTransaction;
        /// <summary>
        /// Last audiogram given to the setter. GetTarget works on the result of CopyAudiogram of it
        /// and may hand that result to the wrappers instead.
        /// </summary>
        private Audiogram m_audiogram;        
        /// <summary>
        /// Per-ear input objects, changed in place by the setters and by both target methods. The
        /// object stored for a side is the one assigned to that side's wrapper.
        /// </summary>
        private Dictionary<Side, TargetInputs> m_targetInputs;
        private bool _enableTargetGenerationLogging;
        /// <summary>
        /// True between StartTransaction and EndTransaction; while it is set, OnTargetChanged
        /// records sides instead of raising events. It is a flag, not a counter, so nested starts
        /// all end at the first EndTransaction.
        /// </summary>
        private bool m_inTransaction;
        /// <summary>
        /// Signatures of the private per-side getters and setters, so GetBinaural and SetBinaural
        /// can take them as method groups.
        /// </summary>
        private delegate T GetValuePerSide<T>(Side side);
        private delegate void SetValuePerSide<T>(Side side, T value);        
        #endregion //Members
        
        #region Constructors

        /// <summary>
        /// Build an instance of TargetManager.
        /// </summary>
        public TargetManager(bool enableTargetGenerationLogging = false)
        {
            // Stored before BuildTargetManager runs, because the wrappers are created there with
            // this flag.
            _enableTargetGenerationLogging = enableTargetGenerationLogging;
            BuildTargetManager();
        }

        /// <summary>
        /// Internal TargetManager construction 
        /// </summary>
        private void BuildTargetManager()
        {

            // Starts empty; keys are added only while a transaction is open.
            m_sidesChangedInTransaction = new Dictionary<Side, bool>(2);
            m_targetWrappers = new Dictionary<Side, TargetSideWrapper>(2)
            {
                {Side.Left, new TargetSideWrapper(Side.Left, _enableTargetGenerationLogging)},
                {Side.Right, new TargetSideWrapper(Side.Right, _enableTargetGenerationLogging)}
            };

            // Each ear starts with an AcousticOptionWithVent built from -1 and the stock receiver
            // type. GetTarget later replaces it with the caller's option, which may be null.
            m_targetInputs = new Dictionary<Side, TargetInputs>(2)
            {
                {Side.Left, new TargetInputs
                    {
                        AcousticOptionWithVent = new AcousticOptionWithVent(-1, RICReceiverTypeEnum.StockReceiver)
                    }
                },

                {Side.Right, new TargetInputs
                    {
                        AcousticOptionWithVent = new AcousticOptionWithVent(-1, RICReceiverTypeEnum.StockReceiver)
                    }
                }
            };

            // Goes through the BirthDate property, so both ears get the same default of seventy
            // years before the current local time. It must follow the creation of m_targetInputs,
            // which the setter indexes.
            BirthDate = DateTime.Now.AddYears(-70);

            // Subscribes to the shared singleton grid, so any grid change raises change events for
            // both ears. Dispose removes the handler, and a rebuild through the Audiogram setter
            // adds it again.
            ReserveGainGridManager.Instance.ReserveGainGridValuesChanged += Instance_ReserveGainGridValuesChanged;
        }

        #endregion //Constructors

        #region Events

        /// <summary>
        /// Event raised when left target changes.
        /// </summary>
        public event LeftTargetChangedHandler LeftTargetChanged;

        /// <summary>
        /// Event raised when right target changes.
        /// </summary>
        public event RightTargetChangedHandler RightTargetChanged;

        #endregion //Events

        #region Methods

        /// <summary>
        /// AdvancedRealEarModelError
        /// </summary>
        public Curve GetAdvancedRealEarModelError(Side side)
        {
            // Reads straight from the side's TargetInputs. Like the other per-side accessors, it
            // raises no change event.
            return m_targetInputs[side].AdvancedRealEarModelError;
        }

        /// <summary>
        /// The value is stored as given, null included; only Left and Right are valid keys.
        /// </summary>
        public void SetAdvancedRealEarModelError(Side side, Curve value)
        {
            m_targetInputs[side].AdvancedRealEarModelError = value;
        }

        /// <summary>
        /// MeasuredRECDCurve
        /// </summary>
        public Curve GetMeasuredRECDCurve(Side side)
        {
            // Measured RECD curve for the side, kept apart from the custom RECD curve below.
            return m_targetInputs[side].MeasuredRECDCurve;
        }

        public void SetMeasuredRECDCurve(Side side, Curve value)
        {
            m_targetInputs[side].MeasuredRECDCurve = value;
        }

        /// <summary>
        /// CustomRECDCurve
        /// </summary>
        public Curve GetCustomRECDCurve(Side side)
        {
            return m_targetInputs[side].CustomRecdCurve;
        }

        public void SetCustomRECDCurve(Side side, Curve value)
        {
            m_targetInputs[side].CustomRecdCurve = value;
        }

        /// <summary>
        /// CustomnHLToeHLConversionCurve 
        /// </summary>
        public Curve GetCustomnHLToeHLConversionCurve(Side side)
        {
            return m_targetInputs[side].CustomnHLToeHLConversionCurve;
        }

        public void SetCustomnHLToeHLConversionCurve(Side side, Curve value)
        {
            m_targetInputs[side].CustomnHLToeHLConversionCurve = value;
        }

        /// <summary>
        /// UsingCustomRecdData
        /// </summary>
        public bool IsUsingCustomRecdData(Side side)
        {
            // The flag is stored next to the curves. Nothing in this class switches it on when a
            // custom curve is set.
            return m_targetInputs[side].UsingCustomRecdData;
        }

        public void SetUsingCustomRecdData(Side side, bool value)
        {
            m_targetInputs[side].UsingCustomRecdData = value;
        }

        /// <summary>
        /// CustomReugCurve
        /// </summary>
        public Curve GetCustomReugCurve(Side side)
        {
            return m_targetInputs[side].CustomReugCurve;
        }

        public void SetCustomReugCurve(Side side, Curve value)
        {
            m_targetInputs[side].CustomReugCurve = value;
        }
        /// <summary>
        /// UsingCustomReug
        /// </summary>
        public bool IsUsingCustomReugData(Side side)
        {
            // Independent of SetCustomReugCurve; setting the curve does not change this flag.
            return m_targetInputs[side].UsingCustomReugData;
        }

        public void SetUsingCustomReugData(Side side, bool value)
        {
            m_targetInputs[side].UsingCustomReugData = value;
        }

        /// <summary>
        /// ReserveGain
        /// </summary>
        public int GetReserveGain(Side side)
        {
            // Returns whatever was stored last, which may be the 10 or 14 written by
            // GetMaxGainTarget for this side.
            return m_targetInputs[side].ReserveGain;
        }

        public void SetReserveGain(Side side, int value)
        {
            m_targetInputs[side].ReserveGain = value;
        }

        /// <summary>
        /// The prescription/fitting formula to be calculated.
        /// Algorithm of choice chosen for the target to be predicted.
        /// </summary>
        public void SetFittingFormula(Side side, FittingFormula ff)
        {
            // Stored on the wrapper, not on TargetInputs. GetTarget reads both ears' formulas to
            // choose audiogram curves, and GetMaxGainTarget may replace WidexEvoke here with
            // WidexDream.
            m_targetWrappers[side].FittingFormula = ff;
        }

        public FittingFormula GetFittingFormula(Side side)
        {
            // Returns the wrapper's current formula, which GetMaxGainTarget may have switched from
            // WidexEvoke to WidexDream.
            return m_targetWrappers[side].FittingFormula;
        }

        /// <summary>
        /// Thethe confirmation procedure to create REAR.
        /// Choice of nonlinear gain only or nonlinear combined with ..
        /// .. linear. Either way, if given RECD, a real frame response..
        /// .. curve will be calculated and plotted.
        /// </summary>
        public void SetAcousticTrnfrmProcRECD(Side side, Acoustic_Transform_Procedures value)
        {
            // Held on that side's wrapper, separately from the REUG procedure set below.
            m_targetWrappers[side].AcousticTrnFormRECD = value;
        }

        public Acoustic_Transform_Procedures GetAcousticTrnfrmProcRECD(Side side)
        {
            return m_targetWrappers[side].AcousticTrnFormRECD;
        }

        /// <summary>
        /// Acoustic Transform Procedure when REUG curve is used instead of RECD.
        /// </summary>
        public void SetAcousticTrnfrmProcREUG(Side side, Acoustic_Transform_Procedures value)
        {
            m_targetWrappers[side].AcousticTrnFormREUG = value;
        }

        public Acoustic_Transform_Procedures GetAcousticTrnfrmProcREUG(Side side)
        {
            return m_targetWrappers[side].AcousticTrnFormREUG;
        }

        /// <summary>
        /// True if to use Zenrovio LTASS
        /// </summary>        
        public void SetUseZenrovioLTASS(Side side, bool value)
        {
            // No getter is offered here for this flag or for the two that follow.
            m_targetWrappers[side].UseZenrovioLTASS = value;
        }

        /// <summary>
        /// True if to use Zenrovio LTASS high low frequency roll off.
        /// </summary>
        public void SetUseZenrovioRollHighAndLowFrequencyRollOff(Side side, bool value)
        {
            m_targetWrappers[side].UseZenrovioRollHighAndLowFrequencyRollOff = value;
        }

        /// <summary>
        /// True if to use Zenrovio compression thresholds
        /// </summary>        
        public void SetUseZenrovioCompressionThresholds(Side side, bool value)
        {
            m_targetWrappers[side].UseZenrovioCompressionThresholds = value;
        }

        /// <summary>
        /// Array of six values representing nHL-to-eHL conversion function
        /// </summary>        
        public void SetABR_nHL_eHL(Side side, ABR_nHL_eHL value)
        {
            // Stored on the wrapper as given; this class does not check its contents.
            m_targetWrappers[side].ABR_nHL_eHL = value;
        }

        public ABR_nHL_eHL GetABR_nHL_eHL(Side side)
        {
            return m_targetWrappers[side].ABR_nHL_eHL;
        }

        /// <summary>
        /// True if user is using custom ABR data
        /// </summary>        
        public void SetUsingABR(Side side, bool value)
        {
            m_targetWrappers[side].UsingABR = value;
        }

        public bool IsUsingABR(Side side)
        {
            return m_targetWrappers[side].UsingABR;
        }

        /// <summary>
        /// When Binautal is set to BinauralEp, the get provides the value for the Left
        /// and the set will set the values for both left and right.
        /// </summary>
        private static T GetBinaural<T>(GetValuePerSide<T> getValuePerSide)
        {
            // Reports the left ear's value. The right ear's getter is also called but its result
            // is dropped, so sides that differ read as the left value.
            T leftValue = getValuePerSide(Side.Left);
            getValuePerSide(Side.Right);
            return leftValue;
        }

        /// <summary>
        /// When Binautal is set to BinauralEp, the set will set the values for both left and 
        /// right both sides to the same value.
        /// </summary>
        private static void SetBinaural<T>(SetValuePerSide<T> setValuePerSide, T value)
        {
            // Left is written before Right with the same value, replacing any per-side difference.
            setValuePerSide(Side.Left, value);
            setValuePerSide(Side.Right, value);
        }

        /// <summary>
        /// These private per-side accessors serve only the binaural properties below, so callers
        /// set these inputs for both ears at once and never for one ear.
        /// </summary>
        private Client_Type GetClientType(Side side)
        {
            return m_targetInputs[side].ClientType;
        }

        private void SetClientType(Side side, Client_Type value)
        {
            m_targetInputs[side].ClientType = value;
        }

        private void SetGenderType(Side side, Gender value)
        {
            m_targetInputs[side].Gender = value;
        }

        private Gender GetGenderType(Side side)
        {
            return m_targetInputs[side].Gender;
        }

        private InputStimulus GetInputStimulus(Side side)
        {
            return m_targetInputs[side].InputStimulus;
        }

        private void SetInputStimulus(Side side, InputStimulus value)
        {
            m_targetInputs[side].InputStimulus = value;
        }

        private int GetSoftLevel(Side side)
        {
            return m_targetInputs[side].SoftLevel;
        }

        private void SetSoftLevel(Side side, int value)
        {
            m_targetInputs[side].SoftLevel = value;
        }

        private int GetAverageLevel(Side side)
        {
            return m_targetInputs[side].AverageLevel;
        }

        private void SetAverageLevel(Side side, int value)
        {
            m_targetInputs[side].AverageLevel = value;
        }

        private int GetLoudLevel(Side side)
        {
            return m_targetInputs[side].LoudLevel;
        }

        private void SetLoudLevel(Side side, int value)
        {
            m_targetInputs[side].LoudLevel = value;
        }

        private int GetBinauralCorrection(Side side)
        {
            return m_targetInputs[side].BinauralCorrection;
        }

        private void SetBinauralCorrection(Side side, int value)
        {
            m_targetInputs[side].BinauralCorrection = value;
        }

        private double GetAirBoneGapPercent(Side side)
        {
            return m_targetInputs[side].AirBoneGapPercent;
        }

        private void SetAirBoneGapPercent(Side side, double value)
        {
            m_targetInputs[side].AirBoneGapPercent = value;
        }

        private Coupler GetCoupler(Side side)
        {
            return m_targetInputs[side].Coupler;
        }

        private void SetCoupler(Side side, Coupler value)
        {
            m_targetInputs[side].Coupler = value;
        }

        private TargetMode GetTargetMode(Side side)
        {
            return m_targetInputs[side].Mode;
        }

        private void SetTargetMode(Side side, TargetMode value)
        {
            m_targetInputs[side].Mode = value;
        }

        private DateTime GetBirthDate(Side side)
        {
            return m_targetInputs[side].BirthDate;
        }

        private void SetBirthDate(Side side, DateTime value)
        {
            m_targetInputs[side].BirthDate = value;
        }

        private NalLimiting GetLimiting(Side side)
        {
            return m_targetInputs[side].Limiting;
        }

        private void SetLimiting(Side side, NalLimiting value)
        {
            m_targetInputs[side].Limiting = value;
        }

        /// <summary>
        /// Helper function for getting Client type
        /// </summary>
        public Client_Type ClientType
        {
            get
            {
                // Reading returns the left ear's client type; writing stores the value on both
                // ears.
                return GetBinaural(this.GetClientType);
            }
            set
            {
                SetBinaural(this.SetClientType, value);
            }
        }


        /// <summary>
        /// Helper function for getting the gender
        /// </summary>
        public Gender Gender
        {
            get
            {
                return GetBinaural(this.GetGenderType);
            }
            set
            {
                SetBinaural(this.SetGenderType, value);
            }
        }

        /// <summary>
        /// Helper function for getting input stimulus
        /// </summary>
        public InputStimulus InputStimulus
        {
            get
            {
                return GetBinaural(this.GetInputStimulus);
            }
            set
            {
                SetBinaural(this.SetInputStimulus, value);
            }
        }

        /// <summary>
        /// Helper function for getting average input level
        /// </summary>
        public int AverageInputLevel
        {
            get
            {
                // Example: setting 65 stores 65 on both ears, and reading then returns 65 from the
                // left ear. GetMaxGainTarget later overwrites its side's average level with 70.
                return GetBinaural(this.GetAverageLevel);
            }
            set
            {
                SetBinaural(this.SetAverageLevel, value);
            }
        }

        /// <summary>
        /// Helper function for getting loud input level
        /// </summary>
        public int LoudInputLevel
        {
            get
            {
                return GetBinaural(this.GetLoudLevel);
            }
            set
            {
                SetBinaural(this.SetLoudLevel, value);
            }
        }

        /// <summary>
        /// Helper function for getting soft input level
        /// </summary>
        public int SoftInputLevel
        {
            get
            {
                return GetBinaural(this.GetSoftLevel);
            }
            set
            {
                SetBinaural(this.SetSoftLevel, value);
            }
        }

        /// <summary>
        /// Helper function for getting coupler
        /// </summary>
        public Coupler Coupler
        {
            get
            {
                return GetBinaural(this.GetCoupler);
            }
            set
            {
                SetBinaural(this.SetCoupler, value);
            }
        }

        /// <summary>
        /// Helper function for getting birth date
        /// </summary>
        public DateTime BirthDate
        {
            get
            {
                // Defaults to seventy years before construction, set for both ears by
                // BuildTargetManager.
                return GetBinaural(this.GetBirthDate);
            }
            set
            {
                SetBinaural(this.SetBirthDate, value);
            }
        }

        /// <summary>
        /// Helper function for getting binaural correction
        /// </summary>
        public int BinauralCorrection
        {
            get
            {
                return GetBinaural(this.GetBinauralCorrection);
            }
            set
            {
                SetBinaural(this.SetBinauralCorrection, value);
            }
        }

        /// <summary>
        /// Helper function for getting limiting
        /// </summary>
        public NalLimiting Limiting
        {
            get
            {
                return GetBinaural(this.GetLimiting);
            }
            set
            {
                SetBinaural(this.SetLimiting, value);
            }
        }

        /// <summary>
        /// Helper function for getting AirBone gap percent
        /// </summary>
        public double AirBoneGapPercent
        {
            get
            {
                return GetBinaural(this.GetAirBoneGapPercent);
            }
            set
            {
                SetBinaural(this.SetAirBoneGapPercent, value);
            }
        }

        /// <summary>
        /// Helper function for getting target mode
        /// </summary>
        public TargetMode Mode
        {
            get
            {
                // Reads the left ear's mode. GetMaxGainTarget sets its side's mode to Gain, which
                // this getter shows only when that side is Left.
                return GetBinaural(this.GetTargetMode);
            }
            set
            {
                SetBinaural(this.SetTargetMode, value);
            }
        }

        /// <summary>
        /// Sets the Audiogram. The Audiogram is created in the AudiogramProcessor.
        /// </summary>
        public Audiogram Audiogram
        {
            get { return m_audiogram; }
            set
            {
                m_audiogram = value;
                // The wrappers are null only after Dispose. Rebuilding then creates fresh wrappers
                // and inputs, resets BirthDate and subscribes to the grid again, so earlier
                // per-side settings are lost.
                if (m_targetWrappers == null)
                {
                    BuildTargetManager();
                }
                // Both ears receive the same audiogram object.
                m_targetWrappers[Side.Right].Audiogram = value;
                m_targetWrappers[Side.Left].Audiogram = value;
                // Raises both change events, or only records both sides while a transaction is
                // open. The Audiogram setter and the grid handler are the only places that raise
                // changes.
                OnTargetChanged();
            }            
        }

        /// <summary>
        /// Used to tell FittingRationalFactory to exclude Cros L/R insertion on WL/IIS
        /// </summary>
        public bool? IsCrosFitting { get; set; }

        /// <summary>
        /// based upon the passed in side, productfamily, shell code, and style
        /// returns the target with max gain 
        /// </summary>
        /// <param name="side"></param>
        /// <param name="useBinauralCorrection"></param>
        /// <returns></returns>
        public Target GetMaxGainTarget(Side side, bool useBinauralCorrection, int channels, Style style, ProductFamily productFamily, ShellCode shellCode, IFrequencySetProvider frequencySetProvider)
        {
            TargetInputs targetData;
            // Get target wrapper for side.
            TargetSideWrapper targetWrapper = m_targetWrappers[side];
            // This is the side's stored TargetInputs object itself. The settings below overwrite
            // the caller's earlier values and stay after the call, except
            // ApplyOffsetsForMatrixRank, which the finally block clears.
            targetData = m_targetInputs[side];
            // Helper function for setting default target values not applicable to 
            // get target.
            targetData.Style = style;
            targetData.OpenEar = false;
            // Fixed levels of 70 average and 50 soft are used here, replacing the levels set
            // through the binaural properties, and they remain on the inputs afterward.
            targetData.AverageLevel = 70;
            targetData.SoftLevel = 50;
            targetData.Channels = channels;
            // Shell code SC7 gets 14 reserve gain and any other shell code gets 10. This uses the
            // shellCode argument, while the receiver part name below takes its shell code from
            // style.
            targetData.ReserveGain = shellCode == ShellCode.SC7 ? 14 : 10;
            // Paired with the reserve gain above. GetTarget sets NoReserveGain instead.
            targetData.CouplerTargetType = CouplerTargetType.UseReserveGain;
            targetData.UsingBinCorretion = useBinauralCorrection;
            targetData.Mode = TargetMode.Gain;
            targetData.ApplyOffsetsForMatrixRank = true;

            // The try covers every step that can throw after the flag is raised, so a failing
            // firmware lookup or an unsupported style still clears ApplyOffsetsForMatrixRank.
            try
            {
                // Product families on firmware V89 use a speech stimulus; all others use noise.
                targetData.InputStimulus = productFamily.ToFirmware() == Firmware.V89
                 ? InputStimulus.Speech
                 : InputStimulus.Noise;


                targetData.ProductFamily = productFamily;
                targetData.FrequencySetProvider = frequencySetProvider;
                // Must run before the inputs are handed to the wrapper, since it sets
                // ReceiverPartName on the same object and can throw for BTE styles it does not
                // know.
                InitializeBTEReceiverPartName(style, productFamily, targetData);

                targetWrapper.TargetInputs = targetData;
                // WidexEvoke is replaced by WidexDream on the wrapper before the target is read.
                // The finally block does not restore it, so the wrapper keeps WidexDream for later
                // calls.
                if (targetWrapper.FittingFormula == FittingFormula.WidexEvoke)
                {
                    targetWrapper.FittingFormula = FittingFormula.WidexDream;
                }
                // The Target is read inside the try, so it is produced while
                // ApplyOffsetsForMatrixRank is true. The finally block runs only after this value
                // has been obtained.
                return targetWrapper.Target;
            }
            finally
            {
                // Clearing the flag and assigning the inputs again leaves the wrapper with inputs
                // whose flag is off. GetTarget reuses this same object and never sets the flag, so
                // it sees false.
                targetData.ApplyOffsetsForMatrixRank = false;
                targetWrapper.TargetInputs = targetData;
            }
        }

        /// <summary>
        /// Picks a receiver part name from the product family for BTE styles that map to shell code
        /// SC7. Example: Style.BTE_13 with a Jaguar family that is not on V89 firmware and maps to
        /// SC7 gets the third BTE_13 name. The same style with a V89 family returns early with an
        /// empty name.
        /// </summary>
        private static void InitializeBTEReceiverPartName(Style style, ProductFamily productFamily, TargetInputs targetInputData)
        {
            // Cleared first, so every early return leaves an empty name rather than one from an
            // earlier call.
            targetInputData.ReceiverPartName = string.Empty;
            if (productFamily.ToFirmware() == Firmware.V89)
                return;
            // Only styles whose mapped shell code is SC7 get a part name.
            if (style.StyleToShellCode() != ShellCode.SC7)
                return;

            switch (style)
            {
                case Style.BTE_312:
                // Family checks run in order and the first match wins; a family matching none gets
                // the last name.
                if (productFamily.IsTeslaBasedWirelessProductFamily() || productFamily.IsKuduOrNewtProductFamily())
                        targetInputData.ReceiverPartName = "NP5_RAB31761_Kiev_BTE312_Earhook";
                    else
                        targetInputData.ReceiverPartName = "EZ_GD31440_Diamond_BTE312";
                    break;

                case Style.BTE_13:
                    if ((productFamily.IsTopazOneProductFamily() || productFamily.IsTopazTwoProductFamily() ||
                            productFamily.IsTopazThreeProductFamily() || productFamily.IsOpalOneProductFamily() || 
                            productFamily.IsOpalTwoProductFamily()))
                        targetInputData.ReceiverPartName = "EZ_33AE015-001_PWR_M13";
                    else if (productFamily.IsImpalaProductFamily() || productFamily.IsIbexProductFamily()
                        || productFamily.IsIbexMandarinProductFamily())
                        targetInputData.ReceiverPartName = "EP_37AM015M_Diamond_PowerBTE13";
                    else if (productFamily.IsJaguarProductFamily())
                        targetInputData.ReceiverPartName = "EP_E50DA028_Jackson_BTE13";
                    else if (productFamily.IsTeslaBasedWirelessProductFamily() || productFamily.IsKuduOrNewtProductFamily())
                        targetInputData.ReceiverPartName = "NP5_E50DA012_Lyon_BTE13_Earhook";
                    else
                        targetInputData.ReceiverPartName = "EP_GD31440_Diamond_BTE13";
                    break;

                // Any other style that maps to SC7 throws, which ends GetMaxGainTarget after its
                // finally block has run.
                default:
                    throw new NotImplementedException("Style not supported " + style);
            }
        }

        /// <summary>
        /// Generates a target for the specified channels and profile values for 
        /// all the profile parameters held by TargetHelper ( 40+ different properties ).
        /// </summary>
        /// <param name="targetSide">Specifies whether to get left, right, or combined target.</param>
        /// <param name="useBinauralCorrection">Indicates if binaural correction has to be applied to this target.</param>
        /// <param name="channels">Channel count.</param>
        /// <param name="style">Style for target generation. Style is used to determine 
        /// if retionalize outputs should take reserve gain into consideration.</param>
        /// <param name="fitDepth">FitDepth for target generation.</param>
        /// <param name="productFamily">ProductFamily for target generation.</param>
        /// <param name="earHook">The earhook for target generation</param>
        /// <param name="transducerType">The transducerType for target generation</param>
        /// <param name="frequencySetProvider">The frequencySetProvider for target generation</param>
        /// <param name="acousticOptionWithVent">The acousticOptionWithVentOption for target generation, can be null</param>
        /// <param name="memoryEnvironment">The memoryEnvironment for target generation</param>
        /// <param name="receiverPartName">The receiverPartName for target generation</param>
        /// <returns></returns>
        public Target GetTarget(Side targetSide, 
            bool useBinauralCorrection,
            int channels, 
            Style style,
            FitDepth fitDepth,
            ProductFamily productFamily,
            AcousticPlumbingItem earHook,
            Transducer_Type transducerType,
            IFrequencySetProvider frequencySetProvider,
            IAcousticOption acousticOptionWithVent = null,
            MemoryEnvironment memoryEnvironment = MemoryEnvironment.Normal,
            string receiverPartName = "")
        {
            // Packs the arguments into a parameters object and hands it to the other overload.
            // Max2CCGainAllowed, ApplySpatialHearingOffsets, IsWidebandOCL and
            // ApplySteepHighFrequencyRollOff are not set here and keep the values a new
            // TargetCreationParameters has.
            TargetCreationParameters targetCreationParameters = new TargetCreationParameters();
            
            targetCreationParameters.Side = targetSide;
            targetCreationParameters.UseBinauralCorrection = useBinauralCorrection;    
            targetCreationParameters.NumberOfChannels = channels;
            targetCreationParameters.Style = style;
            targetCreationParameters.FitDepth = fitDepth;
            targetCreationParameters.ProductFamily = productFamily;
            targetCreationParameters.AcousticPlumbingItem = earHook;
            targetCreationParameters.TransducerType = transducerType;
            targetCreationParameters.AcousticOptionWithVent = acousticOptionWithVent;
            targetCreationParameters.MemoryEnvironment = memoryEnvironment;
            targetCreationParameters.ReceiverPartName = receiverPartName;
            targetCreationParameters.FrequencySetProvider = frequencySetProvider;
            return GetTarget(targetCreationParameters);
        }
        
        /// <summary>
        /// Generates a target for the specified channels and profile values for 
        /// all the profile parameters held by TargetHelper ( 40+ different properties ).
        /// </summary>
        public Target GetTarget(TargetCreationParameters targetCreationParameters)
        {
            // Both, or any other value, is rejected because inputs and wrappers exist only for
            // Left and Right.
            if (targetCreationParameters.Side != Side.Right && targetCreationParameters.Side != Side.Left)
            {
                throw new AudiologyException("Unable to get target on any side other than left or right");
            }

            // With no audiogram set, the clone and both curves are null and the combining step is
            // skipped. The work is done on the result of CopyAudiogram, not on m_audiogram.
            Audiogram clonedAudiogram = this.Audiogram?.CopyAudiogram();

            // Each variable takes the formula from the wrapper named in its initializer. The left
            // curve below is fetched with the Left wrapper's formula, and the right curve with the
            // Right wrapper's.
            FittingFormula leftFittingFormula = m_targetWrappers[Side.Right].FittingFormula;
            FittingFormula rightFittingFormula = m_targetWrappers[Side.Left].FittingFormula;

            AudiogramCurve audiogramCurveLeft = clonedAudiogram?.GetATLOrBoneThresholdCurve(Side.Left, rightFittingFormula);
            AudiogramCurve audiogramCurveRight = clonedAudiogram?.GetATLOrBoneThresholdCurve(Side.Right, leftFittingFormula);
            // When the two ears' curves count as similar, they are merged into the cloned
            // audiogram and both wrappers receive that same clone. Otherwise the wrappers keep
            // whatever audiogram they last received, which may be a clone from an earlier call.
            if (clonedAudiogram != null && AudiogramProcessor.AreAudiogramsSimilar(audiogramCurveLeft, audiogramCurveRight, rightFittingFormula, leftFittingFormula))
            {
                AudiogramProcessor.CombinedAudiogram(clonedAudiogram, audiogramCurveLeft, audiogramCurveRight, rightFittingFormula);
                m_targetWrappers[Side.Right].Audiogram = clonedAudiogram;
                m_targetWrappers[Side.Left].Audiogram = clonedAudiogram;
            }
            
            // The side's stored inputs object is overwritten field by field, so these values
            // persist until the next call for that side.
            TargetInputs targetData = m_targetInputs[targetCreationParameters.Side];
            targetData.UsingBinCorretion = targetCreationParameters.UseBinauralCorrection;
            targetData.ProductFamily = targetCreationParameters.ProductFamily;
            targetData.Style = targetCreationParameters.Style;
            targetData.FitDepth = targetCreationParameters.FitDepth;
            targetData.Channels = targetCreationParameters.NumberOfChannels;
            targetData.MemoryEnvironment = targetCreationParameters.MemoryEnvironment;
            targetData.AcousticOptionWithVent = targetCreationParameters.AcousticOptionWithVent;            
            targetData.Earhook = targetCreationParameters.AcousticPlumbingItem;
            targetData.TransducerTypeDSLIO_v5 = targetCreationParameters.TransducerType;
            targetData.ReceiverPartName = targetCreationParameters.ReceiverPartName;
            targetData.FrequencySetProvider = targetCreationParameters.FrequencySetProvider;
            // The binaural type follows the same flag: BinauralCorrection when requested, None
            // otherwise.
            targetData.BinauralType = targetCreationParameters.UseBinauralCorrection ? Binaural_Type.BinauralCorrection : Binaural_Type.None;
            targetData.Max2ccGainAllowed = targetCreationParameters.Max2CCGainAllowed;
            targetData.ApplySpatialHearingOffsets = targetCreationParameters.ApplySpatialHearingOffsets;
            targetData.IsWidebandOCL = targetCreationParameters.IsWidebandOCL;
            targetData.ApplySteepHighFrequencyRollOff = targetCreationParameters.ApplySteepHighFrequencyRollOff;
            // Open-ear state comes from the acoustic option when one is given, else from the
            // earhook, else false.
            if (targetCreationParameters.AcousticOptionWithVent != null)
            {
                targetData.OpenEar = targetCreationParameters.AcousticOptionWithVent.IsOpen;
            }
            else if (targetCreationParameters.AcousticPlumbingItem != null)
            {
                targetData.OpenEar = targetCreationParameters.AcousticPlumbingItem.IsOpen;
            }
            else
            {
                targetData.OpenEar = false;
            }
                        
            // GetMaxGainTarget asks for reserve gain, but a regular target uses NoReserveGain. The
            // value remains on the shared inputs after this call.
            targetData.CouplerTargetType = CouplerTargetType.NoReserveGain;            
            // An unset IsCrosFitting counts as false.
            targetData.IsCrosFitting = IsCrosFitting ?? false;
            TargetSideWrapper targetWrapper = m_targetWrappers[targetCreationParameters.Side];

            // The wrapper gets the inputs before the level adjustments, which are then made
            // through the wrapper's TargetInputs.
            targetWrapper.TargetInputs = targetData;

            // The level array is replaced rather than edited.
            if (CommonFunctions.IsMusicMECO(targetWrapper.TargetInputs.MemoryEnvironment, targetWrapper.TargetInputs.ProductFamily))
            {
                // 'Music' MECO lowers the input levels to 50/65/80
                targetWrapper.TargetInputs.InputLevels = new[] { 50, 65, 80 }; 
            }

            // MECO 7, (SEAT / Telecoil) should raise the soft input level by 5
            if (IsTelecoilMemory(targetData.MemoryEnvironment, targetData.ProductFamily))
            {
                // Example: levels 50, 65 and 80 give soft 50 and average 65. If the Corrections
                // check accepts raising 50 by 5, the soft level becomes 55. When the music rule
                // above also applied, the raise starts from its 50.
                int softLvl = targetWrapper.TargetInputs.InputLevels[Constants.SOFT_LEVEL_INDEX];
                int avgLvl = targetWrapper.TargetInputs.InputLevels[Constants.AVERAGE_LEVEL_INDEX];
                if (Corrections.CanSoftLevelBeRaisedBy5AndStayBelowModerateLevel(softLvl, avgLvl))
                {
                    // We need data to be the same and not have a reference.
                    // ToArray will create a new object
                    // Select will project an identity value iterating through the objects created in ToArray
                    int[] newInputs = targetData.InputLevels.ToArray().Select(x => x).ToArray();
                    // Element 0 is raised; the average and loud entries carry over unchanged.
                    newInputs[0] = newInputs[0] + 5;
                    targetWrapper.TargetInputs.InputLevels = newInputs;
                }
            }


            // Returns the wrapper's Target after every input change above has been handed to it.
            return targetWrapper.Target;
        }

        /// <summary>
        /// True only when the memory is a coil, loop or non-acoustic streaming environment and the
        /// family's firmware is V16 or later. Any other environment returns false without the
        /// firmware check.
        /// </summary>
        private static bool IsTelecoilMemory(MemoryEnvironment memoryEnvironment, ProductFamily productFamily)
        {
            if (!memoryEnvironment.IsCoilOrLoopEnvironment() &&
                !memoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment())
                return false;
            return (productFamily.ToFirmware().IsGreaterThanOrEqualTo(Firmware.V16));
        }

        private void OnTargetChanged()
        {
            // A change that affects both ears.
            OnTargetChanged(Side.Both);
        }

        private void OnTargetChanged(Side targetSide)
        {
            // During a transaction nothing is raised. Each named side is recorded once, and Both
            // records Left and Right as separate entries, so EndTransaction replays them one side
            // at a time.
            if (m_inTransaction)
            {
                switch (targetSide)
                {
                    case Side.Right:
                        if (m_sidesChangedInTransaction.ContainsKey(Side.Right))
                            m_sidesChangedInTransaction[Side.Right] = true;
                        else
                            m_sidesChangedInTransaction.Add(Side.Right, true);
                        break;
                    case Side.Left:
                        if (m_sidesChangedInTransaction.ContainsKey(Side.Left))
                            m_sidesChangedInTransaction[Side.Left] = true;
                        else
                            m_sidesChangedInTransaction.Add(Side.Left, true);
                        break;
                    case Side.Both:
                        if (m_sidesChangedInTransaction.ContainsKey(Side.Left))
                            m_sidesChangedInTransaction[Side.Left] = true;
                        else
                            m_sidesChangedInTransaction.Add(Side.Left, true);
                        if (m_sidesChangedInTransaction.ContainsKey(Side.Right))
                            m_sidesChangedInTransaction[Side.Right] = true;
                        else
                            m_sidesChangedInTransaction.Add(Side.Right, true);
                        break;
                }
                return;
            }

            // Outside a transaction the events are raised at once; the null check skips an event
            // that has no subscribers.
            switch (targetSide)
            {
                // Both raises the left event and then the right one.
                case Side.Both:
                    if (LeftTargetChanged != null)
                        LeftTargetChanged(this, EventArgs.Empty);
                    if (RightTargetChanged != null)
                        RightTargetChanged(this, EventArgs.Empty);
                    break;
                case Side.Right:
                    if (LeftTargetChanged != null)
                        LeftTargetChanged(this, EventArgs.Empty);
                    break;
                case Side.Left:
                    if (RightTargetChanged != null)
                        RightTargetChanged(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Grid changes affect both ears, so both change paths are triggered, subject to any open
        /// transaction.
        /// </summary>
        void Instance_ReserveGainGridValuesChanged(object sender, EventArgs e)
        {
            OnTargetChanged();
        }

        #region IDisposable Members

        /// <summary>
        /// Start a transaction ( disable events )
        /// </summary>
        public void StartTransaction()
        {
            // Events are held only from here until EndTransaction; OnTargetChanged records any
            // change that happens in between.
            m_inTransaction = true;
        }

        /// <summary>
        /// End a transaction ( enable events )
        /// </summary>
        public void EndTransaction()
        {
            // Cleared before replaying, so the OnTargetChanged calls below raise events instead of
            // recording again.
            m_inTransaction = false;

            if (m_sidesChangedInTransaction.Count > 0)
            {
                // The keys are copied and the dictionary emptied before any handler runs, so a
                // handler that triggers new changes does not alter the collection being iterated.
                List<Side> changedSides = new List<Side>(m_sidesChangedInTransaction.Keys);
                m_sidesChangedInTransaction.Clear();
                foreach (Side changedSide in changedSides)
                {
                    // Each recorded side is raised once, however many changes it had. When nothing
                    // was recorded, nothing is raised.
                    OnTargetChanged(changedSide);
                }
            }
        }

        /// <summary>
        /// Dispose Target Manager
        /// Releases references and unregisters events
        /// </summary>
        public void Dispose()
        {
            // Dropping the events releases all subscribers at once.
            LeftTargetChanged = null;
            RightTargetChanged = null;

            // Null wrappers mark the manager as disposed; setting Audiogram later rebuilds them.
            if (m_targetWrappers != null)
            {
                m_targetWrappers.Clear();
                m_targetWrappers = null;
            }

            if (m_sidesChangedInTransaction != null)
            {
                m_sidesChangedInTransaction.Clear();
                m_sidesChangedInTransaction = null;
            }

            // Unsubscribing matters because the singleton would otherwise keep a reference to this
            // manager and keep calling its handler.
            ReserveGainGridManager.Instance.ReserveGainGridValuesChanged -= Instance_ReserveGainGridValuesChanged;


        }

        #endregion //IDisposable Members

        #endregion //Methods
    }
}
