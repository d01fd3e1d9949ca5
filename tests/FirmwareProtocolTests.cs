/*
 * Exercises the paths that move firmware images and commands between files, programmers and aids.
 * Object, EDF and EEPROM image files are parsed into ranges and MemoryBlockDefinition blocks, and
 * the EEPROM writer's output is fed back through its reader. Programmer and instrument handles are
 * checked for protocol-buffer round trips and value equality, since FirmwareProtocolDictionary and
 * InstrumentProgrammer.FirmwareProtocols look protocols up by handle. The later tests drive
 * InstrumentProgrammer and FBCInitializationImpl through objects built by
 * EngineeringInstrumentTests.Fake. Each such object comes from a map of member name to a function
 * of the call's arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.FirmwareCommunications;
using Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.InstrumentCommunications;
using Zenrovio.Dormerex.Engineering.IO;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Framework.Serialization;
using Xunit;

namespace Tests
{
    // Firmware images move between files and instrument memory blocks through these readers and
    // writers; programming and verify jobs rest on their framing.
    public class FirmwareProtocolTests
    {
        /// <summary>
        /// Each call writes a new, uniquely named file in the temp folder and returns its full
        /// path.
        /// </summary>
        private static string WriteTempFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), "fwcomms-" + Guid.NewGuid().ToString("N") + ".obj");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RCoreObjectFileSplitsRecordsIntoContiguousRangesPerMemorySpace()
        {
            // A new range starts when the memory letter changes or an address is skipped; data is
            // cut to 16 bits; "N" ends the file.
            string path = WriteTempFile("X0000 0001\nP0010 1ABCD\nP0011 1234\nX0005 0002\nX0006 0003\nN\nP0000 FFFF\n");
            try
            {
                // Load is what parses the file; the path is kept as given.
                var file = new RCoreObjectFile(path);
                Assert.Equal(path, file.FilePath);
                file.Load();

                // There are three ranges: X0000 alone, P0010-P0011, and X0005-X0006. The last does
                // not join X0000, because addresses 1 to 4 are skipped. The P record after N is
                // never read.
                Assert.Equal(3, file.RangeCollection.Count);
                Assert.Equal(MemoryTypeID.XRAM, file.RangeCollection[0].MemoryTypeID);
                Assert.Equal(MemoryTypeID.PRAM, file.RangeCollection[1].MemoryTypeID);
                Assert.Equal(0x10u, file.RangeCollection[1].StartAddress);
                // 1ABCD keeps only its low 16 bits, 0xABCD.
                Assert.Equal(new ushort[] { 0xABCD, 0x1234 }, file.RangeCollection[1].Data);
                Assert.Equal(5u, file.RangeCollection[2].StartAddress);
                Assert.Equal(2u, file.RangeCollection[2].LengthInWords);
                // The asserted entry point is the start address of the P range.
                Assert.Equal(0x10u, file.SubProgramEntryPoint);

                MemoryBlockDefinition[] blocks = file.MemoryBlocks;
                // Length counts bytes, so two 16-bit words make 4.
                Assert.Equal(4u, blocks[1].Length);
                Assert.Equal(MemoryGroupID.PRAM, blocks[1].MemoryGroup);
                // Word 1 of that block holds the second P record.
                Assert.Equal(0x1234ul, blocks[1].Data(1));
                Assert.Equal(MemoryGroupID.XRAM, blocks[2].MemoryGroup);

                // Two loads give the same ranges, not twice as many.
                file.Load();
                Assert.Equal(3, file.RangeCollection.Count);
            }
            finally
            {
                File.Delete(path);
            }

            string bad = WriteTempFile("Q0000 0001\n");
            try
            {
                // Q is not a memory letter the parser accepts, so Load throws.
                Assert.Throws<ApplicationException>(() => new RCoreObjectFile(bad).Load());
            }
            finally
            {
                File.Delete(bad);
            }
        }

        [Fact]
        public void EDFImageTakesTheAddressThatFollowsASpaceAfterTheTab()
        {
            string folder = Path.Combine(Path.GetTempPath(), "edf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // block.de holds the data words, and the image file names it and gives its
                // address.
                File.WriteAllText(Path.Combine(folder, "block.de"), "00FF\n1234\n");
                string path = Path.Combine(folder, "image.edf");
                File.WriteAllText(path, "filename:\tblock.de\neeprom_address:\t 0x20000\n");
                var image = new EDFFlashMemoryImage(path);
                // The eeprom_address value has a space after the tab. The parsed address, 0x20000,
                // shows that the space is skipped and the value is read as hex.
                image.Load();

                MemoryBlockDefinition block = image.MemoryBlocks.Single();
                Assert.Equal(0x20000u, block.BaseInstrumentAddress);
                Assert.Equal(MemoryTypeID.FLASH, block.MemoryType);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EEPROMImageRoundTripsBlockHeaderAndWordsAndRejectsUnknownIds()
        {
            // Length 6 at 16 bits is three words. The header lines below are plain text written
            // through WriteLine before the block.
            var block = new MemoryBlockDefinition(6, 16, true);
            block.ParentMemoryType = MemoryTypeID.None;
            block.MemoryType = MemoryTypeID.YRAM;
            block.MemoryGroup = MemoryGroupID.YRAM;
            block.BaseInstrumentAddress = 0x1A0;
            block.Data(0, 0x0001);
            block.Data(1, 0xBEEF);
            block.Data(2, 0x0A00);

            var stream = new MemoryStream();
            using (var writer = new EEPROMImageWriter(stream))
            {
                writer.WriteLine("# comment");
                writer.WriteLine("Platform:\t5,2");
                writer.WriteLine("Firmware:\t9,3");
                writer.WriteLine("End of Header.");
                writer.Write(block);
            }
            // The image is ASCII text. Each block gets a header line with its name, a tab and its
            // numeric id, a base address as four hex digits, and its words as hex.
            string text = System.Text.Encoding.ASCII.GetString(stream.ToArray());
            Assert.Contains("Memory Block:\tYRAM\t" + (int)MemoryTypeID.YRAM, text);
            Assert.Contains("Base Address:\t01A0", text);
            Assert.Contains("BEEF", text);

            using (var reader = new EEPROMImageReader(new MemoryStream(stream.ToArray())))
            {
                // Platform:\t5,2 gives PlatformID 5 and PlatformVersion 2. Firmware:\t9,3 gives
                // FirmwareID 9 and FittingBreakingVersion 3.
                var config = reader.ReadElectricalHeader();
                Assert.Equal(5, config.PlatformID);
                Assert.Equal(2, config.PlatformVersion);
                Assert.Equal(9, config.FirmwareID);
                Assert.Equal(3, config.FittingBreakingVersion);

                // The target must share the written block's memory type to be filled, as the
                // second part shows.
                var target = new MemoryBlockDefinition(6, 16, true);
                target.ParentMemoryType = MemoryTypeID.None;
                target.MemoryType = MemoryTypeID.YRAM;
                target.MemoryGroup = MemoryGroupID.YRAM;
                reader.Read(target);
                Assert.Equal(0xBEEFul, target.Data(1));
                Assert.Equal(0x0A00ul, target.Data(2));
            }

            // A block written for another memory type leaves the target untouched.
            stream = new MemoryStream();
            using (var writer = new EEPROMImageWriter(stream))
            {
                writer.Write(block);
            }
            using (var reader = new EEPROMImageReader(new MemoryStream(stream.ToArray())))
            {
                var other = new MemoryBlockDefinition(6, 16, true);
                other.ParentMemoryType = MemoryTypeID.None;
                other.MemoryType = MemoryTypeID.XRAM;
                other.MemoryGroup = MemoryGroupID.YRAM;
                reader.Read(other);
                // XRAM differs from the written YRAM, so word 1 keeps its initial zero.
                Assert.Equal(0ul, other.Data(1));
            }

            using (var reader = new EEPROMImageReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("Memory Block:\tX\t99999\n"))))
            {
                // 99999 is no known memory type id, so ReadBlockInfo throws.
                Assert.Throws<ApplicationException>(() => reader.ReadBlockInfo());
            }
        }

        [Fact]
        public void ProgrammerHandleRoundTripsThroughGpbAndItsStringIsParsedIntoHandleInfo()
        {
            var handle = new ProgrammerHandle(ProgrammerType.BLEProgrammer);
            handle.Properties.Add("Name", "Noahlink Wireless 2");
            handle.Properties.Add("SerialNumber", "A1B2");

            // Each property is a tagged key followed by its untagged value; the type survives too.
            var copy = GpbSerializer.Deserialize(GpbSerializer.Serialize(handle), new ProgrammerHandle(ProgrammerType.HIPRO));
            // == holds between these separate objects, so it compares the handles' contents.
            Assert.True(copy == handle);
            Assert.Equal(ProgrammerType.BLEProgrammer, copy.ProgrammerType);

            var info = ProgrammerHandleParser.ParseHandle(handle);
            Assert.Equal(ProgrammerType.BLEProgrammer, info.ProgrammerType);
            // The invariant name is the Name property without its trailing " 2".
            Assert.Equal("Noahlink Wireless", info.InvariantName);
            Assert.Equal("A1B2", info.SerialNumber);
            Assert.True(info.IsWireless);
            Assert.False(info.IsRemote);

            // A remote handle reports the host's programmer type and custom name.
            var remote = ProgrammerHandleParser.ParseHandle("Type=RemoteProgrammer,HostProgrammerType=HIPRO,CustomName=Bench,status=Busy");
            Assert.True(remote.IsRemote);
            Assert.True(remote.IsHiPro);
            Assert.Equal("Bench", remote.CustomName);
            // The invariant name follows HostProgrammerType, not Type.
            Assert.Equal("HiPro", remote.InvariantName);
        }

        [Fact]
        public void AProgrammerConfigThatBreaksItsSchemaIsRefused()
        {
            // Every Programmer names its Assembly (Programmer.xsd); this one does not.
            string path = WriteTempFile("<Programmers><Programmer Id=\"HIPRO\" Class=\"Hipro\" /></Programmers>");
            // The loader validates the file against ConfigXsd while it is built, so the
            // constructor itself throws.
            Assert.Throws<Zenrovio.Dormerex.HiaException>(() => new ProgrammerConfigLoader(path, ProgrammerConfigLoader.ConfigXsd));
        }

        /// <summary>
        /// Each call builds a new handle, so any lookup with it can only match by content, not by
        /// reference.
        /// </summary>
        private static InstrumentHandle Handle(string serialNumber, ulong channel)
        {
            var programmer = new ProgrammerHandle(ProgrammerType.HIPRO);
            programmer.Properties.Add("SerialNumber", serialNumber);
            return new InstrumentHandle { FirmwareConfig = new FirmwareConfig(), FirmwareProtocol = new NullFirmwareProtocol(), Programmer = programmer, ProgrammerChannel = channel };
        }

        [Fact]
        public void TheProtocolOfEachOfSeveralAidsIsFoundByAHandleBuiltAnewForIt()
        {
            // Both aids on one programmer and one on another.
            var protocols = new FirmwareProtocolDictionary();
            // The keys share either a serial number or a channel, so lookups must tell both apart.
            foreach (var (serial, channel) in new[] { ("A", 0ul), ("A", 1ul), ("B", 0ul) })
            {
                protocols[Handle(serial, channel)] = new NullFirmwareProtocol();
            }
            // Freshly built handles find the stored protocols. So equality is by value, and it
            // separates handles that differ only in serial number or only in channel.
            Assert.True(protocols.ContainsKey(Handle("A", 0)) && protocols.ContainsKey(Handle("A", 1)) && protocols.ContainsKey(Handle("B", 0)));
        }

        [Fact]
        public void AnInstrumentHandleReadBackIsForwardedAsItCameIn()
        {
            // The protocol's type name read from the wire is written again.
            byte[] bytes = GpbSerializer.Serialize(Handle("A", 1));
            // Serializing, reading back and serializing again must give the same bytes.
            Assert.Equal(bytes, GpbSerializer.Serialize(GpbSerializer.Deserialize(bytes, new InstrumentHandle())));
        }

        [Fact]
        public void ToneSequencesCarryTheSensitivityOfTheModelLessTheLinearityOfTheFrequencysBand()
        {
            // The aid plays the sequence: a stand-in for its firmware commands records it.
            IToneGeneratorCommandData played = null;
            var commands = EngineeringInstrumentTests.Fake<IFirmwareCommands>.Create(new Dictionary<string, Func<object[], object>>
            {
                { "IsCommandSupported", a => true },
                { "StartToneSequence", a => played = (IToneGeneratorCommandData)a[0] },
            });
            var programmer = new InstrumentProgrammer(null);
            // Each handle built here registers, in FirmwareProtocols, a protocol whose
            // GetFirmwareCommands returns the same commands object. Its ProgrammerChannel is the
            // platform number.
            Func<int, int, InstrumentHandle> handle = (platform, firmwareId) =>
            {
                var h = new InstrumentHandle { Programmer = new ProgrammerHandle(ProgrammerType.HIPRO), ProgrammerChannel = (ulong)platform,
                    FirmwareConfig = new FirmwareConfig { PlatformID = platform, PlatformVersion = 1, FirmwareID = firmwareId } };
                programmer.FirmwareProtocols[h] = EngineeringInstrumentTests.Fake<IFirmwareProtocol>.Create(new Dictionary<string, Func<object[], object>>
                {
                    { "GetFirmwareCommands", a => commands },
                });
                return h;
            };

            // Receiver sensitivity 100 dB at 500 Hz and 110 dB at 2000 Hz, interpolated on log
            // frequency; band 2 (750-1250 Hz) of the linearity is 4 dB, band 15 (7250-8000 Hz) 1 dB.
            var modelData = new ModelData();
            // Between 500 and 2000 Hz the sensitivity follows log frequency. 1000 Hz is one octave
            // of two, halfway, so it gets 105 dB. Above 2000 Hz it stays at 110 dB, as the 7300 Hz
            // tone shows.
            modelData.SetValueSet(ModelDataComponent.ReceiverSensivity, new Dictionary<int, double> { { 500, 100 }, { 2000, 110 } });
            modelData.SetValueSet(ModelDataComponent.AdultGreenFilter, new Dictionary<int, double> { { 1000, 0 } });
            // Linearity is looked up by engineering memory type and band index, the third argument
            // of ParamExists and GetParamValue. A missing key makes ParamExists false.
            var linearity = new Dictionary<Tuple<MemoryTypeID, int>, double>
            {
                { Tuple.Create(MemoryTypeID.ROXO_ENGINEERING, 2), 4 }, { Tuple.Create(MemoryTypeID.ROXO_ENGINEERING, 15), 1 },
                { Tuple.Create(MemoryTypeID.TATRA_ENGINEERING, 0), 0.5 }, { Tuple.Create(MemoryTypeID.TATRA_ENGINEERING, 2), 4 },
            };
            // The model is built each time instrument is called, from whatever modelData holds
            // then.
            Func<FirmwareConfig, EngineeringInstrument> instrument = config => new EngineeringInstrument(
                EngineeringInstrumentTests.Fake<IFirmwareData>.Create(new Dictionary<string, Func<object[], object>>
                {
                    { "get_FirmwareConfig", a => config },
                    { "ParamExists", a => linearity.ContainsKey(Tuple.Create((MemoryTypeID)a[0], (int)a[2])) },
                    { "GetParamValue", a => { double v; return linearity.TryGetValue(Tuple.Create((MemoryTypeID)a[0], (int)a[2]), out v) ? v : 0; } },
                }), new EngineeringModel(modelData, 1), null, null, null);

            InstrumentHandle roxo = handle(AllegroPlatform.ROXO, 5);
            var sequence = new ToneGeneratorCommandData();
            sequence.ToneGeneratorFreqLevelData.Add(sequence.ToneFactory(1000, false));
            sequence.ToneGeneratorFreqLevelData.Add(sequence.ToneFactory(7300, false));
            // GetInstrumentCommand finds the protocol registered for roxo and sends the sequence
            // through the commands object. The same sequence object gets its sensitivities set.
            programmer.GetInstrumentCommand(roxo, instrument(roxo.FirmwareConfig)).StartAcousticToneSequence(sequence);
            Assert.Same(sequence, played);
            // 1000 Hz falls in band 2: 105 - 4 = 101 dB. 7300 Hz falls in band 15: 110 - 1 = 109
            // dB.
            Assert.Equal(105 - 4, sequence.ToneGeneratorFreqLevelData[0].AcousticSensitivity, 9);
            Assert.Equal(110 - 1, sequence.ToneGeneratorFreqLevelData[1].AcousticSensitivity, 9);

            // Above 8000 Hz no band holds a linearity: the sensitivity is NaN, which a tone refuses.
            var tooHigh = new ToneGeneratorCommandData();
            tooHigh.ToneGeneratorFreqLevelData.Add(tooHigh.ToneFactory(9000, false));
            played = null;
            // The exception comes before the sequence reaches the commands object, so played stays
            // null.
            Assert.Throws<ArgumentException>(() => programmer.GetInstrumentCommand(roxo, instrument(roxo.FirmwareConfig)).StartAcousticToneSequence(tooHigh));
            Assert.Null(played);

            // Roxo firmware definitions before 12.01.05.00 hold no linearity.
            InstrumentHandle oldRoxo = handle(AllegroPlatform.ROXO, 4);
            programmer.GetInstrumentCommand(oldRoxo, instrument(oldRoxo.FirmwareConfig)).StartAcousticToneSequence(sequence);
            // Without linearity, the 1000 Hz tone keeps the bare 105 dB.
            Assert.Equal(105, sequence.ToneGeneratorFreqLevelData[0].AcousticSensitivity, 9);

            // A digital damper model (no acoustic damper filter) uses the maximum output offset.
            InstrumentHandle tatra = handle(AllegroPlatform.TATRA2, 5);
            // The instrument lambda captures the variable modelData, so the next instrument built
            // sees this new model, which holds only a maximum output offset.
            modelData = new ModelData();
            modelData.SetValueSet(ModelDataComponent.MaxOutputOffset, new Dictionary<int, double> { { 1000, 90 } });
            programmer.GetInstrumentCommand(tatra, instrument(tatra.FirmwareConfig)).StartAcousticToneSequence(sequence);
            // Tatra reads its own engineering type, where band 2 holds 4 dB, so 90 - 4 = 86.
            Assert.Equal(90 - 4, sequence.ToneGeneratorFreqLevelData[0].AcousticSensitivity, 9);

            // Only Roxo and the Tatra-class platforms have commands; an identity needs its block.
            InstrumentHandle hydra = handle(10, 1);
            // Platform 10 gets no command set, so GetInstrumentCommand throws.
            Assert.Throws<EngineeringException>(() => programmer.GetInstrumentCommand(hydra, instrument(hydra.FirmwareConfig)));
            // This collection returns null for every block asked for.
            var noBlocks = EngineeringInstrumentTests.Fake<IFirmwareData>.Create(new Dictionary<string, Func<object[], object>>
            {
                { "get_MemoryBlockCollection", a => EngineeringInstrumentTests.Fake<IMemoryBlockDataCollection>.Create(
                    new Dictionary<string, Func<object[], object>> { { "CreateOrFind", b => null } }) },
            });
            var error = Assert.Throws<EngineeringException>(() => programmer.WriteIdentity(tatra, noBlocks, new EngineeringIdentityMdaV16()));
            // The message names the IDENTITY block that could not be found.
            Assert.Contains("IDENTITY", error.Message);
        }

        [Fact]
        public void FbcValidationFindsTheFeedbackPathItsStaticFilterAndCurvesBelowTheHeadroom()
        {
            // A periodic noise stimulus comes back through a feedback path of 0.1 at 12 taps and a
            // tail of 0.001 at 200 taps, past the reach of the static filter.
            int n = 320;
            var random = new Random(7);
            double[] stimulus = Enumerable.Range(0, n).Select(i => random.NextDouble() - 0.5).ToArray();
            double[] response = Enumerable.Range(0, n).Select(i => 0.1 * stimulus[(i - 12 + n) % n] + 0.001 * stimulus[(i - 200 + n) % n]).ToArray();
            // The same response serves as both the omni and the directional measurement.
            var inputs = new MaxStableGainInputs
            {
                Stimulus = stimulus, MeasuredOmniResponse = response, MeasuredDirResponse = response, StimulusLeveldBFS = -20, nTapToUpdate = 2,
                OutputCalibrationdB = Enumerable.Repeat(2.0, 16).ToArray(), MicrophoneFrequencyResponseCalibrationdB = Enumerable.Repeat(1.0, 16).ToArray(),
            };

            // MaxProcessGain of the JMA weights is the headroom (dB) kept below the curves.
            var specification = EngineeringInstrumentTests.Fake<IFirmwareSpecification>.Create(new Dictionary<string, Func<object[], object>>
            {
                { "get_MaxStableGainCalculations", a => new MaxStableGainCalculations() },
            });
            // Every parameter reads 3.0, which supplies both the 3 dB calibration and the 3 dB
            // headroom.
            var values = EngineeringInstrumentTests.Fake<IParameterValues>.Create(new Dictionary<string, Func<object[], object>> { { "GetParamValue", a => 3.0 } });
            var data = EngineeringInstrumentTests.Fake<IFirmwareData>.Create(new Dictionary<string, Func<object[], object>>
            {
                { "get_FirmwareSpecification", a => specification },
                { "get_ParameterValues", a => values },
                { "GetParameterCollection", a => EngineeringInstrumentTests.Fake<IParameterCollection>.Create(new Dictionary<string, Func<object[], object>>()) },
                { "GetParamDefinition", a => EngineeringInstrumentTests.Fake<IParamDefinition>.Create(new Dictionary<string, Func<object[], object>>()) },
            });
            // The validation reads the inputs object it holds, so later changes to inputs reach
            // the next run.
            var fbc = new FBCInitializationImpl(new InstrumentHandle(), data) { MSGInputs = inputs };
            fbc.PerformFBCDataValidation();
            MaxStableGainResults results = fbc.MSGResults;

            Assert.True(fbc.FBCCalculationsValid());
            Assert.Equal(MaxStableGainValidity.Validated, results.Validity);
            // The 12-tap path minus a bulk delay of 10 leaves the 0.1 coefficient at tap 2 of the
            // first sub-band filter.
            Assert.Equal(10u, results.BulkDelay);
            Assert.Equal(0.1, results.SubBandFilters[0][2], 9);
            Assert.Equal(0.0, results.SubBandFilters[1][3], 9);
            // The stored MSG frequencies are all among the result frequencies.
            Assert.All(new[] { 200, 500, 1000, 4000, 7500 }, f => Assert.Contains((double)f, results.FrequencyHz));
            for (int i = 0; i < results.FrequencyHz.Length; i++)
            {
                // 20 dB of loop loss (+-0.1 from the tail), calibration 3 dB, headroom 3 dB; with
                // the filter only the tail's 60 dB is left.
                Assert.InRange(results.FbcOffOmniCurve[i], 19.9, 20.1);
                Assert.Equal(60, results.FbcOnOmniCurve[i], 6);
                // The ERLE is the gap between the directional curves with and without FBC.
                Assert.Equal(results.FbcOnDirectionalCurve[i] - results.FbcOffDirectionalCurve[i], results.ErledB[i], 6);
            }

            // Silence in place of the stimulus fails its check and the results.
            inputs.Stimulus = new double[n];
            fbc.PerformFBCDataValidation();
            Assert.False(fbc.FBCCalculationsValid());
            Assert.Equal(0, fbc.MSGResults.SuccessValue[0]);
        }
    }
}
