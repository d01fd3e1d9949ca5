/*
 * Builds the instrument-level adjustment set of an HIA instrument. AddInstrumentAdjustments drives
 * the work: it creates each adjustment through a Create factory and hands it to
 * AddInstrumentAdjustmentToInstrument. Related beep-tone, standby, time-constant and CROS settings
 * are grouped into private helpers that first check circuit features, audiology features, firmware
 * and the style ID. Several factories here are virtual and return null, so derived builders decide
 * which of those adjustments exist. Call order matters: some checks read adjustments already
 * registered on the instrument or its first memory, and global indicators are initialised only
 * after everything else is in place.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        /// <summary>
        /// Adds the instrument adjustments.
        /// </summary>
        /// <param name="audiologyInstrumentConfig">The audiology instrument configuration.</param>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddInstrumentAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
        {
            // Built from the configuration argument rather than the instrument, and added before
            // any other adjustment.
            AddInstrumentAdjustmentToInstrument(CreateFastOCLAdjustment(audiologyInstrumentConfig), hiaInstrument);

            //Code to control HIA generic self diagnostics
            if (hiaInstrument.Definition.AudiologyInstrumentConfig.StyleID != 8)
            {
                //Check if new instrument does not support SELF DIAG version which supports 0 based indexing.
                if (!hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsOpalTwoProductFamily()
                    && !IsFlorenceFirmwareVersionOrHigher(hiaInstrument)
                    && !hiaInstrument.Definition.AudiologyInstrumentConfig.IsHawk())
                {
                    // Self diagnostics is added only when the style ID is not 8, the product
                    // family is not Opal Two, the firmware is below the Florence level, and the
                    // config is not Hawk. For example, a Hawk instrument with style 3 skips it.
                    AddInstrumentAdjustmentToInstrument(CreateSelfDiagEnableAdjustment(), hiaInstrument);
                }
            }
            AddPowerOnAdjustments(hiaInstrument);
            AddPowerOffAdjustments(hiaInstrument);

            // The dynamic-directional group needs a Directionality adjustment in the first memory
            // and an instrument that is not fixed directional. Memories[0] assumes at least one
            // memory exists. If either condition fails, none of the three adjustments below is
            // added.
            if ((hiaInstrument.Memories[0].Adjustments["Directionality"]) != null && !hiaInstrument.IsFixedDirectional)
            {
                AddInstrumentAdjustmentToInstrument(CreateDynDirSwitchingThresholdsAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateHIADynDirTransitionStep(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateDirectionalSwitchingAdjustment(hiaInstrument), hiaInstrument);
            }
            // Unlike the other helpers, this one also takes the configuration.
            AddRoxo2SpecificAdjustments(audiologyInstrumentConfig, hiaInstrument);
            AddLowBatteryWarningBeepToneAdjustments(hiaInstrument);
            // Runs before AddIndicatorManagers and InitializeGlobalIndicators, so any level
            // dependency it sets on IndicatorMgr is already there when the indicators are
            // initialised.
            AddAutomaticBeepToneLevelChangeEnabled(hiaInstrument);
            AddTimeConstantAdjustments(hiaInstrument);
            // Besides the memory-change tones, this can also add standby adjustments through
            // AddStandbyAdjustments when the memory-rotation conditions hold.
            AddMultiMemoryBeepToneAdjustments(hiaInstrument);
            AddANCSBeepToneAdjustments(hiaInstrument);
            AddTelephoneBeepToneAdjustments(hiaInstrument);
            AddCrosStreamIndicatorAdjustments(hiaInstrument);
            // Unlike the guarded groups above, each of these is requested for every instrument.
            // The comfort-clarity factory and the three fail-beep-tone factories take no
            // arguments.
            AddInstrumentAdjustmentToInstrument(CreateComfortClarityAdjustment(), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateExperienceManagerLevel(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateSelfLearningEnableAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVolumeControlStepSizeAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateReserveGainAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVCAttenuationLimitAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAGenericFailBeepToneEnabled(), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAGenericFailBeepToneFrequency(), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAGenericFailBeepToneLevel(), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAAutoStreamingEnabled(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIATruLinkEnabled(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateBalanceControlAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVolumeResetOnMemoryChangeEnabled(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateDynamicVolumeControlAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVolumeControlIndicatorStyleAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateIncludeCustomMemoryInRotationAdjustment(hiaInstrument), hiaInstrument);
            // Instrument-specific filling runs after the common set, so it sees those adjustments
            // already registered.
            FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(audiologyInstrumentConfig, hiaInstrument);
            // The base version of this hook is empty. Overrides run before global indicators are
            // initialised.
            AddIndicatorManagers(hiaInstrument);
            // Runs last, after AddIndicatorManagers and every adjustment above, so global
            // indicators are initialised against the complete set and against any level dependency
            // assigned earlier.
            hiaInstrument.IndicatorMgr.InitializeGlobalIndicators(hiaInstrument);
        }
        protected virtual void AddIndicatorManagers(HIAInstrument hiaInstrument) { }
        /// <summary>
        /// Adds the telephone beep tone adjustments.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddTelephoneBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            // Telephone tones apply when the first memory has an AutocoilEnabled or ATREnabled
            // adjustment, or when there are exactly four base memories. For example, three base
            // memories and neither adjustment means this method adds nothing.
            if (hiaInstrument.Memories[0].Adjustments["AutocoilEnabled"] != null
                || hiaInstrument.Memories[0].Adjustments["ATREnabled"] != null
                || hiaInstrument.BaseMemories.Count() == 4)
            {
                AddInstrumentAdjustmentToInstrument(CreateHIATelephoneBeepTonesEnabledAdjustment(hiaInstrument), hiaInstrument);
                // Like the memory-change, stream-boost and standby level adjustments, this call
                // passes true as the extra argument. The ANCS and CROS level calls do not.
                AddInstrumentAdjustmentToInstrument(CreateHIATelephoneBeepTonesLevelAdjustment(hiaInstrument), hiaInstrument, true);
                AddInstrumentAdjustmentToInstrument(CreateHIATelephoneBeepTonesFrequencyAdjustment(hiaInstrument), hiaInstrument);
                // The GMR release timeout is skipped only for style ID 8 outside the Tesla-based
                // wireless families.
                if (hiaInstrument.Definition.AudiologyInstrumentConfig.StyleID != 8
                    || hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsTeslaBasedWirelessProductFamily())
                {
                    AddInstrumentAdjustmentToInstrument(CreateGMRReleaseTimeout(), hiaInstrument);
                }

                // GMR active needs the GmrTcHag circuit feature. The E2E variant also needs either
                // FDPRoger or RogerGmrE2e.
                if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.GmrTcHag))
                {
                    AddInstrumentAdjustmentToInstrument(CreateGMRActive(hiaInstrument), hiaInstrument);
                    if (hiaInstrument.Has(AudiologyFeature.FDPRoger) || hiaInstrument.Has(AudiologyFeature.RogerGmrE2e))
                    {
                        AddInstrumentAdjustmentToInstrument(CreateGMRActiveE2E(hiaInstrument), hiaInstrument);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the multi memory beep tone adjustments.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddMultiMemoryBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            // Memory-change tones need exactly four memories as counted with the false argument.
            // Three or five memories add none of these four adjustments.
            if (hiaInstrument.NumberOfMemories(false) == 4)
            {
                AddInstrumentAdjustmentToInstrument(CreateMultiMemBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateMemoryChangeBeepTonesFrequency(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateMemoryChangeBeepTonesLevel(hiaInstrument), hiaInstrument, true);
                AddInstrumentAdjustmentToInstrument(CreateMemoryChangeBeepToneAlert(hiaInstrument), hiaInstrument);
            }
            // Stream-boost tones need both BoostEnabled and TrueLink. The base factories return
            // null, so the actual adjustments come from derived overrides.
            if (hiaInstrument.Has(AudiologyFeature.BoostEnabled) && hiaInstrument.Has(AudiologyFeature.TrueLink))
            {
                AddInstrumentAdjustmentToInstrument(CreateTruLinkStreamBoostMemoryChangeBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateTruLinkStreamBoostMemoryChangeBeepTonesFrequency(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateTruLinkStreamBoostMemoryChangeBeepTonesLevel(hiaInstrument), hiaInstrument, true);
            }
            // With memory rotation, either UTCTL_12Tml or HA_EtaPlus adds the include-last-memory
            // option. The push-and-hold memory switch is also added unless the push-hold action
            // set is limited.
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.MemoryRotation))
            {
                if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.UTCTL_12Tml)
                    || hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.HA_EtaPlus))
                {
                    AddInstrumentAdjustmentToInstrument(CreateIncludeLastMemoryInRotationAdjustment(hiaInstrument), hiaInstrument);
                    if (!hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.LimitedPushHoldActionSet))
                    {
                        AddInstrumentAdjustmentToInstrument(CreatePushAndHoldSwitchMemoriesEnabledAdjustment(hiaInstrument), hiaInstrument);
                    }
                }
            }
            // A second memory-rotation check with different triggers: UTCTL_12Tml, FDPRoger,
            // RemoteMicrophone or MiniTekIntegration adds the include-last-memory option and the
            // standby group.
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.MemoryRotation))
            {
                if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.UTCTL_12Tml)
                    || hiaInstrument.Has(AudiologyFeature.FDPRoger)
                    || hiaInstrument.Has(AudiologyFeature.RemoteMicrophone)
                    || hiaInstrument.Has(AudiologyFeature.MiniTekIntegration))
                {
                    AddInstrumentAdjustmentToInstrument(CreateIncludeLastMemoryInRotationAdjustment(hiaInstrument), hiaInstrument);
                    // Passing false makes AddStandbyAdjustments apply its own push-hold and style
                    // checks instead of adding unconditionally.
                    AddStandbyAdjustments(hiaInstrument, false);
                } 
            }
        }
        /// <summary>
        /// Adds the ANCS beep tone adjustments.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddANCSBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            // The ANCS tones are gated on the TrueLink feature, not on ANCS.
            if (hiaInstrument.Has(AudiologyFeature.TrueLink))
            {
                AddInstrumentAdjustmentToInstrument(CreateANCSBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateANCSBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateANCSBeepToneLevelAdjustment(hiaInstrument), hiaInstrument);
            }
        }
        /// <summary>
        /// In this base class the stream-boost factories return null. Instruments that need these
        /// adjustments get them from a derived override.
        /// </summary>
        protected virtual HIAInstrumentAdjustmentBase CreateTruLinkStreamBoostMemoryChangeBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return null; //not all instruments need it
        }

        protected virtual HIAInstrumentAdjustmentBase CreateTruLinkStreamBoostMemoryChangeBeepTonesFrequency(IAudiologyInstrument ai)
        {
            return null; //not all instruments need it
        }

        protected virtual HIAInstrumentAdjustmentBase CreateTruLinkStreamBoostMemoryChangeBeepTonesLevel(IAudiologyInstrument ai)
        {
            return null; //not all instruments need it
        }
       /// <summary>
        /// Adds the cros stream indicator adjustments.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        private void AddCrosStreamIndicatorAdjustments(IAudiologyInstrument instrument)
        {
            // All six CROS factories are called for every instrument. Because the base versions
            // below return null, the start and stop tone settings come only from derived
            // overrides.
            AddInstrumentAdjustmentToInstrument(CreateCrosStreamStartBeepTonesEnabledAdjustment(instrument), instrument);
            AddInstrumentAdjustmentToInstrument(CreateCrosStreamStartBeepTonesFrequencyAdjustment(instrument), instrument);
            AddInstrumentAdjustmentToInstrument(CreateCrosStreamStartBeepTonesLevelAdjustment(instrument), instrument);
            AddInstrumentAdjustmentToInstrument(CreateCrosStreamStopBeepTonesEnabledAdjustment(instrument), instrument);
            AddInstrumentAdjustmentToInstrument(CreateCrosStreamStopBeepTonesFrequencyAdjustment(instrument), instrument);
            AddInstrumentAdjustmentToInstrument(CreateCrosStreamStopBeepTonesLevelAdjustment(instrument), instrument);
        }

        protected virtual HIACrosStreamStartBeepTonesEnabled CreateCrosStreamStartBeepTonesEnabledAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        protected virtual HIACrosStreamStartBeepTonesFrequency CreateCrosStreamStartBeepTonesFrequencyAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        protected virtual HIACrosStreamStartBeepTonesLevel CreateCrosStreamStartBeepTonesLevelAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        protected virtual HIACrosStreamStopBeepTonesEnabled CreateCrosStreamStopBeepTonesEnabledAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        protected virtual HIACrosStreamStopBeepTonesFrequency CreateCrosStreamStopBeepTonesFrequencyAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        protected virtual HIACrosStreamStopBeepTonesLevel CreateCrosStreamStopBeepTonesLevelAdjustment(IAudiologyInstrument instrument)
        {
            return null;
        }

        /// <summary>
        /// Adds the standby adjustments.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddStandbyAdjustments(HIAInstrument hiaInstrument, bool addUnconditionally)
        {
            // Entered when addUnconditionally is true. Otherwise the push-hold action set must not
            // be limited, and either the style ID is not 8 or the family is Tesla-based. For
            // example, style 8 in a non-Tesla family with false passed adds nothing.
            if (addUnconditionally
                || (!hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.LimitedPushHoldActionSet)
                    && (hiaInstrument.Definition.AudiologyInstrumentConfig.StyleID != 8
                        || hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsTeslaBasedWirelessProductFamily())))
            {
                AddInstrumentAdjustmentToInstrument(CreateLongPressAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateLongPressE2EAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreatePushAndHoldSwitchPowerOnOffEnabledAdjustment(hiaInstrument), hiaInstrument);
                // Reads the instrument's adjustments after the three adds above, so standby
                // support reflects whether the power on/off or gesture long-press adjustment was
                // actually registered. Moving this line above those adds would miss the ones they
                // register.
                bool stbySupported = hiaInstrument.Adjustments["PushAndHoldSwitchPowerOnOffEnabled"] != null
                                    || hiaInstrument.Adjustments["GestureLongPress"] != null;
                // Without ANCS, either FDPRoger alone or RogerGmrE2e on firmware at or above
                // WarrowT49 also counts as standby support. Because && binds tighter than ||, the
                // firmware check applies only to RogerGmrE2e.
                if (!hiaInstrument.Has(AudiologyFeature.ANCS)
                    && (hiaInstrument.Has(AudiologyFeature.FDPRoger)
                        || hiaInstrument.Has(AudiologyFeature.RogerGmrE2e) && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.WarrowT49)))
                {
                    stbySupported |= true;
                }
                // A second route to the standby tones: no FDPRoger and firmware at or above
                // WarrowT49. This route is checked regardless of ANCS.
                bool logicCTwitter = !hiaInstrument.Has(AudiologyFeature.FDPRoger) && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.WarrowT49);
                // For example, an ANCS instrument with neither adjustment registered still gets
                // the standby tones if it lacks FDPRoger and runs WarrowT49 or later.
                if (stbySupported || logicCTwitter)
                {
                    AddInstrumentAdjustmentToInstrument(CreateHIAStandbyBeepTonesEnabledAdjustment(hiaInstrument), hiaInstrument);
                    AddInstrumentAdjustmentToInstrument(CreateHIAStandbyBeepTonesLevelAdjustment(hiaInstrument), hiaInstrument, true);
                    AddInstrumentAdjustmentToInstrument(CreateHIAStandbyBeepTonesFrequencyAdjustment(hiaInstrument), hiaInstrument);
                }
            }
        }
        /// <summary>
        /// Adds the time constant adjustments.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddTimeConstantAdjustments(HIAInstrument hiaInstrument)
        {
            // Each time-constant adjustment is requested for every instrument. Own speech is the
            // only factory in this group that takes no instrument.
            AddInstrumentAdjustmentToInstrument(CreateHIAWindNoiseAttackReleaseAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAOwnSpeechAttackReleaseAdjustment(), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAOtherSpeechAttackReleaseAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIANoiseOnlyAttackRelease(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIACompressionAttackRelease(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAMachineNoiseAttackRelease(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateHIAExpansionAttackRelease(hiaInstrument), hiaInstrument);
        }
        /// <summary>
        /// Adds the automatic beep tone level change enabled.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        private void AddAutomaticBeepToneLevelChangeEnabled(HIAInstrument hiaInstrument)
        {
            // This adjustment is handled inline rather than through
            // AddInstrumentAdjustmentToInstrument. After its parent is set and it is registered
            // under its Name, it also becomes the indicator manager's level dependency.
            HIAAutomaticBeepTonesLevelChangeEnabledAdjustment automaticBeepTonesLevelChangeEnabledAdjustment = CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(hiaInstrument);
            // A null factory result leaves both the instrument's adjustments and the indicator
            // level dependency unchanged.
            if (automaticBeepTonesLevelChangeEnabledAdjustment != null)
            {
                // The parent is set before registration, so the adjustment is already linked to
                // this instrument when it enters the collection.
                automaticBeepTonesLevelChangeEnabledAdjustment.SetParentInstrumentOnBaseClass(hiaInstrument);
                hiaInstrument.Adjustments.Add(automaticBeepTonesLevelChangeEnabledAdjustment.Name, automaticBeepTonesLevelChangeEnabledAdjustment);
                hiaInstrument.IndicatorMgr.IndicatorLevelDependency = automaticBeepTonesLevelChangeEnabledAdjustment;
            }
        }
    }
}
