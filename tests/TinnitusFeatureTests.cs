using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Translation;
using Xunit;

namespace Tests
{
	// The tinnitus feature that a Tatra-family instrument's feature builder composes and hands
	// out (per memory, the stimulus switch and the fluctuation speed, on the memory's adjustments),
	// as the app's tinnitus speed control uses it.
	[Collection("App data folder")]
	public class TinnitusFeatureTests
	{
		// The instrument of the demo product, put together here rather than by the Lion build:
		// its definition from the catalogs, and memories 0-4.
		class DemoTatraInstrument : TatraInstrument
		{
			public DemoTatraInstrument(AudiologyInstrumentDefinition definition) : base(definition)
			{
			}
		}

		class DemoTatraMemory : TatraMemory
		{
			public DemoTatraMemory(IAudiologyInstrument instrument, int memoryIndex)
			{
				m_parentInstrument = instrument;
				m_memoryIndex = memoryIndex;
			}
		}

		static void ShippedData()
		{
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			Android.StandIn.Device.Configure(typeof(AndroidApp.Resource), Path.Combine(folder, "AndroidApp", "Resources"), AppCommonTests.DataFolder, "androidapp");
			var context = Android.App.Application.Context;
			Assert.Equal(AssetCopier.CopyResult.Success, AssetCopier.CopyAssetsToPersonalFolder.LoadAssetsToPersonalFolder(context.Assets, context));
		}

		[Fact]
		public void TatraInstrumentHandsOutTinnitusFeatureWhoseControllersMoveTheMemoryAdjustments()
		{
			ShippedData();

			// SimulatedFitting.CreateInstruments' product.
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
			var firmware = EngineeringInstrumentBuilder.GetFirmwareConfig(90001, -1);
			var definition = new AudiologyInstrumentDefinition(config, new HiaFirmwareConfiguration(firmware), new CircuitDefinition(new CircuitFeatures[0]), Catalog.Unknown);
			Assert.True(definition.SupportsAudiologyFeature(AudiologyFeature.Tinnitus));

			// No string tables ship with the tests: the adjustments' texts are their keys.
			TranslationManager.TranslationOverride = (key, audience, locale) => key;
			try
			{
				var instrument = new DemoTatraInstrument(definition);
				for (int memoryIndex = 0; memoryIndex < 5; memoryIndex++)
				{
					instrument.Memories.Add(new DemoTatraMemory(instrument, memoryIndex));
				}
				// As TatraInstrumentBuilder does once the instrument's adjustments exist.
				instrument.FeatureBuilder = new TatraInstrumentFeatureBuilder<TatraInstrument>(instrument, string.Empty);
				instrument.FeatureBuilder.ComposeLongRunningFeatures();

				var feature = instrument.GetFeature<ITinnitusFeature>();
				Assert.NotNull(feature);
				Assert.Null(feature.GetMemoryController(7));
				Assert.Equal(new[] { 0, 1, 2, 3 }, feature.GetFluctuationController(0).FluctuationOptions.Select(o => o.Position).ToArray());

				// The app's job on the custom memory (4): no speed while the stimulus is off; on,
				// a chosen speed reaches the memory's adjustments, and a speed no option has is
				// ignored.
				var enabled = (IPositionAdjustment)instrument.GetMemory(4).Adjustments["TinnitusEnabled"];
				var rate = (IPositionAdjustment)instrument.GetMemory(4).Adjustments["TinnitusModulationRate"];
				var speedControl = new evlaLio.Audiology.TinnitusSpeedControlProvider(instrument);
				Assert.Equal(-1, speedControl.GetSelectedSpeed(4));
				speedControl.SetTinnitusStimulusEnabledForCustomMemory(true);
				Assert.Equal(1, enabled.Position);
				speedControl.SetSelectedSpeed(4, 2);
				Assert.Equal(2, rate.Position);
				speedControl.SetSelectedSpeed(4, 9);
				Assert.Equal(2, speedControl.GetSelectedSpeed(4));
				Assert.Equal(0, instrument.GetMemory(0).Adjustments["TinnitusModulationRate"].Position);
			}
			finally
			{
				TranslationManager.TranslationOverride = null;
			}
		}
	}
}
