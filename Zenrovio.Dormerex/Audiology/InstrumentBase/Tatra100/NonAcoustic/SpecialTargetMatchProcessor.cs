namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.NonAcoustic
{
    using System;
    using System.Collections.Generic;

    using Zenrovio.Framework.Logging;
    using Zenrovio.Dormerex.Audiology.BestFit;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Instrument.Services;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using static Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.CommonAdjustmentFunctions;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;

    /// <summary>
    /// Provides common methods for processing target match when environments are changed.
    /// </summary>
    public class SpecialTargetMatchProcessor
    {
        /// <summary>
        /// Backing log object
        /// </summary>
        private static IBasicLog _log;

        /// <summary>
        /// Is target matched on environment change
        /// </summary>
        /// <param name="targetMemoryEnvironment">Memory environment</param>
        /// <param name="instrument">Audiology instrument</param>
        /// <returns>True if acoustic</returns>
        internal static bool IsTargetMatchedOnProcess(MemoryEnvironment targetMemoryEnvironment, IAudiologyInstrument instrument)
        {
            return IsNonAcousticEnvironment(targetMemoryEnvironment, instrument) ||
                   IsMusicMecoEnvironment(targetMemoryEnvironment, instrument);
        }

        /// <summary>
        /// Does processing for special target match rationales (music or mecho)
        /// </summary>
        /// <param name="memory">The Memory</param>
        /// <param name="newEnvironment">The new environment</param>
        /// <param name="isBinauralOperation">If this is a binaural operation.</param>
        public static void DoProcessingForSpecialTargetRationales(IMemory memory, MemoryEnvironment newEnvironment, bool isBinauralOperation)
        {
            var instrument = memory.ParentInstrument;

            var targetVariableProvider = instrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>();
            // The order matters: the local memory is matched first for non-acoustic environments,
            // then the paired side if it receives the stream, then music environments. Each step
            // returns early on its own conditions.
            BestFitNonAcousticMemoryIfNeeded(instrument, memory, newEnvironment, targetVariableProvider);
            DoBestFitOnReceiveStreamSideIfNeeded(instrument, memory, isBinauralOperation);
            DoBestFitMusicMemoryIfNeeded(instrument, memory, newEnvironment, targetVariableProvider);
        }

        /// <summary>
        /// Gets or sets the non acoustic Status
        /// </summary>
        public static INonAcousticStatus NonAcousticStatus { get; set; }

        /// <summary>
        /// Gets log object
        /// </summary>
        private static IBasicLog Log
        {
            // The logger is created lazily on first use and cached in the static field.
            get { return _log ?? (_log = BasicLogManager.GetLogger(typeof(SpecialTargetMatchProcessor))); }
        }

        /// <summary>
        /// Does the memory best fit (target matching) and associated logic based on the spatial hearing state of the instrument
        /// </summary>
        /// <param name="instrument">Audiology instrument</param>
        /// <param name="memory">The memory being targeted</param>
        /// <param name="newEnvironment">The new environment</param>
        /// <param name="targetVariableProvider">The target variable provider</param>
        private static void DoBestFitOnSpatialHearingMemoryIfNeeded(IAudiologyInstrument instrument, IMemory memory, MemoryEnvironment newEnvironment, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            // Check for spatial hearing state changes
            var currentSpatialHearingAdjustment = memory.Adjustments["SpatialHearingEnabled"];
            var normalMemorySpatialHearingAdjustment = instrument.GetMemory(instrument.FindStarNormalMemoryIndex()).Adjustments["SpatialHearingEnabled"];

            if (currentSpatialHearingAdjustment == null ||
                normalMemorySpatialHearingAdjustment == null)
            {
                // Either memory lacking the adjustment means there is nothing to compare, so no
                // match runs.
                return;
            }

            // The normal memory's position (0 or 1) is compared against whether the new state
            // supports spatial hearing; a match only runs when they differ and the environment is
            // not singing training.
            var spatialHearingShouldBeEnabled = Tesla.DoesCurrentInstrumentStateSupportSpatialHearing(instrument, newEnvironment) ? 1 : 0;

            // If the enabled state has changed, then we need to do a target match
            if (spatialHearingShouldBeEnabled != normalMemorySpatialHearingAdjustment.Position &&
                newEnvironment != MemoryEnvironment.SingingTraining &&
                targetVariableProvider != null &&
                targetVariableProvider.GetIsInstrumentReady(instrument.Side))
            {
                DoTargetMatch(instrument, memory, newEnvironment, targetVariableProvider, instrument.Side);
            }
        }

        /// <summary>
        /// Do a target match on memory (music memories)
        /// </summary>
        /// <param name="instrument">The Instrument</param>
        /// <param name="memory">The Memory</param>
        /// <param name="newEnvironment">The new environment</param>
        /// <param name="targetVariableProvider">The target variable provider</param>
        /// <returns>If the target match occurred.</returns>
        private static bool DoBestFitMusicMemoryIfNeeded(IAudiologyInstrument instrument, IMemory memory, MemoryEnvironment newEnvironment, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            var instrumentSide = instrument.Side;
            var isTargetMatched = false;
            // Matching happens only when the environment is a dedicated music one, the provider
            // exists and reports this side ready; after a match, adjustments for this memory are
            // synced.
            if (IsMusicMecoEnvironment(newEnvironment, instrument) && targetVariableProvider != null && targetVariableProvider.GetIsInstrumentReady(instrumentSide))
            {
                isTargetMatched = DoTargetMatch(instrument, memory, newEnvironment, targetVariableProvider, instrumentSide);
                ((HIAInstrument)instrument).SyncAdjustmentsWithUntrustedParametersPerMemory(memory.MemoryIndex);
            }
            else
            {
                Log.Info("Skipping Memory Target Match because the newEnvironment is a dedicated music environment, we don't have a valid variable provider, or the aid doesn't support dedicated music");   
            }

            return isTargetMatched;
        }

        /// <summary>
        /// Checks if there is associated logic required on the receive stream side of the instrument and if so does it.
        /// </summary>
        /// <param name="instrument">Audiology instrument</param>
        /// <param name="memory">Audiology memory</param>
        /// <param name="isBinauralOperation">If this is a binaural operation.</param>
        /// <returns>True if target match was executed</returns>
        private static bool DoBestFitOnReceiveStreamSideIfNeeded(IAudiologyInstrument instrument, IMemory memory, bool isBinauralOperation)
        {
            // Don't need to do any further logic in the case of binaural operation.
            if (isBinauralOperation)
            {
                return false;
            }

            // Look at the other side's memory. If it is set to receive stream, then do target match on other side as well.
            var otherSideMemoryAcoustic = IsOppositeSideMemoryEnvironmentSetToReceiveStream(instrument, memory.MemoryIndex);
            // A null result means the other instrument or its memory at this index is unavailable,
            // and it is treated the same as false.
            if (otherSideMemoryAcoustic.HasValue && otherSideMemoryAcoustic.Value)
            {
                // GetOppositeSideInstrument can return null when no provider exists, but the check
                // just above only yields true after DoMemoryEnvironmentCheck found a non-null
                // other instrument.
                var otherSideInstrument = GetOppositeSideInstrument(instrument);
                var otherSideMemory = otherSideInstrument.GetMemory(memory.MemoryIndex);
                if (otherSideMemory != null)
                {
                    var otherSide = otherSideInstrument.Side;
                    var otherSideTargetVariableProvider = otherSideInstrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>();

                    // Backup the linked memories for the side that is being target matched, to cause the linking in the datapath to be unaffected by the situation.
                    List<IMemory> linkedMemories = new List<IMemory>(otherSideInstrument.Memories.LinkedMemories);
                    // The linked memories are cleared during the match so the other side's target
                    // match affects only this memory, and the finally block restores them even if
                    // the match throws. Restoring uses a copy taken before the clear.
                    otherSideInstrument.Memories.LinkedMemories.Clear();

                    try
                    {
                        // Execute the target match. Kind of needs to be nested like this to ensure the linked memories are placed back into place.
                        return DoTargetMatch(otherSideInstrument, otherSideMemory, otherSideMemory.MemoryEnvironment, otherSideTargetVariableProvider, otherSide);
                    }
                    finally
                    {
                        otherSideInstrument.Memories.LinkedMemories.AddRange(linkedMemories);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does the memory best fit (target matching) and OCL on if needed for dedicated non-resonance memories
        /// </summary>
        /// <param name="instrument">The audiology instrument</param>
        /// <param name="memory">The memory</param>
        /// <param name="newEnvironment">The new memory environment</param>
        /// <param name="targetVariableProvider">The target variable provider</param>
        /// <returns>If the target match occurred.</returns>
        private static bool BestFitNonAcousticMemoryIfNeeded(IAudiologyInstrument instrument, IMemory memory, MemoryEnvironment newEnvironment, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            var instrumentSide = instrument.Side;
            var isTargetMatched = false;
            if (IsNonAcousticEnvironment(newEnvironment, instrument) && targetVariableProvider != null && targetVariableProvider.GetIsInstrumentReady(instrumentSide))
            {
                isTargetMatched = DoTargetMatch(instrument, memory, newEnvironment, targetVariableProvider, instrumentSide);
                DoOclPlusRules(instrument, memory);
            }
            else
            {
                Log.Info("Skipping Memory Target Match because the newEnvironment is an acoustic environment, we don't have a valid variable provider, or the aid doesn't support non-acoustic output");   
            }

            return isTargetMatched;
        }

        /// <summary>
        /// Perform a target match on the specified datapath.
        /// </summary>
        /// <param name="instrument">The instrument to target</param>
        /// <param name="memory">The memory to target match.</param>
        /// <param name="newEnvironment">The new environment to target match to.</param>
        /// <param name="targetVariableProvider">Variables used to perform target match</param>
        /// <param name="instrumentSide">The side that the instrument is on</param>
        /// <returns>If the target match occurred.</returns>
        private static bool DoTargetMatch(IAudiologyInstrument instrument, IMemory memory, MemoryEnvironment newEnvironment, INonAcousticTargetMatchVariableProvider targetVariableProvider, Side instrumentSide)
        {
            var isTargetMatched = false;

            // Music environments use the Music fitting formula, except on the bone product family,
            // which always goes through GetTarget with the side's own formula.
            var target = (!newEnvironment.IsMusicMECOEnvironment() || instrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily())
                ? GetTarget(instrument, memory.MemoryIndex, newEnvironment, targetVariableProvider)
                : TargetVariableProviderService.GetTarget(instrument, memory.MemoryIndex, newEnvironment, FittingFormula.Music, targetVariableProvider);

            if (target != null)
            {
                Log.Info("Starting a target match due to environment change");
                // The result of the other side's audiogram is passed so the best fit can account
                // for the pair; the final false argument is passed as it stands.
                new BestFitService().BestFitMemory(instrument, target, memory.MemoryIndex, GetBestFitPreferences(targetVariableProvider, instrumentSide), targetVariableProvider.GetOtherSideAudiogram(instrumentSide), false);
                if (NonAcousticStatus != null)
                {
                    NonAcousticStatus.ExecutedBestFit();
                }

                isTargetMatched = true;
                Log.Info("Ending a target match due to an environment change");
            }
            else
            {
                // Without a target no best fit runs; the memory's music gain targets are flagged
                // and refreshed instead, and false is returned.
                memory.DoGainTargetsNeedUpdate = true;
                memory.UpdateMusicMECOGainTargets();
                Log.Info("Target match is not processing due to a null target. This is most likely because there isn't a valid audiogram within the TargetManager object.");
            }

            return isTargetMatched;
        }

        /// <summary>
        /// Apply "wideband OCL plus" rules to the non-acoustic memory
        /// </summary>
        /// <param name="instrument">The audiology instrument</param>
        /// <param name="memory">The memory</param>
        private static void DoOclPlusRules(IAudiologyInstrument instrument, IMemory memory)
        {
            // Check whether wideband OCL plus is enabled
            var currentOclPlusEnabledAdjustment = instrument.Adjustments["WidebandOCLPlusEnabled"];
            // Max output is raised per channel only when the instrument-level adjustment exists
            // and sits at position 1; any other position leaves channels unchanged.
            if (currentOclPlusEnabledAdjustment != null &&
                currentOclPlusEnabledAdjustment.Position == 1)
            {
                foreach (var channel in memory.Channels)
                {
                    channel.Adjustments["MaxOutput"].SetToMax();
                }
            }
        }

        /// <summary>
        /// Gets a best fit preferences object initialized to do a non-acoustic target match
        /// </summary>
        /// <param name="targetVariableProvider">Target match variable provider</param>
        /// <param name="instrumentSide">Instrument side (left/right)</param>
        /// <returns>A best fit preferences object initialized to do a non-acoustic target match</returns>
        private static BestFitPreferences GetBestFitPreferences(INonAcousticTargetMatchVariableProvider targetVariableProvider, Side instrumentSide)
        {
            // Only the average target is weighted (1), with soft and loud at 0, so the match
            // replaces just the average target.
            var bestFitPreferences = new BestFitPreferences
            {
                LoudTargetWeight = 0,
                AverageTargetWeight = 1,
                SoftTargetWeight = 0,
                BestFitType = BestFitType.ReplaceAverageTarget,
                ExperienceManagerLevelChangeType = ExperienceManagerChangeType.ReplaceExperienceManagerLevel,
                DesiredReserveGain = targetVariableProvider.GetDesiredReserveGain(instrumentSide),
                IncludeMaxOutput = targetVariableProvider.IncludeMaxOutput,
                DefaultDigitalVCRange = targetVariableProvider.GetDefaultDigitalVCRange(instrumentSide),
                ExperienceManagerLevel = targetVariableProvider.GetExperienceManagerLevel(instrumentSide),
                PediatricGroup = targetVariableProvider.GetPediatricGroup(instrumentSide),
                BestFitFitting = targetVariableProvider.GetBestFitFitting(instrumentSide),
                TargetFit = true,
                IsNonAcousticTargetMatchFromEnvironmentSet = true
            };

            return bestFitPreferences;
        }

        /// <summary>
        /// This is for the List Target sound signature sound mode. Only music and memo resonance environment are supported because NonAcoustic typically does not have audiological sound modes
        /// </summary>
        /// <param name="instrument">The instrument the target is for.</param>
        /// <param name="starNormalMemoryIndex">The memory index for the target match.</param>
        /// <param name="targetVariableProvider">Variables used to calculate the target.</param>
        /// <returns>The created target</returns>
        public static Target GetAcousticTarget(IAudiologyInstrument instrument, int starNormalMemoryIndex, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            Log.Info("Generating an acoustic target.");
            return GetTarget(instrument, starNormalMemoryIndex, MemoryEnvironment.Resonance, targetVariableProvider);
        }

        /// <summary>
        /// Gets a target
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="memoryIndex">Memory index</param>
        /// <param name="newMemoryEnvironment">A new memory environment (for when the setting we want to use to set the Target Creation parameters)</param>
        /// <param name="targetVariableProvider">Variables used to calculate the target.</param>
        /// <returns>Acoustic target</returns>
        private static Target GetTarget(IAudiologyInstrument instrument, int memoryIndex, MemoryEnvironment newMemoryEnvironment, INonAcousticTargetMatchVariableProvider targetVariableProvider)
        {
            // Returns null when the provider or the instrument is missing or the audiogram is not
            // valid for the side and formula, and callers treat null as "no match".
            if (targetVariableProvider != null && instrument != null)
            {
                var side = instrument.Side;
                var fittingFormula = targetVariableProvider.GetFittingFormula(side);
                if (targetVariableProvider.Audiogram.Valid(side, fittingFormula))
                {
                    var targetMgr = new TargetManager(false);
                    TargetVariableProviderService.InitializeTargetManagerFromTargetVariableProvider(targetVariableProvider, fittingFormula, side, targetMgr);

                    var isBinauralCorrectionToBeApplied = instrument.IsBinauralCorrectionToBeAppliedToTarget(targetVariableProvider.FittingSupportedSide);
                    var targetCreationParameters = instrument.ConstructTargetCreationParameters(memoryIndex, isBinauralCorrectionToBeApplied);
                    // The environment is overridden after construction so the target reflects the
                    // new environment rather than the one the memory currently holds.
                    targetCreationParameters.MemoryEnvironment = newMemoryEnvironment;

                    var target = targetMgr.GetTarget(targetCreationParameters);

                    // Align the target mode with the requested view mode
                    if (target.Mode == TargetMode.Complex &&
                        targetVariableProvider.ViewMode == ViewMode.Trends)
                    {
                        target.Mode = TargetMode.Trends;
                        target.Refresh();
                    }
                    else if (target.Mode == TargetMode.Trends &&
                             targetVariableProvider.ViewMode == ViewMode.Complex)
                    {
                        target.Mode = TargetMode.Complex;
                        target.Refresh();
                    }

                    return target;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the other side instrument provider object
        /// </summary>
        /// <param name="instrument">Audiology instrument</param>
        /// <returns>Other side instrument provider</returns>
        private static IOtherInstrumentProvider GetOtherInstrumentProvider(IAudiologyInstrument instrument)
        {
            return instrument.ExternalServices.GetService<IOtherInstrumentProvider>();
        }

        /// <summary>
        /// Gets the other side instrument
        /// </summary>
        /// <param name="instrument">Audiology instrument</param>
        /// <returns>Other side instrument</returns>
        private static IAudiologyInstrument GetOppositeSideInstrument(IAudiologyInstrument instrument)
        {
            IOtherInstrumentProvider otherInstrumentProvider = GetOtherInstrumentProvider(instrument);

            return otherInstrumentProvider == null ? null : otherInstrumentProvider.GetOtherInstrument(instrument);
        }

        /// <summary>
        /// Do an environment check in the other memory to perform non-acoustic related logic
        /// </summary>
        /// <param name="environmentCheck">Environment check to do</param>
        /// <param name="memoryIndex">Memory index.</param>
        /// <param name="instrument">The current instrument.</param>
        /// <returns>Null if not able to do the check, otherwise the result of the performed check</returns>
        private static bool? DoMemoryEnvironmentCheck(DoEnvironmentCheckDelegate environmentCheck, int memoryIndex, IAudiologyInstrument instrument)
        {
            var otherSideInstrument = GetOppositeSideInstrument(instrument);

            // The check runs only when both the opposite instrument and its memory at the same
            // index exist; otherwise null is returned.
            if (otherSideInstrument != null && otherSideInstrument.GetMemory(memoryIndex) != null)
            {
                return environmentCheck(memoryIndex, otherSideInstrument);
            }

            return null;
        }

        /// <summary>
        /// Checks if the memory on the other side of the earpair is acoustic (i.e. not a non-resonance memory)
        /// </summary>
        /// <param name="instrument">The instrument</param>
        /// <param name="memoryIndex">The specific memory index</param>
        /// <returns>True if the memory is acoustic</returns>
        private static bool? IsOppositeSideMemoryAcoustic(IAudiologyInstrument instrument, int memoryIndex)
        {
            return DoMemoryEnvironmentCheck(
                (memoryIndexToCheck, otherSideInstrument) =>
                !otherSideInstrument.GetMemory(memoryIndexToCheck).MemoryEnvironment.IsNonAcousticEnvironment(), memoryIndex, instrument);
        }

        /// <summary>
        /// Checks if the memory on the other side of the earpair is set to a receive stream environment
        /// </summary>
        /// <param name="instrument">The instrument</param>
        /// <param name="memoryIndex">The specific memory index</param>
        /// <returns>True if the memory environment is a receive stream environment</returns>
        private static bool? IsOppositeSideMemoryEnvironmentSetToReceiveStream(IAudiologyInstrument instrument, int memoryIndex)
        {
            return DoMemoryEnvironmentCheck(
                (memoryIndexToCheck, otherSideInstrument) =>
                {
                    var memory = otherSideInstrument.GetMemory(memoryIndexToCheck);
                    // The environment type is derived through an EnvironmentItem built from the
                    // enum value and its name.
                    var environmentItem = new EnvironmentItem(memory.MemoryEnvironment, memory.MemoryEnvironment.ToString());
                    return environmentItem.MemoryEnvironmentType == MemoryEnvironmentType.ReceiveStream;
                }, memoryIndex, instrument);
        }

        /// <summary>
        /// Checks to ensure that the instrument supports dedicated non-acoustic memories
        /// </summary>
        /// <param name="targetMemoryEnvironment">The environment that you are targeting for</param>
        /// <param name="instrument">The current instrument object</param>
        /// <returns>True if the instrument supports non-acoustic</returns>
        private static bool IsNonAcousticEnvironment(MemoryEnvironment targetMemoryEnvironment, IAudiologyInstrument instrument)
        {
            // Both the instrument feature and the environment must qualify; an instrument without
            // non-acoustic output never matches here.
            return instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NonAcousticOutput)
                    && targetMemoryEnvironment.IsNonAcousticEnvironment();
        }

        /// <summary>
        /// Checks to ensure that the instrument supports dedicated music memories and the environment passed in is dedicated music
        /// </summary>
        /// <param name="targetMemoryEnvironment">The environment that you are targeting for</param>
        /// <param name="instrument">The current instrument object</param>
        /// <returns>True if the instrument supports music and the environment passed in is dedicated music</returns>
        private static bool IsMusicMecoEnvironment(MemoryEnvironment targetMemoryEnvironment, IAudiologyInstrument instrument)
        {
            return instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DedicatedSpecialMemories)
                   && targetMemoryEnvironment.IsMusicMECOEnvironment();
        }

        /// <summary>
        /// Used to execute a delegate to a specific memory index on the opposite instrument
        /// </summary>
        /// <param name="memoryIndex">Memory index.</param>
        /// <param name="otherSideInstrument">The opposite side instrument.</param>
        /// <returns>True if matched the environment checked (depends on specific check being performed.</returns>
        private delegate bool DoEnvironmentCheckDelegate(int memoryIndex, IAudiologyInstrument otherSideInstrument);
    }
}
