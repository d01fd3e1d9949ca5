/*
 * Checks the rules that turn a product into its definition: which product family group and
 * firmware a family maps to, how many bands and channels its tier gets, which audiology features
 * survive the layered rules, catalog, circuit features and an override hook, and which
 * calibrations and verify channel groups follow. Each test builds its definitions through Aid,
 * which keeps the rest of the configuration fixed, so the differences asserted come only from
 * family, style, catalog and circuit features. The tests share no state.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Xunit;

namespace Tests
{
    // The instrument builders and the app decide from these rules which features, bands and
    // calibrations a product has.
    public class DefinitionTests
    {
        // Firmware configuration read from an aid: only the flags the feature rules read.
        private sealed class FirmwareConfig : IFirmwareConfiguration
        {
            /// <summary>
            /// Settable so a test can vary firmware and platform; of the Supports flags only
            /// SupportsOrela2_5Features can be switched on, the rest stay false.
            /// </summary>
            public int FirmwareID { get; set; }
            public int PlatformID { get; set; }
            public bool IsSaSSI => false;
            public bool SupportsEvanstonFeatures => false;
            public bool SupportsFlorenceFeatures => false;
            public bool SupportsOrela2_5Features { get; set; }
            public bool SupportsTatra1_2Features => false;
            /// <summary>
            /// The comparison members answer constants, so any two of these stubs count as
            /// compatible and equal in order.
            /// </summary>
            public bool IsCompatibleWith(IFirmwareConfiguration other) => true;
            public bool IsCompatibleForFittingTogether(IFirmwareConfiguration other) => true;
            public bool IsCompatibleForFittingTogether(IFirmwareConfiguration other, out bool okAfterUpgrade) { okAfterUpgrade = true; return true; }
            public bool PlatformEqual(IFirmwareConfiguration other) => true;
            public string Serialize() => "";
            public bool IsDenverOrDuluthFirmware() => false;
            public int CompareTo(object obj) => 0;
        }

        /// <summary>
        /// Every definition gets the same matrix and numeric configuration and a fresh stub
        /// firmware configuration; the params array becomes the circuit definition, so no arguments
        /// means no circuit features.
        /// </summary>
        private static AudiologyInstrumentDefinition Aid(ProductFamily family, Style style, Catalog catalog, params CircuitFeatures[] circuit)
        {
            var config = new AudiologyInstrumentConfig(family, style, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99);
            return new AudiologyInstrumentDefinition(config, new FirmwareConfig(), new CircuitDefinition(circuit), catalog);
        }

        [Fact]
        public void FamilyGroupDecidesFirmwareAndTierDecidesBandsAndChannels()
        {
            // Firmware is asserted per family, not per group: the Lion and Koala flagships both
            // map to Tesla, while the Pig high end maps to Faraday.
            Assert.Equal(ProductFamilyGroup.Topaz, ProductFamily.LionFlagship.GetProductFamilyGroup());
            Assert.Equal(Firmware.Tesla, ProductFamily.LionFlagship.ToFirmware());
            Assert.Equal(Firmware.Faraday, ProductFamily.PigHighEnd.ToFirmware());
            Assert.Equal(Firmware.Tatra, ProductFamily.TopazThree8Instrument.ToFirmware());
            Assert.Equal(ProductFamilyGroup.Opal, ProductFamily.MaxumFlagshipInstrument.GetProductFamilyGroup());
            Assert.Equal(Firmware.Tesla, ProductFamily.KoalaFlagship.ToFirmware());
            Assert.Equal(ProductFamilyGroup.RenoRIC, ProductFamily.HumpbackMidLevel.GetProductFamilyGroup());
            Assert.Equal(Firmware.Roxo, ProductFamily.HumpbackMidLevel.ToFirmware());
            Assert.Equal(Firmware.Roxo, ProductFamily.Destiny200Instrument.ToFirmware());

            var lion = Aid(ProductFamily.LionFlagship, Style.RIC13, Catalog.ZenrovioOpenMarket).AudiologyInstrumentConfig;
            // The band count comes from the family's tier: the Lion flagship gets 24 bands and 24
            // channels, the Topaz Three 8 gets 8 bands and the Humpback mid level gets 10.
            Assert.Equal(24, ProductFeatures.BandCountFor(lion));
            Assert.Equal(24, ProductFeatures.ChannelCountFor(lion));
            var topaz = Aid(ProductFamily.TopazThree8Instrument, Style.RIC13, Catalog.ZenrovioOpenMarket).AudiologyInstrumentConfig;
            Assert.Equal(8, ProductFeatures.BandCountFor(topaz));
            var humpback = Aid(ProductFamily.HumpbackMidLevel, Style.RIC13, Catalog.ZenrovioOpenMarket).AudiologyInstrumentConfig;
            Assert.Equal(10, ProductFeatures.BandCountFor(humpback));
            Assert.Equal(ProductTier.EntryLevel, ProductFamily.TopazOneEntryLevelPDIInstrument.Tier());
            // Assert.Throws in xUnit matches the exact type, so an unknown family must raise a
            // plain Exception from Tier; a derived exception would fail this line.
            Assert.Throws<Exception>(() => ((ProductFamily)1).Tier());
        }

        [Fact]
        public void FeatureLayersApplyInOrderThenCatalogAndControlsAdjustTheResult()
        {
            // The demo product: Lion flagship RIC13 with a volume control.
            var flagship = Aid(ProductFamily.LionFlagship, Style.RIC13, Catalog.ZenrovioOpenMarket, CircuitFeatures.VolumeControl, CircuitFeatures.Directional);
            // With VolumeControl and Directional in the circuit, the flagship keeps binaural
            // processing and the user control dialog but not ear-to-ear communication or the
            // diamond case.
            Assert.True(flagship.SupportsAudiologyFeature(AudiologyFeature.BinauralProcessing));
            Assert.True(flagship.SupportsAudiologyFeature(AudiologyFeature.TrueSpeech));
            Assert.True(flagship.SupportsAudiologyFeature(AudiologyFeature.ResistiveID));
            Assert.True(flagship.SupportsAudiologyFeature(AudiologyFeature.DTMFRemoteProgramming));
            Assert.True(flagship.SupportsAudiologyFeature(AudiologyFeature.UserControlDialog));
            Assert.False(flagship.SupportsAudiologyFeature(AudiologyFeature.Ear2EarCommunication));
            Assert.False(flagship.SupportsAudiologyFeature(AudiologyFeature.DiamondCase));

            // Low tier drops binaural processing; the KIND catalog drops DTMF for Lion.
            var low = Aid(ProductFamily.LionLowEnd, Style.RIC312, Catalog.KIND);
            Assert.False(low.SupportsAudiologyFeature(AudiologyFeature.BinauralProcessing));
            Assert.False(low.SupportsAudiologyFeature(AudiologyFeature.MusicFeature));
            // The low-end RIC312 on the KIND catalog gains the diamond case that the flagship
            // lacks, while losing binaural processing, music and DTMF.
            Assert.True(low.SupportsAudiologyFeature(AudiologyFeature.DiamondCase));
            Assert.False(low.SupportsAudiologyFeature(AudiologyFeature.DTMFRemoteProgramming));

            // The hook overrides the rules for one feature.
            flagship.ExceptionalAudiologyFeatureHook = f => f == AudiologyFeature.BinauralProcessing ? false : (bool?)null;
            // The hook answers false for one feature and null for all others, and null leaves the
            // normal rules in force, which is why TrueSpeech stays supported.
            Assert.False(flagship.SupportsAudiologyFeature(AudiologyFeature.BinauralProcessing));
            Assert.True(flagship.SupportsAudiologyFeature(AudiologyFeature.TrueSpeech));
            // Once a hook is set, assigning another one throws, even a hook that only answers
            // null.
            Assert.Throws<InvalidOperationException>(() => flagship.ExceptionalAudiologyFeatureHook = f => null);

            // Roxo products take the Roxo set and then their family set.
            var reno = Aid(ProductFamily.RenoRIC200PDIInstrument, Style.RIC13, Catalog.ZenrovioOpenMarket);
            // ForDefinition gives the full supported list; the Reno RIC200 has receiver change and
            // the validation screen but neither in-situ nor data logging.
            var renoFeatures = ProductFeatures.ForDefinition(reno).ToList();
            Assert.Contains(AudiologyFeature.ReceiverChange, renoFeatures);
            Assert.Contains(AudiologyFeature.FeatureValidationScreen, renoFeatures);
            Assert.DoesNotContain(AudiologyFeature.InSitu, renoFeatures);
            Assert.DoesNotContain(AudiologyFeature.DataLogging, renoFeatures);
        }

        [Fact]
        public void CalibrationsAndVerifyChannelsFollowFirmware()
        {
            var lion = Aid(ProductFamily.LionFlagship, Style.RIC13, Catalog.ZenrovioOpenMarket, CircuitFeatures.Directional);
            // With the Directional circuit, the Tesla flagship adds directional compensation to
            // the input stage and manual calibrations, but has no output stage calibration.
            Assert.Equal(CalibrationType.InputStage | CalibrationType.ManualCalibration | CalibrationType.DirectionalCompensation, lion.CalibrationsSupported);

            var reno = Aid(ProductFamily.RenoRIC400PDIInstrument, Style.RIC13, Catalog.ZenrovioOpenMarket, CircuitFeatures.Directional);
            // The Reno RIC400 with the same circuit gets output stage, artifact cancelation, dual
            // omni mismatch and real-ear calibration instead of directional compensation.
            Assert.Equal(CalibrationType.InputStage | CalibrationType.OutputStage | CalibrationType.ArtifactCancelationCalibration | CalibrationType.ManualCalibration
                         | CalibrationType.DualOmniMismatch | CalibrationType.RealEarMeasurmentCalibrated, reno.CalibrationsSupported);
            // The Destiny 200 without circuit features keeps only the four base calibrations.
            Assert.Equal(CalibrationType.InputStage | CalibrationType.OutputStage | CalibrationType.ArtifactCancelationCalibration | CalibrationType.ManualCalibration,
                         Aid(ProductFamily.Destiny200Instrument, Style.BTE13, Catalog.ZenrovioOpenMarket).CalibrationsSupported);

            var lionChannels = ProductFeatures.VerifyComfortFrequencyChannelRelationshipsFor(lion);
            // The 24 Lion channels fall into 9 verify groups, the last one holding channels 19 to
            // 23.
            Assert.Equal(9, lionChannels.Count);
            Assert.Equal(new[] { 19, 20, 21, 22, 23 }, lionChannels.Last().ChannelIndexes);
            // An OTE Roxo product starts its groups at 1000 Hz and ends with channels 6 and 7.
            var oteRoxo = ProductFeatures.VerifyComfortFrequencyChannelRelationshipsFor(Aid(ProductFamily.Destiny200Instrument, Style.OTE10, Catalog.ZenrovioOpenMarket));
            Assert.Equal(1000, oteRoxo.First().Frequency);
            Assert.Equal(new[] { 6, 7 }, oteRoxo.Last().ChannelIndexes);
        }
    }
}
