/*
 * Copies per-side fitting variables from an INonAcousticTargetMatchVariableProvider into the
 * objects that drive best fit and target generation. GetBestFitPreferencesFromVariableProvider
 * returns new BestFitPreferences that combine fixed weights and flags with values the provider
 * reports for one side. InitializeTargetManagerFromTargetVariableProvider writes audiogram, RECD
 * and REUG data, input levels, formula and client details into a TargetManager supplied by the
 * caller. GetTarget checks its inputs and the audiogram, fills a fresh TargetManager through that
 * method, builds creation parameters from the instrument, asks the manager for the target, and
 * then aligns the target's mode with the provider's view mode.
 */
using Engineering.Firmware.Data;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    using Zenrovio.Dormerex.Audiology.BestFit;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Instrument.Services;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;

    /// <summary>
    /// Helper class used to populate BestFitPreferences and TargetCreationParameters from an INonAcousticTargetMatchVariableProvider
    /// </summary>
    public sealed class TargetVariableProviderService
    {
        /// <summary>
        /// Returns BestFit Preferences populated from the TargetVariableProvider
        /// </summary>
        /// <param name="targetVariableProvider">Provider</param>
        /// <param name="instrumentSide">Instrument side</param>
        /// <returns>BestFit Preferences</returns>
        public static BestFitPreferences GetBestFitPreferencesFromVariableProvider(INonAcousticTargetMatchVariableProvider targetVariableProvider, Side instrumentSide)
        {
            // All of the weight goes to the average target (loud 0, average 1, soft 0), and
            // BestFitType and TargetFit are fixed. Only the remaining fields come from the
            // provider, each read for instrumentSide. A new object is built on every call.
            return new BestFitPreferences()
            {
                LoudTargetWeight = 0.0f,
                AverageTargetWeight = 1.0f,
                SoftTargetWeight = 0.0f,
                BestFitType = BestFitType.SilientFit,
                DesiredReserveGain = targetVariableProvider.GetDesiredReserveGain(instrumentSide),
                IncludeMaxOutput = targetVariableProvider.IncludeMaxOutput,
                DefaultDigitalVCRange = targetVariableProvider.GetDefaultDigitalVCRange(instrumentSide),
                ExperienceManagerLevel = targetVariableProvider.GetExperienceManagerLevel(instrumentSide),
                ExperienceManagerLevelChangeType = targetVariableProvider.GetExperienceManagerChangeType(instrumentSide),
                PediatricGroup = targetVariableProvider.GetPediatricGroup(instrumentSide),
                BestFitFitting = targetVariableProvider.GetBestFitFitting(instrumentSide),
                TargetFit = true
            };
        }

        /// <summary>
        /// Populates the TargetManager from an INonAcousticTargetMatchVariableProvider
        /// </summary>
        /// <param name="targetVariableProvider">Provider</param>
        /// <param name="fittingFormula">The fitting formula</param>
        /// <param name="instrumentSide">Instrument side.</param>
        /// <param name="targetManager">The TargetManager to populate</param>
        public static void InitializeTargetManagerFromTargetVariableProvider(INonAcousticTargetMatchVariableProvider targetVariableProvider, FittingFormula fittingFormula, Side instrumentSide, TargetManager targetManager)
        {
            // Audiogram, air-bone gap, binaural correction and the later client fields are plain
            // properties with no side argument. Each Set... call passes instrumentSide together
            // with the value the provider returns for that same side.
            targetManager.Audiogram = targetVariableProvider.Audiogram;
            targetManager.SetAcousticTrnfrmProcRECD(instrumentSide, targetVariableProvider.GetAcousticTrnfrmProcRECD(instrumentSide));
            targetManager.SetCustomRECDCurve(instrumentSide, targetVariableProvider.GetCustomRECDCurve(instrumentSide));
            targetManager.SetUsingCustomRecdData(instrumentSide, targetVariableProvider.GetUsingCustomRecdData(instrumentSide));
            targetManager.SetMeasuredRECDCurve(instrumentSide, targetVariableProvider.GetMeasuredRECDCurve(instrumentSide));
            targetManager.SetAdvancedRealEarModelError(instrumentSide, targetVariableProvider.GetAdvancedRealEarModelError(instrumentSide));
            targetManager.AirBoneGapPercent = targetVariableProvider.AirBoneGapPercent;
            targetManager.BinauralCorrection = targetVariableProvider.BinauralCorrection;

            // Limit Sound related variables
            if (fittingFormula == FittingFormula.Music)
            {
                // With the Music formula the provider's three input levels are ignored and the
                // Music constants are used instead. The test reads the fittingFormula argument,
                // not the formula resolved further down. An Undefined argument therefore takes the
                // provider's levels even when the provider's own formula for this side is Music.
                targetManager.SoftInputLevel = Constants.SOFT_INPUT_LEVEL_MUSIC;
                targetManager.AverageInputLevel = Constants.AVERAGE_INPUT_LEVEL_MUSIC;
                targetManager.LoudInputLevel = Constants.LOUD_INPUT_LEVEL_MUSIC;
            }
            else
            {
                targetManager.SoftInputLevel = targetVariableProvider.SoftInputLevel;
                targetManager.AverageInputLevel = targetVariableProvider.AverageInputLevel;
                targetManager.LoudInputLevel = targetVariableProvider.LoudInputLevel;
            }

            // Fitting variables
            targetManager.SetUsingABR(instrumentSide, targetVariableProvider.GetUsingABR(instrumentSide));
            // An Undefined argument defers to the provider's formula for this side. Any other
            // value, Music included, is stored as given.
            targetManager.SetFittingFormula(instrumentSide, fittingFormula == FittingFormula.Undefined ? targetVariableProvider.GetFittingFormula(instrumentSide) : fittingFormula);
            targetManager.IsCrosFitting = targetVariableProvider.GetIsCrosFitting(instrumentSide);
            targetManager.BirthDate = targetVariableProvider.BirthDate;
            targetManager.Gender = targetVariableProvider.Gender;
            targetManager.InputStimulus = targetVariableProvider.InputStimulus;
            targetManager.Coupler = targetVariableProvider.Coupler;
            targetManager.SetCustomnHLToeHLConversionCurve(instrumentSide, targetVariableProvider.GetCustomNHLToEHLConversionCurve(instrumentSide));
            targetManager.SetABR_nHL_eHL(instrumentSide, targetVariableProvider.GetABR_nHL_eHL(instrumentSide));
            targetManager.ClientType = targetVariableProvider.ClientType;
            targetManager.SetAcousticTrnfrmProcREUG(instrumentSide, targetVariableProvider.GetAcousticTrnfrmProcREUG(instrumentSide));
            targetManager.SetCustomReugCurve(instrumentSide, targetVariableProvider.GetCustomReugCurve(instrumentSide));
            targetManager.SetUsingCustomReugData(instrumentSide, targetVariableProvider.GetUsingCustomReugData(instrumentSide));
        }

        /// <summary>
        /// Returns a  colored Target using an INonAcousticTargetMatchVariableProvider . Nulls limit sound parameters.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="memoryIndex">The memory to compute.</param>
        /// <param name="memoryEnvironment">The memory environment</param>
        /// <param name="fittingFormula">The fitting formula.</param>
        /// <param name="targetVariableProvider">A target variable provider</param>
        /// <returns>
        /// The target 
        /// </returns>
        public static Target GetTarget(IAudiologyInstrument instrument, int memoryIndex, MemoryEnvironment memoryEnvironment, FittingFormula fittingFormula, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            // A missing provider or instrument yields null rather than an exception, so callers
            // must check the result.
            if (targetVariableProvider == null || instrument == null)
            {
                return null;
            }

            // The explicit cast throws InvalidCastException when FittingMDA is a non-null object
            // that does not implement IFittingMdaV1.
            var mdaV1 = (IFittingMdaV1)instrument.FittingMDA;
            var instrumentSide = instrument.Side;

            // Validity is checked with the raw fittingFormula argument, which may still be
            // Undefined at this point. An invalid audiogram returns null before any TargetManager
            // is built.
            if (!targetVariableProvider.Audiogram.Valid(instrumentSide, fittingFormula))
            {
                return null;
            }

            // A new manager on each call carries nothing over from earlier calls or from the other
            // side.
            var targetManager = new TargetManager(false);

            // The manager has to be filled before GetTarget runs, so that it holds the audiogram,
            // levels and formula set here.
            InitializeTargetManagerFromTargetVariableProvider(targetVariableProvider, fittingFormula, instrumentSide, targetManager);

            // Get target
            bool isBinauralCorrectionToBeAppliedToTarget = instrument.IsBinauralCorrectionToBeAppliedToTarget(targetVariableProvider.FittingSupportedSide);
            // The instrument decides from the provider's FittingSupportedSide whether binaural
            // correction goes into the target. The parameters are built for the requested
            // memoryIndex.
            var targetCreationParameters = instrument.ConstructTargetCreationParameters(memoryIndex, isBinauralCorrectionToBeAppliedToTarget);
            // The memory environment is set after the parameters are constructed, so the caller's
            // value is the one passed to the manager.
            targetCreationParameters.MemoryEnvironment = memoryEnvironment;
            Target target = targetManager.GetTarget(targetCreationParameters);

            // setting Mode as per View Mode as Target Manager always returns Clinician and Mixed Mode is not supported
            if (target.Mode == TargetMode.Clinician && targetVariableProvider.ViewMode == ViewMode.Consumer)
            {
                // Refresh follows each Mode change. When the mode already matches the view mode,
                // or the view mode is neither Consumer nor Clinician, the target is returned as
                // the manager produced it.
                target.Mode = TargetMode.Consumer;
                target.Refresh();
            }
            else if (target.Mode == TargetMode.Consumer && targetVariableProvider.ViewMode == ViewMode.Clinician)
            {
                target.Mode = TargetMode.Clinician;
                target.Refresh();
            }

            return target;
        }
    }
}
