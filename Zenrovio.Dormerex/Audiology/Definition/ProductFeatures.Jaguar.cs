/*
 * Maps an instrument definition to a table of on/off audiology features, chosen by the tier of the
 * definition's product family. The tier picks one of three fixed tables. In each table, two
 * entries are computed from the definition and every other entry is a constant. A tier outside the
 * five named cases raises an exception rather than falling back to some default set.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    public static partial class ProductFeatures
    {
        /// <summary>
        /// Builds a new dictionary on every call, so a caller may change its copy without affecting
        /// later results. A feature left out of a tier's table is an absent key, not a false value.
        /// Reading it through the indexer throws KeyNotFoundException, so callers must use
        /// TryGetValue or ContainsKey for such features.
        /// </summary>
        public static Dictionary<AudiologyFeature, Boolean> JaguarFeatures(AudiologyInstrumentDefinition definition)
        {
            // The definition and its config are dereferenced without null checks, so a null
            // surfaces here or at the next line as a NullReferenceException.
            var audiologyConfig = definition.AudiologyInstrumentConfig;

            // Flagship, High and Mid share one table. Low and EntryLevel each have their own,
            // which switch off some features the upper tiers enable and list extra features
            // explicitly.
            switch (audiologyConfig.ProductFamily.Tier())
            {
                // Stacked labels fall through to the same table, so adding a tier label here gives
                // that tier the full upper feature set.
                case ProductTier.Flagship:
                case ProductTier.High:
                case ProductTier.Mid:
                    // The collection initializer calls Add for each pair. Listing the same feature
                    // twice therefore throws ArgumentException at run time instead of overriding
                    // the earlier entry.
                    return new Dictionary<AudiologyFeature, Boolean>
                           {
                               {AudiologyFeature.WidebandOCL, true},
                               {AudiologyFeature.FBCSensitivity, true},
                               {AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true},
                               {AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, true},
                               {AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, true},
                               {AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, true},
                               {AudiologyFeature.AutoStreaming, true},
                               {AudiologyFeature.StreamBoostPlus, true},
                               {AudiologyFeature.ExposeAutoStreamingMemory, true},
                               {AudiologyFeature.AutoAcclimatization, true},
                               {AudiologyFeature.WirelessConfigurationThroughPhone, true},
                               {AudiologyFeature.UserControlDialog, definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.Switched)},
                               {AudiologyFeature.NonAcousticInput, true},
                               {AudiologyFeature.ToneIndicatorGlobalAdjustment, true},
                               {AudiologyFeature.UseReverseDirectionalSwitchingPositions, true},                               
                               {AudiologyFeature.DisableStreamingBeepsForAmpliFi, audiologyConfig.ProductType == ProductType.Standard},
                               {AudiologyFeature.EarPhoneEarAlwaysOnForUserControls, true}
                           };
                // Differs from the upper table by turning AutomaticAdaptiveDirectionalityPlus off.
                // It also lists SubjectiveSpace, SideLoadOfSoundPointFWDef and VoiceIQ2 as
                // explicit false entries rather than leaving them absent.
                case ProductTier.Low:
                    return new Dictionary<AudiologyFeature, Boolean>
                           {
                               {AudiologyFeature.WidebandOCL, true},
                               {AudiologyFeature.FBCSensitivity, true},
                               {AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true},
                               {AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, true},
                               {AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, true},
                               {AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false},
                               {AudiologyFeature.AutoStreaming, true},
                               {AudiologyFeature.StreamBoostPlus, true},
                               {AudiologyFeature.ExposeAutoStreamingMemory, true},
                               {AudiologyFeature.SubjectiveSpace, false},
                               {AudiologyFeature.SideLoadOfSoundPointFWDef, false},
                               {AudiologyFeature.AutoAcclimatization, true},
                               {AudiologyFeature.WirelessConfigurationThroughPhone, true},
                               {AudiologyFeature.UserControlDialog, definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.Switched)},
                               {AudiologyFeature.VoiceIQ2, false},
                               {AudiologyFeature.NonAcousticInput, true},
                               {AudiologyFeature.ToneIndicatorGlobalAdjustment, true},
                               {AudiologyFeature.UseReverseDirectionalSwitchingPositions, true},                               
                               {AudiologyFeature.DisableStreamingBeepsForAmpliFi, audiologyConfig.ProductType == ProductType.Standard},
                               {AudiologyFeature.EarPhoneEarAlwaysOnForUserControls, true}
                           };

                // Compared with Low, this table turns
                // AdaptiveAndDynamicSupportedPerMemoryInProduct off and adds VerifyLoudness as
                // false. It adds AutoPath, DataLogging and DerivedNormal as true, and it has no
                // AutoAcclimatization key at all.
                case ProductTier.EntryLevel:
                    // In all three tables, UserControlDialog follows the circuit: a circuit that
                    // does not support CircuitFeatures.Switched yields false whatever the tier.
                    // DisableStreamingBeepsForAmpliFi is true only when the product type equals
                    // ProductType.Standard, so any other product type gets false.
                    return new Dictionary<AudiologyFeature, Boolean>
                           {
                               {AudiologyFeature.WidebandOCL, true},
                               {AudiologyFeature.FBCSensitivity, true},
                               {AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true},
                               {AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, false},
                               {AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, true},
                               {AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false},
                               {AudiologyFeature.AutoStreaming, true},
                               {AudiologyFeature.StreamBoostPlus, true},
                               {AudiologyFeature.ExposeAutoStreamingMemory, true},
                               {AudiologyFeature.SubjectiveSpace, false},
                               {AudiologyFeature.SideLoadOfSoundPointFWDef, false},
                               {AudiologyFeature.VerifyLoudness, false},
                               {AudiologyFeature.AutoPath, true},
                               {AudiologyFeature.DataLogging, true},
                               {AudiologyFeature.DerivedNormal, true},
                               {AudiologyFeature.WirelessConfigurationThroughPhone, true},
                               {AudiologyFeature.UserControlDialog, definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.Switched)},
                               {AudiologyFeature.VoiceIQ2, false},
                               {AudiologyFeature.NonAcousticInput, true},
                               {AudiologyFeature.ToneIndicatorGlobalAdjustment, true},
                               {AudiologyFeature.UseReverseDirectionalSwitchingPositions, true},                               
                               {AudiologyFeature.DisableStreamingBeepsForAmpliFi, audiologyConfig.ProductType == ProductType.Standard},
                               {AudiologyFeature.EarPhoneEarAlwaysOnForUserControls, true}
                           };

                // Reached for any other ProductTier value, so a tier without a table fails with an
                // exception instead of receiving an empty or guessed feature set.
                default:
                    // Invariant culture keeps the message text the same whatever the current
                    // thread's culture. Tier() is evaluated again here to put the unhandled tier
                    // value into the message.
                    throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                      "Unexpected product tier when determining product features: {0}",
                                                                      audiologyConfig.ProductFamily.Tier()));
            }
        }
    }
}
