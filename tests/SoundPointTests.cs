using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature;
using Xunit;

namespace Tests
{
	// The SoundSpace map of demo mode's aid, fetched as the app's SoundPointFacade fetches it.
	[Collection("App data folder")]
	public class SoundPointTests
	{
		[Fact(Skip = "Waits on the demo instrument build (hstart): HIAInstrumentBuilder.CheckParameters stops on the demo definition's NoiseGeneratorLevel on main.")]
		public void TheBuiltAidHandsOutItsSoundMapWhichMovesTheChannelGainsAndRestoresThemFromSavedMatrices()
		{
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "001_AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			Android.StandIn.Device.Configure(typeof(AndroidApp.Resource), Path.Combine(folder, "001_AndroidApp", "Resources"), AppCommonTests.DataFolder, "androidapp");
			var context = Android.App.Application.Context;
			Assert.Equal(AssetCopier.CopyResult.Success, AssetCopier.CopyAssetsToPersonalFolder.LoadAssetsToPersonalFolder(context.Assets, context));

			// SimulatedFitting.CreateInstruments' product.
			var instrument = (HIAInstrument)AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(new AudiologyInstrumentConfig
			{
				ProductFamilyID = 900,
				DesignGroupID = 1971,
				StyleID = 36,
				FitDepthID = 0,
				CircuitFeaturePackageID = 320,
				Matrix = new Matrix(120, 60),
				ProductLineIncludeID = 0x3F99
			});
			Assert.True(instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SubjectiveSpace));

			var feature = instrument.GetFeature<ISoundPointMobileFeature>();
			Assert.NotNull(feature);
			Assert.True(feature.IsMemoryAllowedForSoundPoint(0));
			Assert.NotEmpty(feature.TrackedParameters);

			feature.InitializeInterpolator();
			var fitted = feature.TrackedParameters.Select(p => p.ParamValue).ToArray();

			// The centre of the map is the fitted setting; the louder edge raises every gain.
			feature.DoInterpolation(0.5, 0.5);
			Assert.Equal(fitted, feature.TrackedParameters.Select(p => p.ParamValue).ToArray(), new ToleranceComparer(1e-6));
			feature.DoInterpolation(0.5, 1.0);
			var kneeGains = feature.TrackedParameters.Where((p, i) => i % 2 == 0).ToArray();
			Assert.All(kneeGains, p => Assert.True(p.ParamValue > p.DefaultParamValue));
			var louder = feature.TrackedParameters.Select(p => p.ParamValue).ToArray();

			// A new feature set up from the saved matrices lands on the same values.
			var again = instrument.GetFeature<ISoundPointMobileFeature>();
			again.InitializeInterpolator(feature.SavedMatrices);
			again.DoInterpolation(0.5, 1.0);
			Assert.Equal(louder, again.TrackedParameters.Select(p => p.ParamValue).ToArray(), new ToleranceComparer(1e-9));
		}

		sealed class SupportDefinition : AudiologyInstrumentDefinition
		{
			readonly AudiologyFeature[] _features;
			public SupportDefinition(params AudiologyFeature[] features)
				: base(new AudiologyInstrumentConfig(ProductFamily.LionFlagship, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99), null, new CircuitDefinition(new CircuitFeatures[0]), Catalog.ZenrovioOpenMarket)
			{
				_features = features;
			}
			public override bool SupportsAudiologyFeature(AudiologyFeature feature) => _features.Contains(feature);
		}

		sealed class MapAid : TatraInstrument
		{
			public MapAid(AudiologyInstrumentDefinition definition) : base(definition) { }
		}

		[Fact]
		public void TheTatraFeatureBuilderFindsTheSoundMapOnlyWhereTheDefinitionSupportsSubjectiveSpace()
		{
			// The builder composes the SDK's own parts by MEF; the map's discoverer is one of them.
			var supported = new TatraInstrumentFeatureBuilder<TatraInstrument>(new MapAid(new SupportDefinition(AudiologyFeature.SubjectiveSpace)), string.Empty);
			Assert.True(supported.IsFeatureSupported<ISoundPointMobileFeature>());
			var unsupported = new TatraInstrumentFeatureBuilder<TatraInstrument>(new MapAid(new SupportDefinition()), string.Empty);
			Assert.False(unsupported.IsFeatureSupported<ISoundPointMobileFeature>());
			Assert.Null(unsupported.GetFeature<ISoundPointMobileFeature>());
			// An aid without the memory to map gives no feature, though it supports one.
			Assert.Null(supported.GetFeature<ISoundPointMobileFeature>());
		}

		class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
		{
			readonly double _tolerance;
			public ToleranceComparer(double tolerance) { _tolerance = tolerance; }
			public bool Equals(double x, double y) { return System.Math.Abs(x - y) <= _tolerance; }
			public int GetHashCode(double value) { return 0; }
		}
	}
}
