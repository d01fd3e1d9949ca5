using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// The features of a given product between the various platforms.  We use a set of dictionaries to store a dictionary
    /// of the feature name permissioned by a given product family and audiology definition.
    /// 
    /// We do this due to the potential of feature overlap grading between model and firmware versions and to give us
    /// the flexibility for future products that do not support a given legacy technology.
    /// </summary>
    public static partial class ProductFeatures
    {
        /// <summary>
        /// These features and their supported setting is the same for all members of the Lion family
        /// This method would be called for any Lion family such as Anguilla, Dingo2, or Wallaby
        /// </summary>
        /// <param name="definition">containing equipmentdefinition</param>
        /// <returns>specific features for a particular Lion product family (Anguilla, Wallaby, or Dingo2) in a
        /// Dictionary object</returns>
        public static Dictionary<AudiologyFeature, bool> LionFeatures(AudiologyInstrumentDefinition definition)
        {
            // AdaptiveAndDynamicSupportedPerMemoryInProduct is set to true for every "not" an entry level product which includes Diamond
            var diamondProduct = definition.AudiologyInstrumentConfig.ProductFamily.Tier() != ProductTier.EntryLevel;

            // introduction of other FirmwareIDs from other Platforms
            var isWMSoCPlatform = definition.FirmwareConfig.PlatformID == 9
                                  && definition.FirmwareConfig.FirmwareID == 1;

            // Each key may appear only once in this initializer, because a duplicate key throws
            // ArgumentException when the dictionary is built. The tier switch below uses the
            // indexer, so it can add new keys or overwrite values set here.
            var productFeatures = new Dictionary<AudiologyFeature, bool>
            {
                { AudiologyFeature.AcousticAnalyzer, true },
                { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct,
                  diamondProduct },

                // Adjacent Channel Indicators
                // Lynx 11 uses legacy constraints but minimum 8 dB between adjacent channels
                { AudiologyFeature.AdjacentChannelDifferenceConstraints, true },

                // If the product supports Touch Volume Control the circuit could support either
                // switched or touch so we need to permission both
                { AudiologyFeature.AdjustableVCSprinklerDirection,
                  definition.SupportsCircuitFeature(CircuitFeatures.Switched)
                  || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl) },

                // This shut off code is for what's known on the FW as the "small phone". Doesn't appear to do anything yet
                // AdvancedRealEarMeasurement feature stilled hardcoded to false until ARM functionality is ready
                { AudiologyFeature.AdvancedRealEarMeasurement,
                  false },

                // Lion 6.1 firmware was bumped to MaxProductInternalFWVersion of 10 which enabled
                // the Auto Acclimatization support.  Hence for any firmware greater than 10 we now need
                // to mangle the binaries to prevent it from being enabled.
                { AudiologyFeature.AutoAcclimatization, true },

                // Lion FW has a configurable list of auto directional memories whose params will change with the environment
                // In the audiologist expert, the automatically available parameters (only one memory for Lion) are:
                // - overall DF for narrowband
                // - overall DF for wideband
                // - speech intelligibility in noise weighting factor
                // - OCL + GFC system active time
                { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, true },

                // Diamond / Everest products now support true External Ear2Ear Binaural Feature
                { AudiologyFeature.BinauralProcessing, true },

                // The private memory past the four visible ones (AutoStreaming) is the ear-to-ear streamer's
                { AudiologyFeature.EarToEarStreaming, true },

                // Bluetooth streaming allows streaming of audio from BT source devices like
                // cellphones, tablets, and computers
                { AudiologyFeature.BluetoothStreaming, true },

                // Bluetooth Wireless Configuration allows for programming of Bluetooth compatible EarLink devices
                // that are wirelessly connected to the instrument.  Currently supported for
                // Lion, Everest and Win6 for TWS-2 (and Revolv products)
                { AudiologyFeature.BluetoothWirelessConfiguration, !isWMSoCPlatform },

                // Bluetooth versions of Revolv and Airtouch now use Everest and will support Bluetooth Wireless Connectivity
                { AudiologyFeature.BluetoothWirelessConnectivity, true },

                // FW data logging algorithms are enabled
                { AudiologyFeature.DataLogging, true },

                // Derived Normal can be either of the below
                // 1: Directional ON i.e. in Omni mode: AND Noise reduction ON
                // 2: Morphia not set to any mid or high feature instruments.
                { AudiologyFeature.DerivedNormal,
                  true },

                // If Assistive Device is present whether or not it was actively streaming
                // at the time of the measurement the tool should adjust the returned MPO and NFM values
                // according to the Change in Effective Reinforced Sound Pressure measured earlier
                { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory,
                  false },

                // Windows for DTMF remote programming
                { AudiologyFeature.DTMFRemoteProgramming,
                  true },

                // Ear2Ear Communication is a deprecated legacy feature for PARTEAR devices, incompatible with SARDINA
                // Replace this feauture with a lightweight Ear2Ear which works on SARDINA
                { AudiologyFeature.Ear2EarCommunication,
                  false },

                // In the SELDOM product, we can stream from iPhone to iPhone
                { AudiologyFeature.Ear2EarPhoneStreaming,
                  false },

                // A new firmware parameter has been added to make the Ear 1 / 2 always on
                // until overridden in the firmware logic.  This is only relevant in a binaural / ear-to-ear
                // system as we need to ensure that the controls are always the same on BTE and RIC
                { AudiologyFeature.EarPhoneEarAlwaysOnForUserControls,
                  false },

                // iOS Device can control the remote intruments volume (i.e. Lynx instruments will 
                // no longer change volume from VC table since it can be handled by the iPhone application)
                { AudiologyFeature.iOSRemoteVolumeControl,
                  false },

                // Lion and subsequent platforms support in situ frequency measurements in addition to the
                // traditional 2cc measurement
                { AudiologyFeature.InSitu, true },

                // Music Feature (NR Bypass) - Napa and Lynx 12+ FW now supports NR control of the
                // music bypass feature.  Currently branching for minimum FW version of Lynx (12.0)
                { AudiologyFeature.MusicFeature, true },

                // Current close coupled (RIC) audiologies can reduce LF gain slightly in linear-only (gain above end of curve)
                // to alleviate oscillations with large gain settings.  This was a sub-feature of the original Music feature.
                { AudiologyFeature.MusicGenre,
                  false },

                // Resistive ID is the ability for the end user of an existing instrument to put the new instrument in
                // the same memory configuration of the new instrument in the proper frequency ordering
                { AudiologyFeature.ResistiveID, 
                  definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },

                // introduces a new parameter set (SoundPointGen2)to FW. Allows for side-loading of SoundPoint params
                // that are different from legacy for new SoundPoint - DHAP
                { AudiologyFeature.SideLoadOfSoundPointFWDef,
                  false },

                // introduces a new firmware parameter which must be side-loaded since tool and legacy do not
                // send this down by default
                { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef,
                  false },

                // Speech In Noise and Noise features are combined into one in Nov 2019, but for
                // the data logging histograms we need to preserve that fact
                { AudiologyFeature.SpeechInNoiseAndNoiseCombinedForDataLogging,
                  false },


                // Speech doesn't exist anymore in NAPA Data Logging
                { AudiologyFeature.SpeechUsedAsNormal,
                  false },

                // Subjective Space feature is AEC on platforms, however it is called different things
                // On existing platforms the interface is simple, on new platforms it has been redesigned from the SARDINA work
                { AudiologyFeature.SubjectiveSpace,
                  true },

                // Tweak Target Match for Lynx products
                { AudiologyFeature.TargetMatchUsing2CCGainTarget,
                  true },

                // Audio streaming tinnitus; includes Sereni-T2 level dependent frequency shaping for
                // All Lion and subsequent platforms except PERFORMER16 which will have legacy tinnitus
                { AudiologyFeature.Tinnitus,
                  true },

                // Reduce the gain to 2 dB
                { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize,
                  false },

                // Two new VC indicator/tones are placed in new gains in every memory.  These gains are set to MinGainAllowed-1 dB and MinGainAllowed

                // Volume Control intermediate indicators are in effect for VC+ DropOut, which reuses the VC indicators
                // To do this, similar to above, we put indications (shutoffs) at -MaxGain - 2dB and -MaxGain - 1dB
                { AudiologyFeature.VCIntermediateIndicator,
                  true },

                // Generation 2.0 indicators are played on the first ring through any memories compatible with it
                // Illuminate sound sets are all on Gen3+
                { AudiologyFeature.VCToneIndexesGeneration2,
                  false },

                // Generation 3.0 is enabled on all memories - feature is built independent of firmware version
                { AudiologyFeature.VCToneIndexesGeneration3,
                  true },

                // Generation 4.0 is enabled on all memories across all platforms
                // Changes in LC need side-effects in the phone hence adding it here as well
                { AudiologyFeature.VCToneIndexesGeneration4,
                  true },

                // Voice IQ is an update to VoiceIQ that allows tuning the VAD to respond better in certain conditions
                // All Lion and subsequent platforms support this feature
                { AudiologyFeature.VoiceIQ2,
                  true },

                // Expand VC table around 2 dB per step instead of 4 dB and change total range from 31 to 0 to on update
                // a priori nonlinear range when volume control is engaged.  It will expand the VC table with nonlinear parts
                { AudiologyFeature.ExpandedVolumeControlTable,
                  true },

                // FixedVCdBRange is needed so that we can send a consistent control range size down to the firmware
                // This is transparent in the GUI, but needed for Combination SoftwareID integrity
                { AudiologyFeature.FixedVCdBRange,
                  true },

                // iOS Devices can control the volume of the device in use, since it has a volume UI
                { AudiologyFeature.iOSDeviceCanControlVolume,
                  true },

                // Drag and drop controls to assign, press and hold to facilitate 
                { AudiologyFeature.DragAndDropUserControls,
                  true },

                // Supports a circuit that goes on Diamond and Everest 312 cases
                { AudiologyFeature.DiamondCase,
                  definition.AudiologyInstrumentConfig.Style == Style.RIC312 || definition.AudiologyInstrumentConfig.Style == Style.BTE312 },

                // DualOmni Inputs
                { AudiologyFeature.DualOmniDirectionality,
                  true },

                // Memory change from remote is supported via PG-DTMF on this platform
                { AudiologyFeature.MemoryChangeByExternalDeviceOnly, false }
            };

            // Each feature may have different values in different products in the family
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // TrueSpeech is not in the initializer. It exists only for Flagship, Mid and High;
                // for Low and EntryLevel the key is absent, so readers must use TryGetValue or
                // ContainsKey. Economy has no case here, so an Economy-tier Lion product reaches
                // the default and throws.
                case ProductTier.Flagship:
                    productFeatures[AudiologyFeature.TrueSpeech] = true;

                    break;

                // Mid and High get the same overrides as Flagship but stay separate cases. Their
                // other differences come from diamondProduct, which is true for every tier except
                // EntryLevel.
                case ProductTier.Mid:
                case ProductTier.High:
                    productFeatures[AudiologyFeature.TrueSpeech] = true;

                    break;

                case ProductTier.Low:
                    // These two overrides replace the true values from the initializer for Low
                    // tier only.
                    productFeatures[AudiologyFeature.BinauralProcessing] = false;
                    productFeatures[AudiologyFeature.MusicFeature] = false;

                    break;

                case ProductTier.EntryLevel:
                    // The audience must exactly match one of these three strings, using ordinal,
                    // case-sensitive equality. Any other value, including null, leaves
                    // DTMFRemoteProgramming false for EntryLevel.
                    var isIndiaAudience = TranslationManager.TargetAudience == "Brarilio India" ||
                                          TranslationManager.TargetAudience == "TaldaVan India" ||
                                          TranslationManager.TargetAudience == "Zenrovio India";

                    // For EntryLevel, AdaptiveAndDynamicSupportedPerMemoryInProduct is already
                    // false through diamondProduct, so it needs no override here.
                    productFeatures[AudiologyFeature.AutoAcclimatization] = false;
                    productFeatures[AudiologyFeature.BinauralProcessing] = false;
                    // This assigns the same value the initializer already gave DerivedNormal, so
                    // the EntryLevel result for this key does not change.
                    productFeatures[AudiologyFeature.DerivedNormal] = true;

                    // Telecoil Programming for India
                    productFeatures[AudiologyFeature.DTMFRemoteProgramming] = isIndiaAudience;

                    // EntryLevel ends up with MusicFeature, BinauralProcessing and
                    // AutoAcclimatization all false, and without the TrueSpeech key.
                    productFeatures[AudiologyFeature.MusicFeature] = false;
                    break;

                // Any tier not listed above, including Economy, throws instead of returning a
                // partial feature set.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unexpected product tier when determining product features: {0}",
                            definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }

            // Every call builds a new dictionary, so a caller that changes the result does not
            // affect later calls.
            return productFeatures;
        }

        /// <summary>
        /// Return product features supported by the Lynx family.
        /// </summary>
        /// <param name="definition">Containing equipmentdefinition.</param>
        /// <returns>The LynxFeatures as a Dictionary.</returns>
        public static Dictionary<AudiologyFeature, bool> LynxFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // The config is read once and reused for both the tier switch and the Style check.
            var config = definition.AudiologyInstrumentConfig;
            // High is not among these cases, so a High-tier Lynx product throws. All other listed
            // tiers share one feature set, except StreamUserControl, which is false only for
            // EntryLevel.
            switch (config.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                case ProductTier.Mid:
                case ProductTier.Low:
                case ProductTier.Economy:
                case ProductTier.EntryLevel:
                    // This returns a new dictionary straight from the switch. Per-tier overrides
                    // would need the dictionary built into a variable first, as the other families
                    // do.
                    return new Dictionary<AudiologyFeature, bool>
                           {
                                { AudiologyFeature.AdaptiveExpansionThresholds, true },

                                // This shut off code is for what's known on the FW as the "small phone". Doesn't appear to do anything yet
                                { AudiologyFeature.AdvancedRealEarMeasurement, false },

                                // Extra ADD for Aryan CROS due to different numbers of channels on each side
                                { AudiologyFeature.CrossHearingAidDifferentChannels, config.Style == Style.BTE13 },

                                { AudiologyFeature.DataLogging, false },

                                // Allows side loading of 4 frequency freezes (2 low freq, 2 high freq)
                                { AudiologyFeature.FrequencyTranslation, false },

                                // Feature is not supported on legacy
                                { AudiologyFeature.InSitu, false },
                                
                                // Lynx 11 or 12 and up do not support self diagnostics
                                { AudiologyFeature.SelfDiagnostics, false },
                                
                                // Akela ONLY - NXA Self learning does not land in akela
                                { AudiologyFeature.SelfLearning, false },

                                // SoundPoint Global Def does not exist in the legacy audiology definition
                                { AudiologyFeature.SideLoadOfSoundPointFWDef, false },

                                { AudiologyFeature.SubjectiveSpace, false },

                                { AudiologyFeature.SoundView, false },

                                // Akela GUI surfaces Acc Stream when a memory is able to stream
                                { AudiologyFeature.StreamUserControl, config.ProductFamily.Tier() != ProductTier.EntryLevel },

                                // Telecoil programming not supported in legacy
                                { AudiologyFeature.DTMFRemoteProgramming, false },

                                // remove the first 3 memories gen2 on evanston
                                { AudiologyFeature.VCToneIndexesGeneration3, definition.FirmwareConfig.SupportsEvanstonFeatures },

                                // Not supported for legacy
                                { AudiologyFeature.VerifyLoudness, false }
                           };

                // Reached for High and for any tier value outside the five listed.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", config.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// to simplify Lynx code, created a new platform for MedBone
        /// Return product features supported by the PelvitixMedBone family.
        /// This a separate version of the Lynx platform, designed to have a minimal
        /// set of features to support the mechanical needs of the product (OSTP)
        /// </summary>
        /// <param name="definition">Containing equipmentdefinition.</param>
        /// <returns>The LynxFeatures as a Dictionary.</returns>
        public static Dictionary<AudiologyFeature, bool> PelvitixMedBoneFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // Only Flagship is accepted for this family. Every other tier throws.
            var config = definition.AudiologyInstrumentConfig;
            switch (config.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                    // These four keys are the whole feature set. Any feature not listed is absent,
                    // not false.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        // Code dependency says that this must be false
                        { AudiologyFeature.Tinnitus, false },

                        // Requires this to be false for Napa data logging
                        { AudiologyFeature.CoburnAcousticOptions, false },

                        // Must be false on NapaFW, otherwise "Choice of receiver" would be visible
                        { AudiologyFeature.ReceiverChange, false },

                        // Allows side loading of 4 frequency freezes (2 low freq, 2 high freq)
                        { AudiologyFeature.FrequencyTranslation, false }
                    };

                // Any non-Flagship tier ends here.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", config.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// Return product features supported by the Narwhal family.
        /// </summary>
        /// <param name="definition">Containing equipmentdefinition.</param>
        /// <returns>The NarwhalFeatures as a Dictionary.</returns>
        public static Dictionary<AudiologyFeature, bool> NarwhalFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // IsGreaterThan is strict, so EntryLevel itself gives false. The result is true only
            // when the circuit supports Directional and the tier ranks above EntryLevel.
            var natural = definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                          && definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsGreaterThan(ProductTier.EntryLevel);

            // This is the same expression as natural, kept as its own variable because it feeds a
            // different feature key. If one rule changes, the other does not follow.
            var directionalityAndNoiseReductionPerMemory = definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                                                           && definition.AudiologyInstrumentConfig.ProductFamily.Tier()
                                                               .IsGreaterThan(ProductTier.EntryLevel);

            // CSR Evanston products use a style of BTE696 to indicate the new shell casing that they use.  However they
            // cannot really stream from the new instruments, but may be able to accept Oslo subband OCL settings
            var oslo = definition.AudiologyInstrumentConfig.Style == Style.BTE13
                       && definition.AudiologyInstrumentConfig.Matrix.Gain == 80;

            // The oslo flag needs both Style BTE13 and a matrix gain of exactly 80. For example, a
            // BTE13 with gain 70, or any other style with gain 80, gives false.
            var common = new Dictionary<AudiologyFeature, bool>
                         {
                             // New Indicators for Napa and Nishiki IMPL changes
                             { AudiologyFeature.LevelDependentSpeechIndicators,
                               false },

                             // New Napa GUI variant IndicatorsGeneration3_1 does not use SoftVolCtrl OR the SoftVolumeControlGsi in any form
                             { AudiologyFeature.IndicatorsGeneration3,
                               true },

                             // Napa GUI prevents navigating to Streaming VC page if StreamVC is set and there are no streaming indicators
                             { AudiologyFeature.IndicatorsPlayedThroughStreamBoostMemory,
                               true },

                             // Part of LynxConfig that will be dispatched to the headphones tab
                             { AudiologyFeature.ThreeStageDirectionalityFirmware,
                               true },

                             { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware,
                               false },

                             { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct,
                               directionalityAndNoiseReductionPerMemory },

                             // The tool should not adjust the Directional parameters in the Audiologist Expert (hence the "false")
                             { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, 
                               false },

                             { AudiologyFeature.DynamicVolumeControl, 
                               !definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },

                             { AudiologyFeature.VolumeResetOnMemoryChange,
                               !definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },

                             { AudiologyFeature.LowLevelNoiseReduction, 
                               true },

                             // Feature is not currently working well enough to support anywhere
                             { AudiologyFeature.AdaptiveExpansionThresholds,
                               false },

                             { AudiologyFeature.NaturalEar,
                               natural },

                             // VC indicator style is set based on presence of accessories so switching file won't change the indicators order
                             { AudiologyFeature.NapaVCIndicatorStyleSwitching,
                               true },

                             // The limit indicator tones must be removed from the VC table and reintroduced as intermediate indicators associated with the VC max and min positions instead.
                             { AudiologyFeature.VCIntermediateIndicator,
                               false },

                             // Oslo subband OCL will use just the Phonak subband OCL sub-feature (but using 80 gain RIC affects)
                             { AudiologyFeature.OsloSubbandOCL,
                               oslo }
                         };

            // Each feature may have different values in different products in the family
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // Flagship and Mid keep the common set unchanged. For them the keys
                // DecoupleVolumeControlToneFlagFromFitting and SeparateVolumeAndBalanceIndicators
                // are absent, not false. High has no case and throws.
                case ProductTier.Flagship:
                case ProductTier.Mid:
                    break;

                // For these lower tiers the decouple key is always present. It is true only for
                // CIC or IIC styles; for example, a Low-tier BTE13 gets false.
                case ProductTier.Low:
                case ProductTier.Economy:
                case ProductTier.EntryLevel:
                    // Requires Decouple VCToneFlag set to help with play tone or not
                    common[AudiologyFeature.DecoupleVolumeControlToneFlagFromFitting] =
                        definition.AudiologyInstrumentConfig.Style == Style.CIC
                        || definition.AudiologyInstrumentConfig.Style == Style.IIC;

                    // Narwhal sets this key for every lower tier. Newt, built otherwise the same
                    // way, does not add it.
                    common[AudiologyFeature.SeparateVolumeAndBalanceIndicators] = true;

                    break;

                // Reached for High and any unlisted tier.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }

            // The lower-tier keys above were added after the initializer, so the dictionary
            // returned depends on tier both in its values and in which keys it contains.
            return common;
        }

        /// <summary>
        /// NEWT products are 100% derived from NARWHAL.
        /// </summary>
        /// <param name="definition">Containing equipmentdefinition.</param>
        /// <returns>NewtFeatures as a Dictionary.</returns>
        public static Dictionary<AudiologyFeature, bool> NewtFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // The rule is the same as in Narwhal: the circuit must support Directional and the
            // tier must rank strictly above EntryLevel.
            var natural = definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                          && definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsGreaterThan(ProductTier.EntryLevel);

            // This duplicates natural, in the same way as in NarwhalFeatures.
            var directionalityAndNoiseReductionPerMemory = definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                                                            && definition.AudiologyInstrumentConfig.ProductFamily.Tier()
                                                                .IsGreaterThan(ProductTier.EntryLevel);

            // CSR Evanston products use a style of BTE696 to indicate the new shell casing that they use.  However they
            // cannot really stream from the new instruments, but may be able to accept Oslo subband OCL settings
            var oslo = definition.AudiologyInstrumentConfig.Style == Style.BTE13
                       && definition.AudiologyInstrumentConfig.Matrix.Gain == 80;

            // This matches the Narwhal common set key for key. The only difference in this method
            // is that SeparateVolumeAndBalanceIndicators is never added.
            var common = new Dictionary<AudiologyFeature, bool>
                         {
                             // New Indicators for Napa and Nishiki IMPL changes
                             { AudiologyFeature.LevelDependentSpeechIndicators,
                               false },

                             // New Napa GUI variant IndicatorsGeneration3_1 does not use SoftVolCtrl OR the SoftVolumeControlGsi in any form
                             { AudiologyFeature.IndicatorsGeneration3,
                               true },

                             // Napa GUI prevents navigating to Streaming VC page if StreamVC is set and there are no streaming indicators
                             { AudiologyFeature.IndicatorsPlayedThroughStreamBoostMemory,
                               true },

                             // Part of LynxConfig that will be dispatched to the headphones tab
                             { AudiologyFeature.ThreeStageDirectionalityFirmware,
                               true },

                             { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware,
                               false },
                             { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct,
                               directionalityAndNoiseReductionPerMemory },

                             // The NEWT GUI does not support AutoAdaptDir, so we should send up OFF for the fitting param
                             { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, 
                               false },

                             { AudiologyFeature.DynamicVolumeControl, 
                               !definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },

                             { AudiologyFeature.VolumeResetOnMemoryChange,
                               !definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },

                             { AudiologyFeature.LowLevelNoiseReduction,
                               true },

                             // Feature is not currently working well enough to support anywhere
                             { AudiologyFeature.AdaptiveExpansionThresholds,
                               false },

                             { AudiologyFeature.NaturalEar,
                               natural },

                             // VC indicator style is set based on presence of accessories so switching file won't change the indicators order
                             { AudiologyFeature.NapaVCIndicatorStyleSwitching,
                               true },

                             // The limit indicator tones must be removed from the VC table and reintroduced as intermediate indicators associated with the VC max and min positions instead.
                             { AudiologyFeature.VCIntermediateIndicator,
                               false },

                             // Oslo subband OCL will use just the Phonak subband OCL sub-feature (but using 80 gain RIC affects)
                             { AudiologyFeature.OsloSubbandOCL,
                               oslo }
                         };

            // Each feature may have different values in different products in the family
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // Flagship and Mid return the common set unchanged. High has no case and throws.
                case ProductTier.Flagship:
                case ProductTier.Mid:
                    break;

                // Lower tiers gain only the decouple key: true for CIC and IIC, false for any
                // other style.
                case ProductTier.Low:
                case ProductTier.Economy:
                case ProductTier.EntryLevel:
                    // Requires Decouple VCToneFlag set to help with play tone or not
                    common[AudiologyFeature.DecoupleVolumeControlToneFlagFromFitting] =
                        definition.AudiologyInstrumentConfig.Style == Style.CIC
                        || definition.AudiologyInstrumentConfig.Style == Style.IIC;
                    break;

                // Reached for High and any unlisted tier.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }

            return common;
        }

        /// <summary>
        /// Night Hawk products are 100% derived from NARWHAL.  
        /// </summary>
        /// <param name="definition">containing equipmentdefinition</param>
        /// <returns>NightHawkFeatures as a Dictionary</returns>
        public static Dictionary<AudiologyFeature, bool> NightHawkFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // Computed before the tier check, so an unsupported tier still evaluates these circuit
            // queries before it throws.
            var natural = definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                          && definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsGreaterThan(ProductTier.EntryLevel);

            var directionalityAndNoiseReductionPerMemory = definition.SupportsCircuitFeature(CircuitFeatures.Directional)
                                                            && definition.AudiologyInstrumentConfig.ProductFamily.Tier()
                                                                .IsGreaterThan(ProductTier.EntryLevel);

            // The tier is validated before the dictionary is built. High has no case and throws,
            // even though every other tier gets the identical set.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // Minimum OS is 3 on both of these products, but we want to send the regular parameter
                // values because they are BT capable even if we don't surface that
                case ProductTier.Flagship:
                case ProductTier.Mid:
                case ProductTier.Low:
                case ProductTier.Economy:
                case ProductTier.EntryLevel:

                    // Unlike Narwhal and Newt, this set has no DynamicVolumeControl,
                    // VolumeResetOnMemoryChange or OsloSubbandOCL keys.
                    var productFeatures = new Dictionary<AudiologyFeature, bool>
                    {
                        // This is an internal feature toggle for NightHawk
                        { AudiologyFeature.BluetoothAccessories,
                          true },

                        // NightHawk Accessory Streaming Dropdowns
                        { AudiologyFeature.HideAccessoriesScreen,
                          false },

                        // NightHawk Accessory Streaming Dropdowns
                        { AudiologyFeature.HideStreamingAccessories,
                          true },

                        // Enables NXA control of the remote mic mode - deprecated as of Napa / Nishiki products
                        { AudiologyFeature.RemoteMicCapable, 
                          false },

                        // New Indicators for Napa and Nishiki IMPL changes
                        { AudiologyFeature.LevelDependentSpeechIndicators,
                          false },

                        // New Napa GUI variant IndicatorsGeneration3_1 does not use SoftVolCtrl OR the SoftVolumeControlGsi in any form
                        { AudiologyFeature.IndicatorsGeneration3,
                          true },

                        // Napa GUI prevents navigating to Streaming VC page if StreamVC is set and there are no streaming indicators
                        { AudiologyFeature.IndicatorsPlayedThroughStreamBoostMemory,
                         true },

                        // Performer14 Adaptive and Dynamic v NoiseReduction Behavior
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware,
                          false },

                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct,
                          directionalityAndNoiseReductionPerMemory },

                        { AudiologyFeature.NaturalEar,
                          natural },

                        // performer natural now supports it - doesn't seem like it was added to Narwhal/Newt earlier???????
                        { AudiologyFeature.LowLevelNoiseReduction,
                          true },

                        { AudiologyFeature.ThreeStageDirectionalityFirmware,
                          true },

                        { AudiologyFeature.AdaptiveExpansionThresholds,
                          false },

                        // For Nighthawk ADD is OFF
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters,
                          false },
                    };

                    // The same contents are returned for all five listed tiers.
                    return productFeatures;

                // Reached for High and any unlisted tier.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// Diver Down due to not only the streaming but having a whole page of volume/balance to do it.
        /// </summary>
        /// <param name="definition">-</param>
        /// <returns>-</returns>
        public static Dictionary<AudiologyFeature, bool> OtterFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // PowerOffUserControl is the only key for every accepted tier.
            var productFeatures = new Dictionary<AudiologyFeature, bool>
                         {
                             // Control Power Off User Control Type in Otter and Pig Family
                             { AudiologyFeature.PowerOffUserControl, true },
                         };

            // This switch changes nothing in the result. Its only effect is to throw for High or
            // any unlisted tier.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                case ProductTier.Mid:
                case ProductTier.Low:
                case ProductTier.Economy:
                case ProductTier.EntryLevel:

                    break;

                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }

            return productFeatures;
        }

        /// <summary>
        /// Create PIG Specific features
        /// </summary>
        /// <param name="definition">Pig definitions</param>
        /// <returns>Hard-coded Pig features</returns>
        public static Dictionary<AudiologyFeature, bool> PigFeatures(
            AudiologyInstrumentDefinition definition)
        {
            // This initializer holds the values shared by all accepted tiers.
            var productFeatures = new Dictionary<AudiologyFeature, bool>
            {
                { AudiologyFeature.LowLevelNoiseReduction, false },

                // Adds a new type of User Control Functionality called Auto Streaming Boost which will
                // enable the instrument to automatically boost the signal when streaming devices are active
                { AudiologyFeature.AccessoryStreamUserControl, true },

                // Needed on the LOA side to allow selection of accessories - but the version with the overriden setting
                // is placed into the DSP section of the instrument (turns on streaming indicators)
                { AudiologyFeature.HideStreamingAccessories, false },

                { AudiologyFeature.VolumeResetOnMemoryChange, true },
                { AudiologyFeature.DynamicVolumeControl, true },

                // Don't allow laria or any rincon with acc versions of wireless configuration from phone wireless config
                { AudiologyFeature.WirelessConfigurationThroughPhone, false },

                // NFMI rincons always use E2E
                { AudiologyFeature.Ear2EarCommunicationsViaNFMI, true }
            };

            // Flagship and Mid keep the base set. High has no case and throws.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                case ProductTier.Flagship:
                case ProductTier.Mid:
                    break;

                case ProductTier.Low:
                case ProductTier.Economy:
                case ProductTier.EntryLevel:
                    // Ear2EarPhoneStreaming is not in the base set. It exists only for Low,
                    // Economy and EntryLevel, and is absent for the higher tiers.
                    productFeatures[AudiologyFeature.Ear2EarPhoneStreaming] = true;

                    break;

                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }

            // Every call builds a new dictionary.
            return productFeatures;
        }

        /// <summary>
        /// Returns the number of bands for Genie 10 products
        /// </summary>
        /// <param name="config">Audiology Config.</param>
        /// <returns>Band Count</returns>
        public static int BandCountFor(AudiologyInstrumentConfig config)
        {
            // The firmware derived from the family decides which table applies. Zero means a
            // per-family lookup; Tatra and Tesla-or-later use per-tier lookups; anything else
            // throws.
            var product = config.ProductFamily;
            var firmware = product.ToFirmware();

            // A firmware value of zero selects the legacy table, which is keyed by exact family
            // rather than tier. A family added to this group also needs a case here and in
            // ChannelCountFor.
            if (firmware == 0)
            {
                // Band counts here depend only on the family. For example, RenoRIC800PDIInstrument
                // gives 10 bands and RenoRIC1600PDIInstrument gives 12.
                switch (config.ProductFamily)
                {
                    case ProductFamily.AliasInstrument:
                    case ProductFamily.AliasPDIInstrument:
                        return 10;

                    case ProductFamily.AvanteInstrument:
                    case ProductFamily.AvantePDIInstrument:
                        return 8;

                    // Catena PDI has two memories (supports acc PDI also)
                    case ProductFamily.CatenaInstrument:
                    case ProductFamily.CatenaPDIInstrument:
                        return 12;

                    case ProductFamily.MagnumEar2Platinum:
                    case ProductFamily.MagnumEar2Gold:
                    case ProductFamily.MagnumEar2Silver:
                    case ProductFamily.IndustrialHearingProtection:
                        return 12;

                    case ProductFamily.Destiny1600Instrument:
                    case ProductFamily.Destiny1600PDIInstrument:
                        return 12;

                    case ProductFamily.Destiny200Instrument:
                    case ProductFamily.Destiny200PDIInstrument:
                    case ProductFamily.D200EconomyInstrument:
                        return 8;

                    case ProductFamily.D4EconomyInstrument:
                    case ProductFamily.D4EconomyPDIInstrument:
                        return 4;

                    case ProductFamily.D8EconomyPDIInstrument:
                    case ProductFamily.D8EconomyInstrument:
                        return 8;

                    case ProductFamily.RenoRIC200PDIInstrument:
                        return 8;

                    case ProductFamily.RenoRIC400PDIInstrument:
                        return 8;

                    case ProductFamily.RenoRIC800PDIInstrument:
                        return 10;

                    case ProductFamily.RenoRIC1600PDIInstrument:
                        return 12;

                    case ProductFamily.HumpbackLowEnd:
                    case ProductFamily.HumpbackEntryLevel:
                        return 8;

                    case ProductFamily.HumpbackMidLevel:
                        return 10;

                    case ProductFamily.HumpbackFlagship:
                    case ProductFamily.HumpbackHighEnd:
                        return 12;

                    // A zero-firmware family with no case here throws rather than falling through
                    // to the tier tables.
                    default:
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to determine band count for product family: {0}",
                            config.ProductFamily));
                }
            }

            // Tatra is tested before the Tesla range, so Tatra always uses this table whatever its
            // order relative to Tesla.
            if (firmware == Firmware.Tatra)
            {
                // In this table bands equal channels for each tier; for example, Flagship has 16
                // bands and 16 channels. Economy and EntryLevel share 4.
                switch (product.Tier())
                {
                    // Performer23 bands should be same as Lynx2 bands
                    case ProductTier.Flagship:
                        return 16;

                    case ProductTier.High:
                        return 12;

                    case ProductTier.Mid:
                        return 8;

                    case ProductTier.Low:
                        return 6;

                    case ProductTier.EntryLevel:
                    case ProductTier.Economy:
                        return 4;

                    default:
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to determine band count for product family: {0}",
                            config.ProductFamily));
                }
            }

            // This reads the firmware again instead of using the local variable. The result is the
            // same, since both come from ProductFamily.ToFirmware().
            if (config.ProductFamily.ToFirmware().IsGreaterThanOrEqualTo(Firmware.Tesla))
            {
                // Economy is not listed here, unlike in the Tatra table, so a Tesla-or-later
                // Economy family throws. Bands step from 24 for Flagship down to 10 for
                // EntryLevel.
                switch (product.Tier())
                {
                    case ProductTier.Flagship:
                        return 24;

                    case ProductTier.High:
                        return 20;

                    case ProductTier.Mid:
                        return 16;

                    case ProductTier.Low:
                        return 12;

                    case ProductTier.EntryLevel:
                        return 10;

                    default:
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to determine band count for product family: {0}",
                            config.ProductFamily));
                }
            }

            // Reached when the firmware is non-zero, not Tatra, and ranks below Tesla.
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                "Unable to determine band count for product family: {0}",
                config.ProductFamily));
        }

        /// <summary>
        /// Returns the number of channels for Genie 10 products
        /// </summary>
        /// <param name="config">Audiology Config.</param>
        /// <returns>Channel Count</returns>
        public static int ChannelCountFor(AudiologyInstrumentConfig config)
        {
            // This follows the same branch order as BandCountFor, so a family resolves through the
            // same table in both methods.
            var product = config.ProductFamily;
            var firmware = product.ToFirmware();

            if (firmware == 0)
            {
                // Legacy channel counts never exceed the band counts for the same family. For
                // example, Destiny200 has 8 bands over 2 channels, and RenoRIC400PDIInstrument has
                // 8 bands over 4 channels.
                switch (config.ProductFamily)
                {
                    case ProductFamily.AliasInstrument:
                    case ProductFamily.AliasPDIInstrument:
                        return 8;

                    case ProductFamily.AvanteInstrument:
                    case ProductFamily.AvantePDIInstrument:
                        return 4;

                    // Catena PDI has two memories (supports acc PDI also)
                    case ProductFamily.CatenaInstrument:
                    case ProductFamily.CatenaPDIInstrument:
                        return 8;

                    case ProductFamily.MagnumEar2Platinum:
                    case ProductFamily.MagnumEar2Gold:
                    case ProductFamily.MagnumEar2Silver:
                    case ProductFamily.IndustrialHearingProtection:
                        return 8;

                    case ProductFamily.Destiny1600Instrument:
                    case ProductFamily.Destiny1600PDIInstrument:
                        return 8;

                    case ProductFamily.Destiny200Instrument:
                    case ProductFamily.Destiny200PDIInstrument:
                    case ProductFamily.D200EconomyInstrument:
                        return 2;

                    case ProductFamily.D4EconomyInstrument:
                    case ProductFamily.D4EconomyPDIInstrument:
                        return 4;

                    case ProductFamily.D8EconomyPDIInstrument:
                    case ProductFamily.D8EconomyInstrument:
                        return 8;

                    case ProductFamily.RenoRIC200PDIInstrument:
                        return 2;

                    case ProductFamily.RenoRIC400PDIInstrument:
                        return 4;

                    case ProductFamily.RenoRIC800PDIInstrument:
                        return 8;

                    case ProductFamily.RenoRIC1600PDIInstrument:
                        return 8;

                    // Humpback channels are grouped differently from its bands. MidLevel has 10
                    // bands but 8 channels, the same as Flagship and HighEnd.
                    case ProductFamily.HumpbackFlagship:
                    case ProductFamily.HumpbackHighEnd:
                    case ProductFamily.HumpbackMidLevel:
                        return 8;

                    // HumpbackLowEnd and HumpbackEntryLevel share 8 bands but differ in channels:
                    // 4 and 2.
                    case ProductFamily.HumpbackLowEnd:
                        return 4;

                    case ProductFamily.HumpbackEntryLevel:
                        return 2;

                    default:
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to determine channel count for product family: {0}",
                            config.ProductFamily));
                }
            }

            // For Tatra, the channel counts equal the Tatra band counts tier for tier.
            if (firmware == Firmware.Tatra)
            {
                switch (product.Tier())
                {
                    // Performer23 channelss should be same as Lynx2 channels
                    case ProductTier.Flagship:
                        return 16;

                    case ProductTier.High:
                        return 12;

                    case ProductTier.Mid:
                        return 8;

                    case ProductTier.Low:
                        return 6;

                    case ProductTier.EntryLevel:
                    case ProductTier.Economy:
                        return 4;

                    default:
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to determine channel count for product family: {0}",
                            config.ProductFamily));
                }
            }

            if (config.ProductFamily.ToFirmware().IsGreaterThanOrEqualTo(Firmware.Tesla))
            {
                // These values equal the Tesla band counts, and Economy again has no case and
                // throws.
                switch (product.Tier())
                {
                    case ProductTier.Flagship:
                        return 24;

                    case ProductTier.High:
                        return 20;

                    case ProductTier.Mid:
                        return 16;

                    case ProductTier.Low:
                        return 12;

                    case ProductTier.EntryLevel:
                        return 10;

                    default:
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to determine channel count for product family: {0}",
                            config.ProductFamily));
                }
            }

            // Reached under the same conditions as the final throw in BandCountFor.
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                "Unable to determine channel count for product family: {0}",
                config.ProductFamily));
        }
    }
}
