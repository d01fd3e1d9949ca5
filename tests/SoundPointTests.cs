using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Xunit;
using Side = Zenrovio.Dormerex.Audiology.Side;

namespace Tests
{
	// SoundSpace on demo mode's aid: the app's SoundPointFacade drives the sound map that the
	// simulated Lion's Tatra feature builder composes and hands out.
	[Collection("App data folder")]
	public class SoundPointTests
	{
		class Memory : ISoundpointMemoryProvider
		{
			public string GetFootprint(FittingSide side) => null;
			public int MemoryIndex { get; set; }
			public int ParentIndex => -1;
			public bool IsUserCreated => false;
		}

		class Host : ISoundPointTargetVariableProvider
		{
			public Side SupportedSide => Side.Right;
			public double AirBoneGapPercent => 0;
			public int BinauralCorrection => 4;
			public Client_Type ClientType => Client_Type.Pediatric;
			public NalLimiting NalLimiting => NalLimiting.Multi_Channel;
			public int DefaultDigitalVCRange => 18;
			public int ExperienceManagerLevel => 0;
			public int StarNormalMemoryIndex => 0;
		}

		class PlainInstrument : TatraInstrument
		{
			public PlainInstrument(AudiologyInstrumentDefinition definition) : base(definition)
			{
			}
		}

		class NoMapDefinition : AudiologyInstrumentDefinition
		{
			public NoMapDefinition(AudiologyInstrumentConfig config, IFirmwareConfiguration firmware, CircuitDefinition circuit, Catalog catalog) : base(config, firmware, circuit, catalog)
			{
			}

			public override bool SupportsAudiologyFeature(AudiologyFeature feature) => feature != AudiologyFeature.SubjectiveSpace && base.SupportsAudiologyFeature(feature);
		}

		[Fact]
		public void TheDemoAidsSoundMapMovesTheCustomMemorysKneeGainsWhichSaveAsFootprintsAndGoBackToTheAid()
		{
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			Android.StandIn.Device.Configure(typeof(AndroidApp.Resource), Path.Combine(folder, "AndroidApp", "Resources"), AppCommonTests.DataFolder, "androidapp");
			var context = Android.App.Application.Context;
			Assert.Equal(AssetCopier.CopyResult.Success, AssetCopier.CopyAssetsToPersonalFolder.LoadAssetsToPersonalFolder(context.Assets, context));

			var fitting = new SimulatedFitting();
			fitting.CreateInstruments(FittingSide.Left);
			var aid = (HIAInstrument)fitting.Instrument(FittingSide.Left);
			var soundPoint = fitting.SoundPoint;
			var memory = new Memory { MemoryIndex = 0 };
			soundPoint.InitializeSoundPointIsAvailable(FittingSide.Left, false);
			Assert.True(soundPoint.SoundpointIsAllowed(FittingSide.Left, memory));

			// The custom memory takes memory 0's setting, which is the centre of the map: the top
			// raises the knee gain of every channel, the right edge the high channels' more than
			// the low ones'. What the map sets is the custom memory's preset.
			var write = new CancellationTokenSource();
			soundPoint.Initialize(FittingSide.Left, memory, default);
			var map = soundPoint.SubjectiveSpaceService(FittingSide.Left);
			Assert.Equal(48, map.TrackedParameters.Count);
			soundPoint.DoInterpolation(0f, 0f, write);
			Assert.All(map.TrackedParameters, p => Assert.Equal(p.DefaultParamValue, p.ParamValue, 6));
			soundPoint.DoInterpolation(0f, 1f, write);
			Assert.All(map.TrackedParameters.Where((p, i) => i % 2 == 0), p => Assert.True(p.ParamValue > p.DefaultParamValue));
			Assert.Equal(map.TrackedParameters[46].ParamValue, aid.GetParamValue(MemoryTypeID.PresetZZ_Default, ParamIdentifier.HardwareGainAtKneepoint, 23));
			var louderGains = map.TrackedParameters.Select(p => p.ParamValue).ToArray();
			var louder = soundPoint.CommitSoundpoint().GetSerializedMemory(FittingSide.Left);

			// A second session from the same memory builds its map from the saved matrices; memory
			// 1's tables warming up in the background meanwhile leave the session on memory 0.
			soundPoint.Initialize(FittingSide.Left, memory, default);
			soundPoint.InitializeSoundPointTablesBackground(FittingSide.Left, new Memory { MemoryIndex = 1 }, default);
			map = soundPoint.SubjectiveSpaceService(FittingSide.Left);
			soundPoint.DoInterpolation(0f, 1f, write);
			Assert.Equal(louderGains, map.TrackedParameters.Select(p => p.ParamValue).ToArray());
			soundPoint.DoInterpolation(1f, 0f, write);
			Assert.True(map.TrackedParameters[46].ParamValue - map.TrackedParameters[46].DefaultParamValue > map.TrackedParameters[0].ParamValue - map.TrackedParameters[0].DefaultParamValue);
			var crisperResults = soundPoint.CommitSoundpoint();
			Assert.Equal(0, crisperResults.GetParentIndex(FittingSide.Left));
			var crisper = crisperResults.GetSerializedMemory(FittingSide.Left);

			// Each saved memory holds the knee gains its place gave; written to the aid, the custom
			// memory is memory 0 with those gains, as the aid's own memory 4 reads them.
			Assert.NotEqual(JsonUtils.Deserialize(louder)["HardwareGainAtKneepoint"], JsonUtils.Deserialize(crisper)["HardwareGainAtKneepoint"]);
			fitting.WriteCustomMemory(crisper, 0, FittingSide.Left);
			Assert.Equal(JsonUtils.Deserialize(crisper)["HardwareGainAtKneepoint"].Select(double.Parse),
				Enumerable.Range(0, 24).Select(c => aid.GetParamValue(MemoryTypeID.MemorySpecialHSDAC, ParamIdentifier.HardwareGainAtKneepoint, c)));

			// The host's target variables set the targets (dB at 1 kHz): half the volume control
			// range either way, the louder one less the binaural correction, no loud gain added
			// under multichannel limiting and no soft gain taken from a child.
			fitting.CreateInstruments(FittingSide.Right);
			var right = fitting.Instrument(FittingSide.Right);
			right.AddExternalProviderToFeatureComposition<ISoundPointTargetVariableProvider>(new Host());
			var targets = right.GetFeature<ISoundPointMobileFeature>().GainTargets.ToDictionary(t => t.Title);
			Func<ISoundPointGainTargetView, double[]> offsets = t => new[] { t.SoftTargetGainOffsets[1000], t.AverageTargetGainOffsets[1000], t.LoudTargetGainOffsets[1000] };
			Assert.Equal(new[] { 2.0, 5.0, 0.0 }, offsets(targets["Louder"]));
			Assert.Equal(new[] { 0.0, -9.0, -12.0 }, offsets(targets["Softer"]));

			// Without SubjectiveSpace in the definition there is no map.
			var plain = new PlainInstrument(new NoMapDefinition(new AudiologyInstrumentConfig(ProductFamily.LionFlagship, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99), DispatchProxy.Create<IFirmwareConfiguration, TinnitusTests.NoFirmwareFeatures>(), new CircuitDefinition(new CircuitFeatures[0]), Catalog.ZenrovioOpenMarket));
			var plainBuilder = new TatraInstrumentFeatureBuilder<TatraInstrument>(plain, string.Empty);
			plain.FeatureBuilder = plainBuilder;
			Assert.False(plainBuilder.IsFeatureSupported<ISoundPointMobileFeature>());
			Assert.Null(plain.GetFeature<ISoundPointMobileFeature>());
		}
	}
}
