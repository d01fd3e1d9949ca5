/*
 * Builds per-product-family maps from AudiologyFeature to a bool support flag, with one private
 * static builder per family line. Each builder allocates a new Dictionary on every call, so a
 * caller can change the result without affecting later calls. Most builders switch on the tier
 * from definition.AudiologyInstrumentConfig.ProductFamily.Tier(). Each entry is then filled with a
 * constant or with a value computed from the definition's style, shell code, circuit features and
 * firmware flags. An entry set to false is explicit and differs from a key that is left out, which
 * the returned map simply does not mention; unhandled tiers raise InvalidOperationException, while
 * the two Topaz Four builders have no tier switch.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Contains logic related to the features that should be supported for a product.
    /// </summary>
    public static partial class ProductFeatures
    {
        /// <summary>
        /// Returns default features of different tiers for topaz
        /// </summary>
        /// <param name="definition">definition</param>
        /// <returns>Dictionary with product feature support for different tiers</returns>
       private static Dictionary<AudiologyFeature, bool> TopazBaseFeatures(AudiologyInstrumentDefinition definition)
        {
            // Tier() is evaluated here to pick the branch; the default branch evaluates it a
            // second time only to put the unexpected value into the exception message.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // Flagship is the only tier in this method that adds ThreeDSpeechMapping,
                // TrueSpeech, FollowUpReminder and TunnelingGeneratingLTHz. It also has no
                // SelfDiagnostics key at all, whereas every lower tier writes SelfDiagnostics as
                // an explicit false.
                case ProductTier.Flagship:
                    // Both tunneling entries are true for every style except IIC, so an IIC
                    // flagship gets them as explicit false entries rather than missing keys.
                    // VCToneIndexesGeneration2 mirrors FirmwareConfig.SupportsTatra1_2Features:
                    // firmware without those features yields false here while InSitu and
                    // VerifyLoudness stay true. The collection initializer calls Add for each
                    // pair, so listing a feature twice throws ArgumentException when the method
                    // runs, not at compile time.
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.TunnelingGeneratingRTHz, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.TunnelingGeneratingLTHz, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.InSitu, true },
                        { AudiologyFeature.VerifyLoudness, true },
                        { AudiologyFeature.VerifyLoudnessPointDragging, true },
                        { AudiologyFeature.VCToneIndexesGeneration2, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.DTMFVolumeControl, true },
                        { AudiologyFeature.ThreeDSpeechMapping, true },
                        { AudiologyFeature.TrueSpeech, true },
                        { AudiologyFeature.FollowUpReminder, true }
                    };

                // High drops the LT tunneling flag and the three flagship-only speech and reminder
                // entries, adds SpeechUsedAsNormal as true, and keeps the same IIC-dependent RT
                // entry and firmware-dependent VCToneIndexesGeneration2.
                case ProductTier.High:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.TunnelingGeneratingRTHz, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.InSitu, true },
                        { AudiologyFeature.VerifyLoudness, true },
                        { AudiologyFeature.VerifyLoudnessPointDragging, true },
                        { AudiologyFeature.VCToneIndexesGeneration2, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.DTMFVolumeControl, true },
                        { AudiologyFeature.SpeechUsedAsNormal, true },
                    };

                // Mid matches High except for its last entry, where DerivedNormal true takes the
                // place of SpeechUsedAsNormal.
                case ProductTier.Mid:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.TunnelingGeneratingRTHz, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.InSitu, true },
                        { AudiologyFeature.VerifyLoudness, true },
                        { AudiologyFeature.VerifyLoudnessPointDragging, true },
                        { AudiologyFeature.VCToneIndexesGeneration2, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.DTMFVolumeControl, true },
                        { AudiologyFeature.DerivedNormal, true }
                    };

                // Low is the Mid map with VerifyLoudnessPointDragging set to false; VerifyLoudness
                // itself stays true.
                case ProductTier.Low:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.TunnelingGeneratingRTHz, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.InSitu, true },
                        { AudiologyFeature.VerifyLoudness, true },
                        { AudiologyFeature.VerifyLoudnessPointDragging, false },
                        { AudiologyFeature.VCToneIndexesGeneration2, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.DTMFVolumeControl, true },
                        { AudiologyFeature.DerivedNormal, true }
                    };

                // EntryLevel and Economy share one branch through case fall-through, so any change
                // here affects both tiers. The tunneling entries are absent rather than false.
                // AutoPath, DataLogging, DerivedNormal and VCToneIndexesGeneration2 all follow
                // SupportsTatra1_2Features together, so firmware without it returns these four as
                // false alongside the five fixed false entries.
                case ProductTier.EntryLevel:
                case ProductTier.Economy:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.InSitu, false },
                        { AudiologyFeature.VerifyLoudness, false },
                        { AudiologyFeature.VerifyLoudnessPointDragging, false },
                        { AudiologyFeature.DTMFRemoteProgramming, false },
                        { AudiologyFeature.AutoPath, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.DataLogging, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.DerivedNormal, definition.FirmwareConfig.SupportsTatra1_2Features },
                        { AudiologyFeature.VCToneIndexesGeneration2, definition.FirmwareConfig.SupportsTatra1_2Features }
                    };

                // Reached for any ProductTier value without its own case, including a value cast
                // from an out-of-range integer; the invariant culture keeps the message format
                // independent of the current thread culture.
                default:
                    throw new System.InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}",
                        definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// Returns default features of different tiers for topaz two
        /// </summary>
        /// <param name="definition">definition</param>
        /// <returns>Dictionary with product feature support for different tiers</returns>
        private static Dictionary<AudiologyFeature, bool> TopazTwoFeatures(AudiologyInstrumentDefinition definition)
        {
            // The three lowest tiers fall into one shared empty result, so this method only
            // contributes entries for Flagship, High and Mid.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // InSituMeasurementForIIC is the only style-dependent entry in this method and is
                // true only for IIC, the reverse of the tunneling rule in TopazBaseFeatures where
                // IIC gives false. Flagship has no TrueSpeech entry here, while High and Mid set
                // it to true.
                case ProductTier.Flagship:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.SingleMicNoiseReduction, true },
                        { AudiologyFeature.VCBySoundClassDataLog, true },
                        { AudiologyFeature.IndicatorsGeneration2, true },
                        { AudiologyFeature.FittingReportGeneration2, true },
                        { AudiologyFeature.InSituMeasurementForIIC, definition.AudiologyInstrumentConfig.Style == Style.IIC },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, true }
                    };
                // High writes SpeechUsedAsNormal as an explicit false, while the High map of
                // TopazBaseFeatures writes the same key as true, so the two methods give opposite
                // values for this key at this tier.
                case ProductTier.High:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.SingleMicNoiseReduction, true },
                        { AudiologyFeature.VCBySoundClassDataLog, true },
                        { AudiologyFeature.IndicatorsGeneration2, true },
                        { AudiologyFeature.TrueSpeech, true },
                        { AudiologyFeature.SpeechUsedAsNormal, false },
                        { AudiologyFeature.FittingReportGeneration2, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, true }
                    };
                // Mid is the only tier here with SpeechInNoiseAndNoiseCombinedForDataLogging. Its
                // explicit DerivedNormal false is the opposite of the Mid map in
                // TopazBaseFeatures, which sets that key to true.
                case ProductTier.Mid:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.SingleMicNoiseReduction, true },
                        { AudiologyFeature.VCBySoundClassDataLog, true },
                        { AudiologyFeature.SpeechInNoiseAndNoiseCombinedForDataLogging, true },
                        { AudiologyFeature.IndicatorsGeneration2, true },
                        { AudiologyFeature.TrueSpeech, true },
                        { AudiologyFeature.DerivedNormal, false },
                        { AudiologyFeature.FittingReportGeneration2, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, true }
                    };
                // EntryLevel, Low and Economy fall through to a single return of a new, empty
                // dictionary. No feature is set, neither true nor false, but the caller still
                // receives a non-null map that it may add to.
                case ProductTier.EntryLevel:
                case ProductTier.Low:
                case ProductTier.Economy:
                    return new Dictionary<AudiologyFeature, bool>();
                // The message is formatted inline here rather than through a local, but the
                // exception type and text match the other builders.
                default:
                    throw new System.InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}",
                        definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// Returns default features of different tiers for topaz three
        /// </summary>
        /// <param name="definition">definition</param>
        /// <returns>Dictionary with product feature support for different tiers</returns>
        private static Dictionary<AudiologyFeature, bool> TopazThreeFeatures(AudiologyInstrumentDefinition definition)
        {
            // Computed before the switch because the DAIAdvanced entry of every tier uses it. It
            // is true in three style cases: BTE13 with FirmwareConfig.SupportsTatra1_2Features;
            // RIC13 with either touch VC circuit feature; and BTE312 or RIC312 when a rocker
            // switch is present or Switched is absent. For example, a RIC312 without Switched
            // gives true, a BTE312 with Switched but no RockerSwitch gives false, and any other
            // style, such as IIC, gives false.
            bool supportsEvanstonFirmware = (definition.AudiologyInstrumentConfig.Style == Style.BTE13 && definition.FirmwareConfig.SupportsTatra1_2Features)
                || (definition.AudiologyInstrumentConfig.Style == Style.RIC13
                    && (definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaSingleCap)
                        || definition.SupportsCircuitFeature(CircuitFeatures.TouchVCviaDualCap)))
                || ((definition.AudiologyInstrumentConfig.Style == Style.BTE312
                    || definition.AudiologyInstrumentConfig.Style == Style.RIC312)
                    && (definition.SupportsCircuitFeature(CircuitFeatures.RockerSwitch)
                        || !definition.SupportsCircuitFeature(CircuitFeatures.Switched)));

            // Narrower than SupportsFlorenceFeatures alone, because it also requires the style to
            // map to the BTE or RIC shell code. Only AdaptiveExpansionThresholds uses this value.
            // DualCompressionRatios, NonAcousticInput and SingleExpertAssistantView call
            // SupportsFlorenceFeatures directly, so a Florence-capable style that maps to another
            // shell code gets those three as true while AdaptiveExpansionThresholds is false.
            bool supportsFlorenceFeatures = AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                && ((definition.AudiologyInstrumentConfig.Style.StyleToShellCode() == ShellCode.BTE)
                    || (definition.AudiologyInstrumentConfig.Style.StyleToShellCode() == ShellCode.RIC));

            // Only the two booleans above are shared; each entry below calls
            // SupportsFlorenceFeatures or SupportsCircuitFeature again on its own.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // Flagship, High and Mid produce the same keys with the same rules, except that
                // Flagship also writes FollowUpReminder as false. The differing key order does not
                // matter for lookups.
                case ProductTier.Flagship:
                    // VCAllows7PositionsAnd2dbStepSize is true only when the definition has
                    // neither DigitalVolumeControl nor VolumeControl, while ReserveGainAdjustments
                    // checks VolumeControl alone. So a circuit with only DigitalVolumeControl gets
                    // false for the first and true for the second. SelfDiagnostics and
                    // AdvancedRealEarMeasurement share one rule, true only without Florence
                    // features and for a non-IIC style, which makes them the complement of the
                    // Florence-driven entries for any non-IIC style.
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                            (!definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)
                            && !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl))},
                        { AudiologyFeature.SelfLearning, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.SelfDiagnostics,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.AdvancedRealEarMeasurement,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC},
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ReserveGainAdjustments, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl)},
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.DualCompressionRatios, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.NonAcousticInput, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.SingleExpertAssistantView, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.FollowUpReminder, false },
                        { AudiologyFeature.AdaptiveExpansionThresholds, supportsFlorenceFeatures }
                    };

                // High repeats the Flagship map without FollowUpReminder, so a change to a shared
                // rule such as SelfDiagnostics has to be repeated in each of the three upper arms.
                case ProductTier.High:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                            (!definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)
                            && !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl))},
                        { AudiologyFeature.SelfLearning, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.SelfDiagnostics,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.AdvancedRealEarMeasurement,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC},
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ReserveGainAdjustments, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl)},
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.DualCompressionRatios, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.NonAcousticInput, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.SingleExpertAssistantView, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.AdaptiveExpansionThresholds, supportsFlorenceFeatures }
                    };

                // Mid is value-for-value the same as High.
                case ProductTier.Mid:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                            (!definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)
                            && !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl))},
                        { AudiologyFeature.SelfLearning, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.SelfDiagnostics,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.AdvancedRealEarMeasurement,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC},
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ReserveGainAdjustments, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl)},
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.DualCompressionRatios, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.NonAcousticInput, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.SingleExpertAssistantView, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.AdaptiveExpansionThresholds, supportsFlorenceFeatures }
                    };

                // Low keeps the Florence-driven and circuit-driven rules but fixes SelfLearning to
                // false instead of following SupportsEvanstonFeatures. It leaves out
                // SelfDiagnostics and VoiceIQ2 entirely, and adds SingleMicNoiseReduction,
                // VCBySoundClassDataLog, IndicatorsGeneration2 and FittingReportGeneration2 as
                // true.
                case ProductTier.Low:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.AdvancedRealEarMeasurement,
                            !AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition)
                            && definition.AudiologyInstrumentConfig.Style != Style.IIC},
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.SingleMicNoiseReduction, true },
                        { AudiologyFeature.DualCompressionRatios, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.NonAcousticInput, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.SingleExpertAssistantView, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.VCBySoundClassDataLog, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                            (!definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)
                            && !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl))},
                        { AudiologyFeature.SelfLearning, false },
                        { AudiologyFeature.IndicatorsGeneration2, true },
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ReserveGainAdjustments, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl)},
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.FittingReportGeneration2, true },
                        { AudiologyFeature.AdaptiveExpansionThresholds, supportsFlorenceFeatures }
                    };

                // EntryLevel and Economy share this arm, which compared with Low drops
                // AdvancedRealEarMeasurement and adds DTMFVolumeControl and
                // HideStaticFBCOptionForProduct. HideStaticFBCOptionForProduct reads the tier
                // again, so it is true for Economy and false for EntryLevel even though both reach
                // this return. DTMFVolumeControl needs both IsTopazFourOrHawkProductFamily and
                // ProductType.Custom, and either one missing gives false.
                case ProductTier.EntryLevel:
                case ProductTier.Economy:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.SingleMicNoiseReduction, true },
                        { AudiologyFeature.DualCompressionRatios, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.NonAcousticInput, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.SingleExpertAssistantView, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                        { AudiologyFeature.VCBySoundClassDataLog, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                            (!definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)
                            && !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl))},
                        { AudiologyFeature.SelfLearning, false },
                        { AudiologyFeature.DTMFVolumeControl, definition.AudiologyInstrumentConfig.ProductFamily.IsTopazFourOrHawkProductFamily() && definition.AudiologyInstrumentConfig.ProductType == ProductType.Custom },
                        { AudiologyFeature.IndicatorsGeneration2, true },
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ReserveGainAdjustments, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl)},
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.FittingReportGeneration2, true },
                        { AudiologyFeature.AdaptiveExpansionThresholds, supportsFlorenceFeatures },
                        { AudiologyFeature.HideStaticFBCOptionForProduct, definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Economy }
                    };

                // The braces give errorMessage its own scope, because locals declared directly in
                // a switch section are visible across the whole switch block.
                default:
                    {
                        // Same message text and invariant-culture formatting as the other
                        // builders, with Tier() read once more to include the unexpected value.
                        string errorMessage = string.Format(
                            CultureInfo.InvariantCulture,
                            "Unexpected product tier when determining product features: {0}",
                            definition.AudiologyInstrumentConfig.ProductFamily.Tier());
                        throw new System.InvalidOperationException(errorMessage);
                    }
            }
        }

        /// <summary>
        /// Returns default features of different tiers for topaz four
        /// </summary>
        /// <param name="definition">definition</param>
        /// <returns>Dictionary with product feature support for different tiers</returns>
        private static Dictionary<AudiologyFeature, bool> TopazFourFeatures(AudiologyInstrumentDefinition definition)
        {
            // Has no tier switch, so the tier plays no part and every tier gets this same single
            // entry. SnapFitReceiverCables reads AudiologyInstrumentConfig.ShellCode directly
            // rather than deriving the shell code from Style with StyleToShellCode as
            // TopazThreeFeatures does, and it is true only when that property equals
            // ShellCode.RIC.
            return new Dictionary<AudiologyFeature, bool>()
            {
                { AudiologyFeature.SnapFitReceiverCables, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC }
            };
        }

        /// <summary>
        /// Returns languge specific features for Topaz four mandarin
        /// </summary>
        /// <param name="arg">AudiologyInstrumentDefinition</param>
        /// <returns>Dictionary with product feature support for mandarin language</returns>
        private static Dictionary<AudiologyFeature, bool> TopazFourMandarinFeatures(AudiologyInstrumentDefinition arg)
        {
            // The argument is never read, so any definition yields the same one-entry map with
            // MandarinSettingSupport true and no other keys, newly allocated on each call.
            return new Dictionary<AudiologyFeature, bool>()
            {
                { AudiologyFeature.MandarinSettingSupport, true },
            };
        }
        /// <summary>
        /// Returns default features of different tiers for Opal one
        /// </summary>
        /// <param name="definition">definition</param>
        /// <returns>Dictionary with product feature support for different tiers</returns>
        private static Dictionary<AudiologyFeature, bool> OpalOneFeatures(AudiologyInstrumentDefinition definition)
        {
            // A simpler rule than the one in TopazThreeFeatures. BTE13 still needs
            // SupportsTatra1_2Features, but RIC13 qualifies on style alone with no circuit-feature
            // check, and the 312 styles never qualify. For example, a RIC13 without either touch
            // VC feature gives true here but false in TopazThreeFeatures.
            bool supportsEvanstonFirmware = (definition.AudiologyInstrumentConfig.Style == Style.BTE13 && definition.FirmwareConfig.SupportsTatra1_2Features)
                || (definition.AudiologyInstrumentConfig.Style == Style.RIC13);

            // All five tier arms set DAIAdvanced from the value above. The upper three also tie
            // FrequencyTranslation, VoiceIQ2, SelfLearning and VCToneIndexesGeneration3 to
            // SupportsEvanstonFeatures, so firmware without those features turns all four off
            // together.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // Flagship is the only arm with no SelfDiagnostics entry, and with High the only
                // arms that set BinauralProcessing. Unlike TopazThreeFeatures,
                // VCAllows7PositionsAnd2dbStepSize here checks only DigitalVolumeControl, so a
                // circuit with VolumeControl but without DigitalVolumeControl still gets true.
                case ProductTier.Flagship:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.BinauralProcessing, true },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.WirelessConfiguration, true },
                        { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                        { AudiologyFeature.ReserveGainAdjustments, true },
                        { AudiologyFeature.FrequencyTranslation, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, !definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)},
                        { AudiologyFeature.VoiceIQ2, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.DTMFVolumeControl, false },
                        { AudiologyFeature.SelfLearning, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                    };

                // High and Mid set SelfDiagnostics to true for every style except IIC, with no
                // Florence condition, unlike the rule in TopazThreeFeatures.
                case ProductTier.High:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.BinauralProcessing, true },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.WirelessConfiguration, true },
                        { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                        { AudiologyFeature.ReserveGainAdjustments, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, !definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)},
                        { AudiologyFeature.SelfDiagnostics, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.VoiceIQ2, definition.FirmwareConfig.SupportsEvanstonFeatures },
                        { AudiologyFeature.DTMFVolumeControl, false },
                        { AudiologyFeature.FrequencyTranslation, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.SelfLearning, definition.FirmwareConfig.SupportsEvanstonFeatures },
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                    };

                // Mid is the High map without BinauralProcessing; all other keys and rules match.
                case ProductTier.Mid:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.WirelessConfiguration, true },
                        { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                        { AudiologyFeature.FrequencyTranslation, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.ReserveGainAdjustments, true },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, !definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl)},
                        { AudiologyFeature.SelfDiagnostics, definition.AudiologyInstrumentConfig.Style != Style.IIC },
                        { AudiologyFeature.VoiceIQ2, definition.FirmwareConfig.SupportsEvanstonFeatures },
                        { AudiologyFeature.DTMFVolumeControl, false },
                        { AudiologyFeature.SelfLearning, definition.FirmwareConfig.SupportsEvanstonFeatures },
                        { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures },
                        { AudiologyFeature.ForceMemEnvAtCreation2, true },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                    };

                // Low turns SelfDiagnostics, AdvancedRealEarMeasurement, SingleExpertAssistantView
                // and VoiceIQ2 into explicit false entries and adds
                // AutomaticAdaptiveDirectionalityParameters from SupportsFlorenceFeatures. It
                // leaves out ReserveGainAdjustments, VCAllows7PositionsAnd2dbStepSize,
                // SelfLearning, VCToneIndexesGeneration3 and ForceMemEnvAtCreation2, which the
                // upper tiers set.
                case ProductTier.Low:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.WirelessConfiguration, true },
                        { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                        { AudiologyFeature.FrequencyTranslation, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.SingleExpertAssistantView, false },
                        { AudiologyFeature.VoiceIQ2, false },
                        { AudiologyFeature.DTMFVolumeControl, false },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                    };

                // EntryLevel and Economy share the Low map minus its DTMFVolumeControl entry.
                // Nothing here tests the tier again, so both tiers receive identical values.
                case ProductTier.EntryLevel:
                case ProductTier.Economy:
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.WirelessConfiguration, true },
                        { AudiologyFeature.Wireless900MHzProgrammingSupport, true },
                        { AudiologyFeature.FrequencyTranslation, definition.FirmwareConfig.SupportsEvanstonFeatures},
                        { AudiologyFeature.SingleExpertAssistantView, false },
                        { AudiologyFeature.VoiceIQ2, false },
                        { AudiologyFeature.DAIAdvanced, supportsEvanstonFirmware },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, AudiologyInstrumentDefinitionExtensions.SupportsFlorenceFeatures(definition) },
                    };

                default:
                    {
                        // Any other tier value ends here, with the same invariant-culture message
                        // as the other builders and Tier() read again to include the value.
                        string errorMessage = string.Format(
                            CultureInfo.InvariantCulture,
                            "Unexpected product tier when determining product features: {0}",
                            definition.AudiologyInstrumentConfig.ProductFamily.Tier());
                        throw new System.InvalidOperationException(errorMessage);
                    }
            }
        }
    }
}
