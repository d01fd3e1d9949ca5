using System.Collections.Generic;
using System.IO;
using Android.Views;
using AndroidApp;
using AndroidApp.Views;
using Xunit;

namespace Tests
{
	// The app's screens as far as they stand on their own: the volume sliders of the remote page
	// and the manufacturer logo of the action bar and drawer. The views read the app's resources.
	[Collection("App data folder")]
	public class AppUiTests
	{
		static void AppResources()
		{
			var folder = Directory.GetCurrentDirectory();
			while (folder != null && !Directory.Exists(Path.Combine(folder, "AndroidApp", "Resources")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			Android.StandIn.Device.Configure(typeof(AndroidApp.Resource), Path.Combine(folder, "AndroidApp", "Resources"), AppCommonTests.DataFolder, "androidapp");
		}

		[Fact]
		public void VolumeSliderKeepsItsRangeMovesInWholeStepsAndStaysAtZeroWhileDisabled()
		{
			AppResources();
			Android.StandIn.Device.Run(() =>
			{
				var slider = new CustomVolumeSlider(Android.App.Application.Context, null);
				// The remote page's scale.
				slider.Setup(255, Resource.String.L);

				// Set values are clamped to the slider's range.
				slider.SetProgress(300, false);
				Assert.Equal(255, slider.Progress);
				slider.SetProgress(-3, false);
				Assert.Equal(0, slider.Progress);

				// A pad drag moves by whole steps, cut toward zero.
				slider.SetProgress(100);
				slider.AdjustProgress(1.9f);
				Assert.Equal(101, slider.Progress);
				slider.AdjustProgress(-0.5f);
				Assert.Equal(101, slider.Progress);

				// Disabling drops the level to 0 and ignores later values until enabled again.
				slider.Enabled = false;
				Assert.Equal(0, slider.Progress);
				slider.SetProgress(50, false);
				slider.AdjustProgress(5);
				Assert.Equal(0, slider.Progress);
				slider.Enabled = true;
				slider.SetProgress(50, false);
				Assert.Equal(50, slider.Progress);
			});
		}

		[Fact]
		public void ManufacturerLogoIsChosenFromTheLowerCasedName()
		{
			AppResources();

			Assert.Equal(0, LogoImageHelper.GetLogoResourceForManufacturer(""));
			Assert.Equal(0, LogoImageHelper.GetLogoResourceForManufacturer(null));
			Assert.Equal(Resource.Drawable.logo_syledor, LogoImageHelper.GetLogoResourceForManufacturer("SyleDor"));
			// Only this one name may be part of a longer one; the others must match whole.
			Assert.Equal(Resource.Drawable.logo_lanravel, LogoImageHelper.GetLogoResourceForManufacturer("Lanravel Hearing"));
			Assert.Equal(Resource.Drawable.zenrovio_logo, LogoImageHelper.GetLogoResourceForManufacturer("SyleDor Hearing"));
			Assert.Equal(Resource.Drawable.zenrovio_logo, LogoImageHelper.GetLogoResourceForManufacturer("Unknown maker"));
		}
	}
}
