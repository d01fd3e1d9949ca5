using System;
using System.Reflection;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Translation;
using Xunit;

namespace Tests
{
    // The rules the HIA adjustments rest on when a memory, the volume (gain) or the noise/input
    // settings change: which firmware memory a memory writes, which environments count as coil or
    // telephone, and the gain line and compression arithmetic.
    public class HiaTests
    {
        [Fact]
        public void MemoryIndexesMapToFirmwareMemoriesAndBack()
        {
            // Memories 1-4, the special memory and the DTMF block; RAM (HSDAC) and EEPROM copies
            // of a memory lead back to the same index.
            MemoryTypeID[] ram = { MemoryTypeID.MemoryIHSDAC, MemoryTypeID.MemoryIIHSDAC, MemoryTypeID.MemoryIIIHSDAC, MemoryTypeID.MemoryIVHSDAC, MemoryTypeID.MemorySpecialHSDAC, MemoryTypeID.DtmfParametersMemory };
            for (int i = 0; i < ram.Length; i++)
            {
                Assert.Equal(ram[i], CommonAdjustmentFunctions.GetFirmwareMemory(i));
                Assert.Equal(i, CommonAdjustmentFunctions.GetMemoryIndex(CommonAdjustmentFunctions.GetFirmwareMemory(i)));
                Assert.Equal(i, CommonAdjustmentFunctions.GetMemoryIndex(CommonAdjustmentFunctions.GetFirmwareMemoryAsEEPROM(i)));
            }
            Assert.Equal(MemoryTypeID.MemoryIIIEEPROM, CommonAdjustmentFunctions.GetFirmwareMemoryAsEEPROM(2));

            // There is no seventh memory, and a block that is no memory has no index.
            Assert.Throws<AudiologyException>(() => CommonAdjustmentFunctions.GetFirmwareMemory(6));
            Assert.Throws<AudiologyException>(() => CommonAdjustmentFunctions.GetMemoryIndex(MemoryTypeID.NVRAM_PRODUCTCONFIG));

            // Coil memories are telephone memories; a phone memory is not a coil memory, and a
            // quiet memory is neither (its DAI and directionality stay free).
            Assert.True(CommonAdjustmentFunctions.IsCoilMemoryEnvironment(MemoryEnvironment.TelecoilTv));
            Assert.True(CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(MemoryEnvironment.TelecoilTv));
            Assert.True(CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(MemoryEnvironment.Phone));
            Assert.False(CommonAdjustmentFunctions.IsCoilMemoryEnvironment(MemoryEnvironment.Phone));
            Assert.False(CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(MemoryEnvironment.Quiet));
            Assert.False(CommonAdjustmentFunctions.IsCoilMemoryEnvironment(MemoryEnvironment.Quiet));
        }

        [Fact]
        public void GainLineCompressionAndVotingFollowTheKneePoints()
        {
            // Knees at 50 dB (20 dB gain) and 80 dB (10 dB gain): soft input below the threshold
            // keeps the knee gain, above it follows the line; loud input always follows the line.
            double gSoft, gLoud;
            GainCalculator.CalculateAdjustmentsFromParams(50, 80, 20, 10, 40, 65, out gSoft, out gLoud);
            Assert.Equal(20, gSoft, 6);
            Assert.Equal(15, gLoud, 6);
            GainCalculator.CalculateAdjustmentsFromParams(50, 80, 20, 10, 65, 95, out gSoft, out gLoud);
            Assert.Equal(15, gSoft, 6);
            Assert.Equal(5, gLoud, 6);

            // Output 70..90 dB for input 50..80 dB is 1.5:1; the slope of that line is -1/3 and
            // the firmware ratio 1/(slope+1) gives the same 1.5.
            Assert.Equal(1.5, GainCalculator.GetCompressionRatio(50, 80, 20, 10), 6);
            double slope = CommonAdjustmentFunctions.CalculateSlope(50, 20, 80, 10);
            Assert.Equal(-1.0 / 3.0, slope, 6);
            Assert.Equal(1.5, 1.0 / (slope + 1.0), 6);

            // DSP channels vote for a position; the most votes win and the first of a tie wins.
            Assert.Equal(1, CommonAdjustmentFunctions.VoteOnPosition(new[] { 2, 5, 5 }));
            Assert.Equal(2, CommonAdjustmentFunctions.VoteOnPosition(new[] { 0, 1, 3 }));
            Assert.Equal(-1, CommonAdjustmentFunctions.VoteOnPosition(new int[0]));
        }

        // An HIA aid whose parameters are a plain table.
        private sealed class Aid : PlainParameterAid
        {
            public Aid() : base(new AudiologyInstrumentDefinition(new AudiologyInstrumentConfig(ProductFamily.LionFlagship, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99), DispatchProxy.Create<IFirmwareConfiguration, TinnitusTests.NoFirmwareFeatures>(), new CircuitDefinition(new CircuitFeatures[0]), Catalog.ZenrovioOpenMarket)) { }
        }

        [Fact]
        public void ABeepToneSwitchFindsTheFrequencyAndLevelOfItsIndicator()
        {
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
            try
            {
                // Each switch reaches its indicator's frequency and level by their names.
                foreach (var (enabled, frequency, level) in new (HIABeepTonesEnabledAdjustmentBase, HIAInstrumentAdjustmentBase, HIAInstrumentAdjustmentBase)[]
                {
                    (new HIAGenericFailBeepToneEnabled(), new HIAGenericFailBeepToneFrequency(), new HIAGenericFailBeepToneLevel()),
                    (new HIASelfDiagPassBeepToneEnabled(), new HIASelfDiagPassBeepToneFrequency(), new HIASelfDiagPassBeepToneLevel()),
                })
                {
                    var aid = new Aid();
                    aid.Adjustments.Add(frequency.Name, frequency);
                    aid.Adjustments.Add(level.Name, level);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(enabled, aid);

                    Assert.Same(frequency, enabled.FrequencyAdjustment);
                    Assert.Same(level, enabled.LevelAdjustment);
                }

                // The self-check fail switch finds its level too.
                var failAid = new Aid();
                var failLevel = new HIASelfDiagFailBeepToneLevel();
                failAid.Adjustments.Add(failLevel.Name, failLevel);
                var fail = new HIASelfDiagFailBeepToneEnabled();
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(fail, failAid);
                Assert.Same(failLevel, fail.LevelAdjustment);
            }
            finally
            {
                TranslationManager.TranslationOverride = null;
            }
        }
    }
}
