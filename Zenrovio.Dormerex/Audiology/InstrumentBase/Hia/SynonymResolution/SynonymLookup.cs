/*
 * Builds, for one instrument definition, a chain of handler delegates that turns a Synonyms value
 * into translated display text. ForDefinition picks handlers from the definition's firmware and
 * then its product family, and wraps each static handler in a SynonymDelegation that captures the
 * definition. The chain is returned as the SynonymLookup that callers query through GetTextFor.
 * Each handler returns a string for the synonyms it covers and null for the rest, and a delegate
 * that throws is appended after all of them. The handlers keep no state and read only the synonym
 * and the definition.
 */
using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.SynonymResolution
{
    /// <summary>
    ///  Provides language translated synonyms based on a given definition. 
    /// </summary>
    public abstract class SynonymLookup
    {
        /// <summary>
        /// Gets language translated text for the given definition and text identifier/ Synonyms enum.
        /// </summary>
        public abstract string GetTextFor(Synonyms synonym);

        /// <summary>
        /// Creates a synonym lookup for the given definition.
        /// </summary>
        /// <param name="definition">The audiology instrument definition to provide synonym lookup for.</param>
        public static SynonymLookup ForDefinition(AudiologyInstrumentDefinition definition)
        {
            // The chain is also the return value, so every handler added below becomes part of the
            // lookup callers receive.
            SynonymChainOfResponsibility chainOfResponsibility = new SynonymChainOfResponsibility();

            AudiologyInstrumentConfig config = definition.AudiologyInstrumentConfig;
            // The switch is on firmware only; product family refines the choice inside the Tatra
            // and Tesla branches.
            switch (config.Firmware)
            {
                case Definition.Firmware.Hia:
                    // Hia firmware gets only the two base handlers, with RoxoHandler appended
                    // before HiaBaseHandler. No Topaz, Opal or BLE handler is added for Hia.
                    chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym => RoxoHandler(synonym, definition)));
                    chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym => HiaBaseHandler(synonym, definition)));
                    break;
                case Definition.Firmware.Tatra:
                    // TatraBaseHandler returns null for patient log options B to E and for the
                    // stream query options. HiaBaseHandler, appended after it, answers those.
                    chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym => TatraBaseHandler(synonym, definition)));
                    chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym => HiaBaseHandler(synonym, definition)));

                    config = definition.AudiologyInstrumentConfig;
                    // Every Tatra path below adds Topaz1Handler, so FeatureOverviewImage always
                    // resolves for Tatra definitions. Only the Jaguar families get BLEHandler.
                    if (config.ProductFamily.IsJaguarProductFamily())
                    {
                        // Topaz3Handler and TatraBaseHandler both answer SMNR,
                        // SingleMicNoiseReductionSynonym and FeedbackCancellation, with different
                        // keys. Topaz3Handler is added at the high end while TatraBaseHandler was
                        // appended at the low end, so moving either call can change which text a
                        // lookup returns.
                        chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz1Handler(synonym, definition)));
                        chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz3Handler(synonym, definition)));
                        chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => BLEHandler(synonym, definition)));
                    }
                    else
                    {
                        config = definition.AudiologyInstrumentConfig;
                        // Each of these six families gets both Opal handlers on top of the two
                        // Topaz handlers.
                        if (config.ProductFamily.IsGorillaProductFamily() ||
                            config.ProductFamily.IsImpalaProductFamily() ||
                            config.ProductFamily.IsOtotronixProductFamily() ||
                            config.ProductFamily.IsIndriProductFamily() ||
                            config.ProductFamily.IsInchwormOrLeechProductFamily() ||
                            config.ProductFamily.IsOpalTwoProductFamily())
                        {
                            chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz1Handler(synonym, definition)));
                            chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz3Handler(synonym, definition)));
                            chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => OpalHandler(synonym, definition)));
                            chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Opal2Handler(synonym, definition)));
                        }
                        else
                        {
                            // OpalOne gets the same set as the six families above, without
                            // Opal2Handler.
                            if (config.ProductFamily.IsOpalOneProductFamily())
                            {
                                chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz1Handler(synonym, definition)));
                                chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz3Handler(synonym, definition)));
                                chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => OpalHandler(synonym, definition)));
                            }

                            else if (config.ProductFamily.IsTopazThreeProductFamily() ||
                                     config.ProductFamily.IsGeckoProductFamily() ||
                                     config.ProductFamily.IsTopazFourOrHawkProductFamily())
                            {
                                // These three families get the two Topaz handlers and no Opal or
                                // BLE handler.
                                chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz1Handler(synonym, definition)));
                                chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz3Handler(synonym, definition)));
                            }
                            else
                            {
                                // Any other Tatra family gets Topaz1Handler alone. Tier-specific
                                // labels and the feature image still resolve, but Topaz3Handler's
                                // texts do not.
                                chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz1Handler(synonym, definition)));
                            }
                        }
                    }
                    break;
                // Tesla and TeslaDfu share one branch. It adds the same two low-end handlers as
                // Tatra, then TeslaBaseHandler and both Topaz handlers unconditionally.
                case Definition.Firmware.Tesla:
                case Definition.Firmware.TeslaDfu:
                    chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym => TatraBaseHandler(synonym, definition)));
                    chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym => HiaBaseHandler(synonym, definition)));

                    // The order of these AddAtHighestResponsibility calls fixes the handlers'
                    // relative places. TeslaBaseHandler and OpalHandler give the same Opal keys
                    // for stream query options E and F, while HiaBaseHandler gives different keys
                    // for those synonyms.
                    chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => TeslaBaseHandler(synonym, definition)));
                    chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz1Handler(synonym, definition)));
                    chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Topaz3Handler(synonym, definition)));

                    config = definition.AudiologyInstrumentConfig;
                    // A 900 MHz wireless family gets both Opal handlers and a 2.4 GHz family gets
                    // BLEHandler. A family matching neither test gets no wireless handler at all.
                    if (config.ProductFamily.Is900MhzWirelessProductFamily())
                    {
                        chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => OpalHandler(synonym, definition)));
                        chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => Opal2Handler(synonym, definition)));
                    }
                    else
                    {
                        config = definition.AudiologyInstrumentConfig;
                        if (config.ProductFamily.Is2_4GhzWirelessProductFamily())
                        {
                            chainOfResponsibility.AddAtHighestResponsibility(new SynonymDelegation(synonym => BLEHandler(synonym, definition)));
                        }
                    }
                    break;
                default:
                    // Any firmware other than Hia, Tatra, Tesla or TeslaDfu throws here before a
                    // lookup is built. The exception names the parameter "definition", not the
                    // firmware value.
                    throw new ArgumentOutOfRangeException("definition");
            }

            // Appended after every branch's handlers, this delegate throws an AudiologyException
            // naming the synonym instead of returning null. The message is formatted with the
            // invariant culture.
            chainOfResponsibility.AppendAtLowestResponsibility(new SynonymDelegation(synonym =>
                { throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "GetTranslatedSynonym called with unexpected synonym: {0}", synonym)); }));

            return chainOfResponsibility;
        }

        /// <summary>
        /// Covers four synonyms. Options E and F reuse the Opal query keys, NoiseManagement uses
        /// the Tesla noise system name, and anything else gives null.
        /// </summary>
        private static string TeslaBaseHandler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            switch (synonym)
            {
                case Synonyms.FittingRangeMarketingText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.fittingRangeMarketingTextTesla);
                case Synonyms.ConnectionManualStreamQueryOptionE:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwScannerDeviceOpal);
                case Synonyms.ConnectionManualStreamQueryOptionF:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwQueryDeviceOpal);
                case Synonyms.NoiseManagement:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tesla100_TeslaInstrument_NoiseSystemNameBase);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Collects the result in synonymString and returns it once at the end, so a synonym
        /// missing from the switch gives null. The feature flags on the definition choose between
        /// label variants, so one synonym can give different text for different definitions.
        /// </summary>
        private static string HiaBaseHandler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            string synonymString = null;
            switch (synonym)
            {
                case Synonyms.PatientLogSubMenuOptionA:
                    // Option A checks only PatientLogRestaurantConversationImproved, while option
                    // C also accepts the Wfm feature. A definition with only the Wfm feature
                    // therefore gets the Roxo label for A but the plain label for C.
                    if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImproved))
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateIncreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabel);
                    }
                    else
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateIncreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabelRoxo);
                    }

                    break;
                // Option B follows the same single-feature rule as A, with the
                // decreased-sensitivity labels.
                case Synonyms.PatientLogSubMenuOptionB:
                    if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImproved))
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabel);
                    }
                    else
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabelRoxo);
                    }

                    break;
                case Synonyms.PatientLogSubMenuOptionC:
                    if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImproved) ||
                        definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImprovedWfm))
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateIncreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabel);
                    }
                    else
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateIncreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabelRoxo);
                    }

                    break;
                case Synonyms.PatientLogSubMenuOptionD:
                    // The firmware test runs first, so a Tatra or Tesla definition gets the excess
                    // loudness label whatever features it has. Only Hia firmware reaches the
                    // restaurant feature checks.
                    if (definition.AudiologyInstrumentConfig.Firmware != Definition.Firmware.Hia)
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.excessLoudnessPatientLogButtonLabel);
                    }
                    else if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImproved) ||
                             definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImprovedWfm))
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedSensitivityAndVolumeInRestaurantPatientLogButtonLabel);
                    }
                    else
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedVolumePatientLogButtonLabel);
                    }

                    break;
                case Synonyms.PatientLogSubMenuOptionE:
                    // The checks run in order, so PatientLogLateralityCounselingImproved wins over
                    // every other feature. For example, Hia firmware with only the Tatra
                    // laterality feature gets the decreased volume label, and the same feature on
                    // Tatra firmware gets the excess loudness label.
                    if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogLateralityCounselingImproved))
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedSensitivityAndVolumeInRestaurantPatientLogButtonLabel);
                    }
                    else if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogLateralityCounselingImprovedTatra) ||
                             definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogLateralityCounselingImprovedWfm))
                    {
                        if (definition.AudiologyInstrumentConfig.Firmware != Definition.Firmware.Hia)
                        {
                            synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.excessLoudnessPatientLogButtonLabel);
                        }
                        else
                        {
                            synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedVolumePatientLogButtonLabel);
                        }
                    }
                    else if (definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImproved) ||
                             definition.SupportsAudiologyFeature(AudiologyFeature.PatientLogRestaurantConversationImprovedWfm))
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedSensitivityAndVolumeInRestaurantPatientLogButtonLabel);
                    }
                    else
                    {
                        synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.indicateDecreasedVolumePatientLogButtonLabel);
                    }

                    break;

                case Synonyms.InfoSubMenuOptionA5:
                    // InfoMenuLauncherV2 selects the product information label, and every other
                    // definition gets its Wfm variant.
                    synonymString = definition.SupportsAudiologyFeature(AudiologyFeature.InfoMenuLauncherV2) ? 
                        AudiologyTranslator.GetString(AudiologyStringKeys.productInformationInfoButtonLabel) 
                        : AudiologyTranslator.GetString(AudiologyStringKeys.productInformationInfoButtonLabelWfm);
                    break;
                // These three stream query keys are the generic ones. OpalHandler returns
                // Opal-specific keys for the same synonyms, and TeslaBaseHandler does so for E and
                // F.
                case Synonyms.ConnectionManualStreamQueryOptionE:
                    synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.btwScannerDevice);
                    break;
                case Synonyms.ConnectionManualStreamQueryOptionF:
                    synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.btwQueryDevice);
                    break;
                case Synonyms.ConnectionManualStreamQueryOptionG:
                    synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.btwStreamAudio);
                    break;
                case Synonyms.QuietSynonym:
                    synonymString = AudiologyTranslator.GetString(AudiologyStringKeys.Quiet);
                    break;
            }

            return synonymString;
        }

        /// <summary>
        /// Added only for Hia firmware. Maps parts navigator options, marketing texts and the Roxo
        /// system names, and returns null for anything else.
        /// </summary>
        private static string RoxoHandler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            switch (synonym)
            {
                case Synonyms.PartsNavigatorEdgeOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.ciCNavigatorMode);
                case Synonyms.PartsNavigatorOpenOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.openPartsNavigatorMode);
                case Synonyms.PartsNavigatorFoldedOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.closedPartsNavigatorMode);
                case Synonyms.PartsNavigatorOtherOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.semiOccludedPartsNavigatorMode);
                case Synonyms.PartsNavigatorForcedNoOcclusionOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.enableNoOcclusionPartsNavigatorMode);
                case Synonyms.PartsNavigatorInvertOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.invertPartsNavigatorOption);
                case Synonyms.PartsNavigatorExtendedOption:
                    // IsThrive tests an inclusive ID range. For example, ProductLineIncludeID 7935
                    // gives the extended-occluded label, while 7940 falls through to the plain
                    // extended label.
                    if (IsThrive(definition.AudiologyInstrumentConfig.ProductLineIncludeID))
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.extendedOccludedPartsNavigatorMode);
                    }

                    return AudiologyTranslator.GetString(AudiologyStringKeys.extendedPartsNavigatorMode);
                case Synonyms.PartsNavigatorForcedExtendedOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.enableExtendedPartsNavigatorMode);
                case Synonyms.FittingRangeMarketingText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.fittingRangeMarketingTextRoxo);
                case Synonyms.DynamicRangeMarketingText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.dynamicRangeMarketingTextRoxo);
                case Synonyms.StyleText:
                    // StyleText gives an empty string rather than null.
                    return string.Empty;
                case Synonyms.FeedbackCancellation:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Roxo100_RoxoInstrument_FeedbackCancellerName);
                case Synonyms.DIR:
                // DIR and DirectionalMicrophone share one key, as they do in TatraBaseHandler.
                case Synonyms.DirectionalMicrophone:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Roxo100_RoxoInstrument_DirectionalSystemName);
                case Synonyms.NoiseManagement:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Roxo100_RoxoInstrument_NoiseSystemNameBase);
                case Synonyms.MachineNoiseSynonym:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Roxo100_RoxoInstrument_MechanicalSounds);
                case Synonyms.PushAndHold:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Roxo100_RoxoInstrument_EnableMediumDurationPushAndHoldLabel);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Used by the Tatra and Tesla chains. Several synonym pairs share a key: Other and
        /// ForcedNoOcclusion both give the occluded label, and Extended and ForcedExtended both
        /// give the extended-occluded label.
        /// </summary>
        private static string TatraBaseHandler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            switch (synonym)
            {
                case Synonyms.PartsNavigatorEdgeOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.cICorThreeQuarterPartsNavigatorMode);
                case Synonyms.PatientLogSubMenuOptionA:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.indicateIncreasedSensitivityAndAmplificationInRestaurantPatientLogButtonLabel);
                case Synonyms.PartsNavigatorOpenOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.openTatraPartsNavigatorMode);
                case Synonyms.PartsNavigatorFoldedOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.threeQuarterPartsNavigatorMode);
                case Synonyms.PartsNavigatorOtherOption:
                case Synonyms.PartsNavigatorForcedNoOcclusionOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.occludedPartsNavigatorMode);
                case Synonyms.PartsNavigatorInvertOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.invertTatraPartsNavigatorOption);
                case Synonyms.PartsNavigatorExtendedOption:
                case Synonyms.PartsNavigatorForcedExtendedOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.extendedOccludedPartsNavigatorMode);
                case Synonyms.FeaturesListText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.featuresListTextTatra);
                case Synonyms.HearingLossMarketingText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.hearingLossMarketingTextTatra);
                case Synonyms.FittingRangeMarketingText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.fittingRangeMarketingTextTatra);
                case Synonyms.DynamicRangeMarketingText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.dynamicRangeMarketingTextTatra);
                case Synonyms.SpeechIntelligibilityMarketingText:
                    // A three-step choice. TesoroRte, Lynx and Lemur families get the
                    // medical-grade text whatever their tier. Any other family gets the
                    // clear-hearing text at Tier3 or above and the medical-grade text below Tier3.
                    if (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.TesoroRte
                        || definition.AudiologyInstrumentConfig.ProductFamily.IsLynxProductFamily()
                        || definition.AudiologyInstrumentConfig.ProductFamily.IsLemurProductFamily())
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.medicalGradeSpeechIntelligibilityMarketingText);
                    }

                    if (definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsGreaterThanOrEqualTo(ProductTier.Tier3))
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.clearHearingSpeechIntelligibilityMarketingText);
                    }

                    return AudiologyTranslator.GetString(AudiologyStringKeys.medicalGradeSpeechIntelligibilityMarketingText);
                case Synonyms.TitanProductLineText:
                    // Calls TatraBaseHandler directly rather than through the chain, so the
                    // inserted speech text always follows the family and tier rule above, even
                    // where Topaz3Handler is in the chain. The result is the format argument for
                    // the translated titanText string.
                    return string.Format(CultureInfo.InvariantCulture, AudiologyTranslator.GetString(AudiologyStringKeys.titanText), TatraBaseHandler(Synonyms.SpeechIntelligibilityMarketingText, definition));
                case Synonyms.FeedbackCancellation:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_FeedbackCancellerName);
                case Synonyms.DIR:
                case Synonyms.DirectionalMicrophone:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_DirectionalSystemName);
                case Synonyms.NoiseManagement:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_NoiseSystemNameBase);
                case Synonyms.MachineNoiseSynonym:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_MechanicalSounds);
                case Synonyms.PushAndHold:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_EnableMediumDurationPushAndHoldLabel);
                case Synonyms.SMNR:
                // Both SMNR synonyms give the VoiceIQ2 key here. Topaz3Handler gives VoiceIQ3 for
                // the same pair.
                case Synonyms.SingleMicNoiseReductionSynonym:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_VoiceIQ2);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Added in every Tatra, Tesla and TeslaDfu chain. Answers the feature image for every
        /// tier, and style and a few other texts by tier.
        /// </summary>
        private static string Topaz1Handler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            // Checked before the tier switch so every tier gets it. The result is an image name
            // rather than translated text: a ChannelCount of 16 gives
            // "featuresMarketingImageTopaz16".
            if (synonym == Synonyms.FeatureOverviewImage)
            {
                return "featuresMarketingImageTopaz" + definition.ChannelCount;
            }

            // Tiers 5 down to 2 answer only StyleText, and each breaks to the null return for any
            // other synonym. A tier not listed here also gives null.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                case ProductTier.Tier5:
                    if (synonym == Synonyms.StyleText)
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.premierText);
                    }

                    break;
                case ProductTier.Tier4:
                    if (synonym == Synonyms.StyleText)
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.proText);
                    }

                    break;
                case ProductTier.Tier3:
                    if (synonym == Synonyms.StyleText)
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.standardText);
                    }

                    break;
                case ProductTier.Tier2:
                    if (synonym == Synonyms.StyleText)
                    {
                        return AudiologyTranslator.GetString(AudiologyStringKeys.basicText);
                    }

                    break;
                case ProductTier.Tier1:
                // Tier1 and Tier6 share one case and answer more synonyms than the other tiers.
                // For example, Tier6 with PartsNavigatorInvertOption gives the
                // decreased-volume-to-phone label.
                case ProductTier.Tier6:
                    switch (synonym)
                    {
                        case Synonyms.StyleText:
                            return AudiologyTranslator.GetString(AudiologyStringKeys.basicText);
                        case Synonyms.PartsNavigatorOtherOption:
                        case Synonyms.PartsNavigatorForcedNoOcclusionOption:
                            return AudiologyTranslator.GetString(AudiologyStringKeys.loudnessToPhonePatientLogButtonLabel);
                        case Synonyms.PartsNavigatorInvertOption:
                            return AudiologyTranslator.GetString(AudiologyStringKeys.decreasedVolumeToPhoneLabel);
                        case Synonyms.PartsNavigatorExtendedOption:
                        case Synonyms.PartsNavigatorForcedExtendedOption:
                            return AudiologyTranslator.GetString(AudiologyStringKeys.remote1PartsNavigatorMode);
                        case Synonyms.FeaturesListText:
                            return AudiologyTranslator.GetString(AudiologyStringKeys.oneOnOnePartsNavigatorMode);
                    }

                    break;
            }

            return null;
        }

        private static string Topaz3Handler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            // Returns the speech focus text when the tier is Tier6, Tier1 or Tier2, and null for
            // every other tier.
            if (synonym == Synonyms.SpeechIntelligibilityMarketingText)
            {
                bool isTierSixOrOne = definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Tier6
                                      || definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Tier1 ||
                                      definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Tier2;
                return isTierSixOrOne ? AudiologyTranslator.GetString(AudiologyStringKeys.speechFocusText) : null;
            }

            // The third generation's names for the noise reduction and the feedback canceller.
            switch (synonym)
            {
                case Synonyms.SMNR:
                case Synonyms.SingleMicNoiseReductionSynonym:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_VoiceIQ3);
                case Synonyms.FeedbackCancellation:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_TatraInstrument_FeedbackCancellerName_3);
            }

            return null;
        }

        /// <summary>
        /// Added only for Jaguar Tatra families and 2.4 GHz Tesla families. It gives the same
        /// LanguageOptionTtyText key as Opal2Handler.
        /// </summary>
        private static string BLEHandler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            switch (synonym)
            {
                case Synonyms.PartsNavigatorOtherOption:
                case Synonyms.PartsNavigatorForcedNoOcclusionOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.occludedPartsNavigatorMode);
                case Synonyms.LanguageOptionTtyText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwQueryOption);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Added for the six Tatra families checked together and for 900 MHz Tesla families. Its
        /// label for the Other and ForcedNoOcclusion options differs from the one TatraBaseHandler
        /// gives.
        /// </summary>
        private static string Opal2Handler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            switch (synonym)
            {
                case Synonyms.PartsNavigatorOtherOption:
                case Synonyms.PartsNavigatorForcedNoOcclusionOption:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.indicateIncreasedSensitivityAndAmplificationInPatientLogButtonLabel);
                case Synonyms.LanguageOptionTtyText:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwQueryOption);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives Opal keys for stream query options E, F and G. HiaBaseHandler answers the same
        /// three with the generic keys.
        /// </summary>
        private static string OpalHandler(Synonyms synonym, AudiologyInstrumentDefinition definition)
        {
            switch (synonym)
            {
                case Synonyms.ConnectionManualStreamQueryOptionE:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwScannerDeviceOpal);
                case Synonyms.ConnectionManualStreamQueryOptionF:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwQueryDeviceOpal);
                case Synonyms.ConnectionManualStreamQueryOptionG:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.btwStreamAudioOpal);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, so eight IDs match: 7932 and 7939 give true, while 7931 and
        /// 7940 give false.
        /// </summary>
        private static bool IsThrive(int productLineIncludeID)
        {
            bool isThrive = false;

            const int THRIVE_START_ID = 7932;
            const int THRIVE_STOP_ID = 7939;

            if ((productLineIncludeID >= THRIVE_START_ID) && (productLineIncludeID <= THRIVE_STOP_ID))
            {
                isThrive = true;
            }

            return isThrive;
        }
    }
}
