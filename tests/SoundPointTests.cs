using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;
using Xunit;

namespace Tests
{
	// The SoundSpace map of demo mode's aid, fetched as the app's SoundPointFacade fetches it.
	[Collection("App data folder")]
	public class SoundPointTests
	{
		[Fact(Skip = "Waits on the demo instrument build (hstart): HIAInstrumentBuilder.SetConfigAndMDA stops in TatraInstrument.WriteMDABuffer on main.")]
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

		class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
		{
			readonly double _tolerance;
			public ToleranceComparer(double tolerance) { _tolerance = tolerance; }
			public bool Equals(double x, double y) { return System.Math.Abs(x - y) <= _tolerance; }
			public int GetHashCode(double value) { return 0; }
		}
	}
}
