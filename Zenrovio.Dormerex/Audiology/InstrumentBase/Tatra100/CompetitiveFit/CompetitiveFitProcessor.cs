/*
 * Runs a full target match over an instrument's memories using a competitive-fit target. The
 * fitting formula is TechUniqueWrapper when the ExperienceManagerLevel adjustment sits at a set
 * position, and otherwise the formula of the instrument's fitting MDA. The match runs only when a
 * variable provider is given and reports the instrument's side as ready. The target is generated
 * for the first Normal memory and handed, with preferences from the provider, to
 * BestFitStarNormalAndApplyEnvironments. The boolean result tells callers whether that match ran.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.CompetitiveFit
{
    using System.Linq;

    using Zenrovio.Framework.Logging;
    using Zenrovio.Dormerex.Audiology.BestFit;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Instrument.Services;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;

    internal class CompetitiveFitProcessor
    {
        private static IBasicLog mLog;

        /// <summary>
        /// The logger is created on first access and reused afterwards.
        /// </summary>
        private static IBasicLog Log
        {
            get
            {
                if (mLog == null)
                {
                    mLog = BasicLogManager.GetLogger(typeof(CompetitiveFitProcessor));
                }

                return mLog;
            }
        }

        public static bool DoCompetitiveFitProcessing(
            IAudiologyInstrument audiologyInstrument,
            INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            FittingFormula targetFormula;
            if (isCompetitiveFitPhonak(audiologyInstrument))
            {
                targetFormula = FittingFormula.TechUniqueWrapper;
            }
            else
            {
                // The cast requires the fitting MDA to implement IFittingMdaV1; any other type
                // throws InvalidCastException.
                targetFormula = ((IFittingMdaV1)audiologyInstrument.FittingMDA).FittingFormula;
            }

            return TargetMatchAllUsingCompetitiveFitTarget(audiologyInstrument, targetFormula, targetVariableProvider);
        }

        private static bool isCompetitiveFitPhonak(IAudiologyInstrument ai)
        {
            // The position that selects the wrapper formula depends on the definition: 5 when it
            // supports VirtualDeviceAttachment, 3 otherwise.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.VirtualDeviceAttachment))
            {
                return ai.Adjustments["ExperienceManagerLevel"].Position == 5;
            }

            return ai.Adjustments["ExperienceManagerLevel"].Position == 3;
        }

        private static bool TargetMatchAllUsingCompetitiveFitTarget(
            IAudiologyInstrument instrument, FittingFormula fittingFormula, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            var instrumentSide = instrument.Side;

            var didSomething = false;
            // A null provider, or one whose side is not ready, is logged and skipped, so the
            // method returns false.
            if (targetVariableProvider != null && targetVariableProvider.GetIsInstrumentReady(instrumentSide))
            {
                didSomething = DoTargetMatchAll(
                    instrument,
                    fittingFormula,
                    targetVariableProvider,
                    instrumentSide);
            }
            else
            {
                Log.Info("Skipping Memory Target Match because we don't have a valid variable provider");
            }

            return didSomething;
        }

        private static bool DoTargetMatchAll(
            IAudiologyInstrument instrument,
            FittingFormula fittingFormula,
            INonAcousticTargetMatchVariableProvider targetVariableProvider,
            Side instrumentSide)
        {
            bool didSomething = false;
            // Only Normal-environment memories count, and First() throws InvalidOperationException
            // when the instrument has none.
            var memories = instrument.Memories.Cast<IMemory>().Where(memory => memory.MemoryEnvironment == MemoryEnvironment.Normal).ToList();
            var target = GetCompetitiveFitTarget(
                instrument, memories.First().MemoryIndex, fittingFormula, targetVariableProvider);
            // A null target, which the log message attributes to a missing audiogram, leaves the
            // instrument untouched and yields false.
            if (target != null)
            {
                Log.Info("Starting a target match all due to experience manager level change");
                var bestFitService = new BestFitService();

                // Preferences read from the provider for this side are tagged with the TechFit
                // change type before being passed to the fit.
                var fit = TargetVariableProviderService.GetBestFitPreferencesFromVariableProvider(targetVariableProvider, instrumentSide);
                fit.ExperienceManagerLevelChangeType = ExperienceManagerChangeType.TechFit;
                // The other side's audiogram, taken from the same provider, goes along with the
                // target and preferences.
                bestFitService.BestFitStarNormalAndApplyEnvironments(instrument, target, fit, targetVariableProvider.GetOtherSideAudiogram(instrumentSide));

                didSomething = true;
                Log.Info("Ending a competitive fit target match all");
            }
            else
            {
                Log.Info("Competitive fit target match all is not processing due to a null target. This is most likely because there isn't a valid audiogram within the TargetManager object.");
            }

            return didSomething;
        }

        public static Target GetCompetitiveFitTarget(
            IAudiologyInstrument instrument,
            int starNormalMemoryIndex,
            FittingFormula fittingFormula,
            INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            Log.Info("Generating a competitive fit target.");
            // The environment is fixed to Normal, so only the memory index and formula vary
            // between calls.
            return TargetVariableProviderService.GetTarget(
                instrument, starNormalMemoryIndex,
                MemoryEnvironment.Normal, fittingFormula, targetVariableProvider);
        }
    }
}
