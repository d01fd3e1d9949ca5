using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Indicators;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.HardwareProgrammer;
using FirmwareDefinitionType = Zenrovio.Framework.FirmwareDefinitionType;
using evlaLio.Audiology;
using Xunit;

namespace Tests
{
	// Demo mode's simulated aids: the data the app ships for them, copied to the app's data folder
	// as on first start, and the SDK's own path from the product to the built instrument.
	[Collection("App data folder")]
	public class DemoModeTests
	{
		internal static void ShippedData()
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
		public void EachProductFamilyFindsItsBuilderInTheInstrumentConfigAndAnUnlistedOneIsRefused()
		{
			ShippedData();

			var loader = new AudiologyInstrumentConfigLoader();
			loader.Keys.Set(AudiologyInstrumentConfigLoader.CONFIG_KEY, ((int)ProductFamily.LionFlagship).ToString());
			Assert.NotNull(loader.SelectConfigEntry());
			Assert.Equal("Zenrovio.Dormerex", loader.SelectedAssemblyName);
			Assert.Equal("Zenrovio.Dormerex.Audiology.Instrument.Lion.LionFlagshipInstrumentBuilder", loader.SelectedClassName);

			// A family the config does not list has no builder, and a later selection of one
			// clears the names of the earlier one.
			loader.Keys.Set(AudiologyInstrumentConfigLoader.CONFIG_KEY, "1");
			Assert.Null(loader.SelectConfigEntry());
			Assert.Equal(string.Empty, loader.SelectedClassName);
			var refused = Assert.Throws<UnrecognizedCircuitException>(() => AudiologyInstrumentBuilder.CreateInstrumentBuilder(1));
			Assert.Contains("product family 1", refused.Message);
		}

		[Fact]
		public void ProgrammerDetectionSkipsATypeTheProgrammerConfigDoesNotListAndFindsTheOthers()
		{
			ShippedData();

			// The shipped Programmer.config lists the phone's BLE programmer only.
			var found = ProgrammerDetector.Detect(new[] { ProgrammerType.HIPRO, ProgrammerType.AndroidBLEProgrammer });
			Assert.Equal(ProgrammerType.AndroidBLEProgrammer, Assert.Single(found).ProgrammerType);
		}

		[Fact]
		public void DemoProductLeadsThroughBothCatalogsToItsFirmwareAndItsMemories()
		{
			ShippedData();

			// The audiology catalog maps the product (family, style, matrix, design group,
			// circuit) to its engineering instrument; another matrix has none.
			var adapter = (IAudiologyAdapterData)new AudiologyDataFactory().Create("IAudiologyAdapterData");
			int engineeringId = adapter.AudiologyConfigToEngineeringInstrumentID(900, 36, 120, 60, null, 1971, 320);
			Assert.Equal(90001, engineeringId);
			Assert.Equal(-1, adapter.AudiologyConfigToEngineeringInstrumentID(900, 36, 120, 50, null, 1971, 320));

			// Its production build runs the Tesla platform, whose configuration names the
			// definition of the aid's memories.
			var firmware = EngineeringInstrumentBuilder.GetFirmwareConfig(engineeringId, -1);
			Assert.Equal(new[] { AllegroPlatform.TATRA4, 1, 1, 1, 1 },
				new[] { firmware.PlatformID, firmware.PlatformVersion, firmware.FirmwareID, firmware.FittingBreakingVersion, firmware.FittingCompatibleVersion });
			Assert.True(firmware.IsTeslaFWconfig());
			var instrument = EngineeringInstrumentBuilder.Construct(ConsumerApplicationType.NONE,
				new EngineeringInstrumentConfigManufacturableAcousticModel { EngineeringInstrumentId = engineeringId }, FirmwareDefinitionType.BTEOrDTE_FirmwareData);
			Assert.Equal(firmware, instrument.FirmwareData.FirmwareConfig);
			Assert.True(instrument.FirmwareData.MemoryBlockExists(MemoryTypeID.MemoryIHSDAC));
			Assert.True(instrument.FirmwareData.MemoryBlockExists(MemoryTypeID.MemoryIVEEPROM));
		}

		[Fact]
		public void DemoModeBuildsTheSimulatedLionFlagshipOnTheTeslaFirmware()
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
			var left = AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(config);
			var right = AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(config);

			Assert.NotSame(left, right);
			Assert.Equal(ProductFamily.LionFlagship, left.Definition.AudiologyInstrumentConfig.ProductFamily);
			Assert.Equal(Firmware.Tesla, left.Definition.AudiologyInstrumentConfig.ProductFamily.ToFirmware());
			// The flagship tier of the Tesla firmware: 24 channels on the 24 bands of the 10 kHz
			// firmware, each channel's edges midway between the band centres.
			Assert.Equal(24, left.Memories[0].Channels.Count);
			Assert.Equal(new[] { 350, 650 }, new[] { left.Memories[0].Channels[0].HighFrequency, left.Memories[0].Channels[1].HighFrequency });
			Assert.True(left.Memories.Count() > 1);
		}

		[Fact]
		public void TheDemoInstrumentsMemoryChangeAndVolumeIndicatorsFollowTheirAdjustments()
		{
			ShippedData();
			var ai = (TatraInstrument)AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(new AudiologyInstrumentConfig
			{
				ProductFamilyID = 900, DesignGroupID = 1971, StyleID = 36, FitDepthID = 0,
				CircuitFeaturePackageID = 320, Matrix = new Matrix(120, 60), ProductLineIncludeID = 0x3F99
			});

			// The private memory past the four visible ones holds no program, and the fitting
			// record keeps that in its environment field; a visible memory changed to another
			// environment is written there too, and each environment the visible memories offer
			// fits the record's field.
			var fitting = (IFittingMdaV1)ai.FittingMDA;
			Assert.Equal(MemoryEnvironment.Unused, ai.GetAllMemories().Single(m => m.MemoryIndex == 4).MemoryEnvironment);
			Assert.Equal(MemoryEnvironment.Unused, fitting.GetMemoryEnvironment(4));
			ai.Memories[1].MemoryEnvironment = MemoryEnvironment.Music;
			Assert.Equal(MemoryEnvironment.Music, fitting.GetMemoryEnvironment(1));
			foreach (var memory in ai.Memories.Where(m => m.MemoryIndex < 4))
			{
				foreach (var environment in memory.GetEnvironmentList().Select(e => e.MemoryEnvironment))
				{
					fitting.SetMemoryEnvironment(memory.MemoryIndex, environment);
					Assert.Equal(environment, fitting.GetMemoryEnvironment(memory.MemoryIndex));
				}
			}

			// Memory change beeps: every memory's start-up beep switch follows the adjustment.
			var memoryBeeps = (IPositionAdjustment)ai.Adjustments["MemoryChangeBeepTonesEnabled"];
			foreach (var position in new[] { 0, 1 })
			{
				memoryBeeps.Position = position;
				Assert.All(ai.BaseMemories, m => Assert.Equal(((IAdjustment)memoryBeeps).Value,
					ai.GetParamValue((MemoryTypeID)503, ParamIdentifier.CM3DisableBeepTonesAtStartup, m.MemoryIndex)));
			}

			// Volume beeps: without a physical volume control the click follows the adjustment's position.
			var volumeBeeps = (IPositionAdjustment)ai.Adjustments["VolumeControlBeepTonesEnabled"];
			foreach (var position in new[] { 1, 0 })
			{
				volumeBeeps.Position = position;
				Assert.Equal(position, ai.GetParamValue(MemoryTypeID.Single, ParamIdentifier.VolumeControlClickEnabled));
			}
		}

		[Fact]
		public void TheIndicatorSoundsSelectedAreReadOutAndSetIntoOtherIndicators()
		{
			ShippedData();
			// A tone chosen for one set of indicators is read out and set into another set.
			var chosen = new Indicators(1);
			var volume = chosen[VoiceIndicator.VolumeControl];
			volume.SelectedSound = volume.Sounds.Values.Single(sound => sound.Id == 1500);

			var selections = chosen.GetSelectedIndicators();
			var other = new Indicators(1);
			other.SetSelectedIndicators(selections);
			Assert.Equal(1500, other[VoiceIndicator.VolumeControl].SelectedSound.Id);
		}

		[Fact]
		public void ListenersToTheDemoModelSeeTheInsertRECDOfTheBirthDateJustSet()
		{
			ShippedData();
			var ai = DemoInstrument();
			ai.Model.BirthDate = new System.DateTime(1960, 1, 1);
			var adult = ai.Model.GetCurrentlyUsedInsertRECDCurve;
			var seen = new System.Collections.Generic.List<Zenrovio.Dormerex.Audiology.Curve>();
			ai.Model.ModelChanged += (s, e) => seen.Add(ai.Model.GetCurrentlyUsedInsertRECDCurve);

			ai.Model.BirthDate = System.DateTime.Today.AddYears(-1);

			var child = ai.Model.GetCurrentlyUsedInsertRECDCurve;
			Assert.NotEqual(adult.Values, child.Values);
			Assert.NotEmpty(seen);
			Assert.All(seen, curve => Assert.Equal(child.Values, curve.Values));
		}

		[Fact]
		public void TheDemoInstrumentsDigitalVCRangeIsReadBackFromAnyGainsTheAidHolds()
		{
			ShippedData();
			var ai = DemoInstrument();

			// Without a digital or cap-switch control the two gains are read on the firmware VC
			// table, which is shorter than the digital one; gains past its end count as its top.
			ai.SetParamValue(MemoryTypeID.CurrentImage, ParamIdentifier.Cs1DigitalVolumeControl, 41);
			ai.SetParamValue(MemoryTypeID.CurrentImage, ParamIdentifier.Cs2DigitalVolumeControl, 33);
			var range = (HIAAdjustmentBase)ai.Adjustments["DigitalVCRange"];
			range.SyncPositionWithParameters(true);
			Assert.Equal(range.Taper.FindNearestPositionForValue(0), range.Position);
		}

		[Fact]
		public void TheDemoAidsCompressionAndExpansionThresholdsAreLookedUpInItsParameterSetsWhenNotReadFromTheAid()
		{
			ShippedData();
			var ai = DemoInstrument();
			var config = ai.Definition.AudiologyInstrumentConfig;

			// Only the input, mid and full-on thresholds are computed on the Tesla firmware; the
			// compression and expansion thresholds come from the parameter sets, of which the
			// demo product has none.
			Assert.Null(CommonAdjustmentFunctions.GetCompressionThresholdsFromPC(ai, false, config, ai.EngineeringInstrument));
			Assert.Null(CommonAdjustmentFunctions.GetExpansionThresholdsFromPC(ai, false, config, ai.EngineeringInstrument));
		}

		internal static TatraInstrument DemoInstrument()
		{
			return (TatraInstrument)AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(new AudiologyInstrumentConfig
			{
				ProductFamilyID = 900, DesignGroupID = 1971, StyleID = 36, FitDepthID = 0,
				CircuitFeaturePackageID = 320, Matrix = new Matrix(120, 60), ProductLineIncludeID = 0x3F99
			});
		}

		[Fact]
		public void AMemoryWideCrosOnlyOffsetKeepsItsAdjustmentWhileNoChannelPassesTheRatioCeiling()
		{
			ShippedData();
			var ai = DemoInstrument();
			// A CROS-only row of the demo product's quiet environment for the memory-wide expansion
			// (channel index -1), with a compression ratio ceiling of 2.5; the demo channels' ratio is 1.
			string[] rows =
			{
				"INSERT INTO ADJUSTMENT (ID, NAME) VALUES (9001, 'Expansion')",
				"INSERT INTO ENVIRONMENTSTYLEGROUPITEM (ENVIRONMENTSTYLEGROUP, STYLE) VALUES (9002, 36)",
				"INSERT INTO ENVIRONMENTADJUSTMENTMAP (ADJUSTMENT, CHANNELINDEX, ENVIRONMENT, ENVIRONMENTCHANGETYPE, ENVIRONMENTSTYLEGROUP, INCLUDEINTARGETMATCH, POSITIONCHANGE, PRODUCTFAMILY, SORTORDER) VALUES (9001, -1, 1, 3, 9002, 'N', 25, 900, 1)",
			};
			string[] removal =
			{
				"DELETE FROM ADJUSTMENT WHERE ID = 9001",
				"DELETE FROM ENVIRONMENTSTYLEGROUPITEM WHERE ENVIRONMENTSTYLEGROUP = 9002",
				"DELETE FROM ENVIRONMENTADJUSTMENTMAP WHERE ENVIRONMENTSTYLEGROUP = 9002",
			};
			var catalog = "Data Source=" + Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "ProductCatalogCache_Audiology.db");
			void run(string[] statements)
			{
				using (var connection = new System.Data.SQLite.SQLiteConnection(catalog))
				{
					connection.Open();
					foreach (var statement in statements)
					{
						using (var command = new System.Data.SQLite.SQLiteCommand(statement, connection))
						{
							command.ExecuteNonQuery();
						}
					}
				}
			}
			run(rows);
			try
			{
				var helper = new Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands.MemoryBaseEnvironmentSettingsHelper();
				helper.LoadEnvironmentData(MemoryEnvironment.Quiet, ai);
				var expansion = ai.Memories[1].Adjustments["Expansion"];
				int before = expansion.Position;
				Assert.True(before > 0);
				helper.ApplyEnvironmentOffsets(false, ai.Memories[0], ai.Memories[1]);
				Assert.Equal(before, expansion.Position);
			}
			finally
			{
				run(removal);
			}
		}

		[Fact]
		public void NoiseManagementOnTheDemoCustomMemoryOffersThePagesLevelsAndIsReadBackFromTheAid()
		{
			ShippedData();
			var ai = DemoInstrument();
			var noise = new NoiseManagementFeatureProvider(ai);
			var custom = ai.GetAllMemories().Single(m => m.MemoryIndex == 4);

			// The page lays out off and four levels for the noise reductions, and cycles the
			// directional modes.
			Assert.Equal(new[] { 4, 4, 4 }, new[] { NoiseManagementType.MachineNoise, NoiseManagementType.Wind, NoiseManagementType.SpeechInNoise }
				.Select(t => noise.GetNoiseManagementAdjustmentMaxPosition(t, 4)));
			Assert.Equal(2, noise.GetNoiseManagementAdjustmentMaxPosition(NoiseManagementType.Directionality, 4));

			// A level set on the aid comes back from its parameters.
			foreach (var (type, adjustment) in new[] { (NoiseManagementType.Directionality, "Directionality"),
				(NoiseManagementType.SpeechInNoise, "SingleMicNoiseReduction"), (NoiseManagementType.MachineNoise, "MachineNoiseGainReduction") })
			{
				noise.SetNoiseManagementAdjustment(type, 4, 2);
				((HIAAdjustmentBase)custom.Adjustments[adjustment]).SyncPositionWithParameters(true);
				Assert.Equal(2, noise.GetNoiseManagementAdjustment(type, 4));
			}
		}

		[Fact]
		public void TheDemoAidsDataLogIsReadFromItsMemoryAndRecommendsOnlyOnceEnoughIsLogged()
		{
			ShippedData();
			IAudiologyInstrument ai = DemoInstrument();
			RecommendationCategory all = (RecommendationCategory.Comfort - 1) | RecommendationCategory.Comfort;

			// The aid's own log: the Koala-and-newer V5 log, read from the log blocks of the
			// definition; the demo aid has logged no use, so nothing is recommended yet.
			var log = (IDataLogV1)ai.ConstructDataLog(false);
			Assert.IsType<Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog.TatraDataLogV5>(log);
			Assert.False(log.SufficientDataLogged());
			Assert.Empty(ai.ConstructRecommendationsManager(log).GetRecommendations(all));

			// The sample log of a simulated aid has enough use. Speech and noise fill more than 5%
			// of memories 1-3's time (memory 4 logs no sound class) while their single-mic noise
			// reduction is off and the phone app gives the aid a volume control: that reduction is
			// recommended for those three, and nothing else (machine noise and wind take no more
			// than 1-2%, the aid is worn 14 hours a day).
			var sample = (IDataLogV1)ai.ConstructDataLog(true);
			Assert.True(sample.SufficientDataLogged());
			Assert.Equal(new[] { "TatraSMNRActivationRecommendation 1", "TatraSMNRActivationRecommendation 2", "TatraSMNRActivationRecommendation 3" },
				ai.ConstructRecommendationsManager(sample).GetRecommendations(all).Cast<object>()
					.Select(r => r.GetType().Name + (r is Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog.MemoryRecommendationBase m ? " " + (m.MemoryIndex + 1) : "")));
		}

		[Fact]
		public void TheDisableMemoryRecommendationTurnsItsMemoryOff()
		{
			ShippedData();
			IAudiologyInstrument ai = DemoInstrument();
			var sample = (IDataLogV1)ai.ConstructDataLog(true);

			new Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog.DisableMemoryRecommendation(ai, sample, 3).ApplyRecommendation();
			Assert.Equal(MemoryEnvironment.Unused, ai.GetMemory(3).MemoryEnvironment);
			Assert.False(ai.GetMemory(3).Enabled);
		}
	}
}
