using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Definition;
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
using Zenrovio.Translation;
using Xunit;

namespace Tests
{
	// The SoundSpace map that a Tatra-family instrument's feature builder composes and hands out,
	// as the app's SoundPointFacade fetches and drives it.
	[Collection("App data folder")]
	public class SoundPointTests
	{
		// The Lion build stops before its memories on main, so the instrument of the demo product
		// is put together here: its definition from the catalogs, and memories 0-4 of four
		// channels whose parameters are a plain table.
		class MapInstrument : TatraInstrument
		{
			public readonly Dictionary<(int, int), double> Values = new Dictionary<(int, int), double>();

			public MapInstrument(AudiologyInstrumentDefinition definition) : base(definition)
			{
			}

			public override double GetParamValue(MemoryTypeID m, ParamIdentifier p, int channel) => Values.TryGetValue(((int)p, channel), out var v) ? v : 0;
			public override double GetParamValue(MemoryTypeID m, ParamIdentifierAcoustic p, int channel) => Values.TryGetValue(((int)p, channel), out var v) ? v : 0;
			public override double SetParamValue(MemoryTypeID m, ParamIdentifier p, int channel, double value, bool clip = false) => Values[((int)p, channel)] = value;
			public override IParamDefinition GetParamDefinition(MemoryTypeID m, ParamIdentifier p, int channel) =>
				Values.ContainsKey(((int)p, channel)) ? DispatchProxy.Create<IParamDefinition, TinnitusTests.NoFirmwareFeatures>() : null;
		}

		class NoMapDefinition : AudiologyInstrumentDefinition
		{
			public NoMapDefinition(AudiologyInstrumentConfig config, IFirmwareConfiguration firmware, CircuitDefinition circuit, Catalog catalog) : base(config, firmware, circuit, catalog)
			{
			}

			public override bool SupportsAudiologyFeature(AudiologyFeature feature) => feature != AudiologyFeature.SubjectiveSpace && base.SupportsAudiologyFeature(feature);
		}

		class MapMemory : TatraMemory
		{
			public MapMemory(IAudiologyInstrument instrument, int memoryIndex)
			{
				m_parentInstrument = instrument;
				m_memoryIndex = memoryIndex;
			}
		}

		class MapChannel : TatraChannel
		{
			public MapChannel(AudiologyInstrumentDefinition definition, IMemory memory, int index, int low, int high) : base(definition)
			{
				m_channelIndex = index;
				SetParentMemory(memory);
				SetFrequencies(low, high);
				DSPChannels = new[] { new HIAChannelFrequency(low, high, index) };
			}
		}

		[Fact]
		public void TheTatraAidHandsOutItsSoundMapWhichMovesTheChannelGainsAndComesBackFromSavedMatrices()
		{
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "001_AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			Android.StandIn.Device.Configure(typeof(AndroidApp.Resource), Path.Combine(folder, "001_AndroidApp", "Resources"), AppCommonTests.DataFolder, "androidapp");
			var context = Android.App.Application.Context;
			Assert.Equal(AssetCopier.CopyResult.Success, AssetCopier.CopyAssetsToPersonalFolder.LoadAssetsToPersonalFolder(context.Assets, context));
			var config = new AudiologyInstrumentConfig
			{
				ProductFamilyID = 900,
				DesignGroupID = 1971,
				StyleID = 36,
				FitDepthID = 0,
				CircuitFeaturePackageID = 320,
				Matrix = new Matrix(120, 60),
				ProductLineIncludeID = 0x3F99
			};
			var definition = new AudiologyInstrumentDefinition(config, new HiaFirmwareConfiguration(EngineeringInstrumentBuilder.GetFirmwareConfig(90001, -1)), new CircuitDefinition(new CircuitFeatures[0]), Catalog.Unknown);
			Assert.True(definition.SupportsAudiologyFeature(AudiologyFeature.SubjectiveSpace));

			TranslationManager.TranslationOverride = (key, audience, locale) => key;
			try
			{
				var instrument = new MapInstrument(definition);
				int[] edges = { 100, 1000, 2000, 4000, 8000 };
				for (int memoryIndex = 0; memoryIndex < 5; memoryIndex++)
				{
					var memory = new MapMemory(instrument, memoryIndex);
					for (int c = 0; c < 4; c++)
					{
						memory.Channels.Add(new MapChannel(definition, memory, c, edges[c], edges[c + 1]));
						instrument.Values[((int)ParamIdentifier.HardwareGainAtKneepoint, c)] = 20 + c;
						instrument.Values[((int)ParamIdentifier.HardwareGainCompressionRatio, c)] = 2.0;
						instrument.Values[((int)ParamIdentifierAcoustic.CompressionThreshold60, c)] = 50;
					}
					instrument.Memories.Add(memory);
				}
				instrument.FeatureBuilder = new TatraInstrumentFeatureBuilder<TatraInstrument>(instrument, string.Empty);

				var feature = ((IAudiologyInstrument)instrument).GetFeature<ISoundPointMobileFeature>();
				Assert.NotNull(feature);
				Assert.True(feature.IsMemoryAllowedForSoundPoint(4));
				Assert.Equal(8, feature.TrackedParameters.Count);

				// The centre of the map is the fitted setting; the louder edge raises every gain
				// and makes the channels more linear, and the crisper edge raises the high
				// channels more than the low ones.
				var progress = new List<int>();
				feature.InitializeInterpolator(default, new Progress(progress.Add));
				Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, progress);
				feature.DoInterpolation(0.5, 0.5);
				Assert.All(feature.TrackedParameters, p => Assert.Equal(p.DefaultParamValue, p.ParamValue, 6));
				feature.DoInterpolation(0.5, 1.0);
				Assert.All(feature.TrackedParameters.Where((p, i) => i % 2 == 0), p => Assert.True(p.ParamValue > p.DefaultParamValue));
				Assert.All(feature.TrackedParameters.Where((p, i) => i % 2 == 1), p => Assert.True(p.ParamValue < 2.0));
				Assert.Equal(feature.TrackedParameters[0].ParamValue, instrument.Values[((int)ParamIdentifier.HardwareGainAtKneepoint, 0)]);
				var louder = feature.TrackedParameters.Select(p => p.ParamValue).ToArray();
				feature.DoInterpolation(1.0, 0.5);
				Assert.True(feature.TrackedParameters[6].ParamValue - 23 > feature.TrackedParameters[0].ParamValue - 20);

				// A second feature set up from the saved matrices lands on the same values.
				feature.DoInterpolation(0.5, 0.5);
				var again = ((IAudiologyInstrument)instrument).GetFeature<ISoundPointMobileFeature>();
				again.InitializeInterpolator(feature.SavedMatrices);
				again.DoInterpolation(0.5, 1.0);
				Assert.Equal(louder, again.TrackedParameters.Select(p => p.ParamValue).ToArray());

				// Without SubjectiveSpace in the definition there is no map.
				var plain = new MapInstrument(new NoMapDefinition(new AudiologyInstrumentConfig(ProductFamily.LionFlagship, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99), DispatchProxy.Create<IFirmwareConfiguration, TinnitusTests.NoFirmwareFeatures>(), new CircuitDefinition(new CircuitFeatures[0]), Catalog.ZenrovioOpenMarket));
				plain.Memories.Add(new MapMemory(plain, 0));
				var plainBuilder = new TatraInstrumentFeatureBuilder<TatraInstrument>(plain, string.Empty);
				plain.FeatureBuilder = plainBuilder;
				Assert.False(plainBuilder.IsFeatureSupported<ISoundPointMobileFeature>());
				Assert.Null(((IAudiologyInstrument)plain).GetFeature<ISoundPointMobileFeature>());
			}
			finally
			{
				TranslationManager.TranslationOverride = null;
			}
		}

		class Progress : IProgress<int>
		{
			readonly Action<int> _report;
			public Progress(Action<int> report) { _report = report; }
			public void Report(int value) { _report(value); }
		}
	}
}
