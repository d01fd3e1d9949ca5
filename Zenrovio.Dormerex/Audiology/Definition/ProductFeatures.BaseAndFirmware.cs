/*
 * Builds tables that map each AudiologyFeature to an on/off flag for one
 * AudiologyInstrumentDefinition. Each flag is decided from the definition's product family, family
 * group, style, shell code, channel count, circuit features and firmware capability flags.
 * BaseFeatures produces the broad table from two initializers, with the second copied over the
 * first. The Roxo, Tatra, Tesla and Faraday builders and the per-family builders return smaller
 * tables that set only some keys, and several of them are empty. Three private predicates decide
 * SoundView and SpeechInNoise for the base table. Destiny200Features and RenoRICFeatures switch on
 * the product family and throw InvalidOperationException for any family they do not list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    public static partial class ProductFeatures
    {
        /// <summary>
        /// Decides the SoundView flag in BaseFeatures by exclusion: a family is supported unless it
        /// appears in the deny list below or IsTopazBased4Instrument reports it.
        /// </summary>
        private static bool IsSoundViewSupported(AudiologyInstrumentDefinition definition)
        {
            // Any single match turns SoundView off. For example, Destiny200Instrument or
            // D8EconomyInstrument returns false. A family outside this list, such as
            // Destiny1600Instrument, reaches the true branch as long as IsTopazBased4Instrument
            // does not claim it. To withdraw SoundView from a new family, add it to this
            // condition.
            if (definition.AudiologyInstrumentConfig.ProductFamily.IsTopazBased4Instrument()
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Destiny200Instrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Destiny200PDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.RenoRIC200PDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.HumpbackEntryLevel
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.D200EconomyInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.D4EconomyInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.D4EconomyPDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.D8EconomyPDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.D8EconomyInstrument)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Feeds the SpeechInNoise entry of the additional table in BaseFeatures. It needs both a
        /// qualifying family and firmware with Orela 2.5 support.
        /// </summary>
        private static bool IsSpeechInNoiseSupported(AudiologyInstrumentDefinition definition)
        {
            // The family test and the firmware test are joined by AND, so neither is enough alone.
            // A HumpbackFlagship definition whose FirmwareConfig.SupportsOrela2_5Features is false
            // returns false. A Topaz16Instrument in a style other than BTE13, with that firmware
            // flag set, returns true through the helper.
            return (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Destiny1600Instrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Destiny1600PDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.RenoRIC1600PDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.HumpbackFlagship
                || IsSpeechInNoiseValidTopazOneInstrument(definition)) && definition.FirmwareConfig.SupportsOrela2_5Features;
        }

        /// <summary>
        /// Narrows the Topaz families allowed for SpeechInNoise. It is used only by
        /// IsSpeechInNoiseSupported, which still applies the firmware check on top of it.
        /// </summary>
        private static bool IsSpeechInNoiseValidTopazOneInstrument(AudiologyInstrumentDefinition definition)
        {
            // Four Topaz families qualify, but only when the style is not BTE13. For example,
            // Topaz12PDIInstrument in BTE13 returns false, while the same family in any other
            // style returns true.
            return (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Topaz16Instrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Topaz12Instrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Topaz16PDIInstrument
                || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Topaz12PDIInstrument)
                && definition.AudiologyInstrumentConfig.Style != Style.BTE13;
        }

        /// <summary>
        /// Builds the widest feature table for a definition. Most features start false, and a few
        /// are computed from the group, style, shell code, circuit features or firmware. The second
        /// dictionary is merged in afterwards, so the returned table holds the keys of both.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> BaseFeatures(AudiologyInstrumentDefinition definition)
        {
            // Each collection-initializer entry calls Dictionary.Add, so listing the same feature
            // twice here throws ArgumentException at run time. LevelDependentSpeechIndicators is
            // true only for the Topaz or Opal group, and AFI requires neither of those groups, so
            // the two are never true together. InSitu is off for RIC and OTE shells, while both
            // VerifyLoudness entries are off only for RIC. Compensation needs Directional without
            // FixedDirectional. SwapFitDestination is false when the configured Firmware value is
            // 0.
            var globalProductFeatures = new Dictionary<AudiologyFeature, bool>
                                            {
                                                {
                                                    AudiologyFeature.LevelDependentSpeechIndicators,
                                                    definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Topaz
                                                    || definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Opal
                                                },
                                                {
                                                    AudiologyFeature.AFI,
                                                    definition.AudiologyInstrumentConfig.ProductFamilyGroup != ProductFamilyGroup.Topaz
                                                    && definition.AudiologyInstrumentConfig.ProductFamilyGroup != ProductFamilyGroup.Opal
                                                    && definition.AudiologyInstrumentConfig.Style == Style.BTE312
                                                },
                                                { AudiologyFeature.AutoPath, true },
                                                {
                                                    AudiologyFeature.InSitu,
                                                    definition.AudiologyInstrumentConfig.ShellCode != ShellCode.RIC
                                                    && definition.AudiologyInstrumentConfig.ShellCode != ShellCode.OTE
                                                },
                                                {
                                                    AudiologyFeature.VerifyLoudness,
                                                    definition.AudiologyInstrumentConfig.ShellCode != ShellCode.RIC
                                                },
                                                {
                                                    AudiologyFeature.VerifyLoudnessPointDragging,
                                                    definition.AudiologyInstrumentConfig.ShellCode != ShellCode.RIC
                                                }, { AudiologyFeature.SoundView, IsSoundViewSupported(definition) },
                                                {
                                                    AudiologyFeature.Compensation,
                                                    definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                                                    && !definition.SupportsCircuitFeature(CircuitFeatures.FixedDirectional)
                                                }, { AudiologyFeature.AdvancedAFI, false }, { AudiologyFeature.TrueSpeech, false },
                                                { AudiologyFeature.SpeechUsedAsNormal, false },
                                                { AudiologyFeature.DerivedNormal, false },
                                                { AudiologyFeature.ReceiverChange, false },
                                                { AudiologyFeature.SupportedAutoPathBeforeInspire30, false },
                                                {
                                                    AudiologyFeature.ATRUsesDirectionalMode,
                                                    definition.AudiologyInstrumentConfig.Style == Style.BTE312
                                                    && definition.AudiologyInstrumentConfig.ProductFamilyGroup
                                                    == ProductFamilyGroup.Destiny
                                                },
                                                { AudiologyFeature.ChannelFrequencyRangeGroupTypes, false },
                                                { AudiologyFeature.FineTuningAdjustments, false },
                                                { AudiologyFeature.DynamicPerformanceStrings, true },
                                                { AudiologyFeature.DTMFVolumeControl, false },
                                                { AudiologyFeature.ThreeDSpeechMapping, false },
                                                { AudiologyFeature.CompressionRatioAdjustment, false },
                                                { AudiologyFeature.FittingSummary, false },
                                                { AudiologyFeature.WirelessConfiguration, false },
                                                { AudiologyFeature.ReserveGainAdjustments, false },
                                                { AudiologyFeature.VoiceIQ2, false },
                                                { AudiologyFeature.SelfLearning, false },
                                                { AudiologyFeature.FrequencyTranslation, false },
                                                { AudiologyFeature.DualOmniDirectionality, false },
                                                { AudiologyFeature.AdjustableVCSprinklerDirection, false },
                                                { AudiologyFeature.VentModel, false },
                                                { AudiologyFeature.SwapFitSource, true },
                                                {
                                                    AudiologyFeature.SwapFitDestination,
                                                    definition.AudiologyInstrumentConfig.Firmware != 0
                                                }, { AudiologyFeature.DualCompressionRatios, false },
                                                { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, false },
                                                { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                                                { AudiologyFeature.NonAcousticInput, false },
                                                { AudiologyFeature.SingleExpertAssistantView, false },
                                                { AudiologyFeature.Ear2EarPhoneStreaming, false },
                                                { AudiologyFeature.BinauralProcessing, false },
                                                { AudiologyFeature.RollOffToDisplayInBalloon, false },
                                                { AudiologyFeature.DiamondCase, false }, { AudiologyFeature.FBCSensitivity, false },
                                                { AudiologyFeature.PowerOnIndicator, false },
                                                { AudiologyFeature.Ear2EarCommunication, false },
                                                { AudiologyFeature.ToneIndicatorGlobalAdjustment, true },
                                                { AudiologyFeature.BluetoothStreaming, false },
                                                { AudiologyFeature.MemoryChangeByExternalDeviceOnly, false },
                                                { AudiologyFeature.iOSRemoteVolumeControl, false },
                                                { AudiologyFeature.BluetoothWirelessConfiguration, false },
                                                { AudiologyFeature.iOSUsesMemory5, false },
                                                {
                                                    AudiologyFeature.UseReverseDirectionalSwitchingPositions,
                                                    false
                                                }, { AudiologyFeature.AutoAcclimatization, false },
                                                { AudiologyFeature.AdaptiveExpansionThresholds, false },
                                                { AudiologyFeature.HideStaticFBCOptionForProduct, false },
                                                { AudiologyFeature.ExposeAutoStreamingMemory, false },
                                                { AudiologyFeature.StreamBoostPlus, false },
                                                {
                                                    AudiologyFeature.ApplyTargetMatchToMem6DuringFirstFit,
                                                    false
                                                },
                                                { AudiologyFeature.VCIntermediateIndicator, false },
                                                {
                                                    AudiologyFeature.AdjacentChannelDifferenceConstraints, false
                                                }, {AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, false},
                                                { AudiologyFeature.FixedVCdBRange, false},
                                                { AudiologyFeature.DragAndDropUserControls, false},
                                                { AudiologyFeature.SpatialHearing, false},
                                                { AudiologyFeature.PowerOffUserControl, false},
                                                { AudiologyFeature.AccessoryStreamUserControl, false},
                                                {
                                                    AudiologyFeature.WidebandOCL, false
                                                }
                                            };

            // Holds the firmware-dependent and data-logging features. DataLogging is true only for
            // the six Alias, Avante and Catena families listed, and only when the firmware
            // supports Orela 2.5 features. FirmwareSupportsSpeechInNoise copies that firmware flag
            // for every family, unlike SpeechInNoise, which also depends on the family.
            var additionalFeatures = new Dictionary<AudiologyFeature, bool>
                                         {
                                             { AudiologyFeature.SpeechInNoise, IsSpeechInNoiseSupported(definition) },
                                             {
                                                 AudiologyFeature.SpeechInNoiseAndNoiseCombinedForDataLogging, false
                                             },
                                             {
                                                 AudiologyFeature.DataLogging,
                                                 (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.AliasInstrument
                                                  || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.AliasPDIInstrument
                                                  || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.AvanteInstrument
                                                  || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.AvantePDIInstrument
                                                  || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.CatenaInstrument
                                                  || definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.CatenaPDIInstrument)
                                                 && definition.FirmwareConfig.SupportsOrela2_5Features
                                             },
                                             { AudiologyFeature.FirmwareSupportsSpeechInNoise,
                                                 definition.FirmwareConfig.SupportsOrela2_5Features },
                                             { AudiologyFeature.VCBySoundClassDataLog, false },
                                             { AudiologyFeature.IndicatorsGeneration2, false },
                                             { AudiologyFeature.FittingReportGeneration2, false },
                                             { AudiologyFeature.VCToneIndexesGeneration2, false },
                                             { AudiologyFeature.VCToneIndexesGeneration3, false },
                                             { AudiologyFeature.VCToneIndexesGeneration4, false },
                                             { AudiologyFeature.MusicGenre, false },
                                             { AudiologyFeature.ForceMemEnvAtCreation2, false }
                                         };

            // The merge writes through the indexer rather than Add. A key present in both
            // initializers therefore takes the value from the additional table instead of
            // throwing. No key currently appears in both.
            foreach (var feature in additionalFeatures)
            {
                globalProductFeatures[feature.Key] = feature.Value;
            }

            // The caller receives the first dictionary object itself, now holding the entries of
            // both initializers.
            return globalProductFeatures;
        }

        /// <summary>
        /// Returns the Roxo table, which covers only the thirteen keys listed. Most are fixed
        /// values, and DataLogging and BandsAreLabeledAsChannels are computed.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> RoxoBaseFeatures(AudiologyInstrumentDefinition definition)
        {
            // DataLogging is false only when the shell is RIC and ProductFamilyGroup equals the
            // enum's zero value. A RIC shell in any other group, or any non-RIC shell, yields
            // true. BandsAreLabeledAsChannels is true for ProductLineIncludeID 12484 or 12486. It
            // is also true for ID 9641 when Matrix.Output is 132 or Matrix.Gain is 75. So ID 9641
            // with Output 130 and Gain 75 gives true, and the same ID with Output 130 and Gain 70
            // gives false.
            var productFeatures = new Dictionary<AudiologyFeature, bool>
                                     {
                                         {
                                             AudiologyFeature.DataLogging,
                                             definition.AudiologyInstrumentConfig.ShellCode != ShellCode.RIC
                                             || definition.AudiologyInstrumentConfig.ProductFamilyGroup
                                             != 0
                                         }, { AudiologyFeature.RealEarMeasurement, false },
                                         { AudiologyFeature.AdvancedRealEarMeasurement, false },
                                         { AudiologyFeature.SelfDiagnostics, false },
                                         { AudiologyFeature.SingleMicNoiseReduction, false },
                                         { AudiologyFeature.WhoopManagement, false },
                                         { AudiologyFeature.StoreMSGCurves, false },
                                         { AudiologyFeature.DTMFRemoteProgramming, false },
                                         { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, false },
                                         { AudiologyFeature.DAIAdvanced, false },
                                         { AudiologyFeature.UserInterface2009, false },
                                         { AudiologyFeature.FeatureValidationScreen, true },
                                         {AudiologyFeature.BandsAreLabeledAsChannels, definition.AudiologyInstrumentConfig.ProductLineIncludeID == 12484 || 
                                         definition.AudiologyInstrumentConfig.ProductLineIncludeID == 12486 || 
                                         (definition.AudiologyInstrumentConfig.ProductLineIncludeID == 9641 && 
                                         (definition.AudiologyInstrumentConfig.Matrix.Output == 132  || definition.AudiologyInstrumentConfig.Matrix.Gain == 75)) }
                                     };
            return productFeatures;
        }

        /// <summary>
        /// Returns the Tatra table, where most flags depend on the Tatra 1.2 and Evanston firmware
        /// capabilities, the Florence check, style and circuit features.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> TatraBaseFeatures(AudiologyInstrumentDefinition definition)
        {
            // DataLogging uses the same RIC and zero-group rule as the Roxo table.
            // AdjustableVCSprinklerDirection needs three things together: Evanston firmware, a
            // CircuitFeaturePackageID other than 341, and at least one of the four volume-control
            // circuit features. WhoopManagement is on with Tatra 1.2 firmware but turns off again
            // once Evanston support is present. DAIAdvanced has two independent routes: a BTE13
            // style with Tatra 1.2 firmware, or a RIC13 style with a single- or dual-cap touch VC.
            // Compensation requires Directional and then either a RIC10 or RIC13 style, or
            // Florence support with RIC312 or BTE312.
            var productFeatures = new Dictionary<AudiologyFeature, bool>
                                     {
                                         {
                                             AudiologyFeature.DataLogging,
                                             definition.AudiologyInstrumentConfig.ShellCode != ShellCode.RIC
                                             || definition.AudiologyInstrumentConfig.ProductFamilyGroup
                                             != 0
                                         },
                                         {
                                             AudiologyFeature.AdjustableVCSprinklerDirection,
                                             definition.FirmwareConfig.SupportsEvanstonFeatures
                                             && definition.AudiologyInstrumentConfig.CircuitFeaturePackageID
                                                != 341
                                             && (definition.SupportsCircuitFeature(CircuitFeatures.CapSwitchVolumeControl)
                                                 || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl)
                                                 || definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaSingleCap)
                                                 || definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaDualCap))
                                         }, { AudiologyFeature.VentModel, true },
                                         { AudiologyFeature.RealEarMeasurement, false },
                                         { AudiologyFeature.SelfDiagnostics, false },
                                         { AudiologyFeature.SingleMicNoiseReduction, false },
                                         {
                                             AudiologyFeature.StoreMSGCurves,
                                             definition.FirmwareConfig.SupportsTatra1_2Features
                                         }, {
                                             AudiologyFeature.FittingSummary,
                                             definition.FirmwareConfig.SupportsTatra1_2Features
                                         },
                                         {
                                             AudiologyFeature.WhoopManagement,
                                             definition.FirmwareConfig.SupportsTatra1_2Features
                                             && !definition.FirmwareConfig.SupportsEvanstonFeatures
                                         },
                                         {
                                             AudiologyFeature.DTMFRemoteProgramming,
                                             definition.FirmwareConfig.SupportsTatra1_2Features
                                         },
                                         {
                                             AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                                             definition.FirmwareConfig.SupportsTatra1_2Features
                                             && definition.SupportsCircuitFeature(CircuitFeatures.CapSwitchVolumeControl)
                                         },
                                         {
                                             AudiologyFeature.DAIAdvanced,
                                             (definition.AudiologyInstrumentConfig.Style == Style.BTE13
                                              && definition.FirmwareConfig.SupportsTatra1_2Features)
                                             || (definition.AudiologyInstrumentConfig.Style == Style.RIC13
                                                 && (definition.SupportsCircuitFeature(
                                                         CircuitFeatures.TouchVCviaSingleCap)
                                                     || definition.SupportsCircuitFeature(
                                                         CircuitFeatures.TouchVCviaDualCap)))
                                         },
                                         {
                                             AudiologyFeature.FineTuningAdjustments,
                                             true
                                         },
                                         { AudiologyFeature.CompressionRatioAdjustment, true },
                                         { AudiologyFeature.ReceiverChange, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                                         { AudiologyFeature.ChannelFrequencyRangeGroupTypes, true },
                                         { AudiologyFeature.DynamicPerformanceStrings, false },
                                         { AudiologyFeature.UserInterface2009, true },
                                         { AudiologyFeature.FeatureValidationScreen, true },
                                         {
                                             AudiologyFeature.RollOffToDisplayInBalloon,
                                             definition.SupportsFlorenceFeatures()
                                         }, {
                                             AudiologyFeature.DiamondCase,
                                             definition.SupportsFlorenceFeatures()
                                             && (definition.AudiologyInstrumentConfig.Style == Style.RIC312
                                                 || definition.AudiologyInstrumentConfig.Style == Style.BTE312)
                                         },
                                         {
                                             AudiologyFeature.Compensation,
                                             definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                                             && (definition.AudiologyInstrumentConfig.Style == Style.RIC10
                                                 || definition.AudiologyInstrumentConfig.Style == Style.RIC13
                                                 || (definition.SupportsFlorenceFeatures()
                                                     && (definition.AudiologyInstrumentConfig.Style == Style.RIC312
                                                         || definition.AudiologyInstrumentConfig.Style == Style.BTE312)))
                                         },
                                     };

            return productFeatures;
        }

        /// <summary>
        /// Adds the three features in this table. Only CopyTinnitusSettings varies, being on when
        /// the circuit supports FourMemory.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> TeslaExtraFeatures(AudiologyInstrumentDefinition definition)
        {
            // CoburnAcousticOptions and ExperienceLevelGeneration2 are set true regardless of the
            // definition.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.CoburnAcousticOptions, true },
                           { AudiologyFeature.ExperienceLevelGeneration2, true },
                           {
                               AudiologyFeature.CopyTinnitusSettings,
                               definition.SupportsCircuitFeature(CircuitFeatures.FourMemory)
                           }
                       };
        }

        /// <summary>
        /// Returns an empty table, so it sets no feature and the definition argument is not read.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> FaradayBaseFeatures(AudiologyInstrumentDefinition definition)
        {
            return new Dictionary<AudiologyFeature, bool>
                       {
                       };
        }

        /// <summary>
        /// Returns an empty table, so it sets no feature and the definition argument is not read.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> AliasFeatures(AudiologyInstrumentDefinition definition)
        {
            return new Dictionary<AudiologyFeature, bool>
                       {
                       };
        }

        /// <summary>
        /// Sets only VerifyLoudnessPointDragging, forcing it false whatever other tables decide for
        /// the same key.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> AvanteFeatures(AudiologyInstrumentDefinition definition)
        {
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.VerifyLoudnessPointDragging, false }
                       };
        }

        /// <summary>
        /// Returns an empty table, so it sets no feature and the definition argument is not read.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> CatenaFeatures(AudiologyInstrumentDefinition definition)
        {
            return new Dictionary<AudiologyFeature, bool>();
        }

        /// <summary>
        /// Turns on four features for this family: RealEarMeasurement,
        /// SupportedAutoPathBeforeInspire30, FollowUpReminder and, except for the IIC style,
        /// SelfDiagnostics.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> Destiny1600Features(AudiologyInstrumentDefinition definition)
        {
            // For example, an IIC-style definition gets SelfDiagnostics false and the other three
            // features true.
            return new Dictionary<AudiologyFeature, bool>
                       {
                           { AudiologyFeature.RealEarMeasurement, true },
                           {
                               AudiologyFeature.SelfDiagnostics,
                               definition.AudiologyInstrumentConfig.Style != Style.IIC
                           }, { AudiologyFeature.SupportedAutoPathBeforeInspire30, true },
                           { AudiologyFeature.FollowUpReminder, true }
                       };
        }

        /// <summary>
        /// Picks one of three fixed tables by product family. Every table switches off DataLogging,
        /// AutoPath, InSitu and both VerifyLoudness features. Any family without a case throws.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> Destiny200Features(AudiologyInstrumentDefinition definition)
        {
            switch (definition.AudiologyInstrumentConfig.ProductFamily)
            {
                // Alias and Catena share the smallest table, which leaves AFI and
                // FeatureValidationScreen unset.
                case ProductFamily.AliasInstrument:
                case ProductFamily.CatenaInstrument:
                    // These five keys are identical to the start of the other two tables, without
                    // AFI or FeatureValidationScreen.
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.DataLogging, false }, { AudiologyFeature.AutoPath, false },
                                   { AudiologyFeature.InSitu, false }, { AudiologyFeature.VerifyLoudness, false },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, false }
                               };

                // The Destiny200 and Avante families, including their PDI variants, also force AFI
                // and FeatureValidationScreen off.
                case ProductFamily.Destiny200Instrument:
                case ProductFamily.Destiny200PDIInstrument:
                case ProductFamily.AvanteInstrument:
                case ProductFamily.AvantePDIInstrument:
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.AFI, false },
                                   { AudiologyFeature.FeatureValidationScreen, false },
                                   { AudiologyFeature.DataLogging, false }, { AudiologyFeature.AutoPath, false },
                                   { AudiologyFeature.InSitu, false }, { AudiologyFeature.VerifyLoudness, false },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, false }
                               };

                // This economy family forces AFI off but does not set FeatureValidationScreen,
                // which is the only difference from the Destiny200 and Avante table.
                case ProductFamily.D200EconomyInstrument:
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.AFI, false }, { AudiologyFeature.DataLogging, false },
                                   { AudiologyFeature.AutoPath, false }, { AudiologyFeature.InSitu, false },
                                   { AudiologyFeature.VerifyLoudness, false },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, false }
                               };

                // Any other family, including other Destiny or economy families, lands here. The
                // message carries the family value formatted with the invariant culture.
                default:
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Unknown ProductFamily when populating product features: {0}",
                            definition.AudiologyInstrumentConfig.ProductFamily));
            }
        }

        /// <summary>
        /// Chooses a table for the four Reno RIC PDI families. Any other family throws
        /// InvalidOperationException, just as Destiny200Features does.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> RenoRICFeatures(AudiologyInstrumentDefinition definition)
        {
            switch (definition.AudiologyInstrumentConfig.ProductFamily)
            {
                // The 1600 tier gets the fullest set of the four: RealEarMeasurement,
                // FollowUpReminder, all in-situ and loudness features, ReceiverChange, and
                // SelfDiagnostics for any style other than IIC.
                case ProductFamily.RenoRIC1600PDIInstrument:
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.RealEarMeasurement, true },
                                   {
                                       AudiologyFeature.SelfDiagnostics,
                                       definition.AudiologyInstrumentConfig.Style != Style.IIC
                                   }, { AudiologyFeature.InSitu, true }, { AudiologyFeature.VerifyLoudness, true },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, true },
                                   { AudiologyFeature.ReceiverChange, true }, { AudiologyFeature.FollowUpReminder, true }
                               };

                // The 800 tier keeps InSitu, VerifyLoudness, point dragging and ReceiverChange,
                // but does not set RealEarMeasurement, SelfDiagnostics or FollowUpReminder.
                case ProductFamily.RenoRIC800PDIInstrument:
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.InSitu, true }, { AudiologyFeature.VerifyLoudness, true },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, true },
                                   { AudiologyFeature.ReceiverChange, true }
                               };

                // The 400 tier matches the 800 tier except that VerifyLoudnessPointDragging is
                // false.
                case ProductFamily.RenoRIC400PDIInstrument:
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.InSitu, true }, { AudiologyFeature.VerifyLoudness, true },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, false },
                                   { AudiologyFeature.ReceiverChange, true }
                               };

                // The 200 tier turns off InSitu, AutoPath, both VerifyLoudness features and
                // DataLogging, and keeps only ReceiverChange on.
                case ProductFamily.RenoRIC200PDIInstrument:
                    return new Dictionary<AudiologyFeature, bool>
                               {
                                   { AudiologyFeature.InSitu, false }, { AudiologyFeature.AutoPath, false },
                                   { AudiologyFeature.VerifyLoudness, false },
                                   { AudiologyFeature.VerifyLoudnessPointDragging, false },
                                   { AudiologyFeature.ReceiverChange, true }, { AudiologyFeature.DataLogging, false }
                               };

                // A family outside the four Reno RIC PDI tiers reaches this branch, and the
                // exception names that family.
                default:
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Unknown ProductFamily when populating product features: {0}",
                            definition.AudiologyInstrumentConfig.ProductFamily));
            }
        }

        /// <summary>
        /// Sets the Humpback flags from two different tests: AutoPath from the product family, and
        /// InSitu, both VerifyLoudness features and DataLogging from ChannelCount. With
        /// ChannelCount 2, InSitu, VerifyLoudness, point dragging and DataLogging are false. With 8
        /// they are all true. A count such as 4 would give InSitu, VerifyLoudness and DataLogging
        /// true but dragging false, because dragging requires exactly 8. ReceiverChange and
        /// DiamondCase are always true, and SnapFitReceiverCables follows the RIC shell code.
        /// </summary>
        private static Dictionary<AudiologyFeature, bool> HumpbackFeatures(AudiologyInstrumentDefinition definition)
        {
            // EntryLevel has 2 channels, Flagship has 8

            return new Dictionary<AudiologyFeature, bool>
                       {
                           // Entry models don't support AutoPath at Humpback
                           {
                               AudiologyFeature.AutoPath,
                               !(definition.AudiologyInstrumentConfig.ProductFamily
                                 == ProductFamily.HumpbackEntryLevel)
                           }, { AudiologyFeature.InSitu, definition.ChannelCount != 2 },
                           { AudiologyFeature.ReceiverChange, true },

                           // Entry models don't support Verify Loudness at Humpback
                           { AudiologyFeature.VerifyLoudness, definition.ChannelCount != 2 },

                           // Flagship supports VerifyLoudnessDragging; Entry does not
                           { AudiologyFeature.VerifyLoudnessPointDragging, definition.ChannelCount == 8 },

                           // Entry models don't support DataLogging at Humpback
                           { AudiologyFeature.DataLogging, definition.ChannelCount != 2 },
                           { AudiologyFeature.DiamondCase, true },

                           // Snap Fit cables only apply to RIC models
                           { AudiologyFeature.SnapFitReceiverCables,
                           definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
                       };
        }
    }
}
