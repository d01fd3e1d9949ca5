/*
 * Round-trips the instrument's manufacturer data areas through their byte buffers and through XML,
 * and checks that each field set comes back and that each factory read picks the class from the
 * version stored in the buffer. Fitting areas are built by CreateNewV5 or CreateNewV6, filled,
 * serialized with GetBuffer, read back by FittingMdaBase.CreateFromBuffer, then passed through
 * ViaXml into CreateFromXml. Wireless discovery and identity areas are read back from buffers the
 * same way. Identity areas also gate each setter on AccessMode, so fields are set in a write mode
 * before the mode is switched.
 */
using System;
using System.IO;
using System.Xml;
using Zenrovio.Dormerex;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Framework.IO;
using Xunit;

namespace Tests
{
    // The manufacturer data areas an instrument keeps its fitting and identity in: the app
    // reads them from the aid's buffer, writes them back, and keeps them as XML with a fitting.
    public class InstrumentMdaTests
    {
        /// <summary>
        /// Writes the area into an in-memory string, then hands a new reader over that string to
        /// the given factory and casts the result to T. The writer is disposed first so the XML is
        /// complete before it is read. A factory returning another type makes the cast throw.
        /// </summary>
        private static T ViaXml<T>(IManufacturerDataArea mda, Func<XmlReader, object> create)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                mda.WriteXml(writer);
            }
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                return (T)create(reader);
            }
        }

        [Fact]
        public void FittingMdaV6KeepsEightMemoriesAndItsFlagsInTheAidBuffer()
        {
            // The factory returns the base type, so the cast is needed to reach the V6 members
            // such as the eighth memory.
            var mda = (IFittingMdaV6)FittingMdaBase.CreateNewV6();
            Assert.Equal(6u, mda.ReleaseVersion);
            Assert.Equal(171u, mda.MdaByteLength);

            mda.SetMemoryEnvironment(7, MemoryEnvironment.Telecoil);
            mda.SetMusicAdaptationLevel(6, 5);
            mda.SetMusicAdaptationLevel(2, 1);
            mda.E2EMemoryEnabled = true;
            mda.E2ETinnitusEnabled = true;
            mda.EarpieceType = EarpieceType.Earmold;
            mda.HaLockCode = 1234;
            mda.WirelessRemoteStyle = WirelessRemoteStyle.StrikeR;
            // 1234 is accepted but 10000 throws the fitting area's own exception type.
            Assert.Throws<FittingMdaArgumentException>(() => mda.HaLockCode = 10000);
            // Memory index 8 is rejected, which leaves 0 to 7 for the eight memories.
            Assert.Throws<ArgumentException>(() => mda.SetMusicAdaptationLevel(8, 1));

            byte[] buffer = mda.GetBuffer();
            Assert.Equal(171, buffer.Length);
            // The release version sits in the top six bits of byte 0; it picks the class on read.
            Assert.Equal(6, buffer[0] >> 2);

            var read = (IFittingMdaV6)FittingMdaBase.CreateFromBuffer(new ByteBuffer(buffer));
            Assert.Equal(MemoryEnvironment.Telecoil, read.GetMemoryEnvironment(7));
            Assert.Equal(5, read.GetMusicAdaptationLevel(6));
            Assert.Equal(1, read.GetMusicAdaptationLevel(2));
            // E2EMuteEnabled was never set, so it must still read false after the round trip.
            Assert.True(read.E2EMemoryEnabled && read.E2ETinnitusEnabled && !read.E2EMuteEnabled);
            Assert.Equal(EarpieceType.Earmold, read.EarpieceType);
            Assert.Equal(1234, read.HaLockCode);
            // The test expects the style set as StrikeR to come back as PairedWirelessRemote from
            // the buffer.
            Assert.Equal(WirelessRemoteStyle.PairedWirelessRemote, read.WirelessRemoteStyle);

            // The area read from the buffer, not the one built above, is sent through XML, so this
            // checks decoded values serialize too.
            var fromXml = ViaXml<IFittingMdaV6>(read, FittingMdaBase.CreateFromXml);
            Assert.Equal(6u, fromXml.ReleaseVersion);
            Assert.Equal(MemoryEnvironment.Telecoil, fromXml.GetMemoryEnvironment(7));
            Assert.Equal(5, fromXml.GetMusicAdaptationLevel(6));
            Assert.Equal(1234, fromXml.HaLockCode);
        }

        [Fact]
        public void WirelessDiscoveryMdaV1KeepsThePairedAddressApartFromTheAutoPathFlagAndFittingFormula()
        {
            // The three fields are set together and each read back unchanged, which shows that
            // none of them overwrites another.
            var mda = new WirelessDiscoveryMdaV1(null);
            mda.PairStarcomAddress = "2ABCDE";
            mda.ShowAutoPathUI = 1;
            mda.FittingFormulaID = 5;

            Assert.Equal("2ABCDE", mda.PairStarcomAddress);
            Assert.Equal(1, mda.ShowAutoPathUI);
            Assert.Equal(5, mda.FittingFormulaID);
        }

        [Fact]
        public void AWirelessDiscoveryMdaV2BlockOfItsOwnSizeReadsItsFirmwareVersion()
        {
            // A version 2 block of its own 24 bytes, the version in byte 0.
            byte[] buffer = new byte[24];
            // Every byte but these two stays zero, so byte 0 selects version 2, byte 22 gives
            // major 3, and the build reads 0.
            buffer[0] = 2;
            buffer[22] = 3;
            var mda = WirelessDiscoveryMdaBase.CreateFromBuffer(new ByteBuffer(buffer));
            Assert.Equal(3, mda.FirmwareVersionMajor);
            Assert.Equal(0, mda.FirmwareVersionBuild);
        }

        [Fact]
        public void WirelessDiscoveryMdaBlocksFromVersion2OnReportTheirVersion()
        {
            // Each buffer has the byte length of its version and is zero apart from byte 0, which
            // DevelopmentVersion must echo.
            foreach ((uint version, int size) in new[] { (2u, 24), (3u, 69), (4u, 75), (5u, 115) })
            {
                byte[] buffer = new byte[size];
                buffer[0] = (byte)version;
                Assert.Equal(version, WirelessDiscoveryMdaBase.CreateFromBuffer(new ByteBuffer(buffer)).DevelopmentVersion);
            }
        }

        [Fact]
        public void FittingMdaV5FieldsLeaveTheAudiogramAloneAndAudiogramLevelsStoreIn5dBSteps()
        {
            var audiogram = new Audiogram();
            var air = new AudiogramCurve();
            var bone = new AudiogramCurve();
            // Indices 0 to 10 give eleven frequencies: air runs from 20 to 70 and bone from 5 to
            // 55, all multiples of 5.
            for (int index = 0; index <= 10; index++)
            {
                int frequency = Audiogram.GetAudiogramFrequencyByIndex(index);
                air.Add(frequency, new AudiogramPoint(20 + 5 * index));
                bone.Add(frequency, new AudiogramPoint(5 + 5 * index));
            }
            // Levels between steps round down; levels above 130 are held at 130.
            air[Audiogram.GetAudiogramFrequencyByIndex(3)] = new AudiogramPoint(47);
            // 140 is above the top level, so it is expected to come back as 130.
            air[Audiogram.GetAudiogramFrequencyByIndex(10)] = new AudiogramPoint(140);
            audiogram.SetATLCurve(Side.Left, air);
            audiogram.SetBoneThresholdCurve(Side.Left, bone);

            var mda = (IFittingMdaV5)FittingMdaBase.CreateNewV5();
            mda.Side = Side.Left;
            mda.PutAudiogramIntoMDA(audiogram, Side.Left);
            // The chained assignment sets all four ear-to-ear flags true.
            mda.E2EMemoryEnabled = mda.E2EVolumeControlEnabled = mda.E2EMuteEnabled = mda.E2ETinnitusEnabled = true;
            for (int memory = 0; memory <= 4; memory++)
            {
                mda.SetMusicAdaptationLevel(memory, 3);
            }
            mda.PatientName = "Ada Lovelace";
            mda.SetMemoryEnvironment(5, MemoryEnvironment.Streaming);
            mda.SetMemoryEnvironment(0, MemoryEnvironment.ReceiveStreamingFromNonAcoustic);

            var read = (IFittingMdaV5)FittingMdaBase.CreateFromBuffer(new ByteBuffer(mda.GetBuffer()));
            Assert.Equal(5u, read.ReleaseVersion);
            Assert.Equal(Side.Left, read.Side);
            // The bone levels are already on 5 dB steps, so each of them must return exactly.
            var readBone = read.GetAudiogramCopy(false).GetBoneThresholdCurve(Side.Left);
            var readAir = read.GetAudiogramCopy(false).GetATLCurve(Side.Left);
            for (int index = 0; index <= 10; index++)
            {
                Assert.Equal(5 + 5 * index, readBone[Audiogram.GetAudiogramFrequencyByIndex(index)].Value);
            }
            // 47 lies between steps and rounds down to 45.
            Assert.Equal(45, readAir[Audiogram.GetAudiogramFrequencyByIndex(3)].Value);
            Assert.Equal(130, readAir[Audiogram.GetAudiogramFrequencyByIndex(10)].Value);
            Assert.True(read.E2EMemoryEnabled && read.E2EVolumeControlEnabled && read.E2EMuteEnabled && read.E2ETinnitusEnabled);
            Assert.Equal(3, read.GetMusicAdaptationLevel(4));
            Assert.Equal("Ada Lovelace", read.PatientName);
            Assert.Equal(MemoryEnvironment.Streaming, read.GetMemoryEnvironment(5));
            // Memory environments 0 to 3 are split in the V1 layout: two bits apart from the rest.
            Assert.Equal(MemoryEnvironment.ReceiveStreamingFromNonAcoustic, read.GetMemoryEnvironment(0));

            // Checks that the rounded level, the name, the flags and the environments from the
            // buffer all survive XML.
            var fromXml = ViaXml<IFittingMdaV5>(read, FittingMdaBase.CreateFromXml);
            Assert.Equal(5u, fromXml.ReleaseVersion);
            Assert.Equal(45, fromXml.GetAudiogramCopy(false).GetATLCurve(Side.Left)[Audiogram.GetAudiogramFrequencyByIndex(3)].Value);
            Assert.Equal("Ada Lovelace", fromXml.PatientName);
            // Memory 0 got level 3 in the loop that covered memories 0 to 4.
            Assert.Equal(3, fromXml.GetMusicAdaptationLevel(0));
            Assert.True(fromXml.E2EMuteEnabled);
            Assert.Equal(MemoryEnvironment.Streaming, fromXml.GetMemoryEnvironment(5));
        }

        [Fact]
        public void IdentityMdaIsWrittenOnlyInWriteModesAndReadBackByItsVersion()
        {
            var identity = new AudiologyIdentityMdaV3();
            // The setters below are only allowed once a write mode is on.
            identity.AccessMode = AudiologyIdentityMdaAccessMode.Write;
            identity.ProductFamilyId = (int)ProductFamily.KoalaFlagship;
            identity.ProductLineId = 1971;
            identity.StyleId = 35;
            identity.FitDepthId = 2;
            identity.MatrixGain = 60;
            identity.MatrixPeakOutput = 120;
            identity.CircuitFeaturePackageId = 320;
            identity.SerialNumber = "00123";
            identity.IsBrandedBySuite = true;
            // After switching to Read, any setter throws MdaAccessViolationException.
            identity.AccessMode = AudiologyIdentityMdaAccessMode.Read;
            Assert.Throws<MdaAccessViolationException>(() => identity.ProductLineId = 1);
            // A twelve-character serial number is refused, while the five-character one above is
            // kept.
            Assert.Throws<ArgumentException>(() => new AudiologyIdentityMdaV3 { AccessMode = AudiologyIdentityMdaAccessMode.Write, SerialNumber = "123456789012" });

            // CreateFromBuffer picks the V3 class from the stored version, so the cast holds.
            var read = (AudiologyIdentityMdaV3)AudiologyIdentityMdaBase.CreateFromBuffer(new ByteBuffer(identity.GetBuffer()));
            Assert.Equal(3u, read.ReleaseVersion);
            Assert.Equal("00123", read.SerialNumber);
            Assert.Equal(1971, read.ProductLineId);
            Assert.Equal(320, read.CircuitFeaturePackageId);
            Assert.True(read.IsBrandedBySuite);
            // The written area and its decoded copy must count as the same identity.
            Assert.True(identity.IsIdentityCompatible(read));

            // Version 1 also keeps the matrix slope; fit depth is written in the normal mode only.
            var v1 = new AudiologyIdentityMdaV1();
            v1.AccessMode = AudiologyIdentityMdaAccessMode.Normal;
            v1.MatrixSlope = "+6";
            v1.FitDepthId = 1;
            // Privileged mode still blocks FitDepthId, which was written while in Normal mode.
            v1.AccessMode = AudiologyIdentityMdaAccessMode.Privileged;
            Assert.Throws<MdaAccessViolationException>(() => v1.FitDepthId = 2);
            var v1Read = (IAudiologyIdentityMdaV1)AudiologyIdentityMdaBase.CreateFromBuffer(new ByteBuffer(v1.GetBuffer()));
            // The version in the buffer alone makes the factory return the V1 class.
            Assert.IsType<AudiologyIdentityMdaV1>(v1Read);
            Assert.Equal("+6", v1Read.MatrixSlope);
            Assert.Equal(1, v1Read.FitDepthId);
        }
    }
}
