/*
 * Builds a feature on/off table for a given instrument definition, with one builder for the Koala
 * line and one for the Kudu line. Each builder switches on the product family's tier and returns a
 * new dictionary. Some entries are fixed per tier and some are computed from the definition's
 * style, shell code or circuit features. At EntryLevel, the DTMF remote-programming entry depends
 * on the translation target audience. Nothing is shared between calls, so a caller may change the
 * returned dictionary without affecting any other result, and a tier with no case throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    public static partial class ProductFeatures
    {
        /// <summary>
        ///  Returns the current Koala features and set them to true or false
        /// </summary>
        /// <returns>Dictionary of all the features with their true or false status</returns>
        public static Dictionary<AudiologyFeature, bool> KoalaFeatures(AudiologyInstrumentDefinition definition)
        {
            // Computed once and reused by the four non-entry tiers. It is true only when the
            // circuit definition supports Directional and the tier is not EntryLevel. For example,
            // a Mid device whose circuit supports Directional gives true, while the same circuit
            // at EntryLevel gives false. This check goes through
            // CircuitDefinition.SupportsCircuitFeature, whereas the Directional entries below call
            // definition.SupportsCircuitFeature directly, so the two are separate calls.
            var isDirectionalUnlocked = definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.Directional)
                && definition.AudiologyInstrumentConfig.ProductFamily.Tier() != ProductTier.EntryLevel;

            // Tier() is evaluated again here rather than reused from above. Each tier that has a
            // case returns its own freshly built table, and any other tier value goes to default
            // and throws.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // The Flagship table has exactly the same keys and values as the High table below.
                // A change meant for both tiers has to be made in both places.
                case ProductTier.Flagship:
                    // The collection initializer calls Add for each pair, so listing the same key
                    // twice compiles but throws ArgumentException when this tier is requested. Six
                    // entries are computed per device. AutomaticAdaptiveDirectionalityParameters
                    // is off only for CIC style. AutomaticAdaptiveDirectionalityPlus follows
                    // Directional support. AdjustableVCSprinklerDirection is on if either Switched
                    // or TouchVolumeControl is supported. DiamondCase is on only for RIC312 style,
                    // and ResistiveID only for the RIC shell code.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, isDirectionalUnlocked },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, definition.AudiologyInstrumentConfig.Style != Style.CIC },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) },
                        { AudiologyFeature.AutoAcclimatization, true },
                        { AudiologyFeature.AutoStreaming, true },
                        { AudiologyFeature.DAIAdvanced, false },
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.ExposeAutoStreamingMemory, true },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, false },
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.FollowUpReminder, false },
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.DTMFRemoteProgramming, true },
                        { AudiologyFeature.BinauralProcessing, true },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.Tinnitus, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, false },
                        { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef, false },
                        { AudiologyFeature.FittingSummary, true },
                        { AudiologyFeature.VCIntermediateIndicator, true },
                        { AudiologyFeature.MusicFeature, true },
                        { AudiologyFeature.SelfLearning, true },
                        { AudiologyFeature.VCToneIndexesGeneration3, true },
                        { AudiologyFeature.VCToneIndexesGeneration4, true },
                        { AudiologyFeature.BluetoothStreaming, false },
                        { AudiologyFeature.BluetoothWirelessConfiguration, false },
                        { AudiologyFeature.BluetoothWirelessConnectivity, false },
                        { AudiologyFeature.Ear2EarPhoneStreaming, true },
                        { AudiologyFeature.AdjustableVCSprinklerDirection, definition.SupportsCircuitFeature(CircuitFeatures.Switched) || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl) },
                        { AudiologyFeature.AdjacentChannelDifferenceConstraints, true },
                        { AudiologyFeature.TargetMatchUsing2CCGainTarget, true },
                        { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, true },
                        { AudiologyFeature.WirelessConfigurationThroughPhone, false },
                        { AudiologyFeature.AcousticAnalyzer, true },
                        { AudiologyFeature.WiCROS, true },
                        { AudiologyFeature.StoreMSGCurves, true },
                        { AudiologyFeature.DiamondCase, definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                        { AudiologyFeature.RemoteMicCapable, true },
                        { AudiologyFeature.DragAndDropUserControls, true },
                        { AudiologyFeature.ResistiveID, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                    };

                // The High table differs from Mid only in BinauralProcessing, which is true here
                // and false at Mid.
                case ProductTier.High:
                    // Each computed entry is worked out per definition. For example, a
                    // RIC312-style device with a RIC shell code gets both DiamondCase and
                    // ResistiveID true. A CIC-style device gets
                    // AutomaticAdaptiveDirectionalityParameters false whatever its circuit
                    // supports.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, isDirectionalUnlocked },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, definition.AudiologyInstrumentConfig.Style != Style.CIC },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) },
                        { AudiologyFeature.AutoAcclimatization, true },
                        { AudiologyFeature.AutoStreaming, true },
                        { AudiologyFeature.DAIAdvanced, false },
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.ExposeAutoStreamingMemory, true },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, false },
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.FollowUpReminder, false },
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.DTMFRemoteProgramming, true },
                        { AudiologyFeature.BinauralProcessing, true },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.Tinnitus, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, false },
                        { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef, false },
                        { AudiologyFeature.FittingSummary, true },
                        { AudiologyFeature.VCIntermediateIndicator, true },
                        { AudiologyFeature.MusicFeature, true },
                        { AudiologyFeature.SelfLearning, true },
                        { AudiologyFeature.VCToneIndexesGeneration3, true },
                        { AudiologyFeature.VCToneIndexesGeneration4, true },
                        { AudiologyFeature.BluetoothStreaming, false },
                        { AudiologyFeature.BluetoothWirelessConfiguration, false },
                        { AudiologyFeature.BluetoothWirelessConnectivity, false },
                        { AudiologyFeature.Ear2EarPhoneStreaming, true },
                        { AudiologyFeature.AdjustableVCSprinklerDirection, definition.SupportsCircuitFeature(CircuitFeatures.Switched) || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl) },
                        { AudiologyFeature.AdjacentChannelDifferenceConstraints, true },
                        { AudiologyFeature.TargetMatchUsing2CCGainTarget, true },
                        { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, true },
                        { AudiologyFeature.WirelessConfigurationThroughPhone, false },
                        { AudiologyFeature.AcousticAnalyzer, true },
                        { AudiologyFeature.WiCROS, true },
                        { AudiologyFeature.StoreMSGCurves, true },
                        { AudiologyFeature.DiamondCase, definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                        { AudiologyFeature.RemoteMicCapable, true },
                        { AudiologyFeature.DragAndDropUserControls, true },
                        { AudiologyFeature.ResistiveID, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                    };

                // The Mid table matches High apart from BinauralProcessing being false.
                case ProductTier.Mid:
                    // AdaptiveAndDynamicSupportedPerMemoryInProduct still follows
                    // isDirectionalUnlocked here, so at Mid it depends only on the circuit's
                    // Directional support.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, isDirectionalUnlocked },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, definition.AudiologyInstrumentConfig.Style != Style.CIC },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, definition.SupportsCircuitFeature(CircuitFeatures.Directional) },
                        { AudiologyFeature.AutoAcclimatization, true },
                        { AudiologyFeature.AutoStreaming, true },
                        { AudiologyFeature.DAIAdvanced, false },
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.ExposeAutoStreamingMemory, true },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, false },
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.FollowUpReminder, false },
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.DTMFRemoteProgramming, true },
                        { AudiologyFeature.BinauralProcessing, false },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.Tinnitus, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, false },
                        { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef, false },
                        { AudiologyFeature.FittingSummary, true },
                        { AudiologyFeature.VCIntermediateIndicator, true },
                        { AudiologyFeature.MusicFeature, true },
                        { AudiologyFeature.SelfLearning, true },
                        { AudiologyFeature.VCToneIndexesGeneration3, true },
                        { AudiologyFeature.VCToneIndexesGeneration4, true },
                        { AudiologyFeature.BluetoothStreaming, false },
                        { AudiologyFeature.BluetoothWirelessConfiguration, false },
                        { AudiologyFeature.BluetoothWirelessConnectivity, false },
                        { AudiologyFeature.Ear2EarPhoneStreaming, true },
                        { AudiologyFeature.AdjustableVCSprinklerDirection, definition.SupportsCircuitFeature(CircuitFeatures.Switched) || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl) },
                        { AudiologyFeature.AdjacentChannelDifferenceConstraints, true },
                        { AudiologyFeature.TargetMatchUsing2CCGainTarget, true },
                        { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, true },
                        { AudiologyFeature.WirelessConfigurationThroughPhone, false },
                        { AudiologyFeature.AcousticAnalyzer, true },
                        { AudiologyFeature.WiCROS, true },
                        { AudiologyFeature.StoreMSGCurves, true },
                        { AudiologyFeature.DiamondCase, definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                        { AudiologyFeature.RemoteMicCapable, true },
                        { AudiologyFeature.DragAndDropUserControls, true },
                        { AudiologyFeature.ResistiveID, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                    };

                // Compared with Mid, Low turns off AutomaticAdaptiveDirectionalityPlus,
                // MusicFeature, SelfLearning and Ear2EarPhoneStreaming. It also leaves the WiCROS
                // key out entirely.
                case ProductTier.Low:
                    // AutomaticAdaptiveDirectionalityPlus is fixed to false here, even when the
                    // circuit supports Directional. Because WiCROS has no entry in this table,
                    // what a reader sees for it depends on how the lookup is done: the indexer
                    // throws KeyNotFoundException, while TryGetValue reports false.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, isDirectionalUnlocked },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, definition.AudiologyInstrumentConfig.Style != Style.CIC },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                        { AudiologyFeature.AutoAcclimatization, true },
                        { AudiologyFeature.AutoStreaming, true },
                        { AudiologyFeature.DAIAdvanced, false },
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.ExposeAutoStreamingMemory, true },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, false },
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.FollowUpReminder, false },
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.DTMFRemoteProgramming, true },
                        { AudiologyFeature.BinauralProcessing, false },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.Tinnitus, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, false },
                        { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef, false },
                        { AudiologyFeature.FittingSummary, true },
                        { AudiologyFeature.VCIntermediateIndicator, true },
                        { AudiologyFeature.MusicFeature, false },
                        { AudiologyFeature.SelfLearning, false },
                        { AudiologyFeature.VCToneIndexesGeneration3, true },
                        { AudiologyFeature.VCToneIndexesGeneration4, true },
                        { AudiologyFeature.BluetoothStreaming, false },
                        { AudiologyFeature.BluetoothWirelessConfiguration, false },
                        { AudiologyFeature.BluetoothWirelessConnectivity, false },
                        { AudiologyFeature.Ear2EarPhoneStreaming, false },
                        { AudiologyFeature.AdjustableVCSprinklerDirection, definition.SupportsCircuitFeature(CircuitFeatures.Switched) || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl) },
                        { AudiologyFeature.AdjacentChannelDifferenceConstraints, true },
                        { AudiologyFeature.TargetMatchUsing2CCGainTarget, true },
                        { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, true },
                        { AudiologyFeature.WirelessConfigurationThroughPhone, false },
                        { AudiologyFeature.AcousticAnalyzer, true },
                        { AudiologyFeature.StoreMSGCurves, true },
                        { AudiologyFeature.DiamondCase, definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                        { AudiologyFeature.RemoteMicCapable, true },
                        { AudiologyFeature.DragAndDropUserControls, true },
                        { AudiologyFeature.ResistiveID, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                    };

                // EntryLevel has the smallest Koala table of enabled features. It is also the only
                // Koala tier where DTMF remote programming depends on the target audience.
                case ProductTier.EntryLevel:
                    // AdaptiveAndDynamicSupportedPerMemoryInProduct is written as false directly,
                    // which is the same value isDirectionalUnlocked would give at this tier. The
                    // streaming-related entries are off. This table alone adds InSitu,
                    // VerifyLoudness, AutoPath, DataLogging and DerivedNormal, and like Low it has
                    // no WiCROS key. DTMFRemoteProgramming is true only when TargetAudience
                    // exactly equals one of the three strings, using C#'s ordinal, case-sensitive
                    // string equality, so a value that differs only in letter case gives false.
                    return new Dictionary<AudiologyFeature, bool>
                    {
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInFirmware, true },
                        { AudiologyFeature.AdaptiveAndDynamicSupportedPerMemoryInProduct, false },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityParameters, definition.AudiologyInstrumentConfig.Style != Style.CIC },
                        { AudiologyFeature.AutomaticAdaptiveDirectionalityPlus, false },
                        { AudiologyFeature.AutoAcclimatization, false },
                        { AudiologyFeature.AutoStreaming, false },
                        { AudiologyFeature.DAIAdvanced, false },
                        { AudiologyFeature.DualCompressionRatios, true },
                        { AudiologyFeature.ExposeAutoStreamingMemory, false },
                        { AudiologyFeature.SelfDiagnostics, false },
                        { AudiologyFeature.VCAllows7PositionsAnd2dbStepSize, false },
                        { AudiologyFeature.VoiceIQ2, true },
                        { AudiologyFeature.AdvancedRealEarMeasurement, false },
                        { AudiologyFeature.FollowUpReminder, false },
                        { AudiologyFeature.FrequencyTranslation, true },
                        { AudiologyFeature.DTMFRemoteProgramming, TranslationManager.TargetAudience == "Brarilio India" || TranslationManager.TargetAudience == "TaldaVan India"  || TranslationManager.TargetAudience == "Zenrovio India" },
                        { AudiologyFeature.BinauralProcessing, false },
                        { AudiologyFeature.Ear2EarCommunication, true },
                        { AudiologyFeature.Tinnitus, true },
                        { AudiologyFeature.SubjectiveSpace, true },
                        { AudiologyFeature.SideLoadOfSoundPointFWDef, false },
                        { AudiologyFeature.SideLoadOfTinnitusSoundPointFWDef, false },
                        { AudiologyFeature.FittingSummary, true },
                        { AudiologyFeature.VCIntermediateIndicator, true },
                        { AudiologyFeature.MusicFeature, false },
                        { AudiologyFeature.SelfLearning, false },
                        { AudiologyFeature.VCToneIndexesGeneration3, true },
                        { AudiologyFeature.VCToneIndexesGeneration4, true },
                        { AudiologyFeature.BluetoothStreaming, false },
                        { AudiologyFeature.BluetoothWirelessConfiguration, false },
                        { AudiologyFeature.BluetoothWirelessConnectivity, false },
                        { AudiologyFeature.Ear2EarPhoneStreaming, false },
                        { AudiologyFeature.AdjustableVCSprinklerDirection, definition.SupportsCircuitFeature(CircuitFeatures.Switched) || definition.SupportsCircuitFeature(CircuitFeatures.TouchVolumeControl) },
                        { AudiologyFeature.AdjacentChannelDifferenceConstraints, true },
                        { AudiologyFeature.TargetMatchUsing2CCGainTarget, true },
                        { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, false },
                        { AudiologyFeature.InSitu, true },
                        { AudiologyFeature.VerifyLoudness, false },
                        { AudiologyFeature.AutoPath, true },
                        { AudiologyFeature.DataLogging, true },
                        { AudiologyFeature.DerivedNormal, true },
                        { AudiologyFeature.WirelessConfigurationThroughPhone, false },
                        { AudiologyFeature.AcousticAnalyzer, true },
                        { AudiologyFeature.StoreMSGCurves, true },
                        { AudiologyFeature.DiamondCase, definition.AudiologyInstrumentConfig.Style == Style.RIC312 },
                        { AudiologyFeature.RemoteMicCapable, true },
                        { AudiologyFeature.DragAndDropUserControls, true },
                        { AudiologyFeature.ResistiveID, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                    };

                // Reached for any tier value that has no case above, such as an enum value added
                // later or an undefined cast value.
                default:
                    // The message includes the tier that was looked up, formatted with the
                    // invariant culture so the text does not change with the user's locale.
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }

        /// <summary>
        /// Returns a fresh feature table for a Kudu-line definition. Four tiers share one table,
        /// and EntryLevel gets its own. This table is much shorter than the Koala one, so any
        /// feature not listed here has no entry in the result. The key sets also differ: only the
        /// shared table has WiCROS, and only EntryLevel has DTMFRemoteProgramming. Any tier without
        /// a case throws InvalidOperationException.
        /// </summary>
        public static Dictionary<AudiologyFeature, bool> KuduFeatures(AudiologyInstrumentDefinition definition)
        {
            // The tier is read once for the switch and only read again if the default branch needs
            // it for the error message.
            switch (definition.AudiologyInstrumentConfig.ProductFamily.Tier())
            {
                // These four stacked case labels all fall into the same return, so Flagship, High,
                // Mid and Low get identical Kudu tables.
                case ProductTier.Flagship:
                case ProductTier.High:
                case ProductTier.Mid:
                case ProductTier.Low:
                    // The accessory and streaming entries are all false, and HideAccessoriesScreen
                    // and DTMFVolumeControl are true. VCIntermediateIndicator and
                    // ReserveGainAdjustments are both the inverse of VolumeControl support, one
                    // read through definition and one through CircuitDefinition. For example, a
                    // circuit that supports VolumeControl gives false for both, and one without it
                    // gives true for both. ShellCodeSylkFu is true only for the RIC shell code.
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                            { AudiologyFeature.AutoStreaming, false },
                            { AudiologyFeature.BinauralProcessing, false },
                            { AudiologyFeature.Ear2EarCommunication, false },
                            { AudiologyFeature.Ear2EarPhoneStreaming, false },
                            { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, false },
                            { AudiologyFeature.RemoteMicCapable, false },
                            { AudiologyFeature.DTMFVolumeControl, true },
                            { AudiologyFeature.ShellCodeSylkFu, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                            { AudiologyFeature.Wireless900MHzProgrammingSupport, false },
                            { AudiologyFeature.WirelessConfiguration, false },
                            { AudiologyFeature.ExposeAutoStreamingMemory, false },
                            { AudiologyFeature.HideAccessoriesScreen, true },
                            { AudiologyFeature.VCIntermediateIndicator, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },
                            { AudiologyFeature.ReserveGainAdjustments, !definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },
                            { AudiologyFeature.WiCROS, false }
                    };
                // The EntryLevel Kudu table repeats the shared entries, leaves out WiCROS, and
                // adds DTMFRemoteProgramming.
                case ProductTier.EntryLevel:
                    // This is true when TargetAudience exactly matches any one of the three listed
                    // strings, not only the one its name points to. The same three-way test
                    // appears in the Koala EntryLevel table, so changing the audience list means
                    // updating both places.
                    bool isBrarilioIndia = TranslationManager.TargetAudience == "Brarilio India" || TranslationManager.TargetAudience == "TaldaVan India" || TranslationManager.TargetAudience == "Zenrovio India";
                    // This table is the same as the four-tier table above except that WiCROS is
                    // absent and the last entry, DTMFRemoteProgramming, comes from the audience
                    // check just made.
                    return new Dictionary<AudiologyFeature, bool>()
                    {
                            { AudiologyFeature.AutoStreaming, false },
                            { AudiologyFeature.BinauralProcessing, false },
                            { AudiologyFeature.Ear2EarCommunication, false },
                            { AudiologyFeature.Ear2EarPhoneStreaming, false },
                            { AudiologyFeature.DisplayAccessoryMicOffsetsForAutoStreamingMemory, false },
                            { AudiologyFeature.RemoteMicCapable, false },
                            { AudiologyFeature.DTMFVolumeControl, true },
                            { AudiologyFeature.ShellCodeSylkFu, definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC },
                            { AudiologyFeature.Wireless900MHzProgrammingSupport, false },
                            { AudiologyFeature.WirelessConfiguration, false },
                            { AudiologyFeature.ExposeAutoStreamingMemory, false },
                            { AudiologyFeature.HideAccessoriesScreen, true },
                            { AudiologyFeature.VCIntermediateIndicator, !definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },
                            { AudiologyFeature.ReserveGainAdjustments, !definition.CircuitDefinition.SupportsCircuitFeature(CircuitFeatures.VolumeControl) },
                            { AudiologyFeature.DTMFRemoteProgramming, isBrarilioIndia }
                    };
                // Reached only for a tier value with no case above.
                default:
                    // This throws with the same message text as the Koala builder, so the
                    // exception alone does not show which of the two builders failed.
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected product tier when determining product features: {0}", definition.AudiologyInstrumentConfig.ProductFamily.Tier()));
            }
        }
    }
}
