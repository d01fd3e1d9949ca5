/*
 * Builds factory-default simulated twins of a fitted audiology instrument, and picks a factory
 * settings object by product type. CreateSimulatedInstrument copies the source's configuration
 * identifiers and matrix into a new config and builds a new instrument from it, optionally
 * round-tripped through serialization. It then copies side, pediatric group, birth date, gender
 * and audiogram, picks a fitting formula, chooses acoustic plumbing and an acoustic option, and
 * best fits the result. The source's non-acoustic target-match provider is registered on the new
 * instrument just for the build and best fit, then unregistered. At the end the source's
 * ChangedByBestFitPro flag is set to false.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	public static class HIAFactorySettingsProvider
	{
		/// <summary>
		/// Di gets FactorySettingsStandard, and every other product type gets
		/// FactorySettingsCustom.
		/// </summary>
		public static Instrument.IFactorySettings Create(ProductType productType)
		{
			IFactorySettings factorySettings = null;

			if (productType == ProductType.Di)
			{
				factorySettings = new FactorySettingsStandard();
			}
			else
			{
				factorySettings = new FactorySettingsCustom();
			}

			return factorySettings;
		}

		/// <summary>
		/// Create the simulated instrument.
		/// </summary>
		/// <param name="ai">The ai.</param>
		/// <param name="usePassedInInstrumentFwconfig">The boolean flag represents whether to use passed in instrument's firmware config instance.</param>
		/// <param name="forceSerializationDeserialization">if set to <c>true</c> [force serialization deserialization].</param>
		/// <param name="bestFitBinaurally">if set to <c>true</c> [best fit binaurally].</param>
		/// <param name="useFactoryDefaultFittingFormula">if set to <c>true</c> [use factory default fitting formula].</param>
		/// <returns>the simulated instrument</returns>
		public static IAudiologyInstrument CreateSimulatedInstrument(IAudiologyInstrument ai, bool usePassedInInstrumentFwconfig = true, bool forceSerializationDeserialization = false, bool bestFitBinaurally = false, bool useFactoryDefaultFittingFormula = true)
		{
			var currentConfig = ai.Definition.AudiologyInstrumentConfig;

            // Only these identifiers and a fresh Matrix built from the source's output, gain and
            // slope go into the new config; the remaining fitting state is copied step by step
            // below.
            var newConfig = new AudiologyInstrumentConfig
            {
                ProductLineIncludeID = currentConfig.ProductLineIncludeID,
                StyleID = currentConfig.StyleID,
                FitDepthID = currentConfig.FitDepthID,
                ProductFamilyID = currentConfig.ProductFamilyID,
                DesignGroupID = currentConfig.DesignGroupID,
                CircuitFeaturePackageID = currentConfig.CircuitFeaturePackageID,
                Matrix = new Matrix(currentConfig.Matrix.Output, currentConfig.Matrix.Gain, currentConfig.Matrix.Slope)
            };

			// When the flag is false, a null firmware configuration is passed instead of the
			// source's.
			IAudiologyInstrument newAi = usePassedInInstrumentFwconfig ? AudiologyInstrumentBuilder.CreateInstrument(newConfig, ai.FirmwareConfig, true) : AudiologyInstrumentBuilder.CreateInstrument(newConfig, (IFirmwareConfiguration)null, true);

			if (forceSerializationDeserialization)
			{
				// The device type is set before Serialize, so the bytes are taken from an
				// instrument that already carries the source's device type.
				newAi.CrosBiCrosDeviceType = ai.CrosBiCrosDeviceType;
				var twinSemiDspHexBytes = newAi.Serialize();
				newAi = AudiologyInstrumentBuilder.Deserialize(twinSemiDspHexBytes, true);
			}

			// May be null. It is registered only when present and is unregistered after the best
			// fit.
			var simulationProvider = ai.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>();

			if (simulationProvider != null)
			{
				newAi.ExternalServices.RegisterService(simulationProvider);
			}

			// With Firmware.None, rmsden is set to 1 on channels 0 and 1 of AGCiLmtHwMemory;
			// otherwise only channel 0 of MICHwMemory is set. Both casts throw if the new
			// instrument is not an HIAInstrument.
			if (newAi.Definition.AudiologyInstrumentConfig.Firmware == Firmware.None)
			{
				var aiHia = (HIAInstrument)newAi;

				aiHia.SetParamValue(MemoryTypeID.AGCiLmtHwMemory, FirmwareParameters.rmsden, 0, 1);
				aiHia.SetParamValue(MemoryTypeID.AGCiLmtHwMemory, FirmwareParameters.rmsden, 1, 1);
			}
			else
			{
				var aiHia = (HIAInstrument)newAi;
				aiHia.SetParamValue(MemoryTypeID.MICHwMemory, FirmwareParameters.rmsden, 0, 1);
			}

			IFittingMdaV1 oldFittingMDA = (IFittingMdaV1)ai.FittingMDA;
			IFittingMdaV1 newFittingMDA = (IFittingMdaV1)newAi.FittingMDA;

			newAi.Side = ai.Side;

			newFittingMDA.PediatricGroup = oldFittingMDA.PediatricGroup;
			// True takes the source's factory-reset formula; false derives one through
			// DetermineDefaultFittingFormula.
			newFittingMDA.FittingFormula = useFactoryDefaultFittingFormula ? ai.DefaultFittingFormulaForFactoryReset() : DetermineDefaultFittingFormula(ai);

			newAi.Model.BirthDate = ai.Model.BirthDate;
			newAi.Model.Gender = ai.Model.Gender;

			// The unfitted audiogram copy is stored under the side recorded in the source's
			// fitting data.
			newFittingMDA.PutAudiogramIntoMDA(oldFittingMDA.GetAudiogramCopy(true), oldFittingMDA.Side);

			if (newAi.Model.AcousticPlumbingItem != null)
			{
				// Maps pediatric groups 1 to 3 to each item's default flag. Any other group leaves
				// the plumbing item as built. If no item matches, Find returns the default value,
				// and that is what gets assigned.
				var acousticPlumbingChooser = new Dictionary<PediatricGroup, Predicate<AcousticPlumbingItem>>()
				                              	{
				                              		{PediatricGroup.Group1, item => item.IsPediatricFittingDefaultGroup1},
				                              		{PediatricGroup.Group2, item => item.IsPediatricFittingDefaultGroup2},
				                              		{PediatricGroup.Group3, item => item.IsPediatricFittingDefaultGroup3},
				                              	};

				if (acousticPlumbingChooser.ContainsKey(newFittingMDA.PediatricGroup))
				{
					newAi.Model.AcousticPlumbingItem = newAi.Model.AvailableAcousticPlumbingItems.Find(item => acousticPlumbingChooser[newFittingMDA.PediatricGroup](item));
				}
			}

			if (newAi.Definition.SupportsAudiologyFeature(AudiologyFeature.AcousticOptions))
			{
				IEnumerable<IAcousticOption> masterOptions = newAi.Model.AvailableAcousticOptionsWithVent;

				// The cast needs the options to be a collection. With exactly one option, it is
				// taken directly.
				if (((ICollection<IAcousticOption>)masterOptions).Count == 1)
				{
					newAi.Model.AcousticOptionWithVent = masterOptions.First();
				}
				else
				{
					// Non-custom styles that support DeviceDesign let the model choose. Otherwise
					// a preferred vent is derived from the audiogram, matrix, style, receiver and
					// the source's product family.
					if (newAi.Definition.SupportsAudiologyFeature(AudiologyFeature.DeviceDesign) && (newAi.Definition.AudiologyInstrumentConfig.Style.ConvertToProductType() != ProductType.Custom))
					{
						var bestOption = newAi.Model.DetermineBestAcousticOptionFromListOfCandidates(newAi.Model.AvailableAcousticOptionsWithVent);
						newAi.Model.AcousticOptionWithVent = bestOption;
					}
					else
					{
                        Audiogram aud = newFittingMDA.GetAudiogramCopy(true);
						Matrix matrix = newAi.Definition.AudiologyInstrumentConfig.Matrix;
						int StyleId = newAi.Definition.AudiologyInstrumentConfig.StyleID;
						RICReceiverTypeEnum receiverType = newFittingMDA.RICReceiverType;
						ProductFamily family = (ProductFamily)ai.Definition.AudiologyInstrumentConfig.ProductFamilyID;
						var prefferedVent = CommonFunctions.GetDefaultModelingVent(aud, matrix, StyleId, receiverType, newAi.Side, newAi.Side, family);
						var preferredConnector = newAi.Model.AcousticOptionWithVent.ConnectorType;
						var preferredTubeSize = newAi.Model.AcousticOptionWithVent.TubeSizeString;

						// If SelectAcousticOption finds nothing, the option with the highest
						// DefaultWeighting is used. First throws if there are no options at all.
						var vent = SelectAcousticOption(masterOptions, prefferedVent, preferredConnector, preferredTubeSize) ?? masterOptions.OrderByDescending(o => o.DefaultWeighting).First();
						newAi.Model.AcousticOptionWithVent = vent;
					}
				}
			}

			if (newAi.Adjustments.ContainsKey("VoiceLanguage"))
			{
				// Only a zero language value is replaced with the default position; any other
				// value is kept.
				if (newAi.Adjustments["VoiceLanguage"].Value == 0)
				{
					newAi.Adjustments["VoiceLanguage"].Position = newAi.DefaultVoiceLanguagePosition;
				}
			}

            // Only the CrosDll type is copied here, whether or not the serialization round trip
            // ran.
            if (ai.CrosBiCrosDeviceType == CrosBiCrosDeviceType.CrosDll)
            {
                newAi.CrosBiCrosDeviceType = ai.CrosBiCrosDeviceType;
            }

			// Best fit runs last because its target and preferences are built from the formula,
			// audiogram and acoustics chosen above.
			BestfitDevice(newAi, bestFitBinaurally);

			oldFittingMDA.ChangedByBestFitPro = false;

			if (simulationProvider != null)
			{
				newAi.ExternalServices.UnregisterService<INonAcousticTargetMatchVariableProvider>();
			}

			return newAi;
		}

		/// <summary>
		/// Create the simulated instrument that holds a device's defaults, on the device's firmware
		/// configuration, with no serialization round trip.
		/// </summary>
		/// <param name="includeAccessoryOptions">Not read: the acoustic options are chosen as for any
		/// simulated instrument.</param>
		/// <param name="configureAsDefault">True to give it the device's factory default fitting
		/// formula; false, the formula the device's fitting calls for.</param>
		/// <param name="bestFitDeviceBinaurally">True to best fit it to binaural fitting ranges.</param>
		public static IAudiologyInstrument CreateSimulatedInstrument(IAudiologyInstrument ai, bool includeAccessoryOptions, bool configureAsDefault, bool bestFitDeviceBinaurally)
		{
			// Uses the passed-in firmware configuration and skips the serialization round trip.
			// configureAsDefault becomes useFactoryDefaultFittingFormula.
			return CreateSimulatedInstrument(ai, true, false, bestFitDeviceBinaurally, configureAsDefault);
		}

		private static IAcousticOption SelectAcousticOption(IEnumerable<IAcousticOption> masterOptions, ModelingVent vent, Connector connector, string tubeSize)
		{
			// The list is narrowed in priority order by vent, then connector, then tube size. Each
			// filter applies only if at least one remaining option matches, so a filter never
			// empties the list. Example: if no option has the preferred vent, all are kept and
			// filtering continues by connector.
			List<IAcousticOption> vents = masterOptions.ToList();

			if (vents.Any(o => o.Vent == vent))
			{
				vents.RemoveAll(o => o.Vent != vent);
			}

			if (vents.Any(o => o.ConnectorType == connector))
			{
				vents.RemoveAll(o => o.ConnectorType != connector);
			}

			if (vents.Any(o => o.TubeSizeString == tubeSize))
			{
				vents.RemoveAll(o => o.TubeSizeString != tubeSize);
			}

			// Returns null only when there were no options to start with, which sends the caller
			// to its fallback.
			return vents.OrderByDescending(o => o.DefaultWeighting).FirstOrDefault();
		}

		private static void BestfitDevice(IAudiologyInstrument ai, bool forceBinauralBestFit = false)
		{
			var bestFitService = new BestFitService();

			var bestFitPreferences = RefreshBestFitPreferences(ai);

			if (forceBinauralBestFit)
			{
				// Overrides the Monaural setting made by RefreshBestFitPreferences.
				bestFitPreferences.BestFitFitting = BestFitFitting.Binaural;
			}

			var target = CreateAndPopulateTarget(ai);

            bestFitService.BestFitAndInitializeEnvironmentsAfterCreation(ai, target, bestFitPreferences, (AudiogramCurve)null);
		}

		/// <summary>
		/// The target the device is best fitted to: its unfitted audiogram with the target
		/// creation parameters (fitting formula, style, vent...) of its first memory.
		/// </summary>
		private static Target CreateAndPopulateTarget(IAudiologyInstrument ai)
		{
			var fittingMda = (IFittingMdaV1)ai.FittingMDA;
			// The target is built from the first memory's creation parameters.
			var targetCreationParameters = ai.ConstructTargetCreationParameters(ai.Memories[0].MemoryIndex, false);
			return new TargetManager(false)
			{
				Audiogram = fittingMda.GetAudiogramCopy(true),
				Coupler = ai.Model.Coupler,
			}.GetTarget(targetCreationParameters);
		}

		private static FittingFormula DetermineDefaultFittingFormula(IAudiologyInstrument ai)
		{
			// Returns KP2Ergoneering for spatial candidates. If there is no other-side instrument,
			// its curve is passed as null.
			if (ai.Has(AudiologyFeature.SpatialHearingAid))
			{
				var otherAi = ai.GetOtherSideInstrument();
                Audiogram unfittedAudiogram = ((IFittingMdaV1)ai.FittingMDA).GetAudiogramCopy(true);
                AudiogramCurve thisAtlCurve = unfittedAudiogram.GetATLCurve(ai.Side);
                PediatricGroup pediatricGroup = ((IFittingMdaV1)ai.FittingMDA).PediatricGroup;

				AudiogramCurve otherAtlCurve = otherAi != null ? ((IFittingMdaV1)otherAi.FittingMDA).GetAudiogramCopy(true).GetATLCurve(otherAi.Side) : null;

			    if (CommonFunctions.IsSpatialHearingBestFitCandidate(Audiogram.TranslateATLCurve(thisAtlCurve), pediatricGroup, otherAtlCurve, FittingFormula.KP2Ergoneering, FittingFormula.KP2Ergoneering))
				{
					return FittingFormula.KP2Ergoneering;
				}
			}

			// Otherwise, non-Ototronix families get DSL_i_O_80 and Ototronix families get NAL_NL1.
			if (!Definition.ProductFamilyExtensions.IsOtotronixProductFamily(ai.Definition.AudiologyInstrumentConfig.ProductFamily))
			{
				return FittingFormula.DSL_i_O_80;
			}

			return FittingFormula.NAL_NL1;
		}

		private static BestFitPreferences RefreshBestFitPreferences(IAudiologyInstrument ai)
		{
			BestFitPreferences bestFitPreferences = new BestFitPreferences();

			// True if any of the three limiting features or noise cancellation is supported.
			bool bHasVDrcGlobalLimiting = ai.Definition.SupportsCircuitFeature(CircuitFeatures.VDrcGlobalLimiting) ||
										  ai.Definition.SupportsCircuitFeature(CircuitFeatures.PassiveLimiting) ||
										  ai.Definition.SupportsCircuitFeature(CircuitFeatures.SoftLimiting) ||
										  ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NoiseCancellation);

			// SoftLimiting fixes the reserve gain at 8. Otherwise the grid is looked up by style,
			// the limiting flag and the fitting formula already set on the instrument.
			if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.SoftLimiting))
			{
				bestFitPreferences.DesiredReserveGain = 8;
			}
			else
			{
				bestFitPreferences.DesiredReserveGain = ReserveGainGridManager.Instance.GetReserveGainByDisplayStyle((Style)ai.Definition.AudiologyInstrumentConfig.StyleID, bHasVDrcGlobalLimiting,
																													  (ai.FittingMDA as IFittingMdaV1).FittingFormula);
			}

			// These preferences are fixed for every simulated best fit.
			bestFitPreferences.IncludeMaxOutput = true;
			bestFitPreferences.DefaultDigitalVCRange = 20;
			bestFitPreferences.ExperienceManagerLevelChangeType = ExperienceManagerChangeType.Fixed;
			bestFitPreferences.PediatricGroup = (ai.FittingMDA as IFittingMdaV1).PediatricGroup;
			bestFitPreferences.BestFitFitting = BestFitFitting.Monaural;
			return bestFitPreferences;
		}
	}
}
