using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.BestFit;

namespace Zenrovio.Dormerex.Audiology.Instrument.Services
{
    /// <summary>
    /// This interface represents components that have the necessary knowledge to query subsystems of
    /// the application layer for the current state of its RECD models, REUG models, audiogram, fitting settings, and other configuration
    /// components dependency all to the abstraction which allows them to operate blackbox without knowledge of how they are stored or where.
    /// </summary>
    /// <remarks>
    /// There was a discussion to include the information on the Instrument object rather than simply requiring the blanket assumption that
    /// an implementation of this service could return a given instrument instance, then down the line query the aforementioned states through
    /// subsystems that belong to the instrument, but didn't followthrough due to the concern that we might change the way instruments are or
    /// are not persisted in the future and the service would be broken.
    /// This service was created as part of the intelligent target to test matching experience to help refactoring the InstrumentFittingSettings usage out
    /// of the memory environment matching logic.
    /// </remarks>
    public interface INonAcousticTargetMatchVariableProvider
    {
        /// <summary>
        /// Audiogram for the current patient, shared by both sides.
        /// </summary>
        Audiogram Audiogram { get; }

        /// <summary>
        /// Returns the audiogram curve of the ear opposite the given side.
        /// </summary>
        AudiogramCurve GetOtherSideAudiogram(Side side);

        FittingFormula GetFittingFormula(Side side);

        /// <summary>
        /// The side or sides the fitting supports.
        /// </summary>
        Side FittingSupportedSide { get; }

        ViewMode ViewMode { get; }

        bool GetIsInstrumentReady(Side side);

        bool GetIsCrosFitting(Side side);

        /// <summary>
        /// The RECD getters below come as a set: the transform procedure, a custom or measured
        /// curve, and a flag telling whether custom data is in use.
        /// </summary>
        Acoustic_Transform_Procedures GetAcousticTrnfrmProcRECD(Side side);

        Curve GetCustomRECDCurve(Side side);

        bool GetUsingCustomRecdData(Side side);

        Curve GetMeasuredRECDCurve(Side side);

        Curve GetAdvancedRealEarModelError(Side side);

        /// <summary>
        /// Fraction of air-bone gap applied, as a percentage.
        /// </summary>
        double AirBoneGapPercent { get; }

        int BinauralCorrection { get; }

        /// <summary>
        /// Input levels for soft, average and loud speech, read in that order by target matching.
        /// </summary>
        int SoftInputLevel { get; }

        int AverageInputLevel { get; }

        int LoudInputLevel { get; }

        bool GetUsingABR(Side side);

        /// <summary>
        /// Birth date and gender, which feed age and sex dependent targets.
        /// </summary>
        System.DateTime BirthDate { get; }

        Gender Gender { get; }

        InputStimulus InputStimulus { get; }

        Coupler Coupler { get; }

        /// <summary>
        /// Custom curve for converting nHL to eHL, used when ABR data replaces the audiogram.
        /// </summary>
        Curve GetCustomNHLToEHLConversionCurve(Side side);

        ABR_nHL_eHL GetABR_nHL_eHL(Side side);

        Client_Type ClientType { get; }

        /// <summary>
        /// The REUG getters mirror the RECD ones above.
        /// </summary>
        Acoustic_Transform_Procedures GetAcousticTrnfrmProcREUG(Side side);

        Curve GetCustomReugCurve(Side side);

        bool GetUsingCustomReugData(Side side);

        /// <summary>
        /// Wanted reserve gain for the side, compared against the bands of VCPositionByReserveGain.
        /// </summary>
        int GetDesiredReserveGain(Side side);

        bool IncludeMaxOutput { get; }

        int GetDefaultDigitalVCRange(Side side);

        /// <summary>
        /// Experience level and change type for the given side.
        /// </summary>
        BestFitExperienceLevel GetExperienceManagerLevel(Side side);

        ExperienceManagerChangeType GetExperienceManagerChangeType(Side side);

        PediatricGroup GetPediatricGroup(Side side);

        BestFitFitting GetBestFitFitting(Side side);
    }
}
