using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.TargetMatch;
using static Zenrovio.Dormerex.Audiology.BestFit.BestFitBase;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Entry point for best fitting: first fit after manufacture, single-memory and *Normal fits,
    /// copying *Normal settings to other environments, and competitor-formula targets.
    /// Product-specific work is delegated to the IBestFit made by BestFitServiceFactory for the
    /// instrument's product family.
    /// </summary>
    public class BestFitService
    {
        /// <summary>
        /// Re-raised from each IBestFit that BestFitMemory creates, so subscribers attach once here
        /// rather than to every per-call service.
        /// </summary>
        public event ChangingReserveGain ChangingReserveGainEvent;
        public event UseOptimizedTargetCurves UseOptimizedTargetCurvesEvent;

        /// <summary>
        /// Determines whether a memory is valid for Best Fitting.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="memoryIndex">Index of the memory to check.</param>
        /// <param name="allowLinkedMemories">
        /// </param>
        /// <returns>
        /// If the memory is a visible memory, contained in a link chain containing 
        /// more than one memory, its Best Fit Group must contain an audiogram that is 
        /// not 0 or Max or None and the memory must be enabled.
        /// If the memory is in Manufacturing Mode then it is valid for Best Fitting regardless.
        /// </returns>
        public static bool IsValidBestFitMemory(IAudiologyInstrument instrument, int memoryIndex,  bool allowLinkedMemories = false)
        {
            // A null instrument is reported as invalid rather than thrown, so callers can use this
            // as a plain check.
            if (instrument == null)
            {
                return false;
            }

            IMemory mem = instrument.GetMemory(memoryIndex);
            if (mem == null)
            {
                return false;
            }

            // A memory flagged for indicator playback setup is always valid, before the enabled
            // and link checks run.
            if (mem.NeedsToBeConfiguredForIndicatorPlayback)
            {
                return true;
            }

            // Visible memories must be enabled. They must also be unlinked, unless linked memories
            // are allowed or the only link is a binaural link over a single memory.
            if (instrument.Memories.Any(m => m.MemoryIndex == memoryIndex))
            {
                return ((mem.Enabled) && ((allowLinkedMemories) || (!IsMemoryIndexInLinkChain(memoryIndex, instrument.Memories.LinkedMemories)) ||
                       ((instrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle == MemoryLinkingStyle.BinauralLinking) &&
                        (instrument.Memories.LinkedMemories.Count == 1))));
            }
            
            // A memory that is not visible is valid only when it is one of the instrument's
            // non-visible memories; any other index is rejected.
            return instrument.NonVisibleMemories.Any(x => x.MemoryIndex == memoryIndex);
        }

        /// <summary>
        /// A chain of one memory does not count as linked, so a memory in a chain of one always
        /// returns false here.
        /// </summary>
        private static bool IsMemoryIndexInLinkChain(int activeMemoryIndex, LinkedMemories linkedMemories)
        {
            // A single entry is a lone memory, not a chain, so only lists of two or more are
            // searched.
            if (linkedMemories.Count > 1)
            {
                foreach (IMemory mem in linkedMemories)
                {
                    if (mem.MemoryIndex == activeMemoryIndex)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Both memory arguments passed to Swapfit are 0, and bestFitPref is not used. The service
        /// is chosen by the destination's product family, not the source's.
        /// </summary>
        public void BestFitFromSwapfit(IAudiologyInstrument sourceInstrument, IAudiologyInstrument destinationInstrument, 
            BestFitPreferences bestFitPref)
        {
            var swapfitService = BestFitServiceFactory.Create(destinationInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);
            swapfitService.Swapfit(sourceInstrument, destinationInstrument, 0, 0);
        }

        /// <summary>
        /// Used for best-fitting an aid for the 1st time after manufacturing.
        /// Best-Fit all the memories that don't have 0, None, or Max audiograms and
        /// set environments for audiograms of None, 0, or Max to 0 dB.
        /// This works with 1, 2, or 4 memory hearing aids.  It automatically
        /// Takes you out of branded-for-manufacturing and puts the aid back
        /// in fitting mode.
        /// 
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="bestFitPref"></param>
        /// <param name="otherSideACAudiogram"></param>
        public void BestFitAndInitializeEnvironmentsAfterCreation(IAudiologyInstrument instrument,
            BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null)
        {
            /// Redirecting to alternative method, to avoid ugly overload.
            BestFitAndInitializeEnvironmentsAfterCreation(instrument, null, bestFitPref, otherSideACAudiogram);
        }

        /// <summary>
        /// Used for best-fitting an aid for the 1st time after manufacturing.
        /// Best-Fit all the memories that don't have 0, None, or Max audiograms and
        /// set environments for audiograms of None, 0, or Max to 0 dB.
        /// This works with 1, 2, or 4 memory hearing aids.  It automatically
        /// Takes you out of branded-for-manufacturing and puts the aid back
        /// in fitting mode.
        /// Note that the technique we used in the past, including with Rapid Fit,
        /// is to isolate and Best-Fit the *Normal memory first, then perform the
        /// first best-fit based on an audiogram in the hearing aid.
        /// This method does not use this original approach and instead tries to
        /// only use the BestFitMemory method.  That means if we need to change how
        /// an aid is best-fit we should try to avoid doing it in this method.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="target">Target, required by Stryker Rules Engine, choose our
        /// star normal target if possible to avoid a lengthy computation time</param>
        /// <param name="bestFitPref"></param>
        /// <param name="otherSideACAudiogram"></param>
        public void BestFitAndInitializeEnvironmentsAfterCreation(IAudiologyInstrument instrument, Target target,
                                                                  BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null)
        {
            // Swaps in the non-acoustic *Normal target when the product family requires one,
            // keeping the caller's binaural correction. A null target stays null unless that swap
            // supplies one, and a null target selects the rule-based branch below.
            target = GetValidStarNormalTarget(instrument, target);

            // disable any memory links for the prescription generation, they will be reset once we're done
            List<int> originalLinkedMemories = new List<int>();
            // Indexes are saved rather than memory objects, so after the fit the links are rebuilt
            // with GetMemory on the same indexes.
            foreach (IMemory mem in instrument.Memories.LinkedMemories)
            {
                originalLinkedMemories.Add(mem.MemoryIndex);
            }

            // Links are cleared so that fitting one memory does not spread to its linked memories
            // while environments are being set.
            instrument.Memories.LinkedMemories.Clear();

            // If aid state is BrandedForManufacturing take it out before best-fit
            // Note the above comment, we should avoid changes to the best fit engine
            // in this method.  If we need to reset the aid state first then it should
            // be done here.
            Zenrovio.Dormerex.Audiology.Instrument.AudiologyIdentityMdaV1 identityMda
                = instrument.IdentityMDA as Zenrovio.Dormerex.Audiology.Instrument.AudiologyIdentityMdaV1;
            // Only identity MDA version 1.3 or later has an aid state. Older or other MDA types
            // skip the manufacturing-mode exit.
            if (identityMda != null && identityMda.IsMinimumVersion(1, 3))
            {
                if (identityMda.AidState == AidStateEnum.BrandedForManufacturing)
                {
                    IBestFit inst = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);
                    inst.TakeAidOutOfManufacturingMode(instrument);
                    // Thresholds are refreshed once the aid leaves manufacturing mode, so each
                    // memory's environment works from post-manufacturing data.
                    foreach (IMemory mem in instrument.GetAllMemories())
                    {
                        mem.UpdateThresholds(mem.MemoryEnvironment);
                    }
                    // The aid state is writable only in Write access mode, so access is opened for
                    // the one write and set back to Read right after.
                    identityMda.AccessMode = AudiologyIdentityMdaAccessMode.Write; // Set Access Mode to Write
                    identityMda.AidState = AidStateEnum.FittingMode; // Set AID STATE to Fitting Mode
                    identityMda.AccessMode = AudiologyIdentityMdaAccessMode.Read;  // Set Access Mode back to READ
                }
            }

            // The transaction is started after the brand for manufacturing handling so it occurs after memory thresholds
            // are updated, otherwise we don't commit the changes to instrument.
            using (instrument.BeginAdjustmentChangeTransaction())
            {
                // Refreshing thresholds inside the transaction makes the refresh part of what gets
                // committed, together with the fit below.
                foreach (IMemory mem in instrument.GetAllMemories())
                {
                    mem.UpdateThresholds(mem.MemoryEnvironment);

                    // Restore the DIR to omni-directional
                    if (mem.Enabled)
                    {
                        // NOTE: DIR 2nd byte
                        // DIR bool is bits 6 and 3 in byte 2 of the DIR
                        // Total bools - 2 bits.
                        // Second bit has 2 positions - when 1 enabled, when 0 disabled.
                        IMemoryAdjustment dir2 = mem.Adjustments["Directionality"];
                        // A missing or disabled directionality adjustment is left alone. Position
                        // 0 is the omni setting the comment above refers to.
                        if (dir2 != null && dir2.Enabled)
                        {
                            dir2.Position = 0;
                        }
                    }
                }

                bool bTargetSpecified = target != null;
                PediatricGroup pediatricGroup = bestFitPref.PediatricGroup;

                // for this first best-fit, set the transition memories pediatric environments to 0
                // so that they will use disable adjustments, but LOG won't use
                // that environment's audiogram to calculate gain.  Also set their gain
                // adjustments to disable so that if there is a mis-match with their pediatric
                // settings and their audiogram, no gain would be applied.
                if (pediatricGroup == PediatricGroup.Myriad ||
                    pediatricGroup == PediatricGroup.Velocity ||
                    pediatricGroup == PediatricGroup.Vivante)
                {
                    instrument.Memories[0].MemoryEnvironment = MemoryEnvironment.Normal;
                }

                // With no target, the aid is set up by rules and set to max gain in memory 0
                // instead of being fitted to a prescription target.
                if (!bTargetSpecified)
                {
                    IBestFit bestFit = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);

                    // Enable FC so that the prescription isn't incorrectly altered
                    IMemoryAdjustment fc = instrument.Memories[0].Adjustments["FeedbackCancellation"];
                    // Feedback cancellation is switched on before the best-fit parameters are
                    // loaded and the beep-tone rules run.
                    if (fc != null && fc.Enabled)
                    {
                        fc.Position = 1;
                    }

                    bestFit.LoadBestFitParametersAndReflect(instrument, 0);
                    bestFit.ExecuteBeepToneLevelBestFitRules(instrument, target, pediatricGroup);

                    // Set adjustments to default position here for initial best-fit purposes
                    foreach (IMemoryAdjustment adj in instrument.Memories[0].Adjustments)
                    {
                        // Every memory-0 adjustment is reset to position 0 except these, which
                        // keep the positions already set, including the feedback cancellation
                        // turned on above.
                        if (adj.Name != "FeedbackCancellation" &&
                            adj.Name != "DirectAudioInput" &&
                            adj.Name != "DirectAudioInputAdvanced" &&
                            adj.Name != "DynamicAdvantage" &&
                            adj.Name != "LowThresholdPresets" &&
                            adj.Name != "LowThresholdPresetsActive" &&
                            adj.Name != "E2EPhoneStreamingMicGain")
                        {
                            adj.Position = 0;
                        }
                    }

                    // Feature-based initialization runs after the reset, so its settings are not
                    // overwritten by position 0.
                    bestFit.ExecuteFeatureBasedMemoryInitialization(instrument, 0);

                    foreach (IMemory memory in instrument.BaseMemories)
                    {
                        // Runs for every base memory, whatever its audiogram; the service decides
                        // what an invalid audiogram needs.
                        bestFit.ExecuteInvalidAudiogramInitialization(instrument, memory.MemoryIndex);
                    }

                    instrument.SetToMaxGain(0);
                    // The last flag is false only for the highest base memory index. Memories
                    // above 0 that are not base memories, such as non-visible ones, compare
                    // unequal and get true.
                    int finalMemoryIndex = instrument.BaseMemories.Count() - 1;
                    // Memory 0 is the source fitted above and is not prepared as a target.
                    foreach (IMemory mem in instrument.GetAllMemories().Where(m => m.MemoryIndex > 0))
                    {
                        bestFit.PrepareMemoryForEnvironmentSet(instrument, mem.MemoryIndex, mem.MemoryIndex != finalMemoryIndex);
                    }

                    SetDigitalVCRangeIfApplicable(instrument, bestFitPref);
                    // FSP - Set indicators enabled for available indicators
                    if (instrument.VolumeControlManager.GainAdjustment != null &&
                        instrument.Adjustments["VolumeControlBeepTonesEnabled"] != null)
                    {
                        // With app-based notifications, beep tones are turned on only if a volume
                        // control that triggers indicators is enabled. Without that feature they
                        // are always turned on when the adjustment exists.
                        if (instrument.Has(AudiologyFeature.is_app_based_notifiations))
                        {
                            if (instrument.VolumeControlManager.IsAnyVolumeControlEnabledThatTriggersIndicators)
                            {
                                instrument.Adjustments["VolumeControlBeepTonesEnabled"].Position = 1;
                            }
                        }
                        else
                        {
                            instrument.Adjustments["VolumeControlBeepTonesEnabled"].Position = 1;
                        }
                    }

                    // set the transition memories to have the correct environment settings for infants
                    switch (instrument.Memories.Count)
                    {
                        // Memory counts 5 and 4 share this setup. Only the count of 5 has a fifth
                        // memory to set first, using index 4.
                        case 5: // ML, MGB FAMILY, MAXX, MAXX2
                        case 4: // MEro , MEro BTE FAMILY
                            // Index 4 exists only when there are five memories, so this guard
                            // prevents an out-of-range access for four-memory aids.
                            if (instrument.Memories.Count == 5)
                            {
                                if (instrument.Has(AudiologyFeature.non_visible_memory))
                                {
                                    // turn on the T-coil circuit by configuring memory 5 to telephone
                                    instrument.Memories[4].MemoryEnvironment = MemoryEnvironment.TelecoilTelephone;
                                }
                                else
                                {
                                    instrument.Memories[4].MemoryEnvironment = MemoryEnvironment.Disabled;
                                }
                            }

                            // only turn on transition memory streaming capabilities in the audiograms if ML, MGB or MEro BTE family
                            // instruments because these aids do not perform streaming with secondary, only primary memory.
                            bool telephoneStreaming = instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT806_streaming_capability) ||
                                          instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT808_streaming_capability) ||
                                          instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT401_streaming_capability) ||
                                          instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT801_streaming_capability);
                            // Memories 1 to 3 are set here first. The pediatric switch below then
                            // overrides some of them, so this order must stay.
                            var config = instrument.Definition.AudiologyInstrumentConfig;

                            // set the transition environments appropriately if MGB family
                            if (config.ProductType == ProductType.Evolv)
                            {
                                instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                instrument.Memories[3].MemoryEnvironment = MemoryEnvironment.Disabled;
                            }
                            else
                            {
                                instrument.Memories[1].SetEnvironment(MemoryEnvironment.Normal, 0);
                                instrument.Memories[2].SetEnvironment(MemoryEnvironment.Normal, 0);
                                instrument.Memories[3].SetEnvironment(MemoryEnvironment.Normal, 0);
                            }

                            // their final environment will be set by the BestFitAndApplyEnvironments call below

                            switch (pediatricGroup)
                            {
                                // Adults keep the environments set just above.
                                case PediatricGroup.None:
                                    break;
                                case PediatricGroup.Myriad:
                                    instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    break;
                                case PediatricGroup.Velocity:
                                    instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    break;
                                case PediatricGroup.Vivante:
                                    // The pediatric telephone environment is used only without any
                                    // listed streaming capability, outside the Hydra and Jaguar
                                    // families and below firmware 5.1.0. Otherwise memory 1 keeps
                                    // its earlier environment.
                                    if (!telephoneStreaming && !config.ProductFamily.IsHydraProductFamily() && !config.ProductFamily.IsJaguarProductFamily() &&
                                        !config.Firmware.IsGreaterThanOrEqualTo(Firmware.f5_1_0))
                                    {
                                        instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.PediatricTelephone;
                                    }

                                    instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    break;
                                default:
                                    // Any pediatric group not listed here is rejected rather than
                                    // left half-configured.
                                    throw new AudiologyException("Unknown pediatric group: " + pediatricGroup);
                            }
                            break;
                        case 2: // MEro and MEro URIAD BTE aids
                            // The two-memory case keeps memory 1's environment after validation
                            // and applies it with memory 0 as the source.
                            IMemory mem = instrument.Memories[1];
                            MemoryEnvironment env = mem.MemoryEnvironment;
                            env = mem.EnsureValidMemoryEnvironment(env);
                            instrument.Memories[1].SetEnvironment(env, 0);
                            break;
                        case 1:
                            // This method shouldn't be used on a one memory instrument
                            // and the memory shouldn't need a different environment
                            break;
                        default:
                            // Only 1, 2, 4 and 5 visible memories are supported. Any other count
                            // throws inside the transaction, after memory 0 has already been
                            // changed.
                            throw new Exception("Environment initialization attempted with unsupported number of memories: " +
                                                instrument.Memories.Count);
                    }

                    // Runs after the visible memories are set, and sets the first non-visible
                    // memory to Normal when the aid has them.
                    InitializeNonVisibleMemories(instrument);

                    bestFit.ExecuteWirelessInstrumentAdjustmentBestFitRules(instrument, bestFitPref.BestFitFitting);
                    // Runs last in this branch so it can read whether any volume control was
                    // enabled by the steps above.
                    ExecuteVolumeAttenuationRulesForNullOrInvalidAudiogram(instrument);
                }
                else
                {
                    // Just run a regular best fit and apply it to the first memory for the first best fit
                    // since we're not loading newer best fit parameters because there's not an instrument.
                    BestFitMemory(instrument, target, 0, bestFitPref, otherSideACAudiogram);
                    // With a target, memory 0 is fitted to that target first. The other memories
                    // are then prepared and given environments here, and the *Normal pass at the
                    // end of the method copies settings to them.
                    IBestFit bestFitNhoa = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);

                    int finalMemIndex = instrument.BaseMemories.Count() - 1;
                    foreach (IMemory mem in instrument.GetAllMemories().Where(m => m.MemoryIndex > 0))
                    {
                        bestFitNhoa.PrepareMemoryForEnvironmentSet(instrument, mem.MemoryIndex, mem.MemoryIndex != finalMemIndex);
                    }

                    // Add this in in case it doesn't get added properly by the applying *Normal environments stuff below.
                    SetDigitalVCRangeIfApplicable(instrument, bestFitPref);

                    // set the transition memories to have the correct environment settings for infants
                    switch (instrument.Memories.Count)
                    {
                        case 5: // ML, MGB
                        case 4: // MEro
                            if (instrument.Memories.Count == 5)
                            {
                                if (instrument.Has(AudiologyFeature.non_visible_memory))
                                {
                                    // turn on the T-coil circuit by configuring memory 5 to telephone
                                    instrument.Memories[4].MemoryEnvironment = MemoryEnvironment.TelecoilTelephone;
                                }
                                else
                                {
                                    instrument.Memories[4].MemoryEnvironment = MemoryEnvironment.Disabled;
                                }
                            }

                            switch (pediatricGroup)
                            {
                                case PediatricGroup.Myriad:
                                    instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    // Every pediatric group and the non-Evolv adult path give
                                    // memory 4 (index 3) a telephone environment chosen by circuit
                                    // streaming support.
                                    SetMemory4EnvironmentForPediatrics(instrument);
                                    break;
                                case PediatricGroup.Velocity:
                                    instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    SetMemory4EnvironmentForPediatrics(instrument);
                                    break;
                                case PediatricGroup.Vivante:
                                    var instrumentConfig = instrument.Definition.AudiologyInstrumentConfig;
                                    if (instrumentConfig.ProductFamily.IsHydraProductFamily() || instrumentConfig.ProductFamily.IsJaguarProductFamily() || instrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.f5_1_0))
                                    {
                                        instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    }
                                    else
                                    {
                                        instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.PediatricTelephone;
                                    }
                                    instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                    SetMemory4EnvironmentForPediatrics(instrument);
                                    break;
                                case PediatricGroup.None:
                                    // Evolv aids with TMT806 streaming or automatic adult
                                    // telephone streaming get memories 1 to 3 disabled, and break
                                    // before the telecoil setup and the memory-4 setup.
                                    if (instrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Evolv)
                                    {
                                        if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT806_streaming_capability) ||
                                            instrument.Has(AudiologyFeature.auto_streaming_adult_telephone) )
                                        {
                                            instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Disabled;
                                            instrument.Memories[2].MemoryEnvironment = MemoryEnvironment.Disabled;
                                            instrument.Memories[3].MemoryEnvironment = MemoryEnvironment.Disabled;
                                            break;
                                        }
                                    }
                                    instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.Telecoil;
                                    // With automatic adult telephone streaming, memory 2 uses the
                                    // auto-streaming telecoil environment in place of Telephone.
                                    instrument.Memories[2].MemoryEnvironment = instrument.Has(AudiologyFeature.auto_streaming_adult_telephone)
                                        ? MemoryEnvironment.AutoStreamingTelecoil // special mapping when AAT is present
                                        : MemoryEnvironment.Telephone;
                                    SetMemory4EnvironmentForPediatrics(instrument);
                                    break;
                                default:
                                    throw new AudiologyException("Unknown pediatric group: " + pediatricGroup);
                            }
                            break;
                        case 2: // MEro BTE
                            // TMT800 is checked before TMT700, so an aid that supports both gets
                            // AutoTelecoil.
                            if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT800_streaming_capability))
                            {
                                instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.AutoTelecoil;
                            }
                            else if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT700_streaming_capability))
                            {
                                instrument.Memories[1].MemoryEnvironment = MemoryEnvironment.StreamingTelecoil;
                            }
                            else
                            {
                                // A two-memory aid with neither streaming capability throws here,
                                // unlike the no-target branch, which accepts any two-memory aid.
                                throw new Exception("Two Memory Configuration not supported by Environment Initialization");
                            }
                            break;
                        case 1:
                            // This method shouldn't be used on a one memory instrument
                            // but the memory shouldn't need a different environment
                            break;
                        default:
                            throw new Exception("Environment initialization attempted with unsupported number of memories: " +
                                                instrument.Memories.Count);
                    }

                    InitializeNonVisibleMemories(instrument);

                    bestFitNhoa.ExecuteInstrumentAdjustmentBestFitRules(instrument, pediatricGroup, bestFitPref.BestFitFitting);
                    // A null target is passed on purpose, so beep-tone levels use the same rule
                    // path as in the no-target branch.
                    bestFitNhoa.ExecuteBeepToneLevelBestFitRules(instrument, null, pediatricGroup);
                }
            }

            // Links are restored after the transaction closes, so the RAO pass below sees the
            // original link chains.
            foreach (int memIndex in originalLinkedMemories)
            {
                instrument.Memories.LinkedMemories.Add(instrument.GetMemory(memIndex));
            }

            // Groups are taken after the links are restored, using the caller's TargetFit setting.
            IEnumerable<BestFitGroup> bestFitGroups = instrument.GetBestFitGroups(bestFitPref.TargetFit);

            // set a variable for future sanity checks
            BestFitGroup starNormalBestFitGroup = instrument.GetMemory(instrument.FindStarNormalMemoryIndex()).GetBestFitGroup(bestFitPref.TargetFit);

            // only bother running RAO, and reapplying its environments and target match if there
            // are at least 2 unique types of best fit groups.
            if (target != null && bestFitGroups.Any(g => !g.Equals(starNormalBestFitGroup)))
            {
                BestFitStarNormalAndApplyEnvironmentsInternal(instrument, target, bestFitPref, false, otherSideACAudiogram);
            }
        }

        /// <summary>
        /// Only the first non-visible memory is set to Normal; any further ones keep their
        /// environment.
        /// </summary>
        private static void InitializeNonVisibleMemories(IAudiologyInstrument instrument)
        {
            if (instrument.Has(AudiologyFeature.non_visible_memory))
            {
                instrument.NonVisibleMemories[0].MemoryEnvironment = MemoryEnvironment.Normal;
            }
        }

        /// <summary>
        /// Index 3 is the fourth memory. Streaming mode is switched off there so the telephone
        /// environment chosen below starts without E2E phone streaming.
        /// </summary>
        private void SetMemory4EnvironmentForPediatrics(IAudiologyInstrument instrument)
        {
            instrument.Memories[3].MemoryEnvironment = TelephoneEnviromentFor4MInstrument(instrument);

            IMemoryAdjustment E2EPhone1_6Streaming = instrument.Memories[3].Adjustments["E2EPhoneStreamingMode"];
            if (E2EPhone1_6Streaming != null)
            {
                E2EPhone1_6Streaming.Position = 0;
            }
        }

        /// <summary>
        /// Circuits are checked in order TMT802, TMT700, TMT600, and the first match wins. Quiet is
        /// the fallback when none of these streaming circuits is present.
        /// </summary>
        private MemoryEnvironment TelephoneEnviromentFor4MInstrument(IAudiologyInstrument instrument)
        {
            // set the transition memories to have the correct environment settings for infants
            if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT802_streaming_capability))
            {
                return MemoryEnvironment.AutoTelecoil;
            }
            else if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT700_streaming_capability))
            {
                return MemoryEnvironment.StreamingTelecoil;
            }
            else if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT600_streaming_capability))
            {
                return MemoryEnvironment.EphoneStreaming;
            }
            else
            {
                return MemoryEnvironment.Quiet;
            }
        }

        private static void SetDigitalVCRangeIfApplicable(IAudiologyInstrument instrument, BestFitPreferences bestFitPref)
        {
            // Aids with DirectAudioInputAdvanced get no digital VC range from this method.
            if (!instrument.Has(AudiologyFeature.DirectAudioInputAdvanced))
            {
                if (instrument.UserControlManager.DeviceHasDigitalRotaryVolumeControl)
                {
                    IInstrumentAdjustment digitalVcRange = instrument.Adjustments["DigitalVCRange"];
                    if (digitalVcRange != null)
                    {
                        digitalVcRange.Position = digitalVcRange.Taper.FindNearestPositionForValue(bestFitPref.DefaultDigitalVCRange);
                    }
                }

                // For TMT806 streaming this runs after the preference value and replaces it with
                // the nearest position to 16.
                if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.TMT806_streaming_capability))
                {
                    IInstrumentAdjustment dvcRange = instrument.Adjustments["DigitalVCRange"];
                    if (dvcRange != null)
                    {
                        dvcRange.Position = dvcRange.Taper.FindNearestPositionForValue(16);
                    }
                }
            }
        }

        /// <summary>
        /// Rotary analog volume control aids and aids without the attenuation limit adjustment are
        /// skipped.
        /// </summary>
        private void ExecuteVolumeAttenuationRulesForNullOrInvalidAudiogram(IAudiologyInstrument instrument)
        {
            IInstrumentAdjustment volumeControlAttenuationLimit = instrument.Adjustments["VolumeControlAttenuationLimit"];

            if (instrument.UserControlManager.DeviceHasAnalogRotaryVolumeControl || volumeControlAttenuationLimit == null)
            {
                return;
            }

            // Uses the nearest taper position to -8 when any volume control is enabled, and
            // position 0 otherwise.
            volumeControlAttenuationLimit.Position = instrument.VolumeControlManager.IsAnyVolumeControlEnabled
                                                         ? volumeControlAttenuationLimit.Taper.FindNearestPositionForValue(-8)
                                                         : 0;
        }

        /// <summary>
        /// Best Fits a memory without taking the other side's audiogram into account.
        /// </summary>
        [Obsolete("Update to use the best fit that takes in the other side's audiogram")]
        public void BestFitMemory(IAudiologyInstrument instrument, Target target, int memoryIndex, BestFitPreferences bestFitPref)
        {
            /// Redirecting to the full method with just the other ear audiogram.
            BestFitMemory(instrument, target, memoryIndex, bestFitPref, null);
        }

        /// <summary>
        /// Preconditions are checked in a set order: instrument, memory index, manufacturing state,
        /// target, then memory validity. Each failure throws before the instrument is changed.
        /// </summary>
        public void BestFitMemory(IAudiologyInstrument instrument, Target target, int memoryIndex,
            BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram, bool bestFitSingle = false)
        {
            if (instrument == null)
            {
                throw new NullReferenceException("Audiology instrument is null in BestFitMemory");
            }

            if (instrument.GetMemory(memoryIndex) == null)
            {
                throw new ArgumentOutOfRangeException("memoryIndex", "The memoryIndex parameter is out of range for this instrument.");
            }

            // Check to see if instrument is in MFG mode.
            Zenrovio.Dormerex.Audiology.Instrument.AudiologyIdentityMdaV1 identityMda
                = instrument.IdentityMDA as Zenrovio.Dormerex.Audiology.Instrument.AudiologyIdentityMdaV1;

            if (identityMda != null && identityMda.IsMinimumVersion(1, 3))
            {
                if (identityMda.AidState == AidStateEnum.BrandedForManufacturing)
                {
                    throw new AudiologyException("You cannot call Best Fit while the AidState is BrandedForManufacturing.  You need to call BestFitAndInitializeEnvironmentsAfterCreation first.");
                }
            }

            if (target == null)
            {
                throw new NullReferenceException("Target is null in BestFitMemory");
            }

            // The tinnitus-only preference stands in for allowLinkedMemories, so linked memories
            // can be fitted one by one only in that mode.
            if (!IsValidBestFitMemory(instrument, memoryIndex, bestFitPref.TinnitusTargetFitOnly))
            {
                throw new AudiologyException("The current memory is not valid for Best Fitting individually because it is linked or disabled.  This memory can still be Best Fitted using the BestFitStarNormalAndApplyEnvironments function.");
            }

            IBestFit bestFit = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);
            // The handlers forward the service's events to this class's subscribers. The
            // optimized-curve handler is attached only when that preference is on.
            bestFit.ChangingReserveGainEvent += OnChangingReserveGain;

            if (bestFitPref.UseOptimizedTargetCurves)
            {
                bestFit.UseOptimizedTargetCurvesEvent += OnUseOptimizedTargetCurves;
            }

            // StreamBoost memory updates are held back while the fit runs and during the
            // StreamBoost rules that follow.
            using (instrument.BeginAdjustmentChangeTransaction())
            {
                using (instrument.BeginSuppressUpdatesToStreamBoostMemoryTransaction())
                {
                    bestFit.BestFitMemory(instrument, target, memoryIndex, bestFitPref, otherSideACAudiogram);
                    ExecuteSpecialStreamBoostBestFitRules(instrument, memoryIndex, bestFitPref, bestFitSingle);
                }
            }

            // Removal runs only if no exception occurs; removing the optimized-curve handler is
            // harmless when it was never added.
            bestFit.ChangingReserveGainEvent -= OnChangingReserveGain;
            bestFit.UseOptimizedTargetCurvesEvent -= OnUseOptimizedTargetCurves;
        }

        [Obsolete("Update to use the best fit that takes in the other side's audiogram")]
        public void BestFitStarNormal(IAudiologyInstrument instrument, Target target, BestFitPreferences bestFitPref)
        {
            /// Redirecting to the full version with a null instrument for the other side's audiogram.
            BestFitStarNormal(instrument, target, bestFitPref, null);
        }

        public void BestFitStarNormal(IAudiologyInstrument instrument, Target target, BestFitPreferences bestFitPref,
            AudiogramCurve otherSideACAudiogram)
        {
            // Check if there is the need to use non-acoustic target
            target = GetValidStarNormalTarget(instrument, target);

            int starNormalMemoryIndex = FindStarNormalMemory(instrument);

            if (starNormalMemoryIndex == -1)
            {
                throw new AudiologyException("No *Normal Memory was found.");
            }

            using (instrument.BeginAdjustmentChangeTransaction())
            {
                // Goes through BestFitMemory, so every precondition there applies. A linked or
                // disabled *Normal memory throws.
                BestFitMemory(instrument, target, starNormalMemoryIndex, bestFitPref, otherSideACAudiogram, false);
            }
        }
        /// <summary>
        /// Refactored from previous Best Fitting algorithm.
        /// NOTE: If instrument write access mode is not set to Audiology
        /// then Write Access is Not Granted will be thrown or possibly
        /// an exception for authentication.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="target"></param>
        /// <param name="bestFitPref"></param>
        /// <param name="otherSideACAudiogram"></param>
        public void BestFitStarNormalAndApplyEnvironments(IAudiologyInstrument instrument, Target target,
            BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null)
        {
            BestFitStarNormalAndApplyEnvironments(instrument, target, bestFitPref, false, otherSideACAudiogram);
        }

        /// <summary>
        /// Refactored from previous Best Fitting algorithm.
        /// NOTE: If instrument write access mode is not set to Audiology
        /// then Write Access is Not Granted will be thrown or possibly
        /// an exception for authentication.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="target"></param>
        /// <param name="bestFitPref"></param>
        /// <param name="isBinauralOperation"></param>
        /// <param name="otherSideACAudiogram"></param>
        public void BestFitStarNormalAndApplyEnvironments(IAudiologyInstrument instrument, Target target,
            BestFitPreferences bestFitPref, bool isBinauralOperation, AudiogramCurve otherSideACAudiogram = null)
        {
            // Check if there is the need to use non-acoustic target
            target = GetValidStarNormalTarget(instrument, target);

            BestFitStarNormalAndApplyEnvironmentsInternal(instrument, target, bestFitPref, isBinauralOperation, otherSideACAudiogram);
        }

        public void BestFitStarNormalAndApplyEnvironmentsForCompetitiveFitPhonak(IAudiologyInstrument instrument, Target target,
            BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null)
        {
            target = GetValidStarNormalCompetitiveFitPhonakTarget(instrument, target);

            BestFitStarNormalAndApplyEnvironmentsInternal(instrument, target, bestFitPref, false, otherSideACAudiogram);
        }

        public void BestFitStarNormalAndApplyEnvironmentsForCompetitiveFitOticon(IAudiologyInstrument instrument, Target target,
            BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null)
        {
            target = GetValidStarNormalCompetitiveFitOticonTarget(instrument, target);

            BestFitStarNormalAndApplyEnvironmentsInternal(instrument, target, bestFitPref, false, otherSideACAudiogram);
        }

        /// <summary>
        /// Order matters: fit *Normal, record each memory's group, then refit *Normal per group and
        /// copy it into that group's memories, and finally refit *Normal with the caller's settings
        /// so *Normal ends on its own prescription.
        /// </summary>
        private void BestFitStarNormalAndApplyEnvironmentsInternal(IAudiologyInstrument instrument, Target target,
                                                                   BestFitPreferences bestFitPref, bool isBinauralOperation,
                                                                   AudiogramCurve otherSideACAudiogram)
        {
            // Only visible memories are searched, and the first memory with the Normal environment
            // is used.
            int starNormalMemoryIndex = FindStarNormalMemory(instrument);

            if (starNormalMemoryIndex == -1)
            {
                throw new AudiologyException("No *Normal Memory was found.");
            }

            using (instrument.BeginAdjustmentChangeTransaction())
            {
                // loop through each memory and update its thresholds as insurance for weirdness that may need to be done in the case of Gemini aids
                foreach (IMemory memory in instrument.GetAllMemories())
                {
                    memory.UpdateThresholds(memory.MemoryEnvironment);
                }

                // save the linked memories in the memory object so that we can set them back later
                List<IMemory> memLinks = new List<IMemory>();
                // Memory objects are kept here, unlike the index list used after creation, and the
                // links are added back inside the transaction.
                for (int j = 0; j < instrument.Memories.LinkedMemories.Count; j++)
                {
                    memLinks.Add(instrument.Memories.LinkedMemories[j]);
                }
                // disable any memory links for the prescription generation, they will be reset once we're done
                instrument.Memories.LinkedMemories.Clear();

                target = GetValidStarNormalTarget(instrument, target);

                // best fit the star normal memory
                BestFitMemory(instrument, target, starNormalMemoryIndex, bestFitPref, otherSideACAudiogram);

                //Matlab algorithm saves the value of iMemory for star normal memory
                //and later send this value to execute rules
                IMemory starNormalMemory = instrument.GetMemory(instrument.FindStarNormalMemoryIndex());

                IEnumerable<BestFitGroup> bestFitGroups = instrument.GetBestFitGroups(bestFitPref.TargetFit);

                // create a dictionary for keeping track of the best fit groups created by the initial *normal best fit, so
                // that we can check if we need to perform rule based adjusting on each additional memory
                Dictionary<int, BestFitGroup> memoryGroups = new Dictionary<int, BestFitGroup>();

                // Groups are recorded before the per-group refits change the memories. Disabled
                // memories and *Normal are left out of the dictionary, and the same filter below
                // avoids missing keys.
                foreach (IMemory mem in instrument.GetAllMemories().Where(mem => mem.MemoryIndex != instrument.FindStarNormalMemoryIndex() &&
                                                                                 !(mem.MemoryEnvironment == MemoryEnvironment.Disabled)))
                {
                    memoryGroups.Add(mem.MemoryIndex, mem.GetBestFitGroup(bestFitPref.TargetFit));
                }

                foreach (BestFitGroup group in bestFitGroups)
                {
                    // Within this scope the *Normal memory is set up for the group's audiogram, so
                    // the refit below yields that group's settings.
                    using (group.SetUpStarNormalMemoryForBestFit())
                    {
                        // force the call to be the target best fit since the star normal memory and original audiogram no
                        // longer match, we'll revert to the original target fit below before we check the equality of the
                        // iGroups
                        bool origTargetFit = bestFitPref.TargetFit;
                        // TargetFit is forced on so the fit follows the target rather than the
                        // audiogram. It is set back before the groups are compared, but an
                        // exception in the fit leaves it on in the caller's preferences.
                        bestFitPref.TargetFit = true;

                        target = GetValidStarNormalTarget(instrument, target);
                        BestFitMemory(instrument, target, starNormalMemoryIndex, bestFitPref, otherSideACAudiogram);

                        // Line up with the original target fit setting
                        bestFitPref.TargetFit = origTargetFit;

                        // apply the memory settings to every other best fit group that isn't *Normal
                        // for those memories, ignore *Normal.
                        foreach (IMemory mem in instrument.GetAllMemories().Where(mem => mem.MemoryIndex != instrument.FindStarNormalMemoryIndex() &&
                                                                                  !(mem.MemoryEnvironment
                                                         == MemoryEnvironment.Disabled))
                                                                                          .Where(m =>memoryGroups[m.MemoryIndex].Equals(group)))
                        {
                            // Each memory in the current group takes its environment settings from
                            // the freshly refitted *Normal memory.
                            SetMemoryEnvironmentWithSourceForBestFit(instrument, starNormalMemoryIndex, mem, bestFitPref, isBinauralOperation);
                        }
                    }
                }

                target = GetValidStarNormalTarget(instrument, target);
                // Final refit returns *Normal to its own group's prescription after the per-group
                // passes.
                BestFitMemory(instrument, target, starNormalMemoryIndex, bestFitPref, otherSideACAudiogram);

                // Finally, set the memory links back to where they were before we started.
                foreach (IMemory mem in memLinks)
                {
                    instrument.Memories.LinkedMemories.Add(mem);
                }

                // Now the best fit services do not automatically execute the wireless adjustment rules
                // to allow the called to select which set of rules. We should only change them when 
                // the best fit mode is fitting.
                IBestFit bestFit = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);
                // Wireless adjustment rules run only when the preference is not a target-only fit.
                if (!bestFitPref.TargetFit)
                {
                    bestFit.ExecuteWirelessInstrumentAdjustmentBestFitRules(instrument, bestFitPref.BestFitFitting);
                }

                //run Synch for all memories except *Normal memory
                foreach (IMemory mem in instrument.GetAllMemories().Where(mem => mem.MemoryIndex != starNormalMemoryIndex))
                {
                    ((BestFitBase)bestFit).SyncSelfLearningWithMemory(instrument, mem.MemoryIndex);

                    // Default indicators are set only for enabled memories on aids with
                    // indicators, and not in target-only fits.
                    if (instrument.Has(AudiologyFeature.Indicators) && mem.MemoryEnvironment != MemoryEnvironment.Disabled && !bestFitPref.TargetFit)
                    {
                        IndicatorID indId = IndicatorIDExtensions.FromMemoryIndex(mem.MemoryIndex);
                        if (instrument.IndicatorMgr.Indicators.Keys.Contains(indId))
                        {
                            IMemoryVoicePhraseAdjustment frequencyAdj = instrument.IndicatorMgr.Indicators[indId]?.Frequency
                                                                            as IMemoryVoicePhraseAdjustment;
                            frequencyAdj?.SetDefaultIndicatorForMemoryCurrentEnvironment();
                        }
                    }
                }
            }
        }

        private void SetMemoryEnvironmentWithSourceForBestFit(IAudiologyInstrument instrument, int sourceMemoryIndex, IMemory memoryToSet, 
                                                              BestFitPreferences bestFitPref, bool isBinauralOperation)
        {
            IMemory autoStreamingMemory = instrument.Memories.FirstOrDefault(m => m.IsAutoStreamingMemory);
            MemoryEnvironment memEnv = memoryToSet.MemoryEnvironment;
            // Reapplies the memory's current environment, copying the source memory's settings.
            memoryToSet.SetEnvironment(memEnv, sourceMemoryIndex, bestFitPref.TargetFit, isBinauralOperation);

            // On RioNe aids, filling the auto-streaming memory counts as its first target match,
            // so a later *Normal fit does not reapply it.
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RioNe) && memoryToSet.IsAutoStreamingMemory)
            {
                IFittingMdaV2 fittingMdaV2 = instrument.FittingMDA as IFittingMdaV2;
                if (fittingMdaV2 != null)
                {
                    fittingMdaV2.FirstTargetMatchAppliedToMem6 = true;
                }
            }
        }

        private void ExecuteSpecialStreamBoostBestFitRules(IAudiologyInstrument instrument, int sourceMemoryIndex, BestFitPreferences bestFitPref, bool bestFitSingle)
        {
            // RioNe aids handle the StreamBoost memory. Other aids configure indicator playback
            // only after a *Normal fit.
            if (instrument.Has(AudiologyFeature.RioNe))
            {
                ApplyFirstTargetMatchToStreamBoostMemoryIfNecessary(instrument, bestFitPref, sourceMemoryIndex);
            }
            else if (sourceMemoryIndex == instrument.FindStarNormalMemoryIndex())
            {
                instrument.ConfigureForIndicatorPlaybackIfNecessary();
            }
        }

        private void ApplyFirstTargetMatchToStreamBoostMemoryIfNecessary(IAudiologyInstrument instrument, BestFitPreferences bestFitPref,
                                                                         int memoryIndex)
        {
            IMemory streamingMemory = instrument.Memories.FirstOrDefault(m => m.IsAutoStreamingMemory);
            if (streamingMemory == null)
            {
                // this is not a streaming instrument
                return;
            }

            IFittingMdaV2 fittingMda = instrument.FittingMDA as IFittingMdaV2;
            if (fittingMda == null)
            {
                // namespace mismatch means that the MDA won't be able to be modified
                return;
            }

            // The flag makes the copy into the streaming memory happen once. Later fits of other
            // memories leave it alone.
            if (fittingMda.FirstTargetMatchAppliedToMem6)
            {
                // We're done, the instrument was best fit since we last came out of BrandedForManufacturing
                return;
            }

            int starNormalMemoryIndex = FindStarNormalMemory(instrument);

            // last step, apply memory six's environment according to (target fit): star normal environment, 
            // (fitting): telephone for instruments with standard two memories or 
            //   or quiet for instruments with special two memories (RioNe)
            if (memoryIndex == streamingMemory.MemoryIndex)
            {
                // we BF'd mem 6 individually so we want to mark the instrument as first best fit
                fittingMda.FirstTargetMatchAppliedToMem6 = true;
            }
            else if (memoryIndex == starNormalMemoryIndex)
            {
                MemoryEnvironment desiredEnv = streamingMemory.MemoryEnvironment;
                desiredEnv = streamingMemory.EnsureValidMemoryEnvironment(desiredEnv);

                streamingMemory.SetEnvironment(desiredEnv, starNormalMemoryIndex, bestFitPref.TargetFit);

                fittingMda.FirstTargetMatchAppliedToMem6 = true;
            }
        }

        /// <summary>
        /// A null from the non-acoustic lookup keeps the caller's target. When both targets exist,
        /// only the binaural correction fields are copied over before Refresh.
        /// </summary>
        private static Target GetValidStarNormalTarget(IAudiologyInstrument instrument, Target target)
        {
            // Check if there is the need to use non-acoustic target

            IBestFit bestFit = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);

            // This check is added to temporarily target Alpha iK aids as non-acoustic devices
            if (bestFit.IsNonAcousticBestFitRequired(instrument))
            {
                // Try to get IT target for iK family
                Target itTarget = bestFit.GetStarNormalTarget(instrument);
                if (itTarget != null)
                {
                    if (target != null)
                    {
                        itTarget.BinauralCorrection = target.BinauralCorrection;
                        itTarget.UseBinauralCorrection = target.UseBinauralCorrection;
                        itTarget.Refresh();
                    }
                    target = itTarget;
                }
            }

            return target;
        }

        /// <summary>
        /// Falls back to the caller's target when the family offers no target for the Phonak 820
        /// formula.
        /// </summary>
        private static Target GetValidStarNormalCompetitiveFitPhonakTarget(IAudiologyInstrument instrument, Target target)
        {
            IBestFit bestFit = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);

            Target compFitPhonakTarget = bestFit.GetFormulaSpecificTarget(instrument, FittingFormula.Phonak820);
            if (compFitPhonakTarget != null)
            {
                target = compFitPhonakTarget;
            }
            return target;
        }
        /// <summary>
        /// Falls back to the caller's target when the family offers no target for the Oticon
        /// BrainHearing formula.
        /// </summary>
        private static Target GetValidStarNormalCompetitiveFitOticonTarget(IAudiologyInstrument instrument, Target target)
        {
            IBestFit bestFit = BestFitServiceFactory.Create(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);

            Target compFitOticonTarget = bestFit.GetFormulaSpecificTarget(instrument, FittingFormula.OticonBrainHearing);
            if (compFitOticonTarget != null)
            {
                target = compFitOticonTarget;
            }
            return target;
        }
        public void CalculateRMSError(Curve[] responseCurves, Curve[] targetCurves, out double[] fullSpectrumRMS)
        {
            TargetMatchService.CalculateRMSError(responseCurves, targetCurves, out fullSpectrumRMS);
        }


        /// <summary>
        /// The reserve gain set earlier is replaced by the grid value for this shell, preselected
        /// MPD support and fitting formula. The cast requires the fitting MDA to be IFittingMdaV1,
        /// or it throws.
        /// </summary>
        public void SetToFOGAndFactorySettings(IAudiologyInstrument ai)
        {
            BestFitPreferences bfp = new BestFitPreferences();
            bfp.AverageTargetWeight = 1.0;
            bfp.BestFitType = Audiology.BestFit.BestFitType.eSTARLOGIC_ALL_VARIANTS;
            bfp.DesiredReserveGain = 0;  // In the FW
            bfp.LoudTargetWeight = 0;
            bfp.SoftTargetWeight = 0;
            bfp.UseOptimizedTargetCurves = false;
            bfp.IncludeMaxOutput = true;

            // Set Nominal Reserve Gain to the 1st preference for each type
            bfp.DesiredReserveGain = ReserveGainGridManager.Instance.GetReserveGain(ai.Definition.AudiologyInstrumentConfig.ShellCode,
                                                                                    ai.Definition.SupportsCircuitFeature(CircuitFeatures.Preselected_MPD),
                                                                                    ((IFittingMdaV1)ai.FittingMDA).FittingFormula);

            // No target is passed, so the rule-based initialization branch runs.
            BestFitAndInitializeEnvironmentsAfterCreation(ai, bfp, null);
        }

        /// <summary>
        /// The flag is passed by ref so a subscriber can change bApply. It is left as it was when
        /// no one subscribes.
        /// </summary>
        private void OnChangingReserveGain(ref bool bApply, IAudiologyInstrument inst)
        {
            if (ChangingReserveGainEvent != null)
            {
                ChangingReserveGainEvent(ref bApply, inst);
            }
        }

        private void OnUseOptimizedTargetCurves(ref bool bAllow, int[] eliminatedFrequencies)
        {
            if (UseOptimizedTargetCurvesEvent != null)
            {
                UseOptimizedTargetCurvesEvent(ref bAllow, eliminatedFrequencies);
            }
        }

        /// <summary>
        /// Returns -1 when no visible memory has the Normal environment. Callers throw on -1.
        /// </summary>
        private int FindStarNormalMemory(IAudiologyInstrument instrument)
        {
            var starNormalIndexes = (from m in instrument.Memories
                                     where m.MemoryEnvironment == MemoryEnvironment.Normal
                                     select m.MemoryIndex).ToList();

            if (starNormalIndexes.Any())
            {
                return starNormalIndexes.First();
            }

            return -1;
        }
    }
}
