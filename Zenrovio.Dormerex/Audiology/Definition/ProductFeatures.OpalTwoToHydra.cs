/*
 * Builds the feature tables for several instrument lines, each as a private helper of the partial
 * ProductFeatures class that takes an instrument definition and returns a new dictionary mapping
 * AudiologyFeature values to on/off flags. Each result is worked out from the definition's style,
 * shell code, product-family tier, catalog, circuit features and firmware config; several helpers
 * ignore the definition entirely and return a fixed table. The tier-based helpers switch on
 * ProductFamily.Tier() and throw InvalidOperationException for any tier they do not list. Tables
 * differ in which keys they hold, so a feature can be set true, set false, or not listed by a
 * given helper. Every call allocates a fresh dictionary, and HydraFeatures also reads an
 * application setting on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    public static partial class ProductFeatures
    {
        /// <summary>
        /// Computes three style-derived flags first, then picks a table by tier. Flagship and High
        /// produce identical tables. Mid differs only in that BinauralProcessing follows the
        /// Directional circuit feature. Low, EntryLevel and Economy leave out BinauralProcessing,
        /// SelfDiagnostics and AdvancedRealEarMeasurement, and they force
        /// AutomaticAdaptiveDirectionalityPlus to false.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> OpalTwoFeatures(AudiologyInstrumentDefinition definition)
        {
            // Because && binds tighter than ||, this is three alternatives. The first is BTE13
            // with firmware reporting SupportsTatra1_2Features. The second is RIC13 with either
            // touch-VC capacitor circuit feature. The third is BTE312 or RIC312 with a rocker
            // switch or without the Switched feature. Short-circuiting means the cast to
            // IFirmwareFeatureSupport runs only for BTE13, where it throws InvalidCastException if
            // FirmwareConfig does not implement that interface. Example: RIC312 lacking Switched
            // gives true.
            bool isApollo = definition.AudiologyInstrumentConfig.Style == Style.BTE13 && ((IFirmwareFeatureSupport)definition.FirmwareConfig).SupportsTatra1_2Features ||
                            definition.AudiologyInstrumentConfig.Style == Style.RIC13 &&
                            (definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaSingleCap) || definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaDualCap)) ||
                            (definition.AudiologyInstrumentConfig.Style == Style.BTE312 || definition.AudiologyInstrumentConfig.Style == Style.RIC312) && (definition.SupportsCircuitFeature(CircuitFeatures.RockerSwitch) || !definition.SupportsCircuitFeature(CircuitFeatures.Switched));
            // Derives the shell from the style via StyleToShellCode. The SnapFitReceiverCables
            // entries below read AudiologyInstrumentConfig.ShellCode directly instead, so the two
            // can disagree if config and style do.
            bool isBteOrRic = definition.AudiologyInstrumentConfig.Style.StyleToShellCode() == ShellCode.BTE || definition.AudiologyInstrumentConfig.Style.StyleToShellCode() == ShellCode.RIC;
            // Matches only the exact CIC style, so AutomaticAdaptiveDirectionalityParameters is
            // off for CIC and on for every other style.
            bool isCic = definition.AudiologyInstrumentConfig.Style == Style.CIC;
            // Tier() is evaluated once here and again in the exception message if no case matches.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                    // AutomaticAdaptiveDirectionalityPlus depends only on the Directional circuit
                    // feature here, while DAIAdvanced depends on the style and circuit rules
                    // folded into isApollo.
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.BinauralProcessing, true },
                                   { AudiologyFeature.DualCompressionRatios, true },
                                   { AudiologyFeature.NonAcousticInput, true },
                                   { AudiologyFeature.SingleExpertAssistantView, true },
                                   { AudiologyFeature.SelfDiagnostics, false },
                                   { AudiologyFeature.AdvancedRealEarMeasurement, false },
                                   { AudiologyFeature.DAIAdvanced, isApollo },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, !isCic },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) },
                                   { AudiologyFeature.AdaptiveExpansionThresholds, isBteOrRic },
                                   { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                               };
                case ProductTier.High:
                    // Same keys and values as the Flagship table; changing one without the other
                    // makes the two tiers diverge.
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.BinauralProcessing, true },
                                   { AudiologyFeature.DualCompressionRatios, true },
                                   { AudiologyFeature.NonAcousticInput, true },
                                   { AudiologyFeature.SingleExpertAssistantView, true },
                                   { AudiologyFeature.SelfDiagnostics, false },
                                   { AudiologyFeature.AdvancedRealEarMeasurement, false },
                                   { AudiologyFeature.DAIAdvanced, isApollo },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, !isCic },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) },
                                   { AudiologyFeature.AdaptiveExpansionThresholds, isBteOrRic },
                                   { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                               };
                case ProductTier.Mid:
                    // Unlike Flagship and High, binaural processing is granted only when the
                    // circuit supports Directional, and the rest of the table matches the higher
                    // tiers.
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.BinauralProcessing, definition.SupportsCircuitFeature(CircuitFeatures.Directional) }, 
                                   { AudiologyFeature.DualCompressionRatios, true },
                                   { AudiologyFeature.NonAcousticInput, true },
                                   { AudiologyFeature.SingleExpertAssistantView, true },
                                   { AudiologyFeature.SelfDiagnostics, false },
                                   { AudiologyFeature.AdvancedRealEarMeasurement, false },
                                   { AudiologyFeature.DAIAdvanced, isApollo },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, !isCic },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) },
                                   { AudiologyFeature.AdaptiveExpansionThresholds, isBteOrRic },
                                   { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                               };
                case ProductTier.Low:
                    // BinauralProcessing, SelfDiagnostics and AdvancedRealEarMeasurement are not
                    // listed, so this builder leaves them unset rather than false. Directionality
                    // Plus is off regardless of circuit.
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.DualCompressionRatios, true },
                                   { AudiologyFeature.NonAcousticInput, true },
                                   { AudiologyFeature.SingleExpertAssistantView, true },
                                   { AudiologyFeature.DAIAdvanced, isApollo },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, !isCic },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                                   { AudiologyFeature.AdaptiveExpansionThresholds, isBteOrRic },
                                   { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                               };
                case ProductTier.EntryLevel:
                case ProductTier.Economy:
                    // EntryLevel and Economy share one table, which currently matches the Low
                    // table entry for entry.
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.DualCompressionRatios, true },
                                   { AudiologyFeature.NonAcousticInput, true },
                                   { AudiologyFeature.SingleExpertAssistantView, true },
                                   { AudiologyFeature.DAIAdvanced, isApollo },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, !isCic },
                                   { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                                   { AudiologyFeature.AdaptiveExpansionThresholds, isBteOrRic },
                                   { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                               };
                default:
                    // Any tier not listed above, including values added to ProductTier later, ends
                    // up here. The message is formatted with InvariantCulture so its text does not
                    // vary with the user's locale.
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}",
                        definition.AudiologyInstrumentConfig.ProductFamily.Tier()));

            }
        }

        private static Dictionary<AudiologyFeature, bool> OtotronixFeatures(AudiologyInstrumentDefinition definition)
        {
            // Ignores the definition; the only thing it states is that snap-fit receiver cables
            // are off.
            return new Dictionary<AudiologyFeature, bool>
            {
                { AudiologyFeature.SnapFitReceiverCables, false }
            };
        }

        private static Dictionary<AudiologyFeature, bool> ImpalaFeatures(AudiologyInstrumentDefinition definition)
        {
            // DAIAdvanced requires BTE13 style and a matrix gain other than 80. For example, a
            // BTE13 with gain 80 gets false, and any non-BTE13 style gets false whatever its gain.
            // Per-memory adaptive/dynamic is marked supported in firmware but not in the product.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.DAIAdvanced, definition.AudiologyInstrumentConfig.Style == Style.BTE13 &&
                           definition.AudiologyInstrumentConfig.Matrix.Gain != 80},
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, false },
                           { AudiologyFeature.UseReverseDirectionalSwitchingPositions, true }
                       };
        }

        private static Dictionary<AudiologyFeature, bool> IbexFeatures(AudiologyInstrumentDefinition definition)
        {
            // Fixed table that ignores the definition. It marks firmware as wireless while the
            // product is wired, and it turns off binaural, ear-to-ear, wireless configuration and
            // 900 MHz programming.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.BinauralProcessing, false },
                           { AudiologyFeature.Ear2EarCommunication, false },
                           { AudiologyFeature.WirelessConfiguration, false },
                           { AudiologyFeature.WirelessFirmwareButWiredProduct, true },
                           { AudiologyFeature.UseReverseDirectionalSwitchingPositions, true },
                           { AudiologyFeature.Wireless900MHzProgrammingSupport, false }
                       };
        }

        private static Dictionary<AudiologyFeature, bool> IbexMandarinFeatures(AudiologyInstrumentDefinition arg)
        {
            // Returns a single entry enabling the Mandarin setting; the argument is not read.
            return new Dictionary<AudiologyFeature, bool>
                {
                    { AudiologyFeature.MandarinSettingSupport, true }
                };
        }

        /// <summary>
        /// Returns one of two tables. A narrow special case is matched by catalog, style and
        /// product family; every other definition goes through a tier- and circuit-based general
        /// table.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> IndriFeatures(AudiologyInstrumentDefinition definition)
        {
            // All three conditions must hold. A BTE13 IndriLowEndInstrument in any other catalog
            // falls through to the general table below.
            if (definition.Catalog == Catalog.AudioSyncProAkustik && 
                definition.AudiologyInstrumentConfig.Style == Style.BTE13 && 
                definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.IndriLowEndInstrument)
            {
                // This special-case table lists wireless and streaming features absent from the
                // general one, such as Ear2EarCommunication and WirelessConfiguration (off) and
                // 900 MHz programming (on). It also turns AutoStreaming, ExposeAutoStreamingMemory
                // and RemoteMicCapable off, where the general table has them on.
                return new Dictionary<AudiologyFeature, bool>
                           {
                               { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                               { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, false },
                               { AudiologyFeature.Tinnitus, false },
                               { AudiologyFeature.AutoAcclimatization, false },
                               { AudiologyFeature.FBCSensitivity, true },
                               { AudiologyFeature.WidebandOCL, true },
                               { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                               { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                               { AudiologyFeature.SubjectiveSpace, true },
                               { AudiologyFeature.HideStreamingAccessories, true },
                               { AudiologyFeature.Ear2EarCommunication, false },
                               { AudiologyFeature.WirelessConfiguration, false },
                               { AudiologyFeature.AutoStreaming, false },
                               { AudiologyFeature.ExposeAutoStreamingMemory, false },
                               { AudiologyFeature.RemoteMicCapable, false }
                           };
            }

            // Requires a Directional circuit, checked through CircuitDefinition, and any tier
            // other than EntryLevel. Economy is not excluded, so a directional Economy product
            // gives true, while a directional EntryLevel product gives false.
            bool adaptiveAndDynamicSupportedPerMemoryInProduct = definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.Directional) &&
                                                                 definition.AudiologyInstrumentConfig.ProductFamily.Tier() !=
                                                                 ProductTier.EntryLevel;
            // Reverse directional switching positions apply only to RIC312. Auto-acclimatization
            // uses the same EntryLevel exclusion as the per-memory flag, without the circuit
            // check.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, adaptiveAndDynamicSupportedPerMemoryInProduct },
                           { AudiologyFeature.UseReverseDirectionalSwitchingPositions, definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                           { AudiologyFeature.AutoAcclimatization, definition.AudiologyInstrumentConfig.ProductFamily.Tier() !=  ProductTier.EntryLevel },
                           { AudiologyFeature.AutoStreaming, true } ,
                           { AudiologyFeature.FBCSensitivity, true },
                           { AudiologyFeature.WidebandOCL, true },
                           { AudiologyFeature.ExposeAutoStreamingMemory, true },
                           { AudiologyFeature.RemoteMicCapable, true }

                       };
        }

        /// <summary>
        /// Follows the same per-memory and auto-acclimatization rules as the general Indri path. It
        /// adds DAIAdvanced for the 312 styles and has no special-case branch and no
        /// reverse-switching entry.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> InchwormFeatures(AudiologyInstrumentDefinition definition)
        {
            // True only for a Directional circuit outside EntryLevel. For example, a directional
            // Mid product gives true and a non-directional Flagship gives false.
            var adaptiveAndDynamicSupportedPerMemoryInProduct = definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.Directional)
                &&
                definition.AudiologyInstrumentConfig.ProductFamily.Tier() != ProductTier.EntryLevel;
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.DAIAdvanced, definition.AudiologyInstrumentConfig.Style == Style.BTE312 || definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, adaptiveAndDynamicSupportedPerMemoryInProduct },
                           { AudiologyFeature.AutoAcclimatization, definition.AudiologyInstrumentConfig.ProductFamily.Tier() !=   ProductTier.EntryLevel },
                           { AudiologyFeature.AutoStreaming, true } ,
                           { AudiologyFeature.FBCSensitivity, true },
                           { AudiologyFeature.WidebandOCL, true },
                           { AudiologyFeature.ExposeAutoStreamingMemory, true },
                           { AudiologyFeature.RemoteMicCapable, true }
                       };
        }

        private static Dictionary<AudiologyFeature, bool> LeechFeatures(AudiologyInstrumentDefinition definition)
        {
            // Fixed two-entry table that ignores the definition and turns off Directionality Plus
            // and self-learning.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                           {AudiologyFeature.SelfLearning, false }
                       };
        }

        private static Dictionary<AudiologyFeature, bool> LemurFeatures(AudiologyInstrumentDefinition definition)
        {
            // True only when all three hold: Mid tier, the AudioSyncProAkustik catalog, and BTE13
            // style. Tier() is compared here rather than switched on, so this builder throws for
            // no tier.
            bool isWirelessRIC = definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Mid &&
                                 definition.Catalog == Catalog.AudioSyncProAkustik &&
                                 definition.AudiologyInstrumentConfig.Style == Style.BTE13;

            // Mostly fixed values. DAIAdvanced follows BTE13 style, and Ear2EarCommunication and
            // WirelessConfiguration both take isWirelessRIC, so they switch on and off together.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.DAIAdvanced, definition.AudiologyInstrumentConfig.Style == Style.BTE13 },
                           { AudiologyFeature.AdvancedRealEarMeasurement, false },
                           { AudiologyFeature.AutoAcclimatization, false },
                           { AudiologyFeature.AutoPath, true },
                           { AudiologyFeature.AutoStreaming, false },
                           { AudiologyFeature.ExposeAutoStreamingMemory, false },
                           { AudiologyFeature.DataLogging, false },
                           { AudiologyFeature.DTMFRemoteProgramming, false },
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                           { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, false },
                           { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                           { AudiologyFeature.FollowUpReminder, false },
                           { AudiologyFeature.FrequencyTranslation, true },
                           { AudiologyFeature.SoundView, false },
                           { AudiologyFeature.InSitu, false },
                           { AudiologyFeature.MusicGenre, false },
                           { AudiologyFeature.MusicFeature, false },
                           { AudiologyFeature.DualCompressionRatios, true },
                           { AudiologyFeature.NonAcousticInput, true},
                           { AudiologyFeature.FBCSensitivity, true },
                           { AudiologyFeature.WidebandOCL, true },
                           { AudiologyFeature.RemoteMicCapable, false },
                           { AudiologyFeature.SelfLearning, false },
                           { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                           { AudiologyFeature.AdaptiveExpansionThresholds, true },
                           { AudiologyFeature.AdjustableVCSprinklerDirection, false },
                           { AudiologyFeature.VerifyLoudness, false },
                           { AudiologyFeature.FullSpeedRealTime, false },
                           { AudiologyFeature.SubjectiveSpace, false },
                           { AudiologyFeature.Ear2EarCommunication, isWirelessRIC },
                           { AudiologyFeature.Ear2EarPhoneStreaming, false },
                           { AudiologyFeature.HideStreamingAccessories, true },
                           { AudiologyFeature.WirelessConfiguration, isWirelessRIC },
                           { AudiologyFeature.HideAccessoriesScreen, true },
                           { AudiologyFeature.SideLoadOfSoundPointFWDef, false }
                       };
        }

        private static Dictionary<AudiologyFeature, bool> GeckoFeatures(AudiologyInstrumentDefinition definition)
        {
            // Fixed except for DTMF remote programming, which is on for every product family
            // except GeckoEntryLevelPDIInstrument.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.DualCompressionRatios, true },
                           { AudiologyFeature.NonAcousticInput, true },
                           { AudiologyFeature.SelfDiagnostics, false },
                           { AudiologyFeature.AdvancedRealEarMeasurement, false },
                           { AudiologyFeature.DTMFRemoteProgramming, definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.GeckoEntryLevelPDIInstrument },
                           { AudiologyFeature.AdaptiveExpansionThresholds, true },
                           // Tinnitus 
                           { AudiologyFeature.Tinnitus, true },
                           // Side load Tinnitus SoundPoint Firmware file feature
                           { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef, true }
                       };
        }

        private static Dictionary<AudiologyFeature, bool> GorillaFeatures(AudiologyInstrumentDefinition definition)
        {
            // Every listed tier turns on dual compression and FBC sensitivity and turns off the
            // directionality-parameters feature. The tiers differ only in Directionality Plus and
            // in the loudness-verification entries.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                    // The three upper tiers make Directionality Plus depend on the Directional
                    // circuit feature.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.FBCSensitivity, true },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, false },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) }
                    };

                case ProductTier.High:
                    // Identical to the Flagship table.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.FBCSensitivity, true },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, false },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) }
                    };
                case ProductTier.Mid:
                    // Identical to the Flagship and High tables.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.FBCSensitivity, true },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, false },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) }
                    };
                case ProductTier.Low:
                    // Directionality Plus is off regardless of circuit from this tier down.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.FBCSensitivity, true },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, false },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false }
                    };
                case ProductTier.EntryLevel:
                case ProductTier.Economy:
                    // Adds explicit false entries for loudness verification and its point
                    // dragging, which the higher tiers leave unset.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.FBCSensitivity, true },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, false },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                        { AudiologyFeature.VerifyLoudness, false },
                        { AudiologyFeature.VerifyLoudnessPointDragging, false}
                    };
                default:
                    // Unlisted tiers throw with the same invariant-culture message used by
                    // OpalTwoFeatures.
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}",
                        definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// Reads the cloud setting, then returns one shared table for five tiers. Economy is not
        /// among the cases, so an Economy definition throws. The only per-definition values are the
        /// cloud flag, snap-fit cables by RIC shell code, and a conditional Bluetooth configuration
        /// entry.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> HydraFeatures(AudiologyInstrumentDefinition definition)
        {
            // The setting is read on every call. A null result from GetAppSettingBool is turned
            // into false by ??, so cloud features stay off unless the setting is present and true.
            bool enableCloudFeatures = Zenrovio.Dormerex.SDKAppSettings.GetAppSettingBool("EnableCloudFunctionality") ?? false;

            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                case ProductTier.High:
                case ProductTier.Mid:
                case ProductTier.Low:
                case ProductTier.EntryLevel:

                    // A local dictionary is used instead of returning directly, because one more
                    // entry may be added after construction.
                    Dictionary<AudiologyFeature, bool> retVal = new Dictionary<AudiologyFeature, bool>
                        {
                            { AudiologyFeature.AdvancedRealEarMeasurement, false },
                            { AudiologyFeature.FollowUpReminder, false },
                            { AudiologyFeature.FrequencyTranslation, true },
                            { AudiologyFeature.DualCompressionRatios, true },
                            { AudiologyFeature.SelfDiagnostics, false },
                            { AudiologyFeature.DAIAdvanced, false },
                            { AudiologyFeature.SubjectiveSpace, true },
                            { AudiologyFeature.SideLoadOfSoundPointFWDef, true },
                            { AudiologyFeature.DTMFRemoteProgramming, false },
                            { AudiologyFeature.DTMFVolumeControl, false },
                            { AudiologyFeature.SingleMicNoiseReduction, true },
                            { AudiologyFeature.IndicatorsGeneration2, true },
                            { AudiologyFeature.FittingReportGeneration2, true },
                            { AudiologyFeature.FittingSummary, true },
                            { AudiologyFeature.ToneIndicatorGlobalAdjustment, false },
                            { AudiologyFeature.VoiceIQ2, true },
                            { AudiologyFeature.BluetoothStreaming, true },
                            { AudiologyFeature.SingleExpertAssistantView, true },
                            { AudiologyFeature.MemoryChangeByExternalDeviceOnly, true },
                            { AudiologyFeature.iOSRemoteVolumeControl, true },
                            { AudiologyFeature.iOSDeviceCanControlVolume, false },
                            { AudiologyFeature.ReserveGainAdjustments, true },
                            { AudiologyFeature.RollOffToDisplayInBalloon, true },
                            { AudiologyFeature.StoreMSGCurves, true },
                            { AudiologyFeature.VCToneIndexesGeneration2, true },
                            { AudiologyFeature.ForceMemEnvAtCreation2, true },
                            { AudiologyFeature.iOSUsesMemory5, true },
                            { AudiologyFeature.CloudFeatures, enableCloudFeatures },
                            { AudiologyFeature.DiamondCase, true },
                            { AudiologyFeature.AdaptiveExpansionThresholds, true },
                            { AudiologyFeature.BluetoothWirelessConnectivity, true },
                            { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                        };

                    // The key is added only when the firmware is not the pair PlatformID 7 with
                    // FirmwareID 0. For that pair the feature is left unlisted rather than set
                    // false. Add would throw on a duplicate key, which cannot happen here because
                    // the initializer does not list this feature.
                    if (!(definition.FirmwareConfig.PlatformID == 7 && definition.FirmwareConfig.FirmwareID == 0))
                    {
                        retVal.Add(AudiologyFeature.BluetoothWirelessConfiguration, true);
                    }

                    return retVal;

                default:
                    // Economy and any unlisted tier end up here.
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}",
                        definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }
    }
}
