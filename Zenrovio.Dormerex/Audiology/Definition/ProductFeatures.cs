/*
 * Builds the set of audiology features that apply to one instrument definition. ForDefinition
 * takes the rule sets from RulesHierarchy in order; each maps features to on or off, and the
 * entries are added to or removed from one shared HashSet. PostProcessing then changes that same
 * set in place with fixed adjustments by catalog, product family, tier, style and the translation
 * target audience. Several of those adjustments read features set by earlier steps, so the order
 * of the steps decides the outcome. CheckForUserControlDialog runs near the end, so it sees the
 * wireless and DTMF features as the earlier steps left them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    public static partial class ProductFeatures
    {
        /// <summary>
        /// Returns the HashSet as an IEnumerable, so each feature appears at most once, and feature
        /// order is not meaningful.
        /// </summary>
        public static IEnumerable<AudiologyFeature> ForDefinition(AudiologyInstrumentDefinition definition)
        {
            var result = new HashSet<AudiologyFeature>();
            // Rule sets are applied in hierarchy order, so a later set overrides an earlier one.
            // For example, if the first set marks Tinnitus true and the second marks it false,
            // Tinnitus ends up absent; with the order reversed it ends up present.
            foreach (var rules in RulesHierarchy(definition))
            {
                // Each rule entry exposes Key (the feature) and Value (on or off); ruleSet is
                // enumerated twice below, once for the additions and once for the removals.
                var ruleSet = rules(definition);
                result.UnionWith(ruleSet.Where(c => c.Value).Select(c => c.Key));
                // Removals run after the additions from the same set, so a false entry removes a
                // feature even if an earlier rule set added it; the Contains filter only narrows
                // the list, since removing an absent feature has no effect.
                result.ExceptWith(ruleSet.Where(c => !c.Value && result.Contains(c.Key)).Select(c => c.Key));
            }
            // Runs after every rule set, so the hierarchy cannot undo these adjustments.
            PostProcessing(result, definition);
            return result;
        }

        /// <summary>
        /// The blocks run top to bottom against the live set, and later blocks test features that
        /// earlier blocks may have added or removed.
        /// </summary>
        private static void PostProcessing(HashSet<AudiologyFeature> result, AudiologyInstrumentDefinition definition)
        {
            // The && short-circuits, so the cast to IFirmwareFeatureSupport is only evaluated when
            // SpeechInNoise is absent; in that case FirmwareConfig must implement the interface,
            // or the explicit cast throws InvalidCastException.
            if (!result.Contains(AudiologyFeature.SpeechInNoise) && ((IFirmwareFeatureSupport)definition.FirmwareConfig).SupportsOrela2_5Features)
            {
                // The data-logging variant is added for every family except these six.
                if (definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.AliasInstrument
                   && definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.AliasPDIInstrument
                   && definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.AvanteInstrument
                   && definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.AvantePDIInstrument
                   && definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.CatenaInstrument
                   && definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.CatenaPDIInstrument)
                {
                    result.Add(AudiologyFeature.SpeechInNoiseForDataLoggingOnly);
                }
            }
            // Only one of the three branches below runs for a KIND definition.
            if (definition.Catalog == Catalog.KIND)
            {
                if (definition.AudiologyInstrumentConfig.ProductFamily.IsTeslaBasedWirelessProductFamily() ||
                    definition.AudiologyInstrumentConfig.ProductFamily.IsTuringOrFaradayProductFamily() ||
                    definition.AudiologyInstrumentConfig.ProductFamily.IsKuduOrNewtProductFamily())
                {
                    // For entry-level products in these families, the wireless features are
                    // stripped unless the family is Lion or Nighthawk.
                    if (definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.EntryLevel)
                    {
                        // Only Lion and Nighthawk families keep the following features.
                        if (!definition.AudiologyInstrumentConfig.ProductFamily.IsLionOrNightHawkProductFamily())
                        {
                            result.Remove(AudiologyFeature.Ear2EarCommunication);
                            result.Remove(AudiologyFeature.WirelessConfiguration);
                            result.Remove(AudiologyFeature.RemoteMicCapable);
                            result.Remove(AudiologyFeature.AutoStreaming);
                            result.Remove(AudiologyFeature.ExposeAutoStreamingMemory);
                        }
                    }
                    // The DTMF features are removed at every tier in this branch, so for these
                    // families DTMFVolumeControl cannot later make CheckForUserControlDialog
                    // return true.
                    result.Remove(AudiologyFeature.DTMFRemoteProgramming);
                    result.Remove(AudiologyFeature.DTMFVolumeControl);
                }
                else if (definition.AudiologyInstrumentConfig.ProductFamily.IsIndriProductFamily()
                         || definition.AudiologyInstrumentConfig.ProductFamily.IsInchwormProductFamily())
                {
                    // Indri and Inchworm lose the binaural, wireless and DTMF features at every
                    // tier.
                    result.Remove(AudiologyFeature.BinauralProcessing);
                    result.Remove(AudiologyFeature.WirelessConfiguration);
                    result.Remove(AudiologyFeature.RemoteMicCapable);
                    result.Remove(AudiologyFeature.AutoStreaming);
                    result.Remove(AudiologyFeature.ExposeAutoStreamingMemory);
                    result.Remove(AudiologyFeature.DTMFRemoteProgramming);
                    result.Remove(AudiologyFeature.DTMFVolumeControl);

                    // Tinnitus is removed only for the RIC312 style; other Indri or Inchworm
                    // styles keep whatever the rule sets gave them.
                    if (definition.AudiologyInstrumentConfig.Style == Style.RIC312)
                    {
                        result.Remove(AudiologyFeature.Tinnitus);
                    }

                    //Remove features for Indri & Inchworm Family
                    result.Remove(AudiologyFeature.AutoAcclimatization);
                    result.Remove(AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct);
                    result.Remove(AudiologyFeature.AutomaticAdaptiveDirectionalityPlus);
                    result.Remove(AudiologyFeature.SoundView);
                    result.Remove(AudiologyFeature.VerifyLoudness);
                    result.Remove(AudiologyFeature.SelfLearning);
                }
                else
                {
                    // Entry-level products other than TopazThree4PDI replace
                    // SingleMicNoiseReduction with the machine-noise substitute and lose
                    // WirelessConfiguration.
                    if (definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.EntryLevel)
                    {
                        if (definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.TopazThree4PDIInstrument)
                        {
                            result.Add(AudiologyFeature.SubstitutesMachineNoiseForSMNR);
                            result.Remove(AudiologyFeature.SingleMicNoiseReduction);
                            result.Remove(AudiologyFeature.WirelessConfiguration);
                        }
                    }
                    // TopazThree4PDI is limited to omni and static directionality at any tier, and
                    // it is skipped by the entry-level change above.
                    if (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.TopazThree4PDIInstrument)
                    {
                        result.Add(AudiologyFeature.OmniAndStaticDirectionalOnly);
                    }
                }
            }

            // Both audience names are compared case-insensitively.
            if (TranslationManager.TargetAudience.Equals("Zenrovio Canada General", StringComparison.OrdinalIgnoreCase) ||
                TranslationManager.TargetAudience.Equals("Zenrovio Canada French", StringComparison.OrdinalIgnoreCase))
            {
                if (definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.EntryLevel ||
                    definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Low)
                {
                    // TopazThree qualifies only in the RIC10 style; the other listed families
                    // qualify in any style.
                    if (definition.AudiologyInstrumentConfig.ProductFamily.IsTopazFourProductFamily() ||
                        definition.AudiologyInstrumentConfig.ProductFamily.IsImpalaProductFamily() ||
                        definition.AudiologyInstrumentConfig.ProductFamily.IsIbexProductFamily() ||
                        definition.AudiologyInstrumentConfig.ProductFamily.IsOpalTwoProductFamily() ||
                        definition.AudiologyInstrumentConfig.ProductFamily.IsGorillaProductFamily() ||
                        definition.AudiologyInstrumentConfig.ProductFamily.IsGeckoProductFamily() ||
                        (definition.AudiologyInstrumentConfig.ProductFamily.IsTopazThreeProductFamily() &&
                         definition.AudiologyInstrumentConfig.Style == Style.RIC10))
                    {
                        result.Remove(AudiologyFeature.FrequencyTranslation);
                    }
                }
            }

            // The audience name is compared case-insensitively.
            if (TranslationManager.TargetAudience.Equals("Zenrovio Australia", StringComparison.OrdinalIgnoreCase))
            {
                if (definition.AudiologyInstrumentConfig.ProductFamily.IsIndriProductFamily() ||
                    definition.AudiologyInstrumentConfig.ProductFamily.IsInchwormProductFamily() ||
                    definition.AudiologyInstrumentConfig.ProductFamily.IsKoalaOrNewerProductFamily())
                {
                    // This block needs WirelessConfiguration to still be present. A KIND Indri or
                    // Inchworm definition has already lost it in the KIND branch, so this block
                    // never fires for that case.
                    if (definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.EntryLevel && result.Contains(AudiologyFeature.WirelessConfiguration))
                    {
                        result.Add(AudiologyFeature.HideStreamingAccessories);
                        result.Remove(AudiologyFeature.AutoStreaming);
                        result.Remove(AudiologyFeature.ExposeAutoStreamingMemory);
                        result.Remove(AudiologyFeature.RemoteMicCapable);
                    }
                }
            }

            // RemoteMicCapable is removed for every Korean-audience product, whatever the family.
            if (TranslationManager.IsTargetAudienceKorea())
            {
                result.Remove(AudiologyFeature.RemoteMicCapable);

                // HideAccessoriesScreen is set explicitly either way, which overrides whatever the
                // rule sets decided.
                if (definition.AudiologyInstrumentConfig.ProductFamily.IsTeslaBasedWirelessProductFamily() ||
                    definition.AudiologyInstrumentConfig.ProductFamily.Is2_4GhzWirelessProductFamily())
                {
                    result.Remove(AudiologyFeature.HideAccessoriesScreen);
                }
                else
                {
                    result.Add(AudiologyFeature.HideAccessoriesScreen);
                }

                // Inchworm, Leech and Indri also lose auto-streaming for this audience.
                if (definition.AudiologyInstrumentConfig.ProductFamily.IsInchwormOrLeechProductFamily() ||
                    definition.AudiologyInstrumentConfig.ProductFamily.IsIndriProductFamily())
                {
                    result.Remove(AudiologyFeature.ExposeAutoStreamingMemory);
                    result.Remove(AudiologyFeature.AutoStreaming);
                }
            }

            // These audiences only add the hide flag and never remove it, so a 2.4 GHz product
            // keeps any HideAccessoriesScreen the rule sets gave it.
            if (TranslationManager.IsTargetAudienceIndonesia()
                || TranslationManager.IsTargetAudienceThailand()
                || TranslationManager.IsTargetAudienceJapan())
            {
                if (!definition.AudiologyInstrumentConfig.ProductFamily.Is2_4GhzWirelessProductFamily())
                {
                    result.Add(AudiologyFeature.HideAccessoriesScreen);
                }
            }

            // Only TopazFour4EcoPDI with StyleID 15 is restricted here; other families with that
            // StyleID are unchanged.
            if (definition.AudiologyInstrumentConfig.StyleID == 15)
            {   
                if (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.TopazFour4EcoPDIInstrument)
                {
                    result.Add(AudiologyFeature.OmniAndStaticDirectionalOnly);
                }
            }

            // Placed after the catalog and audience blocks, so the check sees DTMFVolumeControl
            // and WirelessConfiguration as those blocks left them.
            if (CheckForUserControlDialog(result, definition))
            {
                result.Add(AudiologyFeature.UserControlDialog);
            }

            // Adds the omni and static restriction only when the catalog, the BTE13 style and the
            // IndriLowEnd family all match.
            if (definition.Catalog == Catalog.AudioSyncProAkustik)
            {
                if (definition.AudiologyInstrumentConfig.Style == Style.BTE13)
                {
                    if (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.IndriLowEndInstrument)
                    {
                        result.Add(AudiologyFeature.OmniAndStaticDirectionalOnly);
                    }
                }
            }
        }

        /// <summary>
        /// This function return true if a product with firmware has a volume control, DTMF volume control or wireless feature enabled
        /// </summary>
        /// <param name="result">Result result</param>
        /// <param name="definition">Audiology instrument</param>
        /// <returns>result</returns>
        private static bool CheckForUserControlDialog(HashSet<AudiologyFeature> result, AudiologyInstrumentDefinition definition)
        {
            // The result is true when the firmware is not None and any of seven circuit
            // volume-control features, DTMFVolumeControl or WirelessConfiguration is present. With
            // Firmware.None, the && short-circuits and no circuit check runs. For example,
            // firmware set, no volume circuit but WirelessConfiguration present gives true.
            return (definition.AudiologyInstrumentConfig.Firmware != Firmware.None
                     && (definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl)
                    || definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)
                    || definition.SupportsCircuitFeature(CircuitFeatures.CapSwitchVolumeControl)
                    || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl)
                    || definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaSingleCap)
                    || definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaDualCap)
                    || definition.SupportsCircuitFeature(CircuitFeatures.RockerSwitch)
                    || result.Contains(AudiologyFeature.DTMFVolumeControl)               
                    || result.Contains(AudiologyFeature.WirelessConfiguration)
                    ));
        }
    }
}
