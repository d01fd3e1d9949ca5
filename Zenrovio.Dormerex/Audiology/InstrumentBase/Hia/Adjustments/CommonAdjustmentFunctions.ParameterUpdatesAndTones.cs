/*
 * Computes firmware parameter values for audiology instruments and writes them through
 * HIAInstrument.SetParamValue, and answers lookup questions about tones, receivers and memory
 * blocks. The three spectrum updaters follow one path: gate on firmware version, build an MLE
 * curve from the instrument's style and fit depth, add it to a TatraTransformations spectrum, then
 * hand the curve to UpdateParameter. UpdateParameter runs the instrument model's MECO calculation
 * and ConvertTeslaMECOToWOLAChannelLevels folds its bands into 16 WOLA channel levels before they
 * are stored. The TST helpers map an indicator and presentation type to fixed table indexes, tone
 * counts and repeat counts. The static tapers hold fixed position-to-gain tables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public partial class CommonAdjustmentFunctions
    {
        /// <summary>
        /// True only for the Florence catalog when the product family is Florence, or when the
        /// style is BTE and the family is FlorenceWave2ProAkustikSeries; for example, a non-BTE
        /// FlorenceWave2ProAkustikSeries device returns false.
        /// </summary>
        public static bool IsProAkustikDefeaturedZSeriesDevice(AudiologyInstrumentDefinition definition)
        {
            if (definition.Catalog == HardwarePlatform.Florence && (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Florence || (definition.AudiologyInstrumentConfig.Style == Style.BTE && definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.FlorenceWave2ProAkustikSeries)))
            {
                return true;
            }

            return false;
        }

        public static void UpdateAHLLevelThresholds(HIAInstrument hiaInstrument)
        {
            // Firmware older than 9.0.100 is left untouched with no error, unlike the two updaters
            // below, which throw for unlisted older versions.
            if (!hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Audiology.Definition.Firmware.Version9_0_100))
            {
                return;
            }

            // Only Style and FitDepth are set on the metadata, so the MLE curve depends on just
            // these two fields of the configuration.
            AudiologyMetadata metaData = new AudiologyMetadata()
            {
                Style        = hiaInstrument.Definition.AudiologyInstrumentConfig.Style,
                FitDepth     = hiaInstrument.Definition.AudiologyInstrumentConfig.FitDepth,
            };

            // The curve is sampled at the model's own curve frequencies so that AddCurve can
            // combine it point for point with the spectra built from the same
            // FrequencySetProvider.
            Curve mleCurve = (new CurveData()).GetConsolidatedMLECurve(metaData, hiaInstrument.Model.FrequencySetProvider.CurveFrequencies);

            TatraTransformations tatraTransformations = new TatraTransformations(hiaInstrument.Model.FrequencySetProvider);

            // Writes all 16 WOLA channels of RECDBSPLOffset in the FittingFormula block, taken
            // from a broadband input built with 50 and FittingFormula.MLE plus the MLE curve.
            UpdateParameter(hiaInstrument,
                            MemoryTypeID.FittingFormula,
                            ParamIdentifier.RECDBSPLOffset,
                            16,
                            tatraTransformations.GetBroadbandInput100Hz(50, FittingFormula.MLE).AddCurve(mleCurve));
        }

        public static void UpdateEnvironmentDetectionParameters(HIAInstrument hiaInstrument)
        {
            if (!hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Audiology.Definition.Firmware.Version9_0_100))
            {
                // Only these two exact 8.x versions are accepted as a silent no-op; any other
                // version below 9.0.100 throws, so a new older firmware version must be added here
                // before this method can run for it.
                if (hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware == Audiology.Definition.Firmware.Version8_0_330_p25 ||
                    hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware == Audiology.Definition.Firmware.Version8_1_500)
                {
                    return;
                }
                else
                {
                    throw new ArgumentException("Unexpected firmware version, this method needs to be updated to handle the new version");
                }
            }

            // The metadata, MLE curve and transformation object are built once and reused for all
            // six parameters below, so each spectrum gets the same MLE correction.
            AudiologyMetadata metaData = new AudiologyMetadata()
            {
                Style = hiaInstrument.Definition.AudiologyInstrumentConfig.Style,
                FitDepth = hiaInstrument.Definition.AudiologyInstrumentConfig.FitDepth,
            };

            Curve mleCurve = (new CurveData()).GetConsolidatedMLECurve(metaData, hiaInstrument.Model.FrequencySetProvider.CurveFrequencies);

            TatraTransformations tatraTransformations = new TatraTransformations(hiaInstrument.Model.FrequencySetProvider);

            // The two ramping spectra fill 16 channels each, while the four parameters after them
            // fill only the first 4 WOLA channels; the numeric argument to each spectrum call is
            // passed through as written.
            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.DefaultNoiseSpectrumForOnRamping,
                            16,
                            tatraTransformations.GetEnvironmentalDetectionDefaultNoiseSpectrum(27).AddCurve(mleCurve));

            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.DefaultNoiseSpectrumForOffRamping,
                            16,
                            tatraTransformations.GetEnvironmentalDetectionDefaultNoiseSpectrum(-3).AddCurve(mleCurve));

            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.QuietThiresholds,
                            4,
                            tatraTransformations.GetEnvironmentalDetectionDefaultNoiseSpectrum(37).AddCurve(mleCurve));

            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.QuietThresholdsTimeConstants,
                            4,
                            tatraTransformations.GetEnvironmentalDetectionDefaultNoiseSpectrum(5).AddCurve(mleCurve));

            // Only this parameter uses the wind-noise directional spectrum; the others use the
            // default noise spectrum with different arguments.
            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.DirectionalNoiseMonitorSpectrum,
                            4,
                            tatraTransformations.GetEnvironmentalDetectionWindNoiseDirectionalSpectrum(0).AddCurve(mleCurve));

            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.OmniNoiseMonitorSpectrum,
                            4,
                            tatraTransformations.GetEnvironmentalDetectionDefaultNoiseSpectrum(5).AddCurve(mleCurve));
        }

        public static void UpdateDTMFParameters(HIAInstrument hiaInstrument)
        {
            // Same version gate as UpdateEnvironmentDetectionParameters: 8.0.330_p25 and 8.1.500
            // return quietly, any other version under 9.0.100 throws ArgumentException.
            if (!hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Audiology.Definition.Firmware.Version9_0_100))
            {
                if (hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware == Audiology.Definition.Firmware.Version8_0_330_p25 ||
                    hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware == Audiology.Definition.Firmware.Version8_1_500)
                {
                    return;
                }
                else
                {
                    throw new ArgumentException("Unexpected firmware version, this method needs to be updated to handle the new version");
                }
            }

            AudiologyMetadata metaData = new AudiologyMetadata()
            {
                Style = hiaInstrument.Definition.AudiologyInstrumentConfig.Style,
                FitDepth = hiaInstrument.Definition.AudiologyInstrumentConfig.FitDepth,
            };

            Curve mleCurve = (new CurveData()).GetConsolidatedMLECurve(metaData, hiaInstrument.Model.FrequencySetProvider.CurveFrequencies);

            TatraTransformations tatraTransformations = new TatraTransformations(hiaInstrument.Model.FrequencySetProvider);

            // With a channel count of 2 and an offset of 1, WOLA channels 1 and 2 are written to
            // DefaultG160 indexes 0 and 1; channel 0 is skipped.
            UpdateParameter(hiaInstrument,
                            MemoryTypeID.RuntimeData,
                            ParamIdentifier.DefaultG160,
                            2,
                            tatraTransformations.GetDTMFInputSpectrum().AddCurve(mleCurve),
                            1);
        }

        /// <summary>
        /// Updates a parameter.
        /// </summary>
        /// <param name="hiaInstrument">The instrument.</param>
        /// <param name="memoryType">Type of the memory.</param>
        /// <param name="paramIdentifier">The parameter identifier.</param>
        /// <param name="channelCount">The channel count.</param>
        /// <param name="inputSpectrum">The input spectrum.</param>
        /// <param name="channelOffset">The channel offset (optional).</param>
        private static void UpdateParameter(HIAInstrument hiaInstrument, MemoryTypeID memoryType, ParamIdentifier paramIdentifier, int channelCount, Curve inputSpectrum, int channelOffset = 0)
        {
            // The instrument is cast to EngineeringInstrument to reach a model that implements
            // IModelCalculation; the MECO response of the given spectrum is taken with an
            // undefined stimulus mode and 0 as the third argument, and its values are copied to an
            // array.
            double[] mecoBandValues = ((IModelCalculation)((EngineeringInstrument)hiaInstrument).Model).CalculateResponse(ModelCalculationType.MECO, StimulisMode.Undefined, 0, inputSpectrum).Values.ToArray();
            // The conversion always yields 16 levels, so channelOffset plus channelCount must not
            // exceed 16 or the loop below indexes past the array.
            double[] wolaChannelValues = ConvertTeslaMECOToWOLAChannelLevels(mecoBandValues);

            // Parameter index i receives WOLA channel i + channelOffset, so the stored indexes
            // always start at 0 whatever the offset.
            for (int i = 0; i < channelCount; i++)
            {
                hiaInstrument.SetParamValue(memoryType, paramIdentifier, i, wolaChannelValues[i + channelOffset], false);
            }
        }

        /// <summary>
        /// Converts MECO response levels into WOLA_BB levels.
        /// </summary>
        /// <param name="mecoBandValues">The meco band values.</param>       
        /// <returns></returns>
        private static double[] ConvertTeslaMECOToWOLAChannelLevels(double[] mecoBandValues)
        {
            // Every output level is lowered by this constant plus 0.5, a total of 2.5 below the
            // MECO-derived level.
            int WOLA_BB_TO_MECO = 2;
            // The result has exactly 16 channels, and the band mapping below reads MECO indexes 0
            // through 23, so at least 24 band values are required.
            double[] wolaBBLevels = new double[16];          

            for (int i = 0; i < 16; i++)
            {
                double mecoLevel;

                // Channel 0 takes MECO band 0 on its own.
                if (i == 0)
                {
                    wolaBBLevels[i] = mecoBandValues[i] + (-1 * WOLA_BB_TO_MECO) + (-1 * 0.5);
                    continue;
                }
                else if (i >= 9)
                {
                    wolaBBLevels[i] = mecoBandValues[i + 8] + (-1 * WOLA_BB_TO_MECO) + (-1 * 0.5);
                    continue;
                }

                // Channels 1 to 8 each merge two adjacent bands, 2i-1 and 2i; channel 1 reads
                // bands 1 and 2, channel 8 reads bands 15 and 16.
                double mecoLevelHigh = mecoBandValues[(i * 2)];
                double mecoLevelLow = mecoBandValues[(i * 2) - 1];

                // The two levels are summed as powers rather than averaged: two bands of 60 give
                // 10·log10(2·10^6) ≈ 63.01, which the next line lowers to about 60.51.
                mecoLevel = 10 * Math.Log10(Math.Pow(10.0, mecoLevelHigh / 10.0) + Math.Pow(10.0, mecoLevelLow / 10.0));

                wolaBBLevels[i] = mecoLevel + (-1 * WOLA_BB_TO_MECO) + (-1 * 0.5);
            }

            return wolaBBLevels;
        }

        public static void SetTelecoilParametersForMemory(HIAMemory memoryToSet)
        {
            // A missing AutocoilEnabled or TelecoilEnabled adjustment counts as off; any position
            // above zero counts as on.
            var vifthAutoTelecoil = memoryToSet.Adjustments["AutocoilEnabled"];
            bool autocoil = vifthAutoTelecoil != null ? vifthAutoTelecoil.Position > 0 : false;

            var vifthTelecoilEnable = memoryToSet.Adjustments["TelecoilEnabled"];
            bool telecoil = vifthTelecoilEnable != null ? vifthTelecoilEnable.Position > 0 : false;

            // Coil parameters are switched on when either the auto telecoil or the manual telecoil
            // is on, and are explicitly switched off otherwise, so stale coil settings are
            // cleared.
            if (autocoil || telecoil)
            {
                memoryToSet.TurnCoilParametersOnOrOff(true);
            }
            else
            {
                memoryToSet.TurnCoilParametersOnOrOff(false);
            }
        }

        /// <summary>
        /// Gets the RIC receiver configured on a factory-default instrument.
        /// </summary>
        /// <param name="ai">The instrument.</param>
        /// <returns></returns>
        public static RICReceiverMatrix GetFactoryDefaultRICReceiver(IAudiologyInstrument ai)
        {
            // The branches are checked in order and the first match wins: an Ototronix family gets
            // a 1 by 1 matrix even if it also supports TifthLimiter, and a Gecko family on
            // Florence firmware without TifthLimiter falls through to the 110 by 40 default.
            Matrix defaultRicRecType;
            if (ai.Definition.AudiologyInstrumentConfig.ProductFamily.IsOtotronixProductFamily())
            {
                defaultRicRecType = new Matrix(1, 1);
            }
            else if (ai.Definition.AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily())
            {
                defaultRicRecType = new Matrix(116, 60);
            }
            else if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.TifthLimiter))
            {
                defaultRicRecType = new Matrix(115, 50);
            }
            else if (HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(ai) && !ai.Definition.AudiologyInstrumentConfig.ProductFamily.IsGeckoProductFamily())
            {
                defaultRicRecType = new Matrix(115, 50);
            }
            else
            {
                defaultRicRecType = new Matrix(110, 40);
            }

            // Whichever matrix is chosen, the receiver is always reported as native.
            return new RICReceiverMatrix(defaultRicRecType, RICReceiverTypeEnum.Native);
        }

        /// <summary>
        /// Gets the expected data of a FirmwarePramBlock given a memory type ID.
        /// </summary>
        /// <remarks>
        /// Returns null if the memory type ID is invalid.
        /// </remarks>
        /// <param name="firmwareData">The firmware data.</param>
        /// <param name="memoryType">The memory type ID.</param>
        /// <returns>Expected data of a FirmwarePramBlock given a memory type ID.</returns>
        public static byte[] GetExpectedDeviceData(IFirmwareData firmwareData, MemoryTypeID memoryType)
        {
            // Only DynamicVoicePhraseData with an existing block in the firmware data produces
            // bytes; every other memory type, and any exception raised while building the data,
            // returns null.
            try
            {
                if (memoryType == MemoryTypeID.DynamicVoicePhraseData
                    && firmwareData.MemoryBlockExists(MemoryTypeID.DynamicVoicePhraseData))
                {
                    // The language is read from the first CurrentLanguage value in the
                    // FittingFormula block and selects the voice-phrase handler.
                    int languageCode = (int)firmwareData.GetParamValue(MemoryTypeID.FittingFormula, ParamIdentifier.CurrentLanguage, 0);

                    VoicePhraseDataHandler vpDataHandler = VoicePhraseDataHandler.GetInstance(languageCode);

                    // The notification block's base address and length from this memory block are
                    // passed to the handler so the generated data matches the block layout.
                    IMemoryBlockData actualNotificationDataMemory = firmwareData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.DynamicVoicePhraseData);

                    // The five GMPatchVoicePhraseNotificationData entries, indexes 0 to 4, are
                    // read in order from the PresetSpecification block and passed to the handler
                    // as the patch list.
                    var patches = new List<int>(5)
                    {
                        (int)firmwareData.GetParamValue(MemoryTypeID.PresetSpecification, ParamIdentifier.GMPatchVoicePhraseNotificationData, 0),
                        (int)firmwareData.GetParamValue(MemoryTypeID.PresetSpecification, ParamIdentifier.GMPatchVoicePhraseNotificationData, 1),
                        (int)firmwareData.GetParamValue(MemoryTypeID.PresetSpecification, ParamIdentifier.GMPatchVoicePhraseNotificationData, 2),
                        (int)firmwareData.GetParamValue(MemoryTypeID.PresetSpecification, ParamIdentifier.GMPatchVoicePhraseNotificationData, 3),
                        (int)firmwareData.GetParamValue(MemoryTypeID.PresetSpecification, ParamIdentifier.GMPatchVoicePhraseNotificationData, 4)
                    };

                    ushort[] notificationData = vpDataHandler.GetVoiceNotificationData(actualNotificationDataMemory.MemoryBlockSpecification.BaseInstrumentAddress, (uint)actualNotificationDataMemory.Length, patches);

                    // Each ushort is cast to a single byte, so the result has one byte per
                    // generated value; a null result from the handler is passed through as null.
                    byte[] bytes = notificationData?.Select(d => (byte)d).ToArray();

                    return bytes;
                }
            }
            catch (Exception)
            {
                // Any failure yields null.
            }

            return null;
        }

        public static void SetCueIndicatorLevel(IAudiologyInstrument instrument, MemoryTypeID memoryTypeID)
        {
            // These firmware parameters only exist for the feature
            if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TFTHAdaptationFeature))
            {
                return;
            }

            // The cast is done only after the feature check, so instruments without the feature
            // are never required to be HIAInstrument.
            HIAInstrument hiaInstrument = (HIAInstrument)instrument;

            double cueLevelTones   = instrument.IndicatorMgr.GlobalTones.DefaultLevel;
            // The speech part is the memory's stored cue level relative to the global speech
            // default; for example a cue level of 15 with a speech default of 12 gives 3.
            double cueLevelSpeech  = hiaInstrument.GetParamValue(memoryTypeID, ParamIdentifierAcoustic.CueLevel, 0) - instrument.IndicatorMgr.GlobalSpeech.DefaultLevel;
            // Continuing the example, a tones default of 10 plus the speech difference of 3 stores
            // 13 as the notification cue level.
            double finalCueLevel   = cueLevelTones + cueLevelSpeech;

            hiaInstrument.SetParamValue(memoryTypeID, ParamIdentifierAcoustic.FittingFormulaBasedCueLevelNotification, 0, finalCueLevel);
        }

        public static int GetToneSpecificationIndexInTST(IndicatorID indicatorType, IndicatorPresentationType toneIndicatorPresentationType)
        {
            // Stays -1 only when the presentation type matches none of the cases below; unlisted
            // indicators throw instead.
            int channelForIndex = -1;

            switch (toneIndicatorPresentationType)
            {
                // Pure 1 kHz tones cover only the settings tone and the four AHS indicators, each
                // at its own index.
                case IndicatorPresentationType.PureTone1K:
                    switch (indicatorType)
                    {
                        case IndicatorID.OnSettingsTone:
                            channelForIndex = 132;
                            break;

                        case IndicatorID.CustomAHS:
                            channelForIndex = 57;
                            break;

                        case IndicatorID.AHSAlert:
                            channelForIndex = 58;
                            break;

                        case IndicatorID.AHSAlertLastChance:
                            channelForIndex = 59;
                            break;

                        case IndicatorID.AHSWarning:
                            channelForIndex = 60;
                            break;

                        default:
                            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "No {0} TST channel index map exists for indicator {1}", toneIndicatorPresentationType, indicatorType));
                    }

                    break;

                case IndicatorPresentationType.Warble:
                    switch (indicatorType)
                    {
                        case IndicatorID.OnSettingsTone:
                            channelForIndex = 94;
                            break;

                        // For warble tones all four AHS indicators share one index, unlike the
                        // pure tone map where each has its own.
                        case IndicatorID.AHSAlert:
                        case IndicatorID.AHSAlertLastChance:
                        case IndicatorID.AHSWarning:
                        case IndicatorID.CustomAHS:
                            channelForIndex = 124;
                            break;

                        case IndicatorID.GainAdjustmentStepFavourite:
                            channelForIndex = 136;
                            break;

                        case IndicatorID.OnOnePart:
                            channelForIndex = 53;
                            break;

                        case IndicatorID.IntegratedProgramSelection:
                            channelForIndex = 73;
                            break;

                        case IndicatorID.RatechangeTwoBeeps:
                            channelForIndex = 33;
                            break;

                        case IndicatorID.BatteryLow:
                            channelForIndex = 61;
                            break;

                        case IndicatorID.OffOnePart:
                            channelForIndex = 69;
                            break;

                        case IndicatorID.BatteryReplace:
                            channelForIndex = 82;
                            break;

                        case IndicatorID.MuteOn:
                            channelForIndex = 106;
                            break;

                        case IndicatorID.MuteOff:
                            channelForIndex = 110;
                            break;

                        case IndicatorID.NoteIn:
                            channelForIndex = 40;
                            break;

                        case IndicatorID.RemoteServicesHeartbeat:
                            channelForIndex = 0;
                            break;

                        default:
                            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "No {0} TST channel index map exists for indicator {1}", toneIndicatorPresentationType, indicatorType));
                    }

                    break;
                // Phrase and voice presentations have no tone table, so they throw rather than
                // returning -1.
                case IndicatorPresentationType.Phrase:
                case IndicatorPresentationType.Voice:
                    throw new NotSupportedException("TST channel index map only exists for tones.");
            }

            return channelForIndex;
        }

        public static int GetToneCountInTST(IndicatorID indicatorType, IndicatorPresentationType toneIndicatorPresentationType = IndicatorPresentationType.Warble)
        {
            // Never returned as -1: every path either sets a count or throws.
            int tstChannelCount = -1;

            switch (toneIndicatorPresentationType)
            {
                case IndicatorPresentationType.PureTone1K:
                    // A pure 1 kHz tone counts as one tone for any indicator, without checking the
                    // indicator type.
                    tstChannelCount = 1;
                    break;

                case IndicatorPresentationType.Warble:
                    // Warble counts are given per indicator; the AHS group shares a count of 8,
                    // matching the shared index in GetToneSpecificationIndexInTST.
                    switch (indicatorType)
                    {
                        case IndicatorID.OnSettingsTone:
                            tstChannelCount = 9;
                            break;

                        case IndicatorID.AHSAlert:
                        case IndicatorID.AHSAlertLastChance:
                        case IndicatorID.AHSWarning:
                        case IndicatorID.CustomAHS:
                            tstChannelCount = 8;
                            break;

                        case IndicatorID.GainAdjustmentStepFavourite:
                            tstChannelCount = 4;
                            break;

                        case IndicatorID.OnOnePart:
                            tstChannelCount = 4;
                            break;

                        case IndicatorID.IntegratedProgramSelection:
                            tstChannelCount = 9;
                            break;

                        case IndicatorID.RatechangeTwoBeeps:
                            tstChannelCount = 3;
                            break;

                        case IndicatorID.BatteryLow:
                            tstChannelCount = 8;
                            break;

                        case IndicatorID.OffOnePart:
                            tstChannelCount = 4;
                            break;

                        case IndicatorID.BatteryReplace:
                            tstChannelCount = 8;
                            break;

                        case IndicatorID.MuteOn:
                            tstChannelCount = 4;
                            break;

                        case IndicatorID.MuteOff:
                            tstChannelCount = 2;
                            break;

                        case IndicatorID.NoteIn:
                            tstChannelCount = 5;
                            break;

                        case IndicatorID.RemoteServicesHeartbeat:
                            tstChannelCount = 6;
                            break;

                        default:
                            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "No TST tone count map exists for indicator {0}", indicatorType));
                    }

                    break;

                // Phrase, voice and any other non-tone presentation throw here, whereas
                // GetToneSpecificationIndexInTST returns -1 for unlisted types other than phrase
                // and voice.
                default:
                    throw new NotSupportedException("TST channel count map only exists for tones.");
            }

            return tstChannelCount;
        }

        public static int GetToneRepeatCountInTST(IndicatorID indicatorType, IndicatorPresentationType toneIndicatorPresentationType)
        {
            // With no default case in the outer switch, any presentation type other than pure tone
            // or warble returns -1 instead of throwing.
            int tstToneRepeatCount = -1;

            switch (toneIndicatorPresentationType)
            {
                case IndicatorPresentationType.PureTone1K:
                    // Pure tones repeat per indicator: CustomAHS 0, AHSAlert 1, OnSettingsTone and
                    // AHSAlertLastChance 2, AHSWarning 3.
                    switch (indicatorType)
                    {
                        case IndicatorID.OnSettingsTone:
                            tstToneRepeatCount = 2;
                            break;

                        case IndicatorID.CustomAHS:
                            tstToneRepeatCount = 0;
                            break;

                        case IndicatorID.AHSAlert:
                            tstToneRepeatCount = 1;
                            break;

                        case IndicatorID.AHSAlertLastChance:
                            tstToneRepeatCount = 2;
                            break;

                        case IndicatorID.AHSWarning:
                            tstToneRepeatCount = 3;
                            break;

                        default:
                            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "No {0} TST repeat count map exists for indicator {1}", toneIndicatorPresentationType, indicatorType));
                    }

                    break;

                case IndicatorPresentationType.Warble:
                    switch (indicatorType)
                    {
                        // Only these five indicators are accepted for warble, and each has a
                        // repeat count of 0; other warble indicators such as BatteryLow throw even
                        // though they have an index and count in the other maps.
                        case IndicatorID.OnSettingsTone:
                        case IndicatorID.AHSAlert:
                        case IndicatorID.AHSAlertLastChance:
                        case IndicatorID.AHSWarning:
                        case IndicatorID.CustomAHS:
                            tstToneRepeatCount = 0;
                            break;

                        default:
                            throw new NotSupportedException("TST repeat count map only exists for pure tones.");
                    }

                    break;
            }

            return tstToneRepeatCount;
        }

        /// <summary>
        /// Gets the warble tone frequencies configured in the instrument.
        /// </summary>
        public static int[] GetWarbleToneFrequencies(IAudiologyInstrument inst, int toneCount, int toneIndex)
        {
            // Reads consecutive ToneFrequencies entries from the FirmwareSpecification block, from
            // toneIndex up to toneIndex + toneCount - 1; a toneCount of 0 returns an empty array.
            int[] frequencies = new int[toneCount];
            for (int index = 0; index < toneCount; ++index)
            {
                // Each value is cast to int, and the instrument must be an HIAInstrument or the
                // cast throws on the first iteration.
                frequencies[index] = (int)((HIAInstrument)(inst)).GetParamValue(MemoryTypeID.FirmwareSpecification, ParamIdentifier.ToneFrequencies, toneIndex + index);
            }

            return frequencies;
        }

        /// <summary>
        /// Gets the index of the correct memory ID in which to store an indicator when the instrument's Volume Control Indicator adjustment has a value of 2.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="indicator">The indicator.</param>
        /// <param name="defaultMemoryTypeID">The memory ID used otherwise.</param>
        /// <returns>The index of the correct memory ID in which to store an indicator when the instrument's Volume Control Indicator adjustment has a value of 2.</returns>
        public static MemoryTypeID GetMemoryBlockForVolumeControlIndicatorsGeneration3(IAudiologyInstrument instrument, IndicatorID indicator, MemoryTypeID defaultMemoryTypeID)
        {
            // The default block is returned unchanged unless the adjustment exists, is an
            // HIAVolumeControlIndicatorStyle and has value 2.
            MemoryTypeID controlID = defaultMemoryTypeID;
            // The as cast yields null for a missing adjustment or one of another type, which sends
            // the method down the default path.
            HIAVolumeControlIndicatorStyle volConIndicStyle = instrument.Adjustments["VolumeControlIndicatorStyle"] as HIAVolumeControlIndicatorStyle;
            if (volConIndicStyle != null && volConIndicStyle.Value == 2)
            {
                // Only the third item of the scheme 2 configuration tuple is used, as the memory
                // block for this indicator.
                controlID = volConIndicStyle.GetIndicatorAdjustmentConfigurationForScheme2(indicator).Item3;
            }

            return controlID;
        }

        /// <summary>
        /// Updates the AHL threshold offsets.
        /// </summary>
        public static void UpdateAHLThresholdOffsets(IMemory memory)
        {
            IAudiologyInstrument instrument = memory.ParentInstrument;
            // Instruments without the VifthAHL feature are left untouched, and no cast to
            // HIAInstrument happens for them.
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.VifthAHL))
            {
                HIAInstrument hiaInstrument = (HIAInstrument)instrument;

                // The memory's index is turned into a firmware memory type through
                // GetFirmwareMemory, and both offsets are written to that block.
                MemoryTypeID memoryIndex = GetFirmwareMemory(memory.MemoryIndex);

                double ahlLevelThresholdLocationOffset;
                double ahlLevelThresholdRadiationOffset;
                // Coil or loop environments take precedence over directionality: they always get
                // location 0 and radiation 5, whatever the Directionality position.
                if (memory.MemoryEnvironment.IsCoilOrLoopEnvironment())
                {
                    // Loop listening environment.
                    ahlLevelThresholdLocationOffset = 0;
                    ahlLevelThresholdRadiationOffset = 5;
                }
                else
                {
                    bool bte = hiaInstrument.Definition.AudiologyInstrumentConfig.Style.ConvertToProductType() == ProductType.BTE;
                    IMemoryAdjustment directionality = memory.Adjustments["Directionality"];
                    // A missing Directionality adjustment counts as position 0, so only the
                    // Natural Ear state can then select the cross feed branch.
                    int directionalityPos = directionality != null ? directionality.Position : 0;
                    bool isNaturalEarActive = memory.DirectionalityManager.IsNaturalEarActive;
                    // Position 1 or an active Natural Ear gives a location offset of 3 for BTE
                    // styles and 0 for all others; radiation stays 0.
                    if (directionalityPos == 1 || isNaturalEarActive)
                    {
                        // Cross feed is ON or Natural Ear is ON.
                        ahlLevelThresholdLocationOffset = bte ? 3 : 0;
                        ahlLevelThresholdRadiationOffset = 0;
                    }
                    else
                    {
                        ahlLevelThresholdLocationOffset = 0;
                        ahlLevelThresholdRadiationOffset = 0;
                    }
                }

                // Both offsets are always written, including zeros, so values left by an earlier
                // environment or directionality setting are overwritten.
                hiaInstrument.SetParamValue(memoryIndex, ParamIdentifier.AHLLevelThresholdLocationOffset, 0, ahlLevelThresholdLocationOffset, false);
                hiaInstrument.SetParamValue(memoryIndex, ParamIdentifier.AHLLevelThresholdRadiationOffset, 0, ahlLevelThresholdRadiationOffset, false);
            }
        }

        /// <summary>
        /// A taper containing the position-to-gain mapping of the firmware volume control adjustment.
        /// </summary>
        public static Taper firmwareVolumeControlTaper = new Taper(new[] { -32.0, -30.0, -28.0, -26.0, -24.0, -22.0, -20.0, -18.0, -16.0, -14.0, -12.0, -10.0, -9.0, -8.0, -7.0, -6.0, -5.0, -4.0, -3.0, -2.0, -1.0, 0.0, 1.0, 2.0, 3.0,  4.0,  5.0,  6.0,  7.0,  8.0,  9.0, 10.0 });

        /// <summary>
        /// Holds 42 entries from -31 to +10 in steps of 1.
        /// </summary>
        private static Taper firmwareDigitalVolumeControlTaper = new Taper(new[] { -31.0, -30.0, -29.0, -28.0, -27.0, -26.0, -25.0, -24.0, -23.0, -22.0, -21.0, -20.0, -19.0, -18.0, -17.0, -16.0, -15.0, -14.0, -13.0, -12.0, -11.0, -10.0, -9.0, -8.0, -7.0, -6.0, -5.0, -4.0, -3.0, -2.0, -1.0, 0.0, 1.0, 2.0, 3.0,  4.0,  5.0,  6.0,  7.0,  8.0,  9.0, 10.0 });

        /// <summary>
        /// Holds 51 entries from -40 to +10 in steps of 1, extending the range of the digital taper
        /// above by nine lower entries.
        /// </summary>
        private static Taper expandedFirmwareDigitalVolumeControlTaper = new Taper(new[] { -40.0, -39.0, -38.0, -37.0, -36.0, -35.0, -34.0, -33.0, -32.0, -31.0, -30.0, -29.0, -28.0, -27.0, -26.0, -25.0, -24.0, -23.0, -22.0, -21.0, -20.0, -19.0, -18.0, -17.0, -16.0, -15.0, -14.0, -13.0, -12.0, -11.0, -10.0, -9.0, -8.0, -7.0, -6.0, -5.0, -4.0, -3.0, -2.0, -1.0, 0.0, 1.0, 2.0, 3.0,  4.0,  5.0,  6.0,  7.0,  8.0,  9.0, 10.0 });
    }
}
