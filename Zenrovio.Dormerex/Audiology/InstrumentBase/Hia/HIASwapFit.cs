using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Swap fit HIA devices
    /// </summary>
    public class HIASwapFit : SwapFitBase
    {
        private static ILog Log { get; } = BasicLogManager.GetLogger(typeof(HIASwapFit));
        private readonly IEnumerable<string> excludedAdj = new List<string>(new[]
        {
            "VoiceLanguage",
            "FeedbackCancellation",
            "FeedbackCancellationSensitivity",
            "SelfDiagEnable",
            // This list is all huge adjustments related to Beep Tones
            "VCDecreaseBeepTonesEnabled",
            "VCDecreaseBeepTonesFrequency",
            "VCDecreaseBeepTonesLevel",
            "VCIncreaseBeepTonesEnabled",
            "VCIncreaseBeepTonesFrequency",
            "VCIncreaseBeepTonesLevel",
            "VCIntermediateBeepTonesEnabled",
            "VCIntermediateBeepTonesFrequency",
            "VCIntermediateBeepTonesLevel",
            "VCMaxBeepTonesEnabled",
            "VCMaxBeepTonesFrequency",
            "VCMaxBeepTonesLevel",
            "VCMinBeepTonesEnabled",
            "VCMinBeepTonesFrequency",
            "VCMinBeepTonesLevel",
            "VolumeControlBeepTonesEnabled",
            "VolumeControlBeepTonesFrequency",
            "VolumeControlBeepTonesLevel",
            "DynamicVolumeControl",
            "ReserveGain",
        });

        private readonly IEnumerable<string> vcLevelAdjustments = new List<string>(new[]
        {
            "VCDecreaseBeepTonesLevel",
            "VCIncreaseBeepTonesLevel",
            "VCIntermediateBeepTonesLevel",
            "VCMaxBeepTonesLevel",
            "VCMinBeepTonesLevel",
            "VolumeControlBeepTonesLevel"
        });

        private readonly IEnumerable<string> allVCIndicatorAdjustments = new List<string>(new[]
        {
            "VCDecreaseBeepTonesEnabled",
            "VCDecreaseBeepTonesFrequency",
            "VCDecreaseBeepTonesLevel",
            "VCIncreaseBeepTonesEnabled",
            "VCIncreaseBeepTonesFrequency",
            "VCIncreaseBeepTonesLevel",
            "VCIntermediateBeepTonesEnabled",
            "VCIntermediateBeepTonesFrequency",
            "VCIntermediateBeepTonesLevel",
            "VCMaxBeepTonesEnabled",
            "VCMaxBeepTonesFrequency",
            "VCMaxBeepTonesLevel",
            "VCMinBeepTonesEnabled",
            "VCMinBeepTonesFrequency",
            "VCMinBeepTonesLevel",
            "VolumeControlBeepTonesEnabled",
            "VolumeControlBeepTonesFrequency",
            "VolumeControlBeepTonesLevel"
        });

        private readonly IEnumerable<string> dynamicTaperAdj = new List<string>(new[]
        {
            "TinnitusBand0",
            "TinnitusBand1",
            "TinnitusBand2",
            "TinnitusBand3",
            "TinnitusBand4",
            "TinnitusBand5",
            "TinnitusBand6",
            "TinnitusBand7",
            "TinnitusBand8",
            "TinnitusBand9",
            "TinnitusBand10",
            "TinnitusBand11",
            "TinnitusBand12",
            "TinnitusBand13",
            "TinnitusBand14",
            "TinnitusBand15",
            "AutoAccDuration",
        });

        private readonly IEnumerable<string> ExcludeIfSupportedInDestinationOnly = new List<string>(new[]
        {
            "AutoAcclimatization",
            "AutoAccDuration"
        });

        /// <summary>
        /// Swap Fit by copying controls from the source HIA instrument to a destination and optimizing parameters
        /// </summary>
        /// <param name="aiSource">Instrument containing values to transfer from client's memory card</param>
        /// <param name="aiDestination">Destination instrument to be programmed for the new client adjusted with values appropriate for the new client's demographics</param>
        /// <param name="connector">Connector profile of the acoustics</param>
        /// <param name="modelingVent">Modeling vent Style for the earpiece</param>
        /// <param name="apiId">The database ID associated with this acoustic plumbing item</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="tubeSize">The tube name</param>
        /// <param name="progressObserver">Swap fit progress callback</param>
        /// <param name="progressIDToUse">Progress ID for this process</param>
        /// <returns>The swapped instrument</returns>
        public IAudiologyInstrument SwapDevice(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, Connector connector, ModelingVent modelingVent, int apiId, EarpieceType earpiece, EarbudType earbud, string tubeSize, UpdateProgressDelegate progressObserver, int progressIDToUse)
        {
            // The RIC type comes from the destination's own fitting data; the shell code is read
            // but not passed on.
            var ricReceiverType = ((IFittingMdaV1)aiDestination.FittingMDA).RICReceiverType;
            var shellCode = aiDestination.Definition.AudiologyInstrumentConfig.ShellCode;
            return SwapDevice(aiSource, aiDestination, connector, modelingVent, apiId, earpiece, earbud, tubeSize, ricReceiverType, progressObserver, progressIDToUse);
        }

        /// <summary>
        /// Swap Fit by copying controls from the source HIA instrument to a destination and optimizing parameters
        /// </summary>
        /// <param name="aiSource">Instrument containing values to transfer from client's memory card</param>
        /// <param name="aiDestination">Destination instrument to be programmed for the new client adjusted with values appropriate for the new client's demographics</param>
        /// <param name="connector">Connector profile of the acoustics</param>
        /// <param name="modelingVent">Modeling vent Style for the earpiece</param>
        /// <param name="apiId">The database ID associated with this acoustic plumbing item</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="tubeSize">The tube name</param>
        /// <param name="ricReceiverType">RIC receiver type</param>
        /// <param name="progressObserver">Swap fit progress callback</param>
        /// <param name="progressIDToUse">Progress ID for this process</param>
        /// <returns>The swapped instrument</returns>
        public IAudiologyInstrument SwapDevice(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, Connector connector, ModelingVent modelingVent, int apiId, EarpieceType earpiece, EarbudType earbud, string tubeSize, RICReceiverTypeEnum ricReceiverType, UpdateProgressDelegate progressObserver, int progressIDToUse)
        {
            return SwapDevice(aiSource, aiDestination, connector, modelingVent, apiId, earpiece, earbud, tubeSize, ricReceiverType, progressObserver, progressIDToUse, false, SwapFitUserAction.UnidirectionalFit, false);
        }

        /// <summary>
        /// Swap Fit by copying controls from the source HIA instrument to a destination and optimizing parameters
        /// </summary>
        /// <param name="aiSource">Instrument containing values to transfer from client's memory card</param>
        /// <param name="aiDestination">Destination instrument to be programmed for the new client adjusted with values appropriate for the new client's demographics</param>
        /// <param name="connector">Connector profile of the acoustics</param>
        /// <param name="modelingVent">Modeling vent Style for the earpiece</param>
        /// <param name="apiId">The database ID associated with this acoustic plumbing item</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="tubeSize">The tube name</param>
        /// <param name="ricReceiverType">RIC receiver type</param>
        /// <param name="progressObserver">Swap fit progress callback</param>
        /// <param name="progressIDToUse">Progress ID for this process</param>
        /// <param name="bestFitDeviceBinaurally">Best fit the device to binaural fitting ranges.</param>
        /// <param name="disableAdjacentChannelConstraints">A value indicating whether adjacent channel constraints should be disabled during swapfit</param>
        /// <param name="userAction">Indicates how this swapfit is being triggered.</param>
        /// <returns>The swapped instrument</returns>
        public override IAudiologyInstrument SwapDevice(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, Connector connector, ModelingVent modelingVent, int apiId, EarpieceType earpiece, EarbudType earbud, string tubeSize, RICReceiverTypeEnum ricReceiverType, UpdateProgressDelegate progressObserver, int progressIDToUse, bool disableAdjacentChannelConstraints, SwapFitUserAction userAction, bool bestFitDeviceBinaurally)
        {
            if (aiSource == null)
            {
                throw new ArgumentNullException("aiSource", "Trying to execute SwapDevice without specifying the associated instruments.");
            }
            if (aiDestination == null)
            {
                throw new ArgumentNullException("aiDestination", "Trying to execute SwapDevice without specifying the associated instruments.");
            }

            // Unknown is rejected because the fitting choices below depend on the user action.
            if (userAction == SwapFitUserAction.Unknown)
            {
                throw new ArgumentException("Unknown swap fit user action", nameof(userAction));
            }

            Log.Info("SwapFit - Start SwapDevice");

            progressObserver?.Invoke(50, progressIDToUse);

            //Some things can be handled upfront
            DoSwapFitPreProcessingOnSourceInstrument(aiSource, aiDestination);

            //Set the client information from source to destination
            SetSwapFitRationale(aiSource, aiDestination);

            //Set source vent
            SetAcousticOptionWithVent(aiDestination, connector, modelingVent, apiId, earpiece, earbud, tubeSize, ricReceiverType, aiSource.Model.ModelAdapter.GetEngineeringInstrumentId());
            aiDestination.Model.Gender = aiSource.Model.Gender;

            //Create the default instrument
            var aiDefaults = HIAFactorySettingsProvider.CreateSimulatedInstrument(aiDestination, includeAccessoryOptions: true, configureAsDefault: true, bestFitDeviceBinaurally: bestFitDeviceBinaurally);

            if (aiDefaults.Definition.SupportsAudiologyFeature(AudiologyFeature.AcousticOptionsForWithNonVent))
            {
                var option = PickAcousticOption(aiDestination.Model.AcousticOptionWithVent, aiDefaults.Model.AvailableAcousticOptionsWithVent);
                aiDefaults.Model.AcousticOptionWithVent = option;
            }

            var fittingMDASource = (IFittingMdaV1)aiSource.FittingMDA;
            var fittingMDADest = (IFittingMdaV1)aiDestination.FittingMDA;
            var fittingMDADefault = (IFittingMdaV1)aiDefaults.FittingMDA;

            var originalFormula = fittingMDADefault.FittingFormula;
            var originalDestinationFormula = fittingMDADest.FittingFormula;

            // Set the instruments fitting formula to the source's fitting formula. This is crazy confusing, but apparently it works
            if (CommonFunctions.IsFittingFormulaSupportedForProductFamily(aiDestination.Definition.AudiologyInstrumentConfig.ProductFamily, fittingMDASource.FittingFormula))
            {
                fittingMDADest.FittingFormula = fittingMDASource.FittingFormula;
                fittingMDADefault.FittingFormula = fittingMDASource.FittingFormula;
            }

            //IITS has distort the functionality of the fitting formula, instead we should just copy it from defaults if source is IITS.
            if (originalFormula == FittingFormula.IITSv2)
            {
                fittingMDADest.FittingFormula = FittingFormula.IITSv2;
                fittingMDADefault.FittingFormula = FittingFormula.IITSv2;
            }

            //except a corner case where iitsv1 does not support retuning.
            if (fittingMDASource.FittingFormula == FittingFormula.IITSv2 && !aiDestination.Has(AudiologyFeature.FittedUsingIITSv2))
            {
                fittingMDADest.FittingFormula = originalDestinationFormula;
            }

            //Set default environments for the destination
            SetDestinationEnvironments(aiSource, aiDestination, aiDefaults);

            //Load the best fit values, reset the BF adjustments, and reflect the best fit values in the instrument
            var bestFit = BestFitServiceFactory.Create(aiDestination.Definition.AudiologyInstrumentConfig.ProductFamilyID);
            // Best fit is loaded for every memory before adjustments are copied, so best-fit
            // fallbacks come from the new product.
            foreach (var memory in aiDestination.Memories)
            {
                bestFit.LoadBestFitParametersAndReflect(aiDestination,memory.MemoryIndex);
            }

            Log.Info("SwapFit - SKIPPING CopySourceParametersAndReflect");

            //Copy the instrument adjustments from source to destination according to the logic needed for swap fit
            //All the adjustments should be either the same as source or the same as BestFit, for now, in the final Swap Fit Algorithm
            Log.Info("SwapFit - Start CopySourceAdjustmentsToDestination");
            // Gestures go into the defaults first, so the adjustment copy sees final user
            // controls.
            CopySourceGestureInDefaultInstrument(aiSource, aiDefaults);
            CopySourceAdjustmentsToDestination(aiSource, aiDestination, aiDefaults, disableAdjacentChannelConstraints, userAction);
            progressObserver?.Invoke(65, progressIDToUse);

            //Set user controls
            SetDestinationUserControlGesture(aiSource, aiDestination, aiDefaults);
            SetDestinationPowerOffUserControl(aiSource, aiDestination);

            //Set destination memories
            Log.Info("SwapFit - Start SetDestinationMemories");
            progressObserver?.Invoke(70, progressIDToUse);
            SetDestinationMemories(aiSource, aiDestination, aiDefaults);

            //Fix up parameter state that may have changed through activation of new circuit features (i.e ATR)
            DoSwapFitPostProcessingForSpecificAdjustments(aiSource, aiDestination, aiDefaults);
            DoSwapFitPostProcessingForMissingAdjustments(aiSource, aiDestination, aiDefaults);
            DoSwapFitPostProcessingForParameters(aiSource, aiDestination);

            // Indicator states are reconciled after all adjustments and parameters change and
            // before syncing.
            ReconcileIndicatorStates(aiDestination);
            ConfigureNonVisibleMemories(aiSource, aiDestination, aiDefaults);

            //Synchronize all instrument adjustments with their underlying parameters
            var hiaInstrumentDestination = (HIAInstrument)aiDestination;
            // Sync happens after all writes, so adjustments reflect the final parameters.
            hiaInstrumentDestination.SyncInstrumentAdjustmentsWithUntrustedParameters();
            foreach (var memory in aiDestination.GetAllMemories())
            {
                hiaInstrumentDestination.SyncAdjustmentsWithUntrustedParametersPerMemory(memory.MemoryIndex);
            }

            // special case mutations for improved speech
            PerformImprovedSpeechIndicatorBasedModifications(aiSource, aiDestination, aiDefaults);

            progressObserver?.Invoke(85, progressIDToUse);

            var oldAsIpm = aiSource.Adjustments["IncludeLastMemoryInRotation"];
            var newAsIpm = aiDestination.Adjustments["IncludeLastMemoryInRotation"];

            //if unidirectional fit and exclude from rotation is present on defaults, set to default at 0
            if (userAction == SwapFitUserAction.UnidirectionalFit && oldAsIpm == null && newAsIpm != null)
            {
                newAsIpm.Position = 0;
            }

            if (aiDestination.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Ric)
            {
                // These families always use a remote receiver.
                if (aiDestination.Definition.AudiologyInstrumentConfig.ProductFamily.IsOtotronixProductFamily() || aiDestination.Definition.AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily())
                {
                    ricReceiverType = RICReceiverTypeEnum.Remote;
                }

                // RIC devices must end with a known receiver type.
                if (ricReceiverType == RICReceiverTypeEnum.Unknown)
                {
                    throw new AudiologyException("RIC receiver type cannot be unknown at this point in HIASwapFit");
                }

                fittingMDADest.RICReceiverType = ricReceiverType;
            }
            else
            {
                fittingMDADest.RICReceiverType = RICReceiverTypeEnum.Unknown;
            }

            Log.Info("SwapFit - Completed SwapDevice");
            // The destination instrument is returned.
            return aiDestination;
        }

        /// <summary>
        /// Pick an acoustic option that most closely matches the input option's paramters from the collection of master options
        /// </summary>
        /// <param name="option">The option to match the parameters of</param>
        /// <param name="masterOptions">The collection of options to match from</param>
        /// <returns>A matching option (or a best attempt)</returns>
        private static IAcousticOption PickAcousticOption(IAcousticOption option, IEnumerable<IAcousticOption> masterOptions)
        {
            // Start with all acoustic options, and filter out available acoustics until options remain that meet the criteria

            var availableAcousticOptions = masterOptions.ToList();

            // Filter based type of vent we want (modeling vent since this is a swap fit)
            if (availableAcousticOptions.Any(o => o.Vent == option.Vent))
            {
                availableAcousticOptions.RemoveAll(o => o.Vent != option.Vent);
            }
            if (availableAcousticOptions.Any(o => o.EarpieceType == option.EarpieceType))
            {
                availableAcousticOptions.RemoveAll(o => o.EarpieceType != option.EarpieceType);
            }
            if (availableAcousticOptions.Any(o => o.EarbudType == option.EarbudType))
            {
                availableAcousticOptions.RemoveAll(o => o.EarbudType != option.EarbudType);
            }
            if (availableAcousticOptions.Any(o => o.TubeSizeString == option.TubeSizeString))
            {
                availableAcousticOptions.RemoveAll(o => o.TubeSizeString != option.TubeSizeString);
            }
            if (availableAcousticOptions.Any(o => o.ConnectorType == option.ConnectorType))
            {
                availableAcousticOptions.RemoveAll(o => o.ConnectorType != option.ConnectorType);
            }
            if (option.AcousticPlumbingItem == null)
            {
                if (availableAcousticOptions.Any(o => o.AcousticPlumbingItem == null))
                {
                    availableAcousticOptions.RemoveAll(o => o.AcousticPlumbingItem != null);
                }
            }
            else
            {
                if (availableAcousticOptions.Any(o => o.AcousticPlumbingItem?.Id == option.AcousticPlumbingItem.Id))
                {
                    availableAcousticOptions.RemoveAll(o => o.AcousticPlumbingItem == null || o.AcousticPlumbingItem.Id != option.AcousticPlumbingItem.Id);
                }
            }
            if (availableAcousticOptions.Any(o => o.RICReceiverTypeEnum == option.RICReceiverTypeEnum))
            {
                availableAcousticOptions.RemoveAll(o => o.RICReceiverTypeEnum != option.RICReceiverTypeEnum);
            }

            // Pick the default weighting between any remaining matching parameters
            return availableAcousticOptions.OrderByDescending(o => o.DefaultWeighting).First();
        }

        /// <summary>
        /// Copy instrument adjustments from the source to the destination
        /// </summary>
        /// <param name="aiSource">Old product source HIA instrument</param>
        /// <param name="aiDestination">Destination new product HIA instrument</param>
        /// <param name="aiBestFit">Destination product best fit instrument</param>
        /// <param name="disableAdjacentChannelConstraints">A value indicating whether adjacent channel constraints should be disabled during swapfit.</param>
        /// <param name="userAction">Indicates how this swapfit operation is being fired.</param>
        private void CopySourceAdjustmentsToDestination(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiBestFit, bool disableAdjacentChannelConstraints, SwapFitUserAction userAction)
        {
            //Set an adjustment property control transaction to populate the instrument
            using (aiDestination.BeginAdjustmentChangeTransaction())
            {
                // ARTIFICIAL ORDER DEPENDENCE: Modifying the voice language affects the available options for beep tones, so set this one first
                CopyVoiceLanguageAdjustment(aiSource, aiDestination, aiBestFit);
                foreach (IAdjustment adj in GetAdjustmentsInSynchronizationOrder(aiDestination, true))
                {

                    // VC indicators bypass the exclusion list only when both instruments have
                    // dedicated memory indicators.
                    if (ShouldSkipExclusionLogicForAdjustment(adj.Name, aiSource, aiDestination))
                    {
                        CopyAdjustmentPositionWithoutExclusions(aiSource.Adjustments[adj.Name], adj, aiBestFit.Adjustments[adj.Name]);
                    }
                    else
                    {
                        CopyAdjustmentPositionWithExclusionCheck(aiSource.Adjustments[adj.Name], adj, aiBestFit.Adjustments[adj.Name]);
                    }
                }

                // This runs after the main copy loop so the beep-tone defaults overwrite any tones
                // just copied.
                SetBeepTonesToDefaultIfNecessary(aiSource, aiDestination, aiBestFit);

                //The adjacent channel enforcement should be disabled for all individual memory and base memories
                //The Star normal is the only memory where the adjacent channel constraints should be enforced
                if (disableAdjacentChannelConstraints)
                {
                    // Base memories are copied with adjacent channel constraints suppressed,
                    // because an intermediate state could otherwise be clamped.
                    using (aiDestination.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope())
                    {
                        CopyBaseMemoryAdjustments(aiSource, aiDestination, aiBestFit, userAction);
                        // The return leaves the suppression scope before the transaction ends; the
                        // copy below runs only when suppression is off.
                        return;
                    }
                }

                CopyBaseMemoryAdjustments(aiSource, aiDestination, aiBestFit, userAction);
            }
        }

        /// <summary>
        /// We need to skip exclusions for situations where we're copying indicator adjustments between products that share the same functionality.
        /// </summary>
        /// <param name="adjustmentName">Adjustment name.</param>
        /// <param name="aiSource">Source instrument.</param>
        /// <param name="aiDestination">Destination instrument.</param>
        /// <returns>A value indicating whether indicator exclusions should be skipped.</returns>
        private bool ShouldSkipExclusionLogicForAdjustment(string adjustmentName, IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            if (allVCIndicatorAdjustments.Contains(adjustmentName) &&
                aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.DedicatedMemoryIndicator) &&
                aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.DedicatedMemoryIndicator))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copy Base memories and remaining unset memories from source to destination
        /// </summary>
        /// <param name="aiSource">Old product source HIA instrument</param>
        /// <param name="aiDestination">Destination new product HIA instrument</param>
        /// <param name="aiBestFit">Destination product best fit instrument</param>
        /// <param name="userAction">User action swap fit is going to take</param>
        private void CopyBaseMemoryAdjustments(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiBestFit, SwapFitUserAction userAction)
        {
            var destinationSupportsWindEnabled = aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.WindProgram);
            var sourceSupportsWindEnabled = aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.WindProgram);
            foreach (var baseMem in aiDestination.BaseMemories)
            {
                // Unused base memories are not copied.
                if (baseMem.MemoryEnvironment == MemoryEnvironment.None)
                {
                    continue;
                }

                var origMatchingMemoryIndex = GetMatchingMemoryIndexInSourceInstrument(baseMem.MemoryIndex, aiSource, aiDestination);
                // A -1 index means no source memory, so each adjustment takes its best-fit
                // position.
                var sourceMem = origMatchingMemoryIndex == -1 ? null : aiSource.GetMemory(origMatchingMemoryIndex);
                var bestFitMem = aiBestFit.GetMemory(baseMem.MemoryIndex);

                if (userAction == SwapFitUserAction.UnidirectionalFit && sourceMem != null && sourceMem.IsMusicMemoryEnvironment(sourceMem.MemoryEnvironment) &&
                    (destinationSupportsWindEnabled || sourceSupportsWindEnabled))
                {
                    // On a unidirectional fit, a source music memory is replaced with best fit
                    // when either side has the wind program, because it will be refit with a
                    // single target later.
                    sourceMem = bestFitMem;
                }

                foreach (var adj in baseMem.Adjustments)
                {
                    var sourceAdjutment = sourceMem?.Adjustments[adj.Name];
                    var bestFitAdjustment = bestFitMem.Adjustments[adj.Name];

                    CopyAdjustmentPositionWithExclusionCheck(sourceAdjutment, adj, bestFitAdjustment);
                }
            }
        }

        /// <summary>
        /// Gets the adjustments of an instrument with the adjustments that other adjustments depend on placed first.
        /// </summary>
        /// <param name="audInst">The instrument to get the adjustments from.</param>
        /// <param name="getAllAdjustments">A value indicating whether all adjustments should be returned.</param>
        /// <returns>The adjustments in synchronization order.</returns>
        internal static IEnumerable<IAdjustment> GetAdjustmentsInSynchronizationOrder(IAudiologyInstrument audInst, bool getAllAdjustments = false)
        {
            var orderedAdjustments = new List<IAdjustment>();
            var priorityAdjustmentNames = new[]
            {
                "CellPhoneEntertainmentDeviceEnabled",
                "VCProgrammedBeepTonesEnabled",
                "VCIntermediateBeepTonesEnabled",
                "VCMaxBeepTonesEnabled",
                "VCMinBeepTonesEnabled",
                "DTMFUnlockBeepToneEnabled"
            };

            // Priority names missing from the instrument are dropped, so the order holds for any
            // product.
            orderedAdjustments.AddRange(priorityAdjustmentNames.Select(name => audInst.Adjustments[name]).Where(adj => adj != null));

            var usedAdjustments = new HashSet<IAdjustment>(orderedAdjustments);
            // The HashSet stops priority adjustments from being added a second time.
            orderedAdjustments.AddRange(audInst.Adjustments.Values.Where(adj => !usedAdjustments.Contains(adj)));
            return orderedAdjustments;
        }

        /// <summary>
        /// Initial Value Copy of the Voice Language adjustment from the source device and default device
        /// to the best fit.
        /// </summary>
        /// <param name="sourceInstrument">Source Hia instrument.</param>
        /// <param name="destinationInstrument">Destination Hia instrument.</param>
        /// <param name="defaultInstrument">Default Hia instrument.</param>
        private void CopyVoiceLanguageAdjustment(IAudiologyInstrument sourceInstrument,
            IAudiologyInstrument destinationInstrument, IAudiologyInstrument defaultInstrument)
        {
            var voiceAdjName = "VoiceLanguage";
            if (destinationInstrument.Adjustments[voiceAdjName] != null)
            {
                var srcVoiceAdj = sourceInstrument.Adjustments[voiceAdjName] ?? defaultInstrument.Adjustments[voiceAdjName];
                var initialPosition = 0;
                if (srcVoiceAdj != null)
                {
                    // The voice language is matched by its display string, not its position,
                    // because the lists may be ordered differently. A string not found gives -1,
                    // which Math.Max turns into 0.
                    var performanceIndex = Array.IndexOf(destinationInstrument.Adjustments[voiceAdjName]
                        .PerformanceStringList, srcVoiceAdj.PerformanceString);
                    initialPosition = Math.Max(initialPosition, performanceIndex);

                }
                // When position 0 is disabled and the destination is still at 0, the default
                // position is used so the result stays enabled.
                if (!destinationInstrument.Adjustments[voiceAdjName].Taper.EnabledStates[initialPosition] &&
                     destinationInstrument.Adjustments[voiceAdjName].Position == 0)
                {
                    destinationInstrument.Adjustments[voiceAdjName].Position = defaultInstrument.Adjustments[voiceAdjName]
                        .Position;
                }
                else
                {
                    destinationInstrument.Adjustments[voiceAdjName].Position = initialPosition;
                }
            }
        }

        /// <summary>
        /// Checks if all the VC indicator adjustments need to be set to default.
        /// </summary>
        /// <param name="aiSource">Source Hia instrument.</param>
        /// <param name="aiDestination">Destination Hia instrument.</param>
        /// <returns>True if all the VC Indicator adjustments need to be set to default else returns false.</returns>
        private static bool AllVCIndicatorAdjustmentsNeedsToBeDefault(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            if (aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.DedicatedMemoryIndicator) ==
                        aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.DedicatedMemoryIndicator))
            {
                var vcIndicatorStyleAdjustment = aiSource.Adjustments["VolumeControlIndicatorStyle"];
                // With the same DedicatedMemoryIndicator support, only a source style value of 2
                // on a destination without simultaneous balancing forces all VC indicators to
                // default. A missing style adjustment gives false.
                return vcIndicatorStyleAdjustment?.Value == 2 &&
                   !aiDestination.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl);
            }

            // Differing DedicatedMemoryIndicator support always forces every VC indicator
            // adjustment to default.
            return true;
        }

        /// <summary>
        /// This sets the Beep Tones (enable, frequency, and level) of all eligible indicators to their default value if the indicator's tone (per its functional group) is not the same
        /// in the source and destination.
        /// </summary>
        /// <param name="sourceInstrument">The source instrument (which is the informing device in this swap fit operation).</param>
        /// <param name="destinationInstrument">The destination instrument (which is the instrument receiving information in this swap fit operation).</param>
        /// <param name="defaultInstrument">The default instrument, as a reference for restoring the default position of individual indicators.</param>
        private void SetBeepTonesToDefaultIfNecessary(IAudiologyInstrument sourceInstrument, IAudiologyInstrument destinationInstrument, IAudiologyInstrument defaultInstrument)
        {
            var enabledAdjustments = destinationInstrument.Adjustments.Values.Where(adjustment => adjustment is HIABeepTonesEnabledAdjustmentBase).Cast<HIABeepTonesEnabledAdjustmentBase>();

            bool allVCIndicatorAdjustmentNeedsDefault = AllVCIndicatorAdjustmentsNeedsToBeDefault(sourceInstrument, destinationInstrument);

            foreach (var enabled in enabledAdjustments)
            {
                // An indicator's tones are reset when its frequency taper differs between
                // instruments, or when the VC rules require it.
                if ((enabled.FrequencyAdjustment != null && sourceInstrument.Adjustments[enabled.FrequencyAdjustment.Name] != null &&
                    !AreTapersIdentical(sourceInstrument.Adjustments[enabled.FrequencyAdjustment.Name].Taper, enabled.FrequencyAdjustment.Taper)) ||
                    IsVCAdjustmentThatNeedsToBeSetToDefault(enabled, allVCIndicatorAdjustmentNeedsDefault))
                {
                    foreach (var adj in GetBeepTonesAdjustments(enabled))
                    {
                        // Excluded names are skipped unless they are VC adjustments that must be
                        // defaulted, so excluded non-VC tones keep their factory value.
                        if (adj != null && (!excludedAdj.Contains(adj.Name) || IsVCAdjustmentThatNeedsToBeSetToDefault(adj, allVCIndicatorAdjustmentNeedsDefault)))
                        {
                            // Adjustments missing from the default instrument keep their current
                            // position.
                            if (defaultInstrument.Adjustments[adj.Name] != null)
                            {
                                adj.Position = defaultInstrument.Adjustments[adj.Name].Position;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if a particular Beep Tone adjustment (enabled, frequency, or level) should be set to default based on the "surface-level" adjustment properties.
        /// Specifically, the name of the adjustment is checked against a list of VC indicator adjustment names.
        /// </summary>
        /// <param name="adjustment">The adjustment to potentially set to default.</param>
        /// <param name="allVCIndicatorAdjustmentsNeedDefault">A value indicating whether all VC indicator adjustments should be default or only level adjustments.</param>
        /// <returns>True if the given adjustment should be set to default. False otherwise.</returns>
        private bool IsVCAdjustmentThatNeedsToBeSetToDefault(IAdjustment adjustment, bool allVCIndicatorAdjustmentsNeedDefault)
        {
            if (allVCIndicatorAdjustmentsNeedDefault)
            {
                // When all VC indicators must be default, enable, frequency and level all qualify;
                // otherwise only the level adjustments do.
                return allVCIndicatorAdjustments.Contains(adjustment.Name);
            }

            return vcLevelAdjustments.Contains(adjustment.Name);
        }

        /// <summary>
        /// Simple iterator method to efficiently return the Beep Tones adjustments from a <see cref="HIABeepTonesEnabledAdjustmentBase"/>.
        /// </summary>
        /// <param name="enabledAdjustment">The <see cref="HIABeepTonesEnabledAdjustmentBase"/> (enabled) adjustment to retrieve the Beep Tones adjustments from.</param>
        /// <returns>The Beep Tones adjustments for the indicator.</returns>
        private IEnumerable<IInstrumentAdjustment> GetBeepTonesAdjustments(HIABeepTonesEnabledAdjustmentBase enabledAdjustment)
        {
            yield return enabledAdjustment;
            yield return enabledAdjustment.FrequencyAdjustment;
            yield return enabledAdjustment.LevelAdjustment;
            // FrequencyAdjustment is dereferenced without a check, so an enabled adjustment with
            // no frequency adjustment throws while the sequence is iterated. A null
            // AlertAdjustment is yielded and filtered out by the caller.
            yield return enabledAdjustment.FrequencyAdjustment.AlertAdjustment;
        }

        /// <summary>
        /// Copy position of the adjustment from source to destination (sets embedded MDA parameters)
        /// </summary>
        /// <param name="sourceAdjustment">Old product source HIA adjustment</param>
        /// <param name="destinationAdjustment">New product HIA adjustment</param>
        /// <param name="bestFitAdjustment">Best fit HIA adjustment</param>
        private void CopyAdjustmentPositionWithoutExclusions(IAdjustment sourceAdjustment, IAdjustment destinationAdjustment, IAdjustment bestFitAdjustment)
        {
            // A destination with its own swap-fit rule takes precedence; if TrySwapFitPosition
            // returns false, the generic rules below apply.
            if (sourceAdjustment != null && destinationAdjustment is ISwapFitAction customAdjustment && customAdjustment.TrySwapFitPosition(sourceAdjustment))
            {
                return;
            }
            else if (sourceAdjustment != null && (AreTapersIdentical(sourceAdjustment.Taper, destinationAdjustment.Taper) || dynamicTaperAdj.Contains(destinationAdjustment.Name) || AdjustmentsCanBeDirectlySwappedDespiteTapersNotMatching(sourceAdjustment, destinationAdjustment)) &&
                destinationAdjustment.Taper.EnabledStates[sourceAdjustment.Position])
            {
                destinationAdjustment.Position = sourceAdjustment.Position;
            }
            else
            {
                // Every other case, including a missing source adjustment, takes the best-fit
                // position.
                destinationAdjustment.Position = bestFitAdjustment.Position;
            }
        }

        /// <summary>
        /// Copy position of the adjustment from source to destination only if the undelying parameter is not an excluded parameter.
        /// </summary>
        /// <param name="sourceAdjustment">Old product source HIA adjustment</param>
        /// <param name="destinationAdjustment">New product HIA adjustment</param>
        /// <param name="bestFitAdjustment">Best fit HIA adjustment</param>
        private void CopyAdjustmentPositionWithExclusionCheck(IAdjustment sourceAdjustment, IAdjustment destinationAdjustment, IAdjustment bestFitAdjustment)
        {
            // If destination adjustment is in list of excluded adjustments then do not copy and leave as factory defaults
            if (excludedAdj.Contains(destinationAdjustment.Name))
            {
                return;
            }

            // AutoAcclimatization and AutoAccDuration, when new on the destination, keep their
            // current value instead of taking best fit.
            if (sourceAdjustment == null && ExcludeIfSupportedInDestinationOnly.Contains(destinationAdjustment.Name))
            {
                return;
            }

            // Copy the position based on some validity logic:
            //  - If tapers are identical, then copy source position if it is an enabled setting in the destination
            //  - Otherwise, use the best fit position that is derived from the source, converted by SwapFit logic so that
            //    it is an enabled position on the destination.
            CopyAdjustmentPositionWithoutExclusions(sourceAdjustment, destinationAdjustment, bestFitAdjustment);
        }

        /// <summary>
        /// Determines if the adjustments can be directly swapped, despite the fact that the tapers don't match.
        /// This happens in the case of directionality swapfit directly between LE and PE or iConnect.
        /// </summary>
        /// <param name="sourceAdjustment">The source adjustment.</param>
        /// <param name="destinationAdjustment">The destination adjustment.</param>
        /// <returns>A value idnicating whether the adjustments can be swapped directly or not.</returns>
        private bool AdjustmentsCanBeDirectlySwappedDespiteTapersNotMatching(IAdjustment sourceAdjustment, IAdjustment destinationAdjustment)
        {
            // Even the directionality exception needs tapers of equal length, so positions line up
            // one-to-one.
            if (sourceAdjustment == null || destinationAdjustment == null || sourceAdjustment.Taper.Count != destinationAdjustment.Taper.Count)
            {
                return false;
            }

            if (sourceAdjustment.Name == "Directionality")
            {
                var sourceDirection = sourceAdjustment as HIADirectionalityAdjustment;
                var destinationDirection = destinationAdjustment as HIADirectionalityAdjustment;

                if (sourceDirection == null || destinationDirection == null)
                {
                    return false;
                }

                // Only these two directionality tapers are treated as interchangeable by position.
                var tapersToCheck = new HashSet<string> { "FourPositionDirectionality", "ThreeStageDirectionality_OmniDirDynAdapt" };
                return tapersToCheck.Contains(sourceDirection.TaperName) && tapersToCheck.Contains(destinationDirection.TaperName);
            }

            return false;
        }

        /// <summary>
        /// Check if the two tapers are identical
        /// </summary>
        /// <param name="sourceTaper">Source taper</param>
        /// <param name="destinationTaper">Destination taper></param>
        /// <returns>True if matching values were found. False otherwise.</returns>
        private bool AreTapersIdentical(Taper sourceTaper, Taper destinationTaper)
        {
            // Tapers match only when they have the same length and equal values at every index.
            if (sourceTaper.Count != destinationTaper.Count)
            {
                return false;
            }

            for (var valueIndex = 0; valueIndex < sourceTaper.Count; valueIndex++)
            {
                if (sourceTaper[valueIndex] != destinationTaper[valueIndex])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the Swapfit rationale based on the attributes in aiSource
        /// </summary>
        /// <param name="aiSource">Source HIA Audiology Instrument</param>
        /// <param name="aiDestination">Destination HIA Audiology Instrument</param>
        public void SetSwapFitRationale(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            aiDestination.PatientName = aiSource.PatientName;
            aiDestination.Model.BirthDate = aiSource.Model.BirthDate;
        }

        /// <summary>
        /// Select the acoustic option. If no parameters are provided, select the first with matching vent type.
        /// </summary>
        /// <param name="aiDestination">Destination instrument</param>
        /// <param name="connector">Destination connector</param>
        /// <param name="modelingVent">Destination modeling vent based on previous part number mapping</param>
        /// <param name="fallbackApiId"> api id to fallback on</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="tubeSize">The tube name</param>
        /// <param name="ricReceiverType">RIC Receiver Type</param>
        /// <param name="eid"> the engineering id associated with this accoustic plumbing item</param>
        public void SetAcousticOptionWithVent(IAudiologyInstrument aiDestination, Connector connector, ModelingVent modelingVent, int fallbackApiId, EarpieceType earpiece, EarbudType earbud, string tubeSize, RICReceiverTypeEnum ricReceiverType, int eid)
        {
            // No product type set, which is a massaged case for Binaural SwapFit UI flow, do nothing
            if (aiDestination.Definition.AudiologyInstrumentConfig.ProductType == ProductType.None ||
                (connector == aiDestination.Model.AcousticOptionWithVent.ConnectorType &&
                 modelingVent == aiDestination.Model.AcousticOptionWithVent.Vent &&
                 MatchApiId(fallbackApiId, aiDestination.Model.AcousticOptionWithVent.AcousticPlumbingItem) != false &&
                 earpiece == aiDestination.Model.AcousticOptionWithVent.EarpieceType &&
                 earbud == aiDestination.Model.AcousticOptionWithVent.EarbudType &&
                 tubeSize == aiDestination.Model.AcousticOptionWithVent.TubeSizeString &&
                 ricReceiverType == aiDestination.Model.AcousticOptionWithVent.RICReceiverTypeEnum &&
                 eid == aiDestination.Model.ModelAdapter.GetEngineeringInstrumentId()))
            {
                return;
            }

            var apiId = aiDestination.Model.AcousticPlumbingItem.Id;
            var defaultModelAcousticPlumbingId = aiDestination.Model.AvailableAcousticPlumbingCategories.DefaultCategory.DefaultItem.Id;

            IAcousticOption option;
            if (aiDestination.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Ric)
            {
                // The pickers are tried in order: the current plumbing id, then the model's
                // default plumbing id, then properties alone. Null at every step leaves the
                // current option unchanged.
                option =
                    RicPickAcousticOption(aiDestination, modelingVent, earpiece, earbud, apiId) ??
                    RicPickAcousticOption(aiDestination, modelingVent, earpiece, earbud, defaultModelAcousticPlumbingId) ??
                    RicPickAcousticOptionByProperties(aiDestination, modelingVent, earpiece, earbud);
            }
            else
            {
                if (connector == Connector.Unknown)
                {
                    // BTE options require a connector, so Unknown is rejected before any picker
                    // runs.
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "In SetAcousticOptionWithVent, BTE cannot accept a Connector of None (instrument: {0})", aiDestination.Definition.AudiologyInstrumentConfig));
                }

                option =
                    BtePickAcousticOption(aiDestination, connector, modelingVent, earpiece, earbud, tubeSize, apiId) ??
                    BtePickAcousticOption(aiDestination, connector, modelingVent, earpiece, earbud, tubeSize, defaultModelAcousticPlumbingId) ??
                    BtePickAcousticOptionByProperties(aiDestination, connector, modelingVent, earpiece, earbud, tubeSize);
            }

            if (option != null)
            {
                aiDestination.Model.AcousticOptionWithVent = option;
            }
        }

        /// <summary>
        /// Pick an acoustic option that most closely matches the parameters passed in. Generally, this option will not be exact because
        /// the options passed in will be previous selections or may not support that option. The acoustic option is used to determine ITC
        /// losses and limitations.
        /// </summary>
        /// <param name="aiDestination">Destination instrument</param>
        /// <param name="connector">Destination connector</param>
        /// <param name="modelingVent">Destination modeling vent Style</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="tubeSize">The tube name</param>
        /// <returns>A matching acoustic option</returns>
        private static IAcousticOption BtePickAcousticOptionByProperties(IAudiologyInstrument aiDestination, Connector connector, ModelingVent modelingVent, EarpieceType earpiece, EarbudType earbud, string tubeSize)
        {
            // An empty tubeSize acts as a wildcard; a null tubeSize throws.
            return aiDestination.Model.AvailableAcousticOptionsWithVent.FirstOrDefault(o =>
                o.Vent == modelingVent &&
                o.ConnectorType == connector &&
                o.EarpieceType == earpiece &&
                o.EarbudType == earbud &&
                (tubeSize.Length == 0 || o.TubeSizeString == tubeSize));
        }

        /// <summary>
        /// Pick an acoustic option that most closely matches the given parameters. First, attempt to match on the APID as well.
        /// </summary>
        /// <param name="aiDestination">Destination instrument</param>
        /// <param name="connector">Destination connector</param>
        /// <param name="modelingVent">Destination modeling vent Style</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="tubeSize">The tube name</param>
        /// <param name="apId">The API ID</param>
        /// <returns>A matching acoustic option</returns>
        private static IAcousticOption BtePickAcousticOption(IAudiologyInstrument aiDestination, Connector connector, ModelingVent modelingVent, EarpieceType earpiece, EarbudType earbud, string tubeSize, int apId)
        {
            return aiDestination.Model.AvailableAcousticOptionsWithVent.FirstOrDefault(o =>
                o.Vent == modelingVent &&
                o.ConnectorType == connector &&
                (tubeSize.Length == 0 || o.TubeSizeString == tubeSize) &&
                o.EarpieceType == earpiece &&
                o.EarbudType == earbud &&
                o.AcousticPlumbingItem.Id == apId);
        }

        /// <summary>
        /// Match the APID of an acoustic plumbing item.
        /// </summary>
        /// <param name="apiId">The API ID</param>
        /// <param name="acousticPlumbingItem">An acoustic plumbing item</param>
        /// <returns>True if the IDs match. Null if the plumbing item is null.</returns>
        private static bool? MatchApiId(int apiId, AcousticPlumbingItem acousticPlumbingItem)
        {
            // The nullable result lets callers treat a missing plumbing item differently from a
            // mismatch.
            return acousticPlumbingItem == null ? (bool?)null : acousticPlumbingItem.Id == apiId;
        }

        /// <summary>
        /// Pick an acoustic option that most closely matches the parameters passed in. Generally, this option will not be exact because
        /// the options passed in will be previous selections or may not support that option. The acoustic option is used to determine ITC
        /// losses and limitations.
        /// </summary>
        /// <param name="ai">Destination instrument</param>
        /// <param name="modelingVent">Modeling vent Style</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <returns>A matching acoustic option</returns>
        private static IAcousticOption RicPickAcousticOptionByProperties(IAudiologyInstrument ai, ModelingVent modelingVent, EarpieceType earpiece, EarbudType earbud)
        {
            return ai.Model.AvailableAcousticOptionsWithVent.FirstOrDefault(o => o.Vent == modelingVent && o.EarpieceType == earpiece && o.EarbudType == earbud);
        }

        /// <summary>
        /// Pick an acoustic option that most closely matches the parameters passed in. Generally, this option will not be exact because
        /// the options passed in will be previous selections or may not support that option. The acoustic option is used to determine ITC
        /// losses and limitations.
        /// </summary>
        /// <param name="ai">Destination instrument</param>
        /// <param name="modelingVent">Modeling vent Style</param>
        /// <param name="earpiece">The type of earpiece</param>
        /// <param name="earbud">The type of earbud</param>
        /// <param name="apiId">The api id describing the tube for the device</param>
        /// <returns>A matching acoustic option</returns>
        private static IAcousticOption RicPickAcousticOption(IAudiologyInstrument ai, ModelingVent modelingVent, EarpieceType earpiece, EarbudType earbud, int apiId)
        {
            return ai.Model.AvailableAcousticOptionsWithVent.FirstOrDefault(o => o.Vent == modelingVent && o.AcousticPlumbingItem.Id == apiId && o.EarpieceType == earpiece && o.EarbudType == earbud);
        }

        /// <summary>
        /// Finds the memory index in the source instrument that maps to the given destination memory index
        /// </summary>
        /// <param name="memoryIndex">Destination memory index</param>
        /// <param name="aiSource">Source instrument</param>
        /// <param name="aiDestination">Destination instrument</param>
        /// <returns>The matching source memory index, or -1 if there is none</returns>
        private int GetMatchingMemoryIndexInSourceInstrument(int memoryIndex, IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            var memoryAction = GetMemoryAction(memoryIndex, aiSource, aiDestination);
            switch (memoryAction)
            {
                case "Copy":
                    return memoryIndex;
                case "*Normal":
                    return aiSource.FindStarNormalMemoryIndex();
                case "Disabled":
                    return -1;
                case "Auto":
                    // For Auto, the first source memory with an Auto environment is used when both
                    // sides pair memories. Otherwise, with ATR on both sides, the first source
                    // memory that is AutoPhone or Auto is used.
                    if (aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.DualMemoryPair) && aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.DualMemoryPair))
                    {
                        foreach (var memory in aiSource.Memories)
                        {
                            if (memory.MemoryEnvironment == MemoryEnvironment.Auto)
                            {
                                return memory.MemoryIndex;
                            }
                        }
                    }

                    if (aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.MusicOverTelephone) && aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.MusicOverTelephone))
                    {
                        foreach (var memory in aiSource.Memories)
                        {
                            if (memory.MemoryEnvironment == MemoryEnvironment.AutoPhone || memory.MemoryEnvironment == MemoryEnvironment.Auto)
                            {
                                return memory.MemoryIndex;
                            }
                        }
                    }

                    return -1;
                // Null or unrecognised actions from the mappings file give -1, which callers treat
                // as no source memory.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Set destination memory environment and set the parameters accordingly through swap fit logic
        /// </summary>
        /// <param name="aiSource">Source HIA Audiology Instrument</param>
        /// <param name="aiDestination">Destination HIA Audiology Instrument</param>
        /// <param name="aiBestFit">Best fit HIA Audiology Instrument</param>
        private void SetDestinationMemories(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiBestFit)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Source={0},Target={1}", aiSource.Definition.AudiologyInstrumentConfig.CircuitFeaturePackageID, aiDestination.Definition.AudiologyInstrumentConfig.CircuitFeaturePackageID));

            // Iterate through the destination base memories and set settings from the closest matching based on the swap fit mappings
            IBestFit bestFit = BestFitServiceFactory.Create(aiDestination.Definition.AudiologyInstrumentConfig.ProductFamilyID);

            foreach (IMemory baseMem in aiDestination.BaseMemories)
            {
                int matchingMemoryIndex = GetMatchingMemoryIndexInSourceInstrument(baseMem.MemoryIndex, aiSource, aiDestination);
                bool destinationSupportsMic = aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.WindProgram);
                bool sourceSupportsMic = aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.WindProgram);

                // Memories mapped to a source memory are refit. The others are reset below.
                if (matchingMemoryIndex != -1 && baseMem.MemoryEnvironment != MemoryEnvironment.None)
                {
                    IMemory memory = aiSource.GetMemory(matchingMemoryIndex);

                    //Do a regular swapfit but then set fitted ranges to single target.
                    if (memory.IsMusicMemoryEnvironment(memory.MemoryEnvironment) && (destinationSupportsMic || sourceSupportsMic))
                    {
                        SetDestinationMusic(aiSource, aiDestination, baseMem, destinationSupportsMic, bestFit);
                    }
                    else
                    {
                        bestFit.Swapfit(aiSource, aiDestination, matchingMemoryIndex, baseMem.MemoryIndex);
                    }

                    // Tinnitus stimulus levels are matched after the memory refit, so the refit
                    // cannot overwrite them.
                    HandleInstrumentDifferencesForTinnitus(aiSource, aiDestination, matchingMemoryIndex, baseMem.MemoryIndex);
                }
                else
                {
                    // Set remaining unset base memories to default so that they become new memories with the new product
                    int starNormalDestination = aiDestination.FindStarNormalMemoryIndex();
                    // With exactly two memories the environment is kept and only re-based on the
                    // star normal memory; otherwise it is cleared to None.
                    if (aiDestination.Memories.Count != 2)
                    {
                        baseMem.SetEnvironment(MemoryEnvironment.None, starNormalDestination);
                    }
                    else
                    {
                        MemoryEnvironment activeEnvironment = baseMem.MemoryEnvironment;
                        baseMem.SetEnvironment(activeEnvironment, starNormalDestination);
                    }
                }
            }

            // Execute post-swapfit rules for StreamBoost, since we need to consider fallback behaviors that need to be changed on a case-by-case basis now.
            if (aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoStreamingMemory))
            {
                if (aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.StreamBoostPlus))
                {
                    this.RunStreamBoostPlusRules(aiSource, aiDestination, aiBestFit, bestFit);
                }
                else
                {
                    this.RunStreamBoostRules(aiSource, aiDestination, aiBestFit, bestFit);
                }
            }
        }

        /// <summary>
        /// Sets a destination memory to music and also forces it to be a single target.
        /// </summary>
        /// <param name="aiSource">Instrument that has the source values.</param>
        /// <param name="aiDestination">Instrument that has the destination values.</param>
        /// <param name="memory">The destination memory with the environment set.</param>
        /// <param name="destinationSupportsMusicMECOFeature">Indicates whether or not the destination supports the new Music/MECO plus features.</param>
        /// <param name="bestFit">Best fit service.</param>
        private void SetDestinationMusic(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IMemory memory, bool destinationSupportsMusicMECOFeature, IBestFit bestFit)
        {
            var sourceSingleFittingRules = aiDestination.ConstructTargetCreationParameters(memory.MemoryIndex, false);
            var singleFitDestInstrumentFittingMda = (IFittingMdaV1)aiDestination.FittingMDA;
            var singleFitTarget = new TargetManager(false)
            {
                Audiogram = singleFitDestInstrumentFittingMda.GetAudiogramCopy(true),
                Coupler = aiDestination.Model.Coupler,
            }.GetTarget(sourceSingleFittingRules);

            // With no target, the memory keeps its current fit.
            if (singleFitTarget == null)
            {
                return;
            }

            if (destinationSupportsMusicMECOFeature)
            {
                aiDestination.ClearMax2ccGainWithoutEnteringOCLCache();
                // Destinations with the newer music feature always use the product's own rule
                // instead of the source formula.
                singleFitTarget.FittingRule = aiDestination.Definition.
                            AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily() ? FittingFormula.Pelvitix : FittingFormula.Compor;
            }
            else
            {
                singleFitTarget.FittingRule = ((IFittingMdaV1)aiSource.FittingMDA).FittingFormula;
            }

            var bestFitPreferences = new BestFitPreferences
            {
                TargetFit = true,
                ExperienceManagerLevelChangeType = ExperienceManagerChangeType.TargetChange
            };

            bestFit.BestFitMemory(aiDestination, singleFitTarget, memory.MemoryIndex, bestFitPreferences, null);
            // The environment is re-applied after best fit, which rewrites the environment state
            // for this memory.
            memory.SetEnvironment(memory.MemoryEnvironment, memory.MemoryIndex, true, false);
        }

        /// <summary>
        /// Execute logic related to setting the "Stream Boost Memory" that is introduced in the ELOC product line
        /// </summary>
        /// <param name="aiSource">Old product source HIA instrument</param>
        /// <param name="aiDestination">Destination new product HIA instrument</param>
        /// <param name="aiBestFit">Destination product best fit instrument</param>
        /// <param name="bestfit">Best fit service.</param>
        private void RunStreamBoostPlusRules(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiBestFit, IBestFit bestfit)
        {
            var isSameProductFamilyGroup = aiSource.Definition.AudiologyInstrumentConfig.ProductFamily.GetProductFamilyGroup() ==
                aiDestination.Definition.AudiologyInstrumentConfig.ProductFamily.GetProductFamilyGroup();

            // First throws unless the destination has a memory flagged as auto-streaming. The
            // callers only get here when AutoStreamingMemory is supported.
            var streamManualMemory = aiDestination.Memories.First(m => m.IsAutoStreamingMemory);

            // Only execute this section of logic if the source instrument has E-Link 2 (otherwise swap-fit proceeds as normal)
            if (isSameProductFamilyGroup && aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoStreamingMemory))
            {
                var streamAutoMemory = aiSource.Memories.First(m => m.IsAutoStreamingMemory);
                var destinationBestFitMemory = aiBestFit.GetMemory(streamManualMemory.MemoryIndex);

                // Need to do mapping of memory adjustments correctly
                foreach (var streamManualAdj in streamManualMemory.Adjustments)
                {
                    var streamAutoAdj = streamAutoMemory.Adjustments[streamManualAdj.Name];

                    //Offsets
                    this.CopyAdjustmentPositionWithExclusionCheck(streamAutoAdj, streamManualAdj, destinationBestFitMemory.Adjustments[streamManualAdj.Name]);
                }

                // In order to declutter and unify "behind the scenes" processes for both manual and automatic, we make
                // the manual mirror the automatic
                bestfit.Swapfit(aiSource, aiDestination, streamAutoMemory.MemoryIndex, streamManualMemory.MemoryIndex);
            }
            else
            {
                // Otherwise the streaming memory gets the streaming environment and is best fit to its target
                streamManualMemory.MemoryEnvironment = MemoryEnvironment.iCom;

                var targetFittingRules = aiDestination.ConstructTargetCreationParameters(streamManualMemory.MemoryIndex, false);
                var destInstrumentFittingMda = (IFittingMdaV1)aiDestination.FittingMDA;
                var streamTarget = new TargetManager(false)
                {
                    Audiogram = destInstrumentFittingMda.GetAudiogramCopy(true),
                    Coupler = aiDestination.Model.Coupler,
                }.GetTarget(targetFittingRules);
                if (streamTarget != null)
                {
                    var fittingRules = ((IFittingMdaV1)aiSource.FittingMDA).FittingFormula;
                    // The source formula is used only when the destination family supports it;
                    // otherwise the destination's own formula is kept.
                    if (!CommonFunctions.IsFittingFormulaSupportedForProductFamily(aiDestination.Definition.AudiologyInstrumentConfig.ProductFamily, fittingRules))
                    {
                        fittingRules = ((IFittingMdaV1)aiDestination.FittingMDA).FittingFormula;
                    }

                    streamTarget.FittingRule = fittingRules;
                    bestfit.BestFitMemory(aiDestination, streamTarget, streamManualMemory.MemoryIndex, new BestFitPreferences { TargetFit = true, ExperienceManagerLevelChangeType = ExperienceManagerChangeType.TargetChange }, null);
                }
            }
        }

        /// <summary>
        /// Execute logic related to setting the "TrueLink Stream Boost Memory" that is introduced in the Harmony product line
        /// </summary>
        /// <param name="aiSource">Old product source HIA instrument</param>
        /// <param name="aiDestination">Destination new product HIA instrument</param>
        /// <param name="aiBestFit">Destination product best fit instrument</param>
        /// <param name="bestfit">Best fit service.</param>
        private void RunStreamBoostRules(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiBestFit, IBestFit bestfit)
        {
            // First, determine if we can even populate the TL memories
            var isSameProductFamilyGroup = aiSource.Definition.AudiologyInstrumentConfig.ProductFamily.GetProductFamilyGroup() ==
                aiDestination.Definition.AudiologyInstrumentConfig.ProductFamily.GetProductFamilyGroup();

            // Help determine state by checking "AutoStreamingEnabled" position value of destination
            var isExistingTL = aiDestination.Adjustments["AutoStreamingEnabled"] != null && aiDestination.Adjustments["AutoStreamingEnabled"].Position == 1;

            var streamManualMemory = aiDestination.Memories.First(m => m.IsAutoStreamingMemory);

            // Despite its name, this is true when both sides agree on per-memory microphone
            // support, whether both have it or neither does.
            var destinationStreamSupportsMicConfig = aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioStreamingMicrophonePerMemory) == aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioStreamingMicrophonePerMemory);

            // Only execute this section of logic if the source instrument has E-Link 2 (otherwise swap-fit proceeds as normal)
            if (isSameProductFamilyGroup && aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoStreamingMemory))
            {
                if (isExistingTL)
                {
                    var streamAutoMemory = aiSource.Memories.First(m => m.IsAutoStreamingMemory);
                    var destinationBestFitMemory = aiBestFit.GetMemory(streamManualMemory.MemoryIndex);

                    // Need to do mapping of memory adjustments correctly
                    foreach (var streamManualAdj in streamManualMemory.Adjustments)
                    {
                        // Audio Streaming mic setting must be copied from existing TL memory only if destination supports new memory structure (di,wind,mic+)
                        if (streamManualAdj.Name.Contains("AudioStreamingMicrophoneEnabledPerMemory") && destinationStreamSupportsMicConfig == false)
                        {
                            var streamManualAdjBF = destinationBestFitMemory.Adjustments[streamManualAdj.Name];
                            this.CopyAdjustmentPositionWithExclusionCheck(streamManualAdjBF, streamManualAdj, streamManualAdjBF);
                            continue;
                        }

                        var streamAutoAdj = streamAutoMemory.Adjustments[streamManualAdj.Name];

                        // TL memories should mirror the automatic
                        this.CopyAdjustmentPositionWithExclusionCheck(streamAutoAdj, streamManualAdj, destinationBestFitMemory.Adjustments[streamManualAdj.Name]);
                    }

                    // In order to declutter and unify "behind the scenes" processes for both manual and automatic, we make
                    // the manual mirror the automatic
                    bestfit.Swapfit(aiSource, aiDestination, streamAutoMemory.MemoryIndex, streamManualMemory.MemoryIndex);
                }
                else
                {
                    // A streaming-capable source without auto-streaming enabled leaves the
                    // destination streaming memory unused.
                    streamManualMemory.MemoryEnvironment = MemoryEnvironment.None;
                }
            }
            else
            {
                // The player/microphone path applies only within the same family group, when
                // auto-streaming is off and audio streaming or the cell-phone device is on.
                var playerMicEnabled = isSameProductFamilyGroup && !isExistingTL &&
                    (aiDestination.Adjustments["AudioStreamingEnabled"] != null && aiDestination.Adjustments["AudioStreamingEnabled"].Position == 1 || aiDestination.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null && aiDestination.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1);
                if (isSameProductFamilyGroup && (isExistingTL || playerMicEnabled))
                {
                    streamManualMemory.MemoryEnvironment = MemoryEnvironment.iCom;

                    var targetFittingRules = aiDestination.ConstructTargetCreationParameters(streamManualMemory.MemoryIndex, false);
                    var destInstrumentFittingMda = (IFittingMdaV1)aiDestination.FittingMDA;
                    var musicPlayerTarget = new TargetManager(false)
                    {
                        Audiogram = destInstrumentFittingMda.GetAudiogramCopy(true),
                        Coupler = aiDestination.Model.Coupler,
                    }.GetTarget(targetFittingRules);
                    if (musicPlayerTarget != null)
                    {
                        musicPlayerTarget.FittingRule = ((IFittingMdaV1)aiSource.FittingMDA).FittingFormula;
                        bestfit.BestFitMemory(aiDestination, musicPlayerTarget, streamManualMemory.MemoryIndex, new BestFitPreferences { TargetFit = true, ExperienceManagerLevelChangeType = ExperienceManagerChangeType.TargetChange }, null);
                    }
                }
                else
                {
                    // All other destinations (or legacy sources)  must have no environment assigned, always
                    streamManualMemory.MemoryEnvironment = MemoryEnvironment.None;
                }
            }
        }

        /// <summary>
        /// Checks instrument information between instruments to determine if instrument differences contributed to memories derived
        /// from instruments being different.  When this occurs, Tinnitus.
        /// </summary>
        /// <param name="aiSource">Source HIA Audiology Instrument</param>
        /// <param name="aiDestination">Destination HIA Audiology Instrument</param>
        /// <param name="sourceMemoryIndex">Source memory index</param>
        /// <param name="destinationMemoryIndex">Destination memory index</param>
        private void HandleInstrumentDifferencesForTinnitus(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, int sourceMemoryIndex, int destinationMemoryIndex)
        {
            if (!aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.Tinnitus) || !aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.Tinnitus))
            {
                return;
            }

            var sourceConfig = aiSource.Definition.AudiologyInstrumentConfig;
            var destConfig = aiDestination.Definition.AudiologyInstrumentConfig;

            // Stimulus levels are matched when family, style or matrix differ, or when two
            // Mic-shell devices have different plumbing.
            if (sourceConfig.ProductFamily != destConfig.ProductFamily
                || sourceConfig.Style != destConfig.Style
                || sourceConfig.Matrix != destConfig.Matrix
                || (sourceConfig.ShellCode == ShellCode.Mic && destConfig.ShellCode == ShellCode.Mic
                    && aiSource.Model.AcousticPlumbingItem.Id != aiDestination.Model.AcousticPlumbingItem.Id))
            {
                ((HIAInstrument)aiDestination).MatchTinnitusStimulusLevels(aiSource, sourceMemoryIndex, destinationMemoryIndex);
            }
        }

        /// <summary>
        /// Set default environments for the destination instrument
        /// All default memory profiles and available environments need to be set according to Defaults specifications
        /// </summary>
        /// <param name="aiSource">Old product source HIA instrument</param>
        /// <param name="aiDestination">Destination new product HIA instrument</param>
        /// <param name="aiDefaults">Destination default HIA instrument</param>
        private void SetDestinationEnvironments(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefaults)
        {
            int sourceStar = aiSource.FindStarNormalMemoryIndex();
            int destinationStar = aiDestination.FindStarNormalMemoryIndex(); //this is Default's * normal memory
            // A source star memory beyond the destination's base memory count falls back to index
            // 0.
            if (sourceStar >= aiDestination.BaseMemories.Count())
            {
                sourceStar = 0;
            }

            IMemory starDestination = aiDestination.GetMemory(sourceStar);
            bool matchingEnvFound = false;
            foreach (EnvironmentItem environment in starDestination.GetEnvironmentList().ToList())
            {
                if (environment.MemoryEnvironment == MemoryEnvironment.Normal)
                {
                    aiDestination.GetMemory(starDestination.MemoryIndex).SetEnvironment(MemoryEnvironment.Normal, destinationStar);
                    matchingEnvFound = true;
                    break;
                }
            }

            // If the candidate memory cannot take Normal, memory 0 is forced to Normal and becomes
            // the star reference.
            if (!matchingEnvFound)
            {
                aiDestination.Memories[0].SetEnvironment(MemoryEnvironment.Normal, destinationStar);
                sourceStar = 0;
            }

            foreach (IMemory memory in aiDestination.BaseMemories)
            {
                // GMR is looked up again on every pass, because the environment changes below can
                // move it.
                int gmr = GetMemoryUsingGMRinEnvironment(aiDestination);
                int matchingMemoryIndex = GetMatchingMemoryIndexInSourceInstrument(memory.MemoryIndex, aiSource, aiDestination);

                if (matchingMemoryIndex != -1)
                {
                    // A second automatic memory demotes any existing GMR memory to Normal, so only
                    // one remains.
                    if (gmr > -1 && memory.MemoryIndex != gmr && (aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironment == MemoryEnvironment.Auto || aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironment == MemoryEnvironment.AutoPhone))
                    {
                        aiDestination.GetMemory(gmr).SetEnvironment(MemoryEnvironment.Normal, sourceStar);
                    }

                    bool matchingEnv = false;
                    // For memory 0, an E2E phone-streaming source configuration is written as
                    // Normal.
                    if (memory.MemoryIndex == 0 && aiSource.GetMemory(matchingMemoryIndex).IsSetToE2EPhoneStreamingConfiguration())
                    {
                        ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.Normal);
                        matchingEnv = true;
                    }
                    else
                    {
                        foreach (EnvironmentItem environment in memory.GetEnvironmentList().ToList())
                        {
                            MemoryEnvironment env = aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironment;
                            if (environment.MemoryEnvironment == env)
                            {
                                aiDestination.GetMemory(memory.MemoryIndex).SetEnvironment(env, sourceStar);
                                matchingEnv = true;
                                break;
                            }
                        }
                    }

                    if (!matchingEnv)
                    {
                        if (aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironment == MemoryEnvironment.Auto || aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironment == MemoryEnvironment.AutoPhone)
                        {
                            // Typical to have GMR as last memory
                            if ((aiSource.BaseMemories.Count() == 2 && aiDestination.BaseMemories.Count() == 2) || aiSource.BaseMemories.Count() != aiDestination.BaseMemories.Count())
                            {
                                MemoryEnvironment env = aiDefaults.GetMemory(memory.MemoryIndex).MemoryEnvironment;
                                ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, env);
                            }
                            else
                            {
                                ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.None);
                            }
                        }
                        else if (aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironment == MemoryEnvironment.E2E || aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironmentType == MemoryEnvironmentType.Telecoil || aiSource.GetMemory(matchingMemoryIndex).MemoryEnvironmentType == MemoryEnvironmentType.Audio)
                        {
                            // Memory 0 must stay usable, so it becomes Normal. The other unmatched
                            // streaming or telecoil memories are cleared.
                            if (memory.MemoryIndex == 0)
                            {
                                ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.Normal);
                            }
                            else
                            {
                                ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.None);
                            }
                        }
                        else
                        {
                            ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.Normal);
                        }
                    }
                }
                else if (GetMemoryAction(memory.MemoryIndex, aiSource, aiDestination) == "Disabled")
                {
                    aiDestination.GetMemory(memory.MemoryIndex).SetEnvironment(MemoryEnvironment.None, sourceStar);
                    ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.None);
                }
                else
                {
                    int sourceBaseMemoriesCount = aiSource.BaseMemories.Count();
                    int destinationBaseMemoriesCount = aiDestination.BaseMemories.Count();

                    if (sourceBaseMemoriesCount == 2 && destinationBaseMemoriesCount == 2)
                    {
                        aiDestination.GetMemory(memory.MemoryIndex).SetEnvironment(MemoryEnvironment.None, sourceStar);
                        ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.None);
                    }

                    // A 2-memory source going to 4 memories clears the extra memory only if source
                    // memory 1 was unused.
                    if (sourceBaseMemoriesCount == 2 && destinationBaseMemoriesCount == 4)
                    {
                        if (aiSource.Memories[1].MemoryEnvironment == MemoryEnvironment.None)
                        {
                            aiDestination.GetMemory(memory.MemoryIndex).SetEnvironment(MemoryEnvironment.None, sourceStar);
                            ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.None);
                        }
                    }
                    else if (sourceBaseMemoriesCount == 4 && destinationBaseMemoriesCount == 2)
                    {
                        MemoryEnvironment env = aiDefaults.GetMemory(memory.MemoryIndex).MemoryEnvironment;
                        aiDestination.GetMemory(memory.MemoryIndex).SetEnvironment(env, sourceStar);
                        ((IFittingMdaV1)aiDestination.FittingMDA).SetMemoryEnvironment(memory.MemoryIndex, env);
                    }
                }
            }

            // Set the destination instrument (and best fit instrument) with the Normal Environment on Memory 1
            aiDefaults.GetMemory(aiDestination.FindStarNormalMemoryIndex()).SetEnvironment(MemoryEnvironment.Normal, 0);

            int gmrToBeUsed = GetMemoryUsingGMRinEnvironment(aiDefaults);
            if (gmrToBeUsed != -1)
            {
                // Reset the memory environment to None for any remaining memory that is set for GMR so that only one GMR remains on device
                aiDefaults.GetMemory(gmrToBeUsed).SetEnvironment(MemoryEnvironment.None, aiDestination.FindStarNormalMemoryIndex());
            }

            // ART  6858: Resetting the Automatic Memory Environment if not supported by the Destination instrument.
            // THis should happen after the above code
            foreach (IMemory memory in aiDestination.Memories)
            {
                var currentDestinationEnvironment = memory.MemoryEnvironment;
                var memoryEnvironment = currentDestinationEnvironment;
                // Without ATR on the defaults instrument, automatic environments become E2E when
                // telecoil or auto-streaming is present, and RemoteMic otherwise.
                if (memoryEnvironment.IsAutomaticMemoryEnvironment() && !aiDefaults.Definition.SupportsCircuitFeature(CircuitFeatures.MusicOverTelephone))
                {
                    if (aiDefaults.Definition.SupportsCircuitFeature(CircuitFeatures.MusicAutomaticTelephone) || aiDefaults.Definition.SupportsCircuitFeature(CircuitFeatures.AutoStreamingMemory))
                    {
                        memoryEnvironment = MemoryEnvironment.E2E;
                    }
                    else
                    {
                        memoryEnvironment = MemoryEnvironment.RemoteMic;
                    }
                }

                // Get the preferred environments and set the default memory to the destination
                List<EnvironmentItem> destinationEnvironments = memory.GetEnvironmentList().ToList();

                if (destinationEnvironments.Any(item => item.MemoryEnvironment == memoryEnvironment))
                {
                    aiDefaults.GetMemory(memory.MemoryIndex).SetEnvironment(memoryEnvironment, aiDestination.FindStarNormalMemoryIndex());
                    continue;
                }

                if (destinationEnvironments.Any(item => item.MemoryEnvironment == MemoryEnvironment.Normal))
                {
                    aiDefaults.GetMemory(memory.MemoryIndex).SetEnvironment(MemoryEnvironment.Normal, aiDestination.FindStarNormalMemoryIndex());
                    continue;
                }

                // With neither the wanted environment nor Normal available, the first listed
                // environment is used; an empty list throws.
                aiDefaults.GetMemory(memory.MemoryIndex).SetEnvironment(destinationEnvironments.First().MemoryEnvironment, aiDestination.FindStarNormalMemoryIndex());
            }
        }

        /// <summary>
        /// Retrieve the memory action based on mapping of source memory to destination memory
        /// </summary>
        /// <param name="memIndex">Memory index</param>
        /// <param name="aiSource">Source instrument</param>
        /// <param name="aiDestination">Destination instrument</param>
        /// <returns>The action to take</returns>
        private string GetMemoryAction(int memIndex, IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            // "4" is the layout code used when neither new DSM feature is present; "1" and "2"
            // mark the 4-memory and 3-memory layouts. These strings must match the Mem attributes
            // in the mappings file.
            string sourceMem = "4"; // Default to Star normal source memory
            if (aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.New4MemDsm))
            {
                sourceMem = "1";
            }
            else if (aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.New3MemDsm))
            {
                sourceMem = "2";
            }

            bool sourceTC = aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.MusicAutomaticTelephone) || aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.DualMemoryPair);
            bool sourceATR = aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.MusicOverTelephone);

            string destinationMem = "4";
            if (aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.New4MemDsm))
            {
                destinationMem = "1";
            }
            else if (aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.New3MemDsm))
            {
                destinationMem = "2";
            }

            bool destinationTC = aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.MusicAutomaticTelephone) || aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.DualMemoryPair);
            bool destinationATR = aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.MusicOverTelephone);

            return LookupMemoryActionsInXML(memIndex, sourceMem, sourceTC, sourceATR, destinationMem, destinationTC, destinationATR);
        }

        /// <summary>
        /// Lookup what to do with the memories from the XML file
        /// </summary>
        /// <param name="memIndex">The memory index</param>
        /// <param name="sourceMem">The source memory</param>
        /// <param name="sourceTC">Whether the source memory is telecoil</param>
        /// <param name="sourceATR">Whether the source memory is ATR</param>
        /// <param name="destinationMem">The destination memory</param>
        /// <param name="destinationTC">Whether the destination memory is telecoil</param>
        /// <param name="destinationATR">Whether the destination memory is ATR</param>
        /// <returns>The action to take</returns>
        private string LookupMemoryActionsInXML(int memIndex, string sourceMem, bool sourceTC, bool sourceATR, string destinationMem, bool destinationTC, bool destinationATR)
        {
            // The mappings file is loaded again on every call, and this runs once per memory in
            // several loops, so the cost grows with the number of memories.
            var doc = new XmlDocument();
            doc.Load(Path.Combine(SDKAppSettings.ConfigPath, "SwapFitMappings.xml"));
            // The query needs an exact match on destination and source memory layout plus the TC
            // and ATR flags, so each combination must have its own node in the mappings file.
            const string xmlBasePath = "SwapFitMappings/MemoryDestinations/MemoryDestination[@Mem='{0}'][@TC='{1}'][@ATR='{2}']/MemorySource[@Mem='{3}'][@TC='{4}'][@ATR='{5}']";
            // Boolean flags are lower-cased because XPath attribute comparison is case-sensitive
            // and bool.ToString() gives "True"/"False"; for example, TC=true must be written as
            // 'true'.
            var xmlPath = string.Format(CultureInfo.InvariantCulture, xmlBasePath, destinationMem, destinationTC.ToString().ToLower(CultureInfo.InvariantCulture), destinationATR.ToString().ToLower(CultureInfo.InvariantCulture), sourceMem, sourceTC.ToString().ToLower(CultureInfo.InvariantCulture), sourceATR.ToString().ToLower(CultureInfo.InvariantCulture));
            var node = doc.SelectSingleNode(xmlPath);
            if (node != null)
            {
                if (memIndex == 0)
                {
                    // Only memory indexes 0 to 3 map to the attributes M1Action to M4Action; any
                    // other index, or a missing node, yields null, which
                    // GetMatchingMemoryIndexInSourceInstrument treats as "no source memory" (-1).
                    return node.Attributes?["M1Action"].Value;
                }

                if (memIndex == 1)
                {
                    return node.Attributes?["M2Action"].Value;
                }

                if (memIndex == 2)
                {
                    return node.Attributes?["M3Action"].Value;
                }

                if (memIndex == 3)
                {
                    return node.Attributes?["M4Action"].Value;
                }
            }

            return null;
        }

        /// <summary>
        /// When enabled, copies the previous product's gesture over, otherwise just sets default gestures.
        /// </summary>
        /// <param name="aiSource">The source instrument that contains adjustments to be copied.</param>
        /// <param name="aiDefaults">The default instrument that contains an up-to-date Users Control manager.</param>
        private void CopySourceGestureInDefaultInstrument(IAudiologyInstrument aiSource, IAudiologyInstrument aiDefaults)
        {
            var sourceGestures = aiSource.UserControlManager.GestureAdjustments;
            var defaultGestures = aiDefaults.UserControlManager.GestureAdjustments;

            var transferType = UserControlTransferType.Unknown;

            foreach (var destinationGesture in defaultGestures)
            {
                var sourceGesture = sourceGestures.FirstOrDefault(g => g.Name == destinationGesture.Name);

                if (sourceGesture == null)
                {
                    continue;
                }

                transferType = GetUserControlSwapFitType(sourceGesture, destinationGesture);

                switch (transferType)
                {
                    case UserControlTransferType.DirectCopy:
                        // Gestures are copied into the defaults instrument first, so the later
                        // destination pass runs against up-to-date user controls.
                        DirectCopyGestureAdjustments(aiSource, aiDefaults, destinationGesture, sourceGesture);
                        break;
                    case UserControlTransferType.DestinationDefaultFunction:

                        SetFunctionToDefaultDestinationFunction(aiDefaults, destinationGesture, sourceGesture);
                        break;
                }
            }

            // Handle e2e settings
            SetE2EGestureControls(aiSource, aiDefaults);
        }

        /// <summary>
        /// Gets a collection of non-gesture, but still possibly user accessible volume control adjustments
        /// </summary>
        /// <param name="audiologyInstrument">The audiology instrument these adjustments belong to.</param>
        /// <returns>A collection of adjustment names representing the volume controls that are selectable via a means other than a physical gesture.</returns>
        private static IEnumerable<string> GetNonGestureVCAdjustments(IAudiologyInstrument audiologyInstrument)
        {
            var names = new List<string>
            {
                "DTMFVolumeControl",
                "DTMFVolumeControlEnabled",
                "RemoteOnlyVolumeControl",
                audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl) ? "ReserveGain" : "DigitalVCRange"
            };

            if (audiologyInstrument.Has(AudiologyFeature.DynamicDigitalVolumeControl))
            {
                names.Add("VolumeControlAttenuationLimit");
            }

            return names;
        }

        /// <summary>
        /// Sets the users control power off gesture, if needed.
        /// If the source has no power off gesture or its power off function is not available, and the destination has the power off
        /// function available, the destination gesture is set to power off.
        /// </summary>
        /// <param name="aiSource">The source audiology instrument to retrieve the gesture from.</param>
        /// <param name="aiDestination">The destination audiology instrument.</param>
        private void SetDestinationPowerOffUserControl(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            var sourcePowerOffGesture = aiSource.Adjustments["GestureExtendedPress"] as IGestureAdjustment;
            var destinationPowerOffGesture = aiDestination.Adjustments["GestureExtendedPress"] as IGestureAdjustment;

            // Position 21 is used as the power-off function's index in the gesture taper. Both
            // tapers need at least 22 states.
            if (sourcePowerOffGesture == null || !sourcePowerOffGesture.Taper.EnabledStates[21])
            {
                if (destinationPowerOffGesture != null && destinationPowerOffGesture.Taper.EnabledStates[21])
                {
                    destinationPowerOffGesture.PositionAsUserControlFunction = UserControlFunction.PowerOff;
                }
            }
        }

        /// <summary>
        /// Handles the actual copying of a gesture function and necessary related volume control information, when it is determined this should occur.
        /// </summary>
        /// <param name="sourceAdj">Source gesture adjustment</param>
        /// <param name="destAdj">Destination gesture adjustment></param>
        private void CopyAdjustmentPosition(IAdjustment sourceAdj, IAdjustment destAdj)
        {
            if (destAdj is IGestureAdjustment)
            {
                // Gesture functions are copied only if enabled on the destination; other
                // adjustments are copied unchecked.
                if (destAdj.Taper.EnabledStates[sourceAdj.Position])
                {
                    destAdj.Position = sourceAdj.Position;
                }
            }
            else
            {
                destAdj.Position = sourceAdj.Position;
            }
        }

        /// <summary>
        /// Depending on what user control functions are available between the two instruments, determines if the source device user controls should be migrated over to the destination device user controls.
        /// </summary>
        /// <param name="sourceAdjustment">The source device's user control</param>
        /// <param name="destinationAdjustment">The destination device's user control</param>
        /// <returns>A value indicating if the user controls are directly compatible</returns>
        private bool UserControlGesturesAreDirectlyCompatible(IAdjustment sourceAdjustment, IAdjustment destinationAdjustment)
        {
            var sourceAdjExists = sourceAdjustment != null;
            var destinationAdjExists = destinationAdjustment != null;

            // If neither instrument has the gesture, they are treated as compatible.
            if (!sourceAdjExists && !destinationAdjExists)
            {
                // state of gesture is the same because neither instrument has it
                return true;
            }

            if (sourceAdjExists && destinationAdjExists)
            {
                // the user control functions are compatible is the destination gesture has the user control function available for selection.  
                return destinationAdjustment.Taper.EnabledStates[sourceAdjustment.Position];
            }

            if (!sourceAdjExists)
            {
                return true;
            }

            // A gesture only on the source is compatible only when it is unassigned (position 0).
            return sourceAdjustment.Position == 0;
        }

        /// <summary>
        /// Determines the destination device's volume control behavior (in the form of two strings representing actionable values) given the source and desintation volume controls
        /// </summary>
        /// <param name="sourceVC">The source device's volume control gesture function</param>
        /// <param name="destinationVC">The Destination device's volume control gesture function</param>
        /// <param name="vcAction">out param action (Convert, ://Align Max, //Align Min, Remove, False)</param>
        /// <param name="switchMode">Out param switch mode (Switch, //Alt)</param>
        /// <param name="identicalSetting">Out param migration mode (retrieve value from old VC instead of determining behavior)</param>
        private void LookupVCActionsInXML(string sourceVC, string destinationVC, out string vcAction, out string switchMode, out string identicalSetting)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(SDKAppSettings.ConfigPath, "SwapFitMappings.xml"));
            const string xmlBasePath = "SwapFitMappings/VCDestinations/VCDestination[@Type='{0}']/VCSource[@Type='{1}']";
            var xmlPath = string.Format(CultureInfo.InvariantCulture, xmlBasePath, destinationVC, sourceVC);
            var node = doc.SelectSingleNode(xmlPath);
            // The VC mappings node and its VCAction and SwitchMode attributes must exist; a
            // missing pair makes node null and this line throws.
            vcAction = node.Attributes["VCAction"].Value;
            switchMode = node.Attributes["SwitchMode"].Value;

            if (node.Attributes["IdenticalSetting"] != null)
            {
                identicalSetting = node.Attributes["IdenticalSetting"].Value;
            }
            else
            {
                // An absent IdenticalSetting attribute is reported as an empty string rather than
                // null, so callers can compare without a null check.
                identicalSetting = "";
            }
        }

        /// <summary>
        /// Returns memory with the "Normal" equivalent memory environment for the instrument
        /// </summary>
        /// <param name="ai">Destination HIA Audiology Instrument</param>
        /// <returns>A memory</returns>
        private int GetMemoryUsingGMRinEnvironment(IAudiologyInstrument ai)
        {
            IMemory gmrMemory = ai.Memories.FirstOrDefault(m => (m.MemoryEnvironment == MemoryEnvironment.Auto || m.MemoryEnvironment == MemoryEnvironment.AutoPhone));

            // Returns the first memory with an Auto or AutoPhone environment, or -1 if there is
            // none.
            return gmrMemory?.MemoryIndex ?? -1;
        }

        #region Pre- and Post-Processing Steps

        /// <summary>
        /// Do swap fit pre-process things on the source instrument according to the needed logic
        /// </summary>
        /// <param name="aiSource">Source HIA audiology instrument</param>
        /// <param name="aiDestination">Destination HIA audiology instrument</param>
        private void DoSwapFitPreProcessingOnSourceInstrument(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            IFittingMdaV1 fittingMDASource = (IFittingMdaV1)aiSource.FittingMDA;
            // Directionality is turned off on active source memories when the destination lacks
            // it, so the later copy does not carry a setting the destination cannot honour.
            if (!aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.Directionality) && aiSource.Definition.SupportsCircuitFeature(CircuitFeatures.Directionality))
            {
                foreach (IMemory memory in aiSource.Memories)
                {
                    if (memory.Adjustments["Directionality"] != null && memory.Adjustments["Directionality"].Position != 0)
                    {
                        if (fittingMDASource.GetMemoryEnvironment(memory.MemoryIndex) == MemoryEnvironment.None)
                        {
                            continue;
                        }

                        memory.Adjustments["Directionality"].Position = 0;
                    }
                }
            }

            if (aiDestination.Adjustments["DynDirSwitchingThresholds"] == null && aiSource.Adjustments["DynDirSwitchingThresholds"] != null)
            {
                // Missing switching thresholds on the destination make the source go to the middle
                // of its taper; for example, a count of 7 gives 3.
                int midIndex = aiSource.Adjustments["DynDirSwitchingThresholds"].Taper.Count / 2;
                if (aiSource.Adjustments["DynDirSwitchingThresholds"].Position != midIndex)
                {
                    aiSource.Adjustments["DynDirSwitchingThresholds"].Position = midIndex;
                }
            }

            // Check if the destination instrument has the GR adjustment, if not then also check that the source instrument has the GR adjustment
            // if both conditions are true, then reset the GR to "Off" if memory is "On".  We do not need to worry about E2E here because it is two memories (ADAPT)
            if (aiDestination.Memories[0].Adjustments["WindNoiseGainReduction"] == null && aiSource.Memories[0].Adjustments["WindNoiseGainReduction"] != null)
            {
                foreach (IMemory memory in aiSource.Memories)
                {
                    // Every source memory is assumed to have the adjustment, because only memory 0
                    // was checked; a memory without it throws.
                    if (memory.Adjustments["WindNoiseGainReduction"].Position != 0)
                    {
                        if (fittingMDASource.GetMemoryEnvironment(memory.MemoryIndex) == MemoryEnvironment.None)
                        {
                            continue;
                        }

                        memory.Adjustments["WindNoiseGainReduction"].Position = 0;
                    }
                }
            }

            // Check if the destination instrument has the MGR adjustment, if not then also check that the source instrument has the MGR adjustment
            // if both conditions are true, then reset the MGR to "Off" if memory is "On".  We do not need to worry about E2E here because it is two memories (ADAPT)
            if (aiDestination.Memories[0].Adjustments["MachineNoiseGainReduction"] == null && aiSource.Memories[0].Adjustments["MachineNoiseGainReduction"] != null)
            {
                foreach (IMemory memory in aiSource.Memories)
                {
                    if (memory.Adjustments["MachineNoiseGainReduction"].Position != 0)
                    {
                        if (fittingMDASource.GetMemoryEnvironment(memory.MemoryIndex) == MemoryEnvironment.None)
                        {
                            continue;
                        }

                        memory.Adjustments["MachineNoiseGainReduction"].Position = 0;
                    }
                }
            }

            // A 2-memory source moving to 4 memories drops the last memory from rotation before
            // mapping.
            if (aiSource.Memories.Count == 2 && aiDestination.BaseMemories.Count() == 4 && aiSource.Adjustments["IncludeLastMemoryInRotation"] != null && aiSource.Adjustments["IncludeLastMemoryInRotation"].Position == 1)
            {
                aiSource.Adjustments["IncludeLastMemoryInRotation"].Position = 0;
            }
        }

        /// <summary>
        /// Perform indicator special case logic for "Improved speech" indicator; concentrating all of this logic here for now.
        /// </summary>
        /// <param name="aiSource">Source audiology instrument</param>
        /// <param name="aiDestination">Destination audiology instrument</param>
        /// <param name="aiDefaults">Default audiology instrument</param>
        private void PerformImprovedSpeechIndicatorBasedModifications(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefaults)
        {
            if (aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDigitalVolumeControl) && !aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDigitalVolumeControl))
            {
                if (!aiSource.IndicatorMgr.Indicators.ContainsKey(IndicatorID.Global))
                {
                    foreach (var globalIndicator in GetTrulinkStreamBoostMemoryIndicators(aiDestination))
                    {
                        globalIndicator.Enable.Position = aiDefaults.IndicatorMgr.Indicators[globalIndicator.ID].Enable.Position;
                        globalIndicator.Level.Position = aiDefaults.IndicatorMgr.Indicators[globalIndicator.ID].Level.Position;
                    }
                }

                foreach (var kv in aiSource.IndicatorMgr.Indicators)
                {
                    // Balance and volume indicators are only copied when both instruments agree on
                    // simultaneous balancing and VC. Otherwise HandleVCAndBalalancelIndicators
                    // deals with them.
                    if (!(kv.Key.IsBalanceIndicator() || kv.Key.IsVolumeIndicator()) || aiDestination.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl) == aiSource.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl))
                    {
                        if (!aiDestination.IndicatorMgr.Indicators.ContainsKey(kv.Key))
                        {
                            if (kv.Key == IndicatorID.AutomaticAndManual)
                            {
                                var memStreamTelMems = new[]
                                {
                                    IndicatorID.MemoryLevel1,
                                    IndicatorID.MemoryLevel2,
                                    IndicatorID.MemoryLevel3,
                                    IndicatorID.MemoryLevel4
                                };

                                var streamTel = aiSource.IndicatorMgr.Indicators.FirstOrDefault(r => r.Key == IndicatorID.Memory3).Value;

                                for (var i = 0; i < memStreamTelMems.Length; i++)
                                {
                                    if (aiDestination.IndicatorMgr.Indicators.ContainsKey(memStreamTelMems[i]))
                                    {

                                        // The loop index i is also used as the memory index, so
                                        // memStreamTelMems must stay in memory order.
                                        if (aiDestination.Memories[i].Enabled)
                                        {
                                            var curDest = aiDestination.IndicatorMgr.Indicators[memStreamTelMems[i]];
                                            curDest.Enable.Position = kv.Value.Enable.Position;

                                            // This is for streamboost, which supports old implied tel functionality
                                            if (aiDestination.Memories[i].MemoryEnvironment.IsAnyTypeOfTelephone() && streamTel != null)
                                            {
                                                curDest.Frequency.Position = streamTel.Frequency.Position;
                                                curDest.Level.Position = streamTel.Level.Position;

                                                // A missing streaming telephone alert falls back to
                                                // the AutomaticAndManual indicator's alert.
                                                curDest.Alert.Position = streamTel.Alert?.Position ?? kv.Value.Alert.Position;
                                            }
                                            else
                                            {
                                                curDest.Frequency.Position = kv.Value.Frequency.Position;
                                                // For voice source indicators, the level is set to
                                                // the taper position for value 70 instead of being
                                                // copied.
                                                curDest.Level.Position = kv.Value.IsVoice ? kv.Value.Level.Taper.FindPositionForValue(70) : kv.Value.Level.Position;
                                                curDest.Alert.Position = kv.Value.Alert.Position;
                                            }

                                        }
                                    }
                                }
                            }
                            else if (kv.Key == IndicatorID.Global)
                            {
                                foreach (var globalIndicator in GetTrulinkStreamBoostMemoryIndicators(aiDestination))
                                {
                                    globalIndicator.Enable.Position = kv.Value.Enable.Position;
                                    globalIndicator.Level.Position = kv.Value.Level.Position;
                                }
                            }
                        }
                        else
                        {
                            aiDestination.IndicatorMgr.Indicators[kv.Key].Enable.Position = kv.Value.Enable.Position;
                            aiDestination.IndicatorMgr.Indicators[kv.Key].Frequency.Position = kv.Value.Frequency.Position;
                            if (kv.Key == IndicatorID.PowerOn && aiDestination.IndicatorMgr.Indicators[kv.Key].IsChimes)
                            {
                                aiDestination.IndicatorMgr.Indicators[kv.Key].Level.Position = aiDefaults.IndicatorMgr.Indicators[kv.Key].Level.Position;
                            }
                            else
                            {
                                // Voice indicators on the destination keep the default level,
                                // because a copied source level may not suit voice prompts.
                                aiDestination.IndicatorMgr.Indicators[kv.Key].Level.Position = aiDestination.IndicatorMgr.Indicators[kv.Key].IsVoice ? aiDefaults.IndicatorMgr.Indicators[kv.Key].Level.Position : kv.Value.Level.Position;
                            }

                            if (aiDestination.IndicatorMgr.Indicators[kv.Key].Alert != null)
                            {
                                aiDestination.IndicatorMgr.Indicators[kv.Key].Alert.Position = kv.Value.Alert.Position;
                            }
                        }
                    }
                }
            }
            else if (!aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDigitalVolumeControl) && aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicDigitalVolumeControl))
            {
                // This special case is for when we're going from trulink to elink, and we want to map accordingly
                // We only copy valid indicator IDs
                foreach (var kv in aiDestination.IndicatorMgr.Indicators)
                {
                    if (!kv.Value.IsIndicatorAvailable)
                    {
                        continue;
                    }

                    if (!(kv.Key.IsBalanceIndicator() || kv.Key.IsVolumeIndicator()) || aiDestination.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl) == aiSource.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl))
                    {
                        if (!aiSource.IndicatorMgr.Indicators.ContainsKey(kv.Key))
                        {
                            if (kv.Key == IndicatorID.AutomaticAndManual)
                            {
                                var aiIndicators = aiSource.Memories.Where(x => x.MemoryEnvironment.IsAnyTypeOfTelephone()).Select(x => x.MemoryIndex).ToList();
                                var sourceIndicators = new List<IIndicator>();
                                foreach (var memPwrEnabledIndex in aiIndicators)
                                {
                                    // The indicator id is offset by 31 from the memory index to
                                    // reach the per-memory indicators; for example, memory index 0
                                    // gives (IndicatorID)31.
                                    sourceIndicators.Add(aiSource.IndicatorMgr.Indicators[(IndicatorID)(memPwrEnabledIndex + 31)]); // +31 to get mem 1/2/3/4
                                }

                                if (sourceIndicators.Count > 0)
                                {
                                    aiDestination.IndicatorMgr.Indicators[IndicatorID.Memory3].Enable.Position =
                                        sourceIndicators.Any(x => x.Enable.Position == 1) ? 1 : 0;
                                    aiDestination.IndicatorMgr.Indicators[IndicatorID.Memory3].Frequency.Position =
                                        aiDefaults.IndicatorMgr.Indicators[IndicatorID.Memory3].Frequency.Position;
                                    aiDestination.IndicatorMgr.Indicators[IndicatorID.Memory3].Level.Position =
                                        sourceIndicators.All(x => x.IsVoice) ? aiDefaults.IndicatorMgr.Indicators[IndicatorID.Memory3].Level.Position :
                                        sourceIndicators[0].Level.Position;
                                }

                                var sourceMemoryIndicators = aiSource.IndicatorMgr.Indicators.Where(r =>
                                    r.Value.Enable.Position == 1 &&
                                    (
                                        r.Key == IndicatorID.MemoryLevel1 ||
                                        r.Key == IndicatorID.MemoryLevel2 ||
                                        r.Key == IndicatorID.MemoryLevel3 ||
                                        r.Key == IndicatorID.MemoryLevel4)).Select(x => x.Value).Except(sourceIndicators).ToList();

                                if (sourceMemoryIndicators.Count > 0)
                                {
                                    kv.Value.Enable.Position = sourceMemoryIndicators.Any(x => x.Enable.Position == 1) ? 1 : 0;
                                    if (sourceMemoryIndicators.All(x => x.IsVoice))
                                    {
                                        // Speech without mem 3
                                        kv.Value.Frequency.Position = 5;
                                    }
                                    else if (sourceMemoryIndicators.All(x => !x.IsVoice))
                                    {
                                        // Non-speech without mem 3
                                        kv.Value.Frequency.Position = sourceMemoryIndicators.All(x => x.Frequency.Position == sourceMemoryIndicators[0].Frequency.Position) ? sourceMemoryIndicators[0].Frequency.Position : 3; // Mixed
                                    }
                                    else
                                    {
                                        kv.Value.Frequency.Position = aiDefaults.IndicatorMgr.Indicators[IndicatorID.AutomaticAndManual].Frequency.Position;
                                    }

                                    kv.Value.Level.Position = kv.Value.IsVoice ? aiDefaults.IndicatorMgr.Indicators[IndicatorID.AutomaticAndManual].Level.Position :
                                            sourceMemoryIndicators[0].Level.Position;
                                    if (kv.Value.Alert != null)
                                    {
                                        // Copying the alert position directly because the beep tone alert will not be enabled anyway
                                        kv.Value.Alert.Position = sourceMemoryIndicators.Any(x => x.Alert.Position == 1) ? 1 : 0;
                                    }
                                }
                            }
                            else if (kv.Key == IndicatorID.Global)
                            {
                                // This Global indicator is always enabled; its level comes from
                                // the first enabled source streaming indicator, or from the
                                // default if none is enabled.
                                kv.Value.Enable.Position = 1;
                                var sourceGlobalIndicator = GetTrulinkStreamBoostMemoryIndicators(aiSource).FirstOrDefault(x => x.Enable.Position == 1);

                                // The independent control behavior will not be preserved when migrating to products that don't have VC and BM indicators.
                                kv.Value.Level.Position = sourceGlobalIndicator != null ? sourceGlobalIndicator.Level.Position : aiDefaults.IndicatorMgr.Indicators[kv.Key].Level.Position;
                            }
                            else if (kv.Key == IndicatorID.Memory3)
                            {
                                // Stream and Tel
                                // ELINK -> TRULINK: There is no special case here.
                            }
                            else
                            {
                                var curIndDefaults = aiDefaults.IndicatorMgr.Indicators[kv.Key];
                                kv.Value.Enable.Position = curIndDefaults.Enable.Position;
                                kv.Value.Frequency.Position = curIndDefaults.Frequency.Position;
                                kv.Value.Level.Position = curIndDefaults.Level.Position;

                                // Copy over alert position
                                if (kv.Value.Alert != null)
                                {
                                    kv.Value.Alert.Position = curIndDefaults.Alert.Position;
                                }
                            }
                        }
                        else
                        {
                            kv.Value.Enable.Position = aiSource.IndicatorMgr.Indicators[kv.Key].Enable.Position;
                            kv.Value.Frequency.Position = aiSource.IndicatorMgr.Indicators[kv.Key].Frequency.Position;
                            kv.Value.Level.Position = kv.Value.IsVoice ? aiDefaults.IndicatorMgr.Indicators[kv.Key].Level.Position : aiSource.IndicatorMgr.Indicators[kv.Key].Level.Position;
                            if (kv.Value.Alert != null)
                            {
                                kv.Value.Alert.Position = aiSource.IndicatorMgr.Indicators[kv.Key].Alert.Position;
                            }
                        }
                    }
                }
            }

            HandleVCAndBalalancelIndicators(aiSource, aiDestination, aiDefaults);
        }

        /// <summary>
        /// Copies the volume control and balance indicator settings between instruments with differing indicator support
        /// </summary>
        /// <param name="source">source instrument</param>
        /// <param name="destination">the destination instrument</param>
        /// <param name="aidefaults">our defaults instrument</param>
        private static void HandleVCAndBalalancelIndicators(IAudiologyInstrument source, IAudiologyInstrument destination, IAudiologyInstrument aidefaults)
        {
            // When all VC indicators must be default, they were already reset in
            // SetBeepTonesToDefaultIfNecessary, so nothing more is mapped here.
            if (AllVCIndicatorAdjustmentsNeedsToBeDefault(source, destination))
            {
                return;
            }

            if (destination.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl) != source.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl))
            {
                foreach (var indicator in destination.IndicatorMgr.Indicators.Select(x => x.Value).Where(x => IndicatorGroupType.VC.GetRelatedIndicators().Contains(x.ID)))
                {
                    switch (indicator.ID)
                    {
                        // Convert elink/trulink to atr vc indicators
                        case IndicatorID.DigitalVolumeControlDecrease:
                        case IndicatorID.DigitalVolumeControlIncrease:
                        case IndicatorID.DigitalVolumeControlMax:
                            indicator.Enable.Position = source.IndicatorMgr.Indicators[indicator.ID].Enable.Position;
                            indicator.Frequency.Position = source.IndicatorMgr.Indicators[indicator.ID].Frequency.Position;
                            indicator.Level.Position = source.IndicatorMgr.Indicators[indicator.ID].Level.Position;
                            break;
                        case IndicatorID.GlobalDigitalVolumeControl:
                        case IndicatorID.GlobalAnalog1IncreaseB3:
                        case IndicatorID.GlobalAnalog1:
                            IIndicator indicatorRef;
                            if (source.UserControlManager.DeviceHasAnalogRotaryVolumeControl)
                            {
                                indicatorRef = aidefaults.IndicatorMgr.Indicators[indicator.ID];
                            }
                            else if (source.Has(AudiologyFeature.GlobalIndicator))
                            {
                                // Blue Moon:  For Global Analog1, use Analog1 indicator from source
                                indicatorRef = source.IndicatorMgr.Indicators[IndicatorID.GlobalAnalog1];
                            }
                            else
                            {
                                indicatorRef = source.IndicatorMgr.Indicators[IndicatorID.GlobalDigitalVolumeControl];
                            }

                            indicator.Enable.Position = indicatorRef.Enable.Position;
                            indicator.Frequency.Position = indicatorRef.Frequency.Position;
                            indicator.Level.Position = indicatorRef.Level.Position;
                            break;
                        default:
                            // Any VC-group indicator not listed here throws, so adding one to the
                            // VC group needs a matching case here.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                var indicatorsToSubset = destination.IndicatorMgr.Indicators.Select(x => x.Value).Where(x => IndicatorGroupType.BVC.GetRelatedIndicators().Contains(x.ID));
                if (destination.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl))
                {
                    // Flat move, we need to take the level to up/down
                    foreach (var indicator in indicatorsToSubset)
                    {
                        switch (indicator.ID)
                        {
                            case IndicatorID.BalanceRight:
                            case IndicatorID.BalanceRightB3:
                            case IndicatorID.BalanceLeft:
                            case IndicatorID.BalanceLeftB3:
                                var balanceIndicator = source.IndicatorMgr.BalanceIndicators.Contains(indicator.ID)
                                    ? source.IndicatorMgr.Indicators[indicator.ID]
                                    : aidefaults.IndicatorMgr.Indicators[indicator.ID];
                                indicator.Enable.Position = balanceIndicator.Enable.Position;
                                indicator.Frequency.Position = balanceIndicator.Frequency.Position;
                                indicator.Level.Position = balanceIndicator.Level.Position;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
                else
                {
                    foreach (var indicator in indicatorsToSubset)
                    {
                        switch (indicator.ID)
                        {
                            case IndicatorID.BalanceRight:
                            case IndicatorID.BalanceRightB3:
                            case IndicatorID.BalanceLeft:
                            case IndicatorID.BalanceLeftB3:

                                if (indicator.IsIndicatorAvailable && destination.IndicatorMgr.Indicators[GetEquivalentVolumeControlID(indicator.ID)].IsIndicatorAvailable)
                                {
                                    indicator.Enable.Position = destination.IndicatorMgr.Indicators[GetEquivalentVolumeControlID(indicator.ID)].Enable.Position;
                                }
                                else
                                {
                                    indicator.Enable.Position = indicator.IsIndicatorAvailable
                                        ? source.IndicatorMgr.Indicators[indicator.ID].Enable.Position
                                        : 0;
                                }

                                // Frequency and level always inherit from A/C ind, which will be available
                                indicator.Frequency.Position = destination.IndicatorMgr.Indicators[GetEquivalentVolumeControlID(indicator.ID)].Frequency.Position;
                                indicator.Level.Position = destination.IndicatorMgr.Indicators[GetEquivalentVolumeControlID(indicator.ID)].Level.Position;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            else if (destination.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl) == source.Has(AudiologyFeature.SimultaneousBallancingAndVolumeControl))
            {
                var reserveGainAdjustment = (IAdjustment)destination.Adjustments["VolumeControlIndicatorStyle"];
                // The same-feature path copies VC indicators only when the destination style value
                // is 2 and reserve gain positions match; both instruments must then have
                // ReserveGain, or the cast dereferences null.
                if (reserveGainAdjustment?.Value == 2 &&
                    ((IPositionAdjustment)source.Adjustments["ReserveGain"]).Position ==
                    ((IPositionAdjustment)destination.Adjustments["ReserveGain"]).Position)
                {
                    foreach (var indicator in destination.IndicatorMgr.Indicators.Select(x => x.Value).Where(x => IndicatorGroupType.VC.GetRelatedIndicators().Contains(x.ID)))
                    {
                        indicator.Enable.Position = source.IndicatorMgr.Indicators[indicator.ID].Enable.Position;
                        indicator.Frequency.Position = source.IndicatorMgr.Indicators[indicator.ID].Frequency.Position;
                        indicator.Level.Position = source.IndicatorMgr.Indicators[indicator.ID].Level.Position;
                    }
                }
            }
        }

        /// <summary>
        /// Helper method to get the "same" VC indicator, given its corresponding BM ID
        /// </summary>
        /// <param name="ID">The ID of the corresponding BM</param>
        /// <returns>The VC indicator ID</returns>
        private static IndicatorID GetEquivalentVolumeControlID(IndicatorID ID)
        {
            switch (ID)
            {
                case IndicatorID.BalanceRight:
                    return IndicatorID.DigitalVolumeControlDecrease;
                case IndicatorID.BalanceRightB3:
                    return IndicatorID.DigitalVolumeControlMax;
                case IndicatorID.BalanceLeft:
                    return IndicatorID.DigitalVolumeControlIncrease;
                case IndicatorID.BalanceLeftB3:
                    return IndicatorID.GlobalAnalog1;
                // Unlisted ids map to DigitalVolumeControlDecrease, the same as BalanceRight.
                default:
                    return IndicatorID.DigitalVolumeControlDecrease;
            }
        }

        /// <summary>
        /// Retrieves the streamboost memory indicators
        /// </summary>
        /// <param name="instrument">The instrument to use for the query</param>
        /// <returns>The collection of indicators that we care about</returns>
        private static IEnumerable<IIndicator> GetTrulinkStreamBoostMemoryIndicators(IAudiologyInstrument instrument)
        {
            List<IndicatorID> trulinStreamboostIndicators = new List<IndicatorID>(new[] { IndicatorID.AllMemories, IndicatorID.AifMemories });
            return instrument.IndicatorMgr.Indicators.Select(x => x.Value).Where(x => trulinStreamboostIndicators.Contains(x.ID));
        }

        /// <summary>
        /// Update the indicator states only when the parent indicator is enabled and visible
        /// </summary>
        /// <param name="ai">The audiology instrument from which to reconcile all indicator states.</param>
        private void ReconcileIndicatorStates(IAudiologyInstrument ai)
        {
            // Recalculate the global state since it hasn't been recalculated since it was initially loaded
            ai.IndicatorMgr.RecalcGlobal();

            // Individual states are recalculated only for indicators that are enabled, after the
            // global state is refreshed.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AllIndicators))
            {
                // Assume if the destination supports all indicators that the destination was just loaded and global indicator state has just been recalculated
                // recalculate some individual indicator states
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.Memory3) && ai.IndicatorMgr.Indicators[IndicatorID.Memory3].Enable.Position == 1)
                {
                    ((IndicatorBase)ai.IndicatorMgr.Indicators[IndicatorID.Memory3]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ai.FittingMDA).PediatricGroup);
                }

                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.AutomaticAndManual) && ai.IndicatorMgr.Indicators[IndicatorID.AutomaticAndManual].Enable.Position == 1)
                {
                    ((IndicatorBase)ai.IndicatorMgr.Indicators[IndicatorID.AutomaticAndManual]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ai.FittingMDA).PediatricGroup);
                }

                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.AudioStreaming) && ai.IndicatorMgr.Indicators[IndicatorID.AudioStreaming].Enable.Position == 1)
                {
                    ((IndicatorBase)ai.IndicatorMgr.Indicators[IndicatorID.AudioStreaming]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ai.FittingMDA).PediatricGroup);
                }

                List<string> sidesLinked = new List<string>();
                if (ai.UserControlManager.SidesLinkedForE2EMemoryControl)
                {
                    sidesLinked.Add("Memory");
                }
                if (ai.UserControlManager.SidesLinkedForE2EVolumeControl)
                {
                    sidesLinked.Add("Volume");
                }
                if (ai.UserControlManager.SidesLinkedForE2ETinnitusControl)
                {
                    sidesLinked.Add("Tinnitus");
                }
                if (ai.UserControlManager.SidesLinkedForE2EMuteControl)
                {
                    sidesLinked.Add("Mute");
                }
                // The linked-side names must match the strings the indicator manager expects.
                ai.IndicatorMgr.CommonIndicatorUpdateFunction(ai, sidesLinked, true);

                //Check for changes in the curves data that should affect the indicator states
                //after all other indicators have been handled, to make sure the state is complete.
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.DigitalVolumeControlDecrease))
                {
                    var enablePosition = ai.IndicatorMgr.Indicators[IndicatorID.DigitalVolumeControlDecrease].Enable.Position;
                    if (enablePosition == 1)
                    {
                        CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ai, true, false);
                    }
                }

                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.BalanceRight))
                {
                    var enablePosition = ai.IndicatorMgr.Indicators[IndicatorID.BalanceRight].Enable.Position;
                    if (enablePosition == 1)
                    {
                        CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForBalanceIndicators(ai, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Carries out specific workflows for instruments that support the "Individual non gesture controlled memory".
        /// This includes copying the settings into that memory.
        /// </summary>
        /// <param name="aiSource">The source instrument in the transaction.</param>
        /// <param name="aiDestination">The destination instrument in the transaction.</param>
        /// <param name="aiDefaults">The factory defualt instrument.</param>
        private void ConfigureNonVisibleMemories(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefaults)
        {
            var destination = aiDestination as HIAInstrument;
            if (aiDestination.Has(AudiologyFeature.IndividualNonGestureControlledMemorySupport))
            {
                // The star normal memory is copied into the temporary memory only for HIA
                // instruments; otherwise the cast gives null and nothing happens.
                destination?.CopyStarNormalToiOSTemporaryMemory();
            }
        }

        private void DoSwapFitPostProcessingForSpecificAdjustments(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefault)
        {
            this.ProcessSpecialRulesForNaturalEarAdjustment(aiSource, aiDestination, aiDefault);
        }

        private void ProcessSpecialRulesForNaturalEarAdjustment(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefault)
        {
            var isNaturalEarAdjustmentValid = aiSource.GetMemory(0).Adjustments["NaturalEarEnabled"] != null
                && aiDestination.GetMemory(0).Adjustments["NaturalEarEnabled"] != null;
            // Despite its name, this flag is true whenever source and destination product types
            // differ.
            var isDestinationProductTypeCIM = aiSource.Definition.AudiologyInstrumentConfig.Style.ConvertToProductType() != aiDestination.Definition.AudiologyInstrumentConfig.Style.ConvertToProductType();
            if (isNaturalEarAdjustmentValid && isDestinationProductTypeCIM)
            {
                // Memories with environment None are skipped, so unused memories keep whatever
                // NaturalEar position they already had.
                foreach (var memory in aiDestination.Memories.Where(x => x.MemoryEnvironment != MemoryEnvironment.None))
                {
                    memory.Adjustments["NaturalEarEnabled"].Position = aiDefault.GetMemory(memory.MemoryIndex).Adjustments["NaturalEarEnabled"].Position;
                }
            }
        }

        /// <summary>
        /// Do swap fit post-process things on the destination instrument according to the needed logic
        /// </summary>
        /// <param name="aiSource">Source HIA audiology instrument</param>
        /// <param name="aiDestination">Destination HIA audiology instrument</param>
        /// <param name="aiDefault">Default HIA instrument</param>
        private void DoSwapFitPostProcessingForMissingAdjustments(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefault)
        {
            EngineeringInstrument eiDestination = ((HIAInstrument)aiDestination).EngineeringInstrument;
            EngineeringInstrument eiSource = ((HIAInstrument)aiSource).EngineeringInstrument;
            EngineeringInstrument eiDefault = ((HIAInstrument)aiDefault).EngineeringInstrument;

            if (aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.DualMemoryPair) || aiDestination.Definition.SupportsCircuitFeature(CircuitFeatures.MusicOverTelephone))
            {
                // TC/ATR/None Must Support ATRSimulation
                // if ATR Sim wasn't available and was set to ATR, change to TC
                if (eiDestination.FirmwareData.ParamExists(MemoryTypeID.Global_Memory2, ParamIdentifier.ATRSimulation, 0) &&
                    (eiDestination.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.ATRSimulation) == 0))
                {
                    // Destinations with DualMemoryPair or MusicOverTelephone get ATRSimulation 1;
                    // all others get 0 in the branch below.
                    eiDestination.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.ATRSimulation, 0, 1);
                }
            }
            else
            {
                // TC/ATR/None Must Support ATRSimulation
                // if ATR Sim was available and was set to TC, change to ATR
                if (eiDestination.FirmwareData.ParamExists(MemoryTypeID.Global_Memory2, ParamIdentifier.ATRSimulation, 0) &&
                    (eiDestination.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.ATRSimulation) == 1))
                {
                    eiDestination.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.ATRSimulation, 0, 0);
                }
            }

            // Check if the destination instrument has the GR adjustment, if not then also check that the source instrument
            // has the GR adjustment.  If a source WNGR is not present, but the destination does, SET the destination to the defaults.
            double value;
            // Only memory 0 is checked, on the assumption that the adjustment is either present in
            // every memory or absent from all.
            if (aiDestination.Memories[0].Adjustments["WindNoiseGainReduction"] == null && aiSource.Memories[0].Adjustments["WindNoiseGainReduction"] != null)
            {
                // The default's CurrentMemory value is written to the current memory and to all
                // three iCom memories so they stay consistent.
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.GlobalWindNoiseGainReductionValue, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.GlobalWindNoiseGainReductionValue);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.GlobalWindNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.GlobalWindNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.GlobalWindNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.GlobalWindNoiseGainReductionValue, value);
                }

                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.WindNoiseGainReductionValue, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.WindNoiseGainReductionValue);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.WindNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.WindNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.WindNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.WindNoiseGainReductionValue, value);
                }
            }

            // Check if the destination instrument has the MGR adjustment, if not then also check that the source instrument
            // has the MGR adjustment.  If a source MGR is not present, but the destination does, SET the destination to the defaults.
            if (aiDestination.Memories[0].Adjustments["MachineNoiseGainReduction"] == null && aiSource.Memories[0].Adjustments["MachineNoiseGainReduction"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.GlobalMachineNoiseGainReductionValue, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.GlobalMachineNoiseGainReductionValue);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.GlobalMachineNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.GlobalMachineNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.GlobalMachineNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.GlobalMachineNoiseGainReductionValue, value);
                }

                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.MachineNoiseGainReductionValue, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MachineNoiseGainReductionValue);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MachineNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.MachineNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.MachineNoiseGainReductionValue, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.MachineNoiseGainReductionValue, value);
                }
            }

            // HIAROX-102: If MicrophoneNoiseReduction is not present on the destination, but present on the source, copy from default.
            if (aiDestination.Memories[0].Adjustments["SingleMicNoiseReduction"] == null && aiSource.Memories[0].Adjustments["SingleMicNoiseReduction"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.MemNoiseReductionGlobal_MNR_756, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MemNoiseReductionGlobal_MNR_756);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MemNoiseReductionGlobal_MNR_756, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.MemNoiseReductionGlobal_MNR_756, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.MemNoiseReductionGlobal_MNR_756, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.MemNoiseReductionGlobal_MNR_756, value);
                }

                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.NoiseReductionGlobalSingleMic_MNR_785, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.NoiseReductionGlobalSingleMic_MNR_785);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.NoiseReductionGlobalSingleMic_MNR_785, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.NoiseReductionGlobalSingleMic_MNR_785, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.NoiseReductionGlobalSingleMic_MNR_785, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.NoiseReductionGlobalSingleMic_MNR_785, value);
                }

                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.MnrSpeechInNoise_MNR_760, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MnrSpeechInNoise_MNR_760);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MnrSpeechInNoise_MNR_760, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.MnrSpeechInNoise_MNR_760, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.MnrSpeechInNoise_MNR_760, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.MnrSpeechInNoise_MNR_760, value);
                }

                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.MnrActive_MNR_1501, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MnrActive_MNR_1501);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.MnrActive_MNR_1501, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.MnrActive_MNR_1501, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.MnrActive_MNR_1501, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.MnrActive_MNR_1501, value);
                }
            }

            // If we have an E2EWindNoiseManagement on the source but not the destination
            if (aiDestination.Adjustments["E2EWindNoiseManagementEnabled"] == null && aiSource.Adjustments["E2EWindNoiseManagementEnabled"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EWindNoiseManagementEnabledDefaultAction, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EWindNoiseManagementEnabledDefaultAction);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EWindNoiseManagementEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.E2EWindNoiseManagementEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.E2EWindNoiseManagementEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.E2EWindNoiseManagementEnabledDefaultAction, value);
                }
            }

            // If we have an E2E Machine Noise Enabled on the source but not the destination
            if (aiDestination.Adjustments["E2EMachineNoiseEnabled"] == null && aiSource.Adjustments["E2EMachineNoiseEnabled"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EMachineNoiseEnabledDefaultAction, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EMachineNoiseEnabledDefaultAction);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EMachineNoiseEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.E2EMachineNoiseEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.E2EMachineNoiseEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.E2EMachineNoiseEnabledDefaultAction, value);
                }
            }

            // If we have an E2E MECO on the source but not the destination
            if (aiDestination.Adjustments["E2EDynamicDirectionalityEnabled"] == null && aiSource.Adjustments["E2EDynamicDirectionalityEnabled"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction, value);
                }

                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.CurrentMemory, ParamIdentifier.typicalMode_8867, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.typicalMode_8867);
                    eiDestination.SetParamValue(MemoryTypeID.CurrentMemory, ParamIdentifier.typicalMode_8867, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom1Memory, ParamIdentifier.typicalMode_8867, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom2Memory, ParamIdentifier.typicalMode_8867, value);
                    eiDestination.SetParamValue(MemoryTypeID.iCom3Memory, ParamIdentifier.typicalMode_8867, value);
                }
            }

            // If we have an E2E VC on the source but not the destination
            if (aiDestination.Adjustments["E2EVolumeControlEnabled"] == null && aiSource.Adjustments["E2EVolumeControlEnabled"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.Global_Memory2, ParamIdentifier.E2EVolumeControlDefaultAction, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.E2EVolumeControlDefaultAction);
                    eiDestination.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.E2EVolumeControlDefaultAction, value);
                }

                // When destination device doesn't have VC at all (Linea4, LinIX)
                // If only have 2 memories (all VC indicators are false)
                if (!aiDestination.VolumeControlManager.IsAnyVolumeControlEnabled)
                {
                    // E2E vcBmethod applies for Linea2 and iConnect (Linea3), we need to disable all VC indicator
                    if (aiDestination.Adjustments["VCMaxBeepTonesEnabled"] != null)
                    {
                        aiDestination.Adjustments["VCMaxBeepTonesEnabled"].Position = 0;
                    }

                    if (aiDestination.Adjustments["VCMinBeepTonesEnabled"] != null)
                    {
                        aiDestination.Adjustments["VCMinBeepTonesEnabled"].Position = 0;
                    }

                    if (aiDestination.Adjustments["VCIncreaseBeepTonesEnabled"] != null)
                    {
                        aiDestination.Adjustments["VCIncreaseBeepTonesEnabled"].Position = 0;
                    }

                    if (aiDestination.Adjustments["VCDecreaseBeepTonesEnabled"] != null)
                    {
                        aiDestination.Adjustments["VCDecreaseBeepTonesEnabled"].Position = 0;
                    }

                    if (aiDestination.Adjustments["VCIntermediateBeepTonesEnabled"] != null)
                    {
                        aiDestination.Adjustments["VCIntermediateBeepTonesEnabled"].Position = 0;
                    }

                    // This is a very special case here when destination has no VC indicators at all, need to turn off Global VC Indicator
                    // and reset to factory
                    if (aiDestination.Adjustments["VolumeControlBeepTonesEnabled"] != null)
                    {
                        aiDestination.Adjustments["VolumeControlBeepTonesEnabled"].Position = 0;
                    }
                }
            }

            // If we have an E2E Memories on the source but not the destination
            if (aiDestination.Adjustments["E2EMemoriesEnabled"] == null && aiSource.Adjustments["E2EMemoriesEnabled"] != null)
            {
                if (eiDefault.FirmwareData.ParamExists(MemoryTypeID.Global_Memory2, ParamIdentifier.E2EMemoryDefaultAction, 0))
                {
                    value = eiDefault.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.E2EMemoryDefaultAction);
                    eiDestination.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.E2EMemoryDefaultAction, value);
                }
            }

            // HIAROX-337: Always clear out shell materials/colors/remote and apply the default
            if (IAudiologyInstrumentExtensions.CheckInstruments(AudiologyFeature.ShellMaterialsPropertyMenu, aiSource, aiDestination) == IAudiologyInstrumentExtensions.CheckInstrumentsResult.NotSameBehavior)
            {
                if (eiDestination.FirmwareData.ParamExists(MemoryTypeID.CrossEnvironment, ParamIdentifier.ShellColorChange, 0))
                {
                    eiDestination.SetParamValue(MemoryTypeID.CrossEnvironment, ParamIdentifier.ShellColorChange, 0, 0);
                    eiDestination.SetParamValue(MemoryTypeID.CrossEnvironment, ParamIdentifier.ExternalMaterial, 0, 0);
                    eiDestination.SetParamValue(MemoryTypeID.CrossEnvironment, ParamIdentifier.MatchShellMaterial, 0, 0);
                }

                if (eiDestination.FirmwareData.ParamExists(MemoryTypeID.CrossEnvironment, ParamIdentifier.ShellColorChange3, 0))
                {
                    eiDestination.SetParamValue(MemoryTypeID.CrossEnvironment, ParamIdentifier.ShellColorChange3, 0, 0);
                    eiDestination.SetParamValue(MemoryTypeID.CrossEnvironment, ParamIdentifier.ExternalMaterial3, 0, 0);
                    eiDestination.SetParamValue(MemoryTypeID.CrossEnvironment, ParamIdentifier.MatchShellMaterial3, 0, 0);
                }

                var desinationAsMda = aiDestination.FittingMDA as IFittingMdaV2;
                if (desinationAsMda != null)
                {
                    // instaperm the loss of the remote parameters
                    desinationAsMda.DisplayPair = 0;
                }
            }

            // Copy AAA Gain Offset and Vector adjustments, only if both sides are Pt 4
            if (IAudiologyInstrumentExtensions.SupportedByBoth(AudiologyFeature.AutomaticAcclimatization, aiSource, aiDestination))
            {
                SwapAutoAccGainOffsetsAndVectors(aiSource, aiDestination);

                // Copy the Auto Acc Attenuation
                double destinationAutoAccGainOffset = eiSource.GetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAttenuation_9251, 0);
                eiDestination.SetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAttenuation_9251, 0, destinationAutoAccGainOffset);

                // Copy the Auto Acc Start
                // If the source scale exactly matches the destination, then just move on.
                if (eiSource.FirmwareData.GetParamDefinition(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAutoAccletStart_9252, 0).MaxValue == eiDestination.FirmwareData.GetParamDefinition(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAutoAccletStart_9252, 0).MaxValue)
                {
                    double st1 = eiSource.GetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAutoAccletStart_9252, 0);
                    eiDestination.SetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAutoAccletStart_9252, 0, st1);
                }
                else
                {
                    // Otherwise, interpolate to move to protect against pinning
                    double canadaGoose = 0;
                    double st1 = eiSource.GetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAutoAccletStart_9252, 0);
                    // The start is rescaled as a fraction of the algorithmic time constant; for
                    // example, a start of 30 with a source constant of 60 gives 0.5, and with a
                    // destination constant of 100 this becomes floor(50) = 50.
                    double scaleVectorPercent = st1 / eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.AlgorithmicTimeConstant, 0);
                    // A fraction of 1 or more, including a start equal to the constant, leaves
                    // canadaGoose at 0, so the destination start is written as zero. A source
                    // constant of 0 gives infinity or NaN here, which also falls through to 0.
                    if (scaleVectorPercent < 1)
                    {
                        canadaGoose = scaleVectorPercent * eiDestination.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.AlgorithmicTimeConstant, 0);
                        // Rounding down keeps the rescaled start at or below the destination
                        // scale.
                        canadaGoose = Convert.ToDouble(Math.Floor((canadaGoose)), CultureInfo.InvariantCulture);
                    }

                    eiDestination.SetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.AutoAccAutoAccletStart_9252, 0, canadaGoose);
                }
            }
            else if (IAudiologyInstrumentExtensions.CheckInstruments(AudiologyFeature.AutomaticAcclimatization, aiSource, aiDestination) == IAudiologyInstrumentExtensions.CheckInstrumentsResult.SupportedByDestinationOnly)
            {
                ((HIAInstrument)aiDestination).ResetAutoAcclimatization();
            }
        }

        /// <summary>
        /// Helper method to keep the code above readable for Gain Offset and Vector copying
        /// </summary>
        /// <param name="eiSource">Source EI</param>
        /// <param name="eiDest">Destination EI</param>
        /// <param name="indexSource">Source Index</param>
        /// <param name="indexDest">Destination Index</param>
        private void CopyGainOffsetsAndVectors(EngineeringInstrument eiSource, EngineeringInstrument eiDest, int indexSource, int indexDest)
        {
            double s = eiSource.GetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.ChannelGainOffset_9236, indexSource);
            eiDest.SetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.ChannelGainOffset_9236, indexDest, s);

            double t = eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticMaxNeighborRule, indexSource);
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticMaxNeighborRule, indexDest, t);

            double v0 = eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC1, indexSource);
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC1, indexDest, v0);

            double v1 = eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC2, indexSource);
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC2, indexDest, v1);

            double v2 = eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL1, indexSource);
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL1, indexDest, v2);

            double v3 = eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL2, indexSource);
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL2, indexDest, v3);

            double v4 = eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL3, indexSource);
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL3, indexDest, v4);
        }

        /// <summary>
        /// Helper method to keep the code above readable for Gain Offset and Vector copying
        /// </summary>
        /// <param name="eiSource">Source EI</param>
        /// <param name="eiDest">Destination EI</param>
        /// <param name="indexSource">Source Index</param>
        /// <param name="indexDest">Destination Index</param>
        private void CopyGainOffsetsAndVectors(EngineeringInstrument eiSource, EngineeringInstrument eiDest, int[] indexSource, int indexDest)
        {
            double averageAahaGainOffset = 0;
            foreach (var i in indexSource)
            {
                averageAahaGainOffset += eiSource.GetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.ChannelGainOffset_9236, i);
            }

            // Division by indexSource.Length needs a non-empty array; every call in this file
            // passes two or three indexes.
            averageAahaGainOffset /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.jillian3_11, ParamIdentifier.ChannelGainOffset_9236, indexDest, averageAahaGainOffset);

            double averageGainOffset = 0;
            foreach (var indexSourceItem in indexSource)
            {
                averageGainOffset += eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticMaxNeighborRule, indexSourceItem);
            }

            averageGainOffset /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticMaxNeighborRule, indexDest, averageGainOffset);

            double averageVecTc1 = 0;
            foreach (var indexSourceItem in indexSource)
            {
                averageVecTc1 += eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC1, indexSourceItem);
            }

            averageVecTc1 /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC1, indexDest, averageVecTc1);

            double averageVecTc2 = 0;
            foreach (var indexSourceItem in indexSource)
            {
                averageVecTc2 += eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC2, indexSourceItem);
            }

            averageVecTc2 /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecTC2, indexDest, averageVecTc2);

            double averageVecAl1 = 0;
            foreach (var indexSourceItem in indexSource)
            {
                averageVecAl1 += eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL1, indexSourceItem);
            }

            averageVecAl1 /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL1, indexDest, averageVecAl1);

            double averageVecAl2 = 0;
            foreach (var indexSourceItem in indexSource)
            {
                averageVecAl2 += eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL2, indexSourceItem);
            }

            averageVecAl2 /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL2, indexDest, averageVecAl2);

            double averageVecAl3 = 0;
            foreach (var indexSourceItem in indexSource)
            {
                averageVecAl3 += eiSource.GetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL3, indexSourceItem);
            }

            averageVecAl3 /= indexSource.Length;
            eiDest.SetParamValue(MemoryTypeID.Global_Memory2, ParamIdentifier.StaticVecAL3, indexDest, averageVecAl3);
        }

        /// <summary>
        /// Copy the AAA gain offsets and vectors from the source to the destination
        /// </summary>
        /// <param name="aiSource">Source HIA audiology instrument</param>
        /// <param name="aiDest">Destination HIA audiology instrument</param>
        private void SwapAutoAccGainOffsetsAndVectors(IAudiologyInstrument aiSource, IAudiologyInstrument aiDest)
        {
            // Get direct reference to the engineering instrument to avoid UI side-effects.
            EngineeringInstrument eiDest = ((HIAInstrument)aiDest).EngineeringInstrument;
            EngineeringInstrument eiSource = ((HIAInstrument)aiSource).EngineeringInstrument;

            // The count is the total number of DSP channels across all channels of memory 0, not
            // the number of logical channels.
            var numSourceBaseMemoryChannelGainOffsets = aiSource.Memories[0].Channels.Select(x => ((HIAChannel)x).DSPChannels.Length).Sum();
            var numDestinationBaseMemoryChannelGainOffsets = aiDest.Memories[0].Channels.Select(x => ((HIAChannel)x).DSPChannels.Length).Sum();

            // Same mapping as source
            if (numSourceBaseMemoryChannelGainOffsets == numDestinationBaseMemoryChannelGainOffsets)
            {
                for (int i = 0; i < numSourceBaseMemoryChannelGainOffsets; i++)
                {
                    CopyGainOffsetsAndVectors(eiSource, eiDest, i, i);
                }
            }
            else if (numSourceBaseMemoryChannelGainOffsets == 16 && numDestinationBaseMemoryChannelGainOffsets == 24)
            {
                // 16 channel gain offsets into 24 channel gain offsets
                CopyGainOffsetsAndVectors(eiSource, eiDest, 0, 0);
                for (int i = 1; i < 9; i++)
                {
                    CopyGainOffsetsAndVectors(eiSource, eiDest, i, (2 * i) - 1);
                    CopyGainOffsetsAndVectors(eiSource, eiDest, i, 2 * i);
                }

                for (int i = 9; i < 16; i++)
                {
                    CopyGainOffsetsAndVectors(eiSource, eiDest, i, i + 8);
                }
            }
            else if (numSourceBaseMemoryChannelGainOffsets == 24 && numDestinationBaseMemoryChannelGainOffsets == 16)
            {
                // 24 channel gain offsets into 16 channel gain offsets
                // Many-to-1 mapping.
                for (int i = 0; i < 10; i++)
                {
                    CopyGainOffsetsAndVectors(eiSource, eiDest, i, i);
                }

                CopyGainOffsetsAndVectors(eiSource, eiDest, new[] { 10, 11, 12 }, 10);
                CopyGainOffsetsAndVectors(eiSource, eiDest, 13, 11);
                CopyGainOffsetsAndVectors(eiSource, eiDest, new[] { 14, 15, 16 }, 12);
                CopyGainOffsetsAndVectors(eiSource, eiDest, new[] { 17, 18 }, 13);
                CopyGainOffsetsAndVectors(eiSource, eiDest, new[] { 19, 20 }, 14);
                CopyGainOffsetsAndVectors(eiSource, eiDest, new[] { 21, 22, 23 }, 15);
            }
        }

        /// <summary>
        /// Do swap fit post-process things on the destination instrument according to the needed logic
        /// </summary>
        /// <param name="aiSource">Source HIA audiology instrument</param>
        /// <param name="aiDestination">Destination HIA audiology instrument</param>
        private void DoSwapFitPostProcessingForParameters(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            var aiDestinationHia = (HIAInstrument)aiDestination;

            // HIAROX-292: Copy MECO system parameter from source to destination
            if (aiSource.Adjustments["E2EDynamicDirectionalityEnabled"] != null && aiDestination.Adjustments["E2EDynamicDirectionalityEnabled"] != null && aiDestination.Adjustments["E2EDynamicDirectionalityEnabled"].Position == 1)
            {
                // The source parameter id is chosen from the source Xtreme flag or the source
                // Mobile flag, so both can fall back to typicalMode_8867.
                ParamIdentifier pidSource = aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.Xtreme) || aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.Mobile)
                    ? ParamIdentifier.typicalMode_8867 : ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction;
                ParamIdentifier pidDestination = aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.Xtreme) || aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.Mobile)
                    ? ParamIdentifier.typicalMode_8867 : ParamIdentifier.E2EDynamicDirectionalityEnabledDefaultAction;

                var aiSourceHia = (HIAInstrument)aiSource;
                // Each parameter id must exist on its own instrument before any memory is
                // copied.
                if (aiSourceHia.GetParamDefinition(MemoryTypeID.CurrentMemory, pidSource, 0) != null && aiDestinationHia.GetParamDefinition(MemoryTypeID.CurrentMemory, pidDestination, 0) != null)
                {
                    foreach (IMemory memory in aiDestination.GetAllMemories())
                    {
                        // Destination memories with no source memory at the same index are left
                        // unchanged.
                        if (aiSource.GetMemory(memory.MemoryIndex) != null)
                        {
                            MemoryTypeID pidMemType = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                            var value = aiSourceHia.GetParamValue(pidMemType, pidSource);
                            aiDestinationHia.SetParamValue(pidMemType, pidDestination, value);
                        }
                    }
                }
            }

            foreach (var destInstrument in aiDestination.GetAllMemories().Where(r => r.MemoryEnvironment.Equals(MemoryEnvironment.AutoPhone)))
            {
                var sourceMemIndex = this.GetMatchingMemoryIndexInSourceInstrument(destInstrument.MemoryIndex, aiSource, aiDestination);
                var sourceMemInstr = sourceMemIndex == -1 ? null : aiSource.GetMemory(sourceMemIndex);
                // A source index of -1 is mapped to a null memory, so AutoPhone memories with no
                // source counterpart are skipped.
                if (sourceMemInstr?.Adjustments["ATREnabled"] != null && sourceMemInstr.Adjustments["ATREnabled"].Position == 1)
                {
                    if (aiDestination.Has(AudiologyFeature.DynamicDigitalVolumeControl))
                    {
                        // The indicator name is built from the 1-based memory number, for example
                        // index 2 gives "Memory3"; Enum.Parse throws if no such member exists.
                        var currentTelecoil = (IndicatorID)Enum.Parse(typeof(IndicatorID), "Memory" + (destInstrument.MemoryIndex + 1));
                        aiDestination.IndicatorMgr.Indicators[currentTelecoil].Enable.Position = 1;
                    }
                    else
                    {
                        // Without dynamic digital VC, the ATR program is enabled through the
                        // firmware parameter at this memory's index instead of through an
                        // indicator.
                        aiDestinationHia.SetParamValue(MemoryTypeID.Global_Memory1, ParamIdentifier.ATRProgramEnableAction, destInstrument.MemoryIndex, 1, false);
                    }
                }
            }
        }

        #endregion Pre- and Post-Processing Steps

        #region user control routines

        private enum UserControlTransferType
        {
            Unknown = 0,
            DirectCopy,             // Action:  If destination has same button and available function then directly copy
            DestinationDefaults,    // Action:  Skip copying user control due to compatability
            DestinationDefaultFunction,  // Action:  Set to default function if destination has button open; otherwise DestinationDefaults
            RemoteOnly,             //Action turn vol off on HIA and set remote to user settings
        }

        /// <summary>
        /// Gets the user control transfer type between the source and destination gestures.
        /// The "type" is the choice of how the gesture is transferred; not to be confused with what control it is.
        /// </summary>
        /// <param name="sourceGesture">The source gesture.</param>
        /// <param name="destinationGesture">The destination gesture.</param>
        /// <returns>The gesture transfer type between the source and destination.</returns>
        private UserControlTransferType GetUserControlSwapFitType(IGestureAdjustment sourceGesture, IGestureAdjustment destinationGesture)
        {
            // A missing source gesture means the destination keeps its factory default.
            if (sourceGesture == null)
            {
                return UserControlTransferType.DestinationDefaults;
            }

            if (this.UserControlGesturesAreDirectlyCompatible(sourceGesture, destinationGesture))
            {
                return UserControlTransferType.DirectCopy;
            }
            return UserControlTransferType.DestinationDefaultFunction;
        }

        private void SetDestinationUserControlGesture(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefaults)
        {
            var sourceGestures = aiSource.UserControlManager.GestureAdjustments;
            var destinationGestures = aiDestination.UserControlManager.GestureAdjustments;

            var transferType = UserControlTransferType.Unknown;

            // Special case for a destination with neither gestures nor a physical volume control: the reserve gain is set to its minimum.
            if (destinationGestures.Count() == 0 && aiDestination.VolumeControlManager.VolumeControlType == PhysicalVolumeControlType.Unknown)
            {
                ((IMinMaxMeasurableAdjustment)aiDestination.Adjustments["ReserveGain"])?.SetToMin();
            }

            foreach (var destinationGesture in destinationGestures)
            {
                var sourceGesture = sourceGestures.FirstOrDefault(g => g.Name == destinationGesture.Name);

                transferType = this.GetUserControlSwapFitType(sourceGesture, destinationGesture);

                // Now set destination user control based on transfer type
                switch (transferType)
                {
                    case UserControlTransferType.DestinationDefaults:
                        destinationGesture.Position = aiDefaults.Adjustments[destinationGesture.Name].Position;
                        break;
                    case UserControlTransferType.DirectCopy:

                        DirectCopyGestureAdjustments(aiSource, aiDestination, destinationGesture, sourceGesture);

                        break;
                    case UserControlTransferType.DestinationDefaultFunction:

                        this.SetFunctionToDefaultDestinationFunction(aiDefaults, destinationGesture, sourceGesture);
                        break;
                    default:
                        // Any transfer type not listed here throws, so new enum values need a case
                        // here.
                        throw new ArgumentException("Unknown swap fit user action for User controls:" + transferType, nameof(transferType));
                }
            }

            // Take care of non-gesture VC controls
            HandleNonGestureVCAdjustments(aiSource, aiDestination, aiDefaults);
        }

        private void SetFunctionToDefaultDestinationFunction(IAudiologyInstrument aiDefaults, IGestureAdjustment destinationGesture, IGestureAdjustment sourceGesture)
        {
            // The source function group is tried on the destination gesture; if it is not
            // supported, the gesture stays unchanged.
            destinationGesture.TrySetGestureToUserControlFunctionGroup(sourceGesture.PositionAsUserControlFunction);
        }

        private void HandleNonGestureVCAdjustments(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IAudiologyInstrument aiDefaults)
        {
            var vcNonGestureAdjNames = GetNonGestureVCAdjustments(aiDestination);
            var transferType = UserControlTransferType.Unknown;

            // Moving to a remote-only VC takes the default instead of copying the source VC
            // settings.
            if (aiSource.VolumeControlManager.VolumeControlType != PhysicalVolumeControlType.HaRemote && aiDestination.VolumeControlManager.VolumeControlType == PhysicalVolumeControlType.HaRemote)
            {
                transferType = UserControlTransferType.RemoteOnly;
            }

            foreach (var adjName in vcNonGestureAdjNames)
            {
                if (aiDestination.Adjustments[adjName] != null)
                {
                    if (aiSource.Adjustments[adjName] != null && transferType != UserControlTransferType.RemoteOnly)
                    {
                        this.CopyAdjustmentPosition(aiSource.Adjustments[adjName], aiDestination.Adjustments[adjName]);
                    }
                    else
                    {
                        if (aiDefaults.Adjustments[adjName] != null)
                        {
                            aiDestination.Adjustments[adjName].Position = aiDefaults.Adjustments[adjName].Position;
                        }
                    }
                }
            }
        }

        private void DirectCopyGestureAdjustments(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination, IGestureAdjustment destinationGesture, IGestureAdjustment sourceGesture)
        {
            bool haveValidDestinations = aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl) && aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl);
            bool destinationHasRemoteVC = aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteDigitalVolumeControl) || aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteDigitalVolumeControl);
            // Reserve gain is cleared when both sides have digital VC and either side has remote
            // VC. Either instrument having remote VC counts.
            if (haveValidDestinations && destinationHasRemoteVC)
            {
                aiDestination.Adjustments["ReserveGain"].Position = 0;
            }

            //// Copy position otherwise and the destination user control button is enabled and allowed for selection else leave it have the factory setting
            CopyAdjustmentPosition(sourceGesture, destinationGesture);

            // Handle e2e settings
            SetE2EGestureControls(aiSource, aiDestination);
        }

        /// <summary>
        /// Convenience method to reduce duplication of e2e style VC settings.
        /// </summary>
        /// <param name="aiSource">The source instrument to write from</param>
        /// <param name="aiDestination">The destination instrument to write into</param>
        private static void SetE2EGestureControls(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            aiDestination.UserControlManager.SidesLinkedForE2EMemoryControl = aiSource.UserControlManager.SidesLinkedForE2EMemoryControl;
            aiDestination.UserControlManager.SidesLinkedForE2EVolumeControl = aiSource.UserControlManager.SidesLinkedForE2EVolumeControl;
            aiDestination.UserControlManager.SidesLinkedForE2ETinnitusControl = aiSource.UserControlManager.SidesLinkedForE2ETinnitusControl;
            aiDestination.UserControlManager.SidesLinkedForE2EMuteControl = aiSource.UserControlManager.SidesLinkedForE2EMuteControl;
            aiDestination.UserControlManager.SidesLinkedForE2EAccessoryStream = aiSource.UserControlManager.SidesLinkedForE2EAccessoryStream;
        }

        #endregion user control routines
    }
}
