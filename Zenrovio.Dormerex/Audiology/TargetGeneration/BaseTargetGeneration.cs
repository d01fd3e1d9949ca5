using System;
using MathNet.Numerics.Statistics;
using Zenrovio.Dormerex.Audiology;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    #region Enums

    /// <summary>
    /// Enum for Binaural type
    /// </summary>
    public enum Binaural_Type
    {
        Monaural,
        Binaural,
        None,
        BinauralCorrection
    }

    /// <summary>
    /// Enum for Circuit Type
    /// </summary>
    public enum Circuit_Type
    {
        LINEAR,
        WDRC
    }

    /// <summary>
    /// Enum for Coupling
    /// </summary>
    public enum Coupling
    {
        FOAMTIP,
        EARMOLD
    }

    /// <summary>
    /// Enum for Output Methods
    /// </summary>
    public enum Output_Methods
    {
        NOT_CHANNELIZED,
        CHANNELIZED
    }

    /// <summary>
    /// Enum for main frequencies
    /// </summary>
    internal enum DefaultTargetFrequencies
    {
        Frequency_100hz,
        Frequency_125hz,
        Frequency_160hz,
        Frequency_200hz,
        Frequency_250hz,
        Frequency_315hz,
        Frequency_400hz,
        Frequency_500hz,
        Frequency_630hz,
        Frequency_750hz,
        Frequency_800hz,
        Frequency_1000hz,
        Frequency_1250hz,
        Frequency_1500hz,
        Frequency_1600hz,
        Frequency_2000hz,
        Frequency_2500hz,
        Frequency_3000hz,
        Frequency_3150hz,
        Frequency_4000hz,
        Frequency_5000hz,
        Frequency_6000hz,
        Frequency_6300hz,
        Frequency_8000hz
    }    

    /// <summary>
    /// Enum of Program Types
    /// </summary>
    public enum Program_Type
    {
        QUIET,
        NOISE
    }

    /// <summary>
    /// Enum for Signal Level
    /// </summary>
    public enum Signal_Level
    {
        SOFT = 52,
        CONVERSATION = 60,
        OWN_VOICE = 72,
        RAISED = 65,
        LOUD = 74,
        /// <summary>
        /// SHOUT and FM_CHEST share the value 83. Converting 83 back to a name or comparing with ==
        /// cannot tell them apart.
        /// </summary>
        SHOUT = 83,
        FM_CHEST = 83,
        FM_BOOM = 93
    }

    /// <summary>
    /// Enum to specify Hearing Loss Type
    /// </summary>
    internal enum LoudnessGrowthThresholdCategory
    {
        CantHear,
        VerySoft,
        Soft,
        ComfortableButSoft,
        Comforatable,
        ComfortableButLoud,
        Loud,
        VeryLoud
    }

    /// <summary>
    /// Enumeration for NAL-NL1 Selection
    /// </summary>
    internal enum NAL_NL1SelectionType
    {
        RealEarInsertionGain,
        RealEarAidedGain,
        Coupler,
        RealEarSimulator,
        SpeechOGram
    }

    internal enum TargetTransferCorrectionType
    {
        CouplerGainUsingReserveGain,
        CouplerGain,
        RealEarInsertionGainUsingReserveGain,
        RealEarInsertionGain,
        CouplerSPLUsingReserveGain,
        CouplerSPL,
        RealEarAidedResponseUsingReserveGain,
        RealEarAidedReponse
    }

    //Venting Size 
    public enum Venting_Size
    {
        None,
        _1mm,
        _2mm,
        _3_5mm,
        Custom,
        Open
    }

    //DSL 5 Soft, Conv, Loud  
    public enum DSLSpeechSpectrumEnum
    {
        /// <summary>
        /// Numbering is explicit from 0. The sentinel dssUndefined is -1, so valid entries are
        /// never negative.
        /// </summary>
        dssUWOChild = 0,
        dssCoxMore,
        dssInternational,
        dssSoft,
        dssLoud,  //Loud
        dssUndefined = -1
    };

    // DSLS 5 Transducer settings G5 and above 
    public enum DSLTransducerEnum
    {
        //telephone
        dtER3 = 0,

        //Looks like this must be headphone.
        dtTDH,

        //Sound Field,
        dtS0,
        dtS45,
        dtS90,

        //Prior to 11/1/01, this was blank to allow for custom target development.  But now mistakenly
        //DSL5 expects a value here.  This should never have been changed,  Take the L if G5 because
        //service engineers needed to do old G5 targets.  DON'T CHANGE THIS NUMBER  :)
        dtER3Cust = 6,

        /// <summary>
        /// This member takes the value 7, following dtER3Cust. Renumbering dtER3Cust would move it
        /// too.
        /// </summary>
        dtRESPL
    };

    //DSLS 5 Hearing Aid Response and Maximum Output settings
    public enum DSLHearingAidTransformEnum
    {
        /// <summary>
        /// Explicit values keep the stored integers fixed if members are reordered.
        /// </summary>
        dhatPredicted = 0,
        dhatMeasured = 1
    };


    public enum DSLHLToSPLTransformEnum
    {
        dhtsPredicted = 0,
        dhtsRECD,
        dhtsREUR,
        dhtsREDD
    };

    public enum DSLMaxOutEnum
    {
        dmoPredicted = 0,
        dmoMeasured = 1
    };

    public enum DSLPrescriptionType
    {
        /// <summary>
        /// Explicit values from 0 to 2 pin each prescription type to its integer.
        /// </summary>
        dpLinear = 0,
        dpCompressionNormal = 1,
        dpCompressionVariable = 2
    };

    /// <summary>
    /// Enum for Target Limiting
    /// </summary>
    public enum TargetLimitingType
    {
        NoLimiting,
        WideBand,
        MultiChannel,
        Seawald
    }

    /// <summary>
    /// Selects whether targets are expressed as gain or as output.
    /// </summary>
    public enum TargetMode
    {
        /// <summary>
        /// Gain is 0, so a default-initialised TargetMode is Gain.
        /// </summary>
        Gain = 0,
        Output = 1,
        None = 2,
        FullOnGain = 4401,

        /// <summary>
        /// GainTarget and ResponseTarget name Gain and Output; the rest follow the view mode of the target.
        /// </summary>
        GainTarget = Gain,
        ResponseTarget = Output,
        Clinician = 1200,
        Consumer = 1201,
        Complex = 1202,
        Trends = 1203,
    }

    /// <summary>
    /// Enumeration for Verification Format
    /// </summary>
    public enum Verification_Format
    {
        REAR,
        REAG,
        REIG,
        COUPLER_GAIN,
        COUPLER_SPL
    }

    // Used for TargetCorrection by Zenrovio level G5
    public enum TargetType
    {
        RealEarInsertionGain,
        RealEarAidedReponse,    //This is for G6, G7, and G8
        RealEarAidedGain,

        CouplerGain,
        CouplerOutputSPL,
        SpeechOGream,
        InsertionGain,
        SPLOPO,
        InterAuralInsertionGain,
        InterAuralSplOpo
    };

    public enum CouplerTargetType
    {
        UseReserveGain,
        NoReserveGain,
        Custom,
        EarSimulator
    };

    /// <summary>
    /// Steps of the target generation that can be logged
    /// </summary>
    public enum TargetGenerationStep
    {
        ApplyAirBoneGap,
        ApplyBinauralCorrection,
        ApplyHighFrequencyRolloff,
        ApplySpatialHearingOffsets,
        AverageTargetInitialCrossoverFrequency,
        AverageTargetFinalCrossoverFrequency,
        ClipTargetToMaxGain,
        CouplerGainDirectPathMinus10db,
        CouplerGainClipToModG,
        CouplerGainEqualToModerateBelowFrequencyCrossoverZone,
        CouplerGainModGApplied,
        CouplerGainNoLessThanDirectPathMinus10db,
        CouplerGainRemoveExpansion,
        CouplerGainVentIn,
        EnsureCh1LessThanOrEqualToCh2,
        EStatAverage,
        EStatOffsets,
        EStatWithOffsetsApplied,
        EStatOffsetParameterM,
        EStatOffsetParameterB,
        InterpolateToInspireChannelCenterFrequency,
        InterpolateToMVIFrequencySet,
        LoudTargetInitialCrossoverFrequency,
        LoudTargetFinalCrossoverFrequency,
        MakeInsertionGainNonNegative,
        MVIFinalTargets,
        MVITo2ccGainConversion,
        MusicNativeTarget,
        NALNL1NativeTarget,
        NALRRealEarInsertionGain,
        RealEarInsertionGainFinal
    }

    #endregion

    #region Delegate
    /// <summary>
    /// Delegate to left target changed event
    /// </summary>
    /// <param name="sender"></param> Left Target
    /// <param name="e"></param>
    public delegate void LeftTargetChangedHandler(object sender, EventArgs e);

    /// <summary>
    /// Delegate to right target changed event
    /// </summary>
    /// <param name="sender"></param> Right Target
    /// <param name="e"></param>
    public delegate void RightTargetChangedHandler(object sender, EventArgs e);

    /// <summary>
    /// Delegate to Binaural Target changed event
    /// </summary> 
    /// <param name="sender"></param> Binaural Target
    /// <param name="e"></param>
    public delegate void BinauralTargetChangedHandler(object sender, EventArgs e);
    #endregion
}
