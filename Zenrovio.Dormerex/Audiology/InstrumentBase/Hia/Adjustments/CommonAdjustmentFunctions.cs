using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public partial class CommonAdjustmentFunctions
    {
        #region private constants

        // Determines applicability of level offset relative to the tone and speech input levels (most of these
        // are from L-608114-00 and L-608134-A respectively). Alert input is always the average of 500, 1000
        // and 2000 Hz, so these stay the same regardless of kind of alert: speech, voice, tone or system.
        //   OFFSET_THRESHOLD_SPEECH:
        //      Alert is "speech" and... select kind of alert:
        //        "speech alert": max(LTASS + 45 dB SPL, 85 dB SPL)
        //        "tone": max(max input tone level across 500, 1000 and 2000 Hz + 45 dB SPL, 85 dB SPL)
        //   OFFSET_THRESHOLD_TONE:
        //      Alert is "tone" and... select kind of alert:
        //        "tone": max(max input tone level across 500, 1000, and 2000 Hz + 30 dB SPL, 75 dB SPL)
        //        "voice": max(input tone level of 500 Hz + 30 dB SPL, 75 dB SPL)
        //        "speech alert": LTASS + 30 dB SPL
        private const int LEVEL_OFFSET_THRESHOLD_SPEECH = 45;
        private const int LEVEL_OFFSET_THRESHOLD_TONE = 30;
        private const int TONE_MIN_LEVEL = 75;
        private const int SPEECH_MIN_LEVEL = 85;
        public const int ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE = 40;
        #endregion

        public static Taper GetDigitalVolumeControlTaper(IAudiologyInstrument ai)
        {
            return ai.Definition.SupportsAudiologyFeature(AudiologyFeature.EXPANDED_DIGITAL_VOLUME_CONTROL)
                        ? expandedFirmwareDigitalVolumeControlTaper  // Expanded Steps to align with 6.5.0.2 and newer Zenrovio FW
                        : firmwareDigitalVolumeControlTaper;
        }

        public static int GetDigitalVolumeControlMaxIndex(IAudiologyInstrument ai)
        {
            IAdjustment adj = ai.Adjustments[StandardHIAAdjustmentNames.DYNAMIC_VOLUME_CONTROL];
            int dynamicVolumeControlPosition = (adj != null) ? (int)adj.Value : 0;
            // The count should be the number of positions in the full taper.  The last value ( the top of the range) represents the maximum
            // user attenuation position.  The dynamicVolumeControlPosition value is added to offset to the appropriate index into the taper.
            return (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.EXPANDED_DIGITAL_VOLUME_CONTROL)
                        ? expandedFirmwareDigitalVolumeControlTaper // Expanded Steps to align with 6.5.0.2 and newer Zenrovio FW
                        : firmwareDigitalVolumeControlTaper).Count - 1 + dynamicVolumeControlPosition;
        }

        /// <summary>
        /// Determines whether remote address should be persisted to M2 Menu.
        /// </summary>
        /// <param name="currentFirmwareConfig">The current firmware configuration.</param>
        public static bool NeedToWriteRemoteControlAddressToM2RAMLocations(FirmwareConfig currentFirmwareConfig)
        {
            FirmwareConfig firmwareConfig617 =
                new FirmwareConfig
                {
                    PlatformID = 6,
                    PlatformVersion = 1,
                    FirmwareID = 5,
                    FittingBreakingVersion = 3,
                    FittingCompatibleVersion = 0,
                    FirmwareDatabaseVersion = 1
                };

            // Firmware older than this configuration needs the remote address copied into the M2
            // RAM locations, so the comparison depends on FirmwareConfig's ordering.
            return currentFirmwareConfig < firmwareConfig617; // if current firmware is < 6.1.7, we need to transfer there so FW can find it.
        }

        #region Reserve / VolumeControl Functions

        public static int DetermineDesiredReserveGain(
            IAudiologyInstrument instrument,
            BestFitPreferences bestFitPrefs)
        {
            if (instrument != null)
            {
                // 2.4Ghz support overrides all other settings
                if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.Is2_4GhzWirelessProductFamily())
                {
                    // Every 2.4 GHz family gets 12 dB whatever the volume control state, because
                    // this test runs before any other.
                    return 12;
                }
                else if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.ToFirmware().IsGreaterThanOrEqualTo(Firmware.DYNAMIC))
                {
                    // When Dynamic VC is present...
                    if (instrument.VolumeControlManager.IsAnyVolumeControlEnabled)
                    {
                        // ...and any VC is enabled, then reserve gain should be 8dB...
                        return 8;
                    }
                    else
                    {
                        // ...but if no VC is enabled, then reserve gain should be 0dB.
                        return 0;
                    }
                }
                else if (instrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.AICO)
                {
                    if (instrument.VolumeControlManager.IsAnyVolumeControlEnabled)
                    {
                        // Position 0 with more than one step option gives 4 dB. A single-entry
                        // taper or any other position gives 8 dB.
                        if (instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_STEP_SIZE].Position == 0)
                        {
                            if (instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_STEP_SIZE].Taper.Count <= 1)
                            {
                                return 8;
                            }
                            else
                            {
                                return 4;
                            }
                        }
                        else
                        {
                            return 8;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (instrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.EVANSTON)
                {
                    // Evanston uses the AICO rule only on new enough firmware with a step-size
                    // adjustment. Otherwise only Topaz Three with an analog rotary control gets 8
                    // dB, and every remaining case falls through to the preferences.
                    if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(instrument) && instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_STEP_SIZE] != null)
                    {
                        if (instrument.VolumeControlManager.IsAnyVolumeControlEnabled)
                        {
                            if (instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_STEP_SIZE].Position == 0)
                            {
                                if (instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_STEP_SIZE].Taper.Count <= 1)
                                {
                                    return 8;
                                }
                                else
                                {
                                    return 4;
                                }
                            }
                            else
                            {
                                return 8;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsTopazThreeProductFamily())
                    {
                        // Moved logic from Taper.FindNearestPositionForValue calls,
                        // this availability only considers if the device has an analog rotary volume control enabled
                        if (instrument.UserControlManager.DeviceHasAnalogRotaryVolumeControl)
                        {
                            return 8;
                        }
                    }
                }
            }

            // no instrument so return from best fit preferences
            return (bestFitPrefs != null) ? bestFitPrefs.DesiredReserveGain : 0;	// As we don't know the device family and it's VC situation,
                                                                                    // assume no VC which means no Reserve gain.
        }

        public static int DetermineDesiredReserveGain(IAudiologyInstrument instrument)
        {
            return DetermineDesiredReserveGain(instrument, null);
        }

        public static void AdjustReserveGainForVolumeControlChange(HIAInstrument instrument)
        {
            // True on Dynamic-or-later firmware with a physical volume control but no analog
            // rotary control; the step size is then forced to position 0.
            bool forceToZeroStepSizeAndFixedVc =
                (instrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.DYNAMIC) &&
                 instrument.Adjustments[StandardHIAAdjustmentNames.PHYSICAL_VOLUME_CONTROL] != null &&
                 !instrument.UserControlManager.IsAnalogRotaryVolumeControlEnabled);

            HIAVolumeControlStepSizeForDRVCAdjustment vcStepSize = instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_STEP_SIZE] as HIAVolumeControlStepSizeForDRVCAdjustment;
            HIAReserveGainForDRVCAdjustment reserveGain = instrument.Adjustments[StandardHIAAdjustmentNames.RESERVE_GAIN] as HIAReserveGainForDRVCAdjustment;
            HIAVolumeControlAttenuationLimitAdjustment vcAttenuationLimit = instrument.Adjustments[StandardHIAAdjustmentNames.VOLUME_CONTROL_ATTENUATION_LIMIT] as HIAVolumeControlAttenuationLimitAdjustment;
            // All three adjustments must exist for this condition to hold on its own. The other
            // two conditions can enter the block even when reserveGain is null, so each use of
            // reserveGain below checks it first.
            bool vcAdjustmentExists = vcStepSize != null && reserveGain != null && vcAttenuationLimit != null;

            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SUPPORTS_DYNAMIC_VC_TAPERS)
                    || forceToZeroStepSizeAndFixedVc
                    || vcAdjustmentExists)
            {
                int oldStepSizeIndex = 0;
                int newStepSizeIndex = 0;
                int oldReserveGainIndex = reserveGain != null ? reserveGain.Position : 0;
                int oldVcAttenuationLimitIndex = 0;
                if (vcStepSize != null)
                {
                    if (forceToZeroStepSizeAndFixedVc || instrument.UserControlManager.IsAnalogRotaryVolumeControlEnabled)
                    {
                        vcStepSize.Position = 0;
                        // With 8.0.7 Analog RVC with PVC, we want to set Reserve Gain to 0dB.  Setting position to 0 will force
                        // the reserve gain position to 0.
                        newStepSizeIndex = 0;
                    }
                    else
                    {
                        // Prefers the second step size when the taper offers one; otherwise uses
                        // the only entry.
                        newStepSizeIndex = vcStepSize.Taper.Count > 1 ? 1 : 0;
                    }
                    // This is read after line 204 may already have zeroed the position, so in the
                    // forced case the old index reported to listeners is 0.
                    oldStepSizeIndex = vcStepSize.Position; // See what we are starting at

                }
                if (vcAttenuationLimit != null)
                {
                    oldVcAttenuationLimitIndex = vcAttenuationLimit.Position; // See what we are starting at
                }
                
                if (vcStepSize != null)
                {
                    // The step size is set before the desired reserve gain is computed, because
                    // the AICO and Evanston rules read this position and taper count.
                    vcStepSize.SetPositionInternally(newStepSizeIndex); // Actually set what we want to use

                    // We set the reserve gain and digital attenuator step sizes to match the volume control step size.
                    if (reserveGain != null)
                    {
                        reserveGain.StepSize = Convert.ToInt32(vcStepSize.Taper[vcStepSize.Position]);
                    }
                    if (vcAttenuationLimit != null)
                    {
                        vcAttenuationLimit.StepSize = Convert.ToInt32(vcStepSize.Taper[vcStepSize.Position]);
                    }
                }

                int desiredReserveGain = DetermineDesiredReserveGain(instrument);
                // IndexOf returns -1 if the desired gain is not an exact taper value. Unlike the
                // attenuation limit, this is not snapped to the nearest position.
                int desiredReserveGainIndex = reserveGain != null ? reserveGain.Taper.IndexOf(desiredReserveGain) : -1;

                if (vcAttenuationLimit != null)
                {
                    // The attenuation limit mirrors the reserve gain as a negative value. For
                    // example, 8 dB of reserve gain gives the position nearest -8.
                    vcAttenuationLimit.SetPositionInternally(vcAttenuationLimit.Taper.FindNearestPositionForValue(-desiredReserveGain));
                }

                if (reserveGain != null)
                {
                    reserveGain.SetPositionInternally(desiredReserveGainIndex);//Always set to the desired reserve gain
                }

                if (vcStepSize != null)
                {
                    // Positions were set internally first. Events are raised afterward with the
                    // original indexes, so listeners see one consistent old-to-new change per
                    // adjustment.
                    vcStepSize.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                        new AdjustmentPositionChangeAttemptedEventArgs(oldStepSizeIndex, vcStepSize.Position, vcStepSize.Position));
                }
                if (reserveGain != null)
                {
                    reserveGain.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                        new AdjustmentPositionChangeAttemptedEventArgs(oldReserveGainIndex, reserveGain.Position, reserveGain.Position));
                }
                if (vcAttenuationLimit != null)
                {
                    vcAttenuationLimit.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                        new AdjustmentPositionChangeAttemptedEventArgs(oldVcAttenuationLimitIndex, vcAttenuationLimit.Position, vcAttenuationLimit.Position));
                }
            }
        }
        #endregion //Reserve / VolumeControl

        #region user beep tone adjustments related functions

        /// <summary>
        /// used to turn off all beeps
        /// </summary>
        public static void SetAllBeepToneEnabledAdjustmentsToFalse(IAudiologyInstrument instrument)
        {
            foreach (IInstrumentAdjustment adjustment in instrument.Adjustments)
            {
                if (adjustment is HIABeepTonesEnabledAdjustmentBase)
                {
                    adjustment.Position = 0;       // All the beep tones taper have zero as off so setting to zero will turn off the beep tone.
                }
            }

            // handle the legacy adjustments
            var memoryChangeBeepTonesEnabled = instrument.Adjustments[StandardHIAAdjustmentNames.MEMORY_CHANGE_BEEP_TONES_ENABLED];
            if (memoryChangeBeepTonesEnabled != null)
            {
                memoryChangeBeepTonesEnabled.Position = 0;       // All the beep tones taper have zero as off so setting to zero will turn off the beep tone.
            }

            var telephoneBeepTonesEnabled = instrument.Adjustments[StandardHIAAdjustmentNames.TELEPHONE_BEEP_TONES_ENABLED];
            if (telephoneBeepTonesEnabled != null)
            {
                telephoneBeepTonesEnabled.Position = 0;       // All the beep tones taper have zero as off so setting to zero will turn off the beep tone.
            }

            // Self-diagnosis enable is switched off together with the beep tones.
            var selfDiagEnabled = instrument.Adjustments[StandardHIAAdjustmentNames.SELFDIAG_ENABLED];
            if (selfDiagEnabled != null)
            {
                selfDiagEnabled.Position = 0;       // All the beep tones taper have zero as off so setting to zero will turn off the beep tone.
            }
        }

        public static void CalculateAvailableIndicatorAndAlertState(IAudiologyInstrument ai, bool resetGlobalLevels, List<IndicatorID> excludedIndicators)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.USER_BEEP_TONES_SETTINGS))
            {
                IFittingMdaV1 fittingMda = ai.FittingMDA as IFittingMdaV1;
                // Casts with as and then dereferences, so a fitting MDA that is not IFittingMdaV1
                // throws here.
                bool duringFirmwareUpgradeOrRestore = fittingMda.HAFirmwareUpgradeInProgress &&
                    (fittingMda.HAFirmwareUpgradeStatus == HAFirmwareUpgradeState.RestoreSettings ||
                     fittingMda.HAFirmwareUpgradeStatus == HAFirmwareUpgradeState.Upgrade);
                bool isSaSSI = ai.Definition.FirmwareConfig.IsSaSSI;

                // we shouldn't do this when doing a firmware upgrade b/c our call order
                // is messed up and things default to 0 unexpectedly.
                if (resetGlobalLevels && !duringFirmwareUpgradeOrRestore
                    && !isSaSSI)
                {
                    // so we get the proper available values for the levels
                    // although we don't actually write these values below
                    ai.IndicatorMgr.ResetToneTaperEnabledState();
                    ai.IndicatorMgr.ResetGlobalDefaultLevels();
                    foreach (KeyValuePair<IndicatorID, IIndicator> pair in ai.IndicatorMgr.Indicators)
                    {
                        // PowerOnToneIndicator doesn't interpolate, so don't set it's global default
                        if (pair.Key != IndicatorID.PowerOnToneIndicator)
                            ((HIAInstrumentAdjustmentBase)pair.Value.Level).SetPositionInternally(pair.Value.Level.Position);
                    }
                }

                // just go back through the indicators in case ailts or beep tones have been disabled
                foreach (IIndicator indicator in ai.IndicatorMgr.Indicators.Values)
                {
                    IndicatorBase indicatorBase = (IndicatorBase)indicator;
                    // Excluded indicators keep their current availability and tapers untouched.
                    if (!excludedIndicators.Contains(indicatorBase.ID))
                    {
                        // we just want to calculate our availability of indicator and alerts since we have
                        // not changed the adjustment values
                        indicatorBase.CalculateAvailableState(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));

                        // sync the alert and beep tones tapers after we determine our available settings
                        if (indicatorBase.Frequency as HIABeepTonesFrequencyAdjustmentBase != null)
                        {
                            // Voice presentations are passed as both voice flags when the alert
                            // taper is re-synced.
                            bool isVoiceIndicator = (((HIABeepTonesFrequencyAdjustmentBase)indicatorBase.Frequency).CurrentPresentationType.IsVoice());
                            ((HIABeepTonesFrequencyAdjustmentBase)indicatorBase.Frequency).SyncAlertAdjustmentAfterPositionChange(isVoiceIndicator, isVoiceIndicator, true);
                        }

                        // Cue levels are recomputed only when global levels were requested to
                        // reset.
                        if (indicatorBase.Level as HIABeepTonesLevelAdjustmentBase != null && resetGlobalLevels)
                        {
                            ((HIABeepTonesLevelAdjustmentBase)indicatorBase.Level).SetCueIndicatorLevel();
                        }
                    }
                }
            }
        }

        public static bool ExecuteBeepTonesLevelRules(HIAInstrument instrument, string adjustmentName, Side side, PediatricGroup pediatricGroup)
        {
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.USER_BEEP_TONES_SETTINGS))
            {
                instrument.IndicatorMgr.DetermineBeepToneLevels(adjustmentName, pediatricGroup);
            }
            else
            {
                // An empty name fans out to each legacy level adjustment. Each call returns early
                // if its adjustment is absent, so the recursion never reaches this branch again.
                if (adjustmentName == string.Empty)
                {
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.REMINDER_BEEP_TONES_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.SELFDIAG_FAIL_BEEPTONE_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.SELFDIAG_PASS_BEEPTONE_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.STANDBY_BEEP_TONES_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.TELEPHONE_BEEP_TONES_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.VOLUME_CONTROL_BEEP_TONES_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.MEMORY_CHANGE_BEEP_TONES_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.SHUTDOWN_TONE_LEVEL, side, pediatricGroup);
                    ExecuteBeepTonesLevelRules(instrument, StandardHIAAdjustmentNames.LOW_BATTERY_BEEPTONES_LEVEL, side, pediatricGroup);
                }
                else
                {
                    if (instrument.Adjustments[adjustmentName] == null)
                    {
                        return false;
                    }

                    var fittingMda = (IFittingMdaV1)instrument.FittingMDA;
                    Audiogram audiogram = fittingMda.GetAudiogramCopy(true);
                    // Without a valid audiogram for this side and formula, fixed defaults are
                    // used: 70 for voice or speech alert, 80 for tone.
                    if (audiogram == null || !audiogram.Valid(side, fittingMda.FittingFormula))
                    {
                        string tempAdjustmentName = ((HIABeepTonesLevelAdjustmentBase)instrument.Adjustments[adjustmentName]).GetFrequencyAdjustmentPairedName();
                        bool isPresentationTypeVoiceOrSpeechAlert;
                        // A missing paired frequency adjustment is treated as voice or speech
                        // alert, which gives the lower default.
                        if (instrument.Adjustments[tempAdjustmentName] == null)
                        {
                            isPresentationTypeVoiceOrSpeechAlert = true;
                        }
                        else
                        {
                            isPresentationTypeVoiceOrSpeechAlert = (instrument.Adjustments[tempAdjustmentName] as IPresentationAdjustment).CurrentPresentationType == IndicatorPresentationType.VOICE
                                                                    || (instrument.Adjustments[tempAdjustmentName] as IPresentationAdjustment).CurrentPresentationType == IndicatorPresentationType.SPEECH_ALERT;
                        }

                        if (isPresentationTypeVoiceOrSpeechAlert)
                        {
                            instrument.Adjustments[adjustmentName].Position = instrument.Adjustments[adjustmentName].Taper.FindNearestPositionForValue(70);
                        }
                        else
                        {
                            instrument.Adjustments[adjustmentName].Position = instrument.Adjustments[adjustmentName].Taper.FindNearestPositionForValue(80);
                        }
                    }
                    else
                    {
                        //average alert level is (500Hz + 1000Hz + 2000Hz) / 3, converted from HL to SPL
                        var responseCurveForSide = new Curve(Audiogram.FREQUENCIES);
                        Curve interpolatedAudiogramHL = Audiogram.TranslateATLCurve(audiogram.GetATLCurve(side));
                        foreach (int freq in interpolatedAudiogramHL)
                        {
                            responseCurveForSide[freq] = interpolatedAudiogramHL[freq];
                        }
                        //But we need to use an arbitrary frequency mapping, use Log10.
                        responseCurveForSide.InteroplateMissingUseingLog10(); //now we have all the data we need

                        double calculatedLevel = double.NaN;

                        bool isPresentationTypeVoiceOrSpeechAlert;
                        string tempAdjustmentName = ((HIABeepTonesLevelAdjustmentBase)instrument.Adjustments[adjustmentName]).GetFrequencyAdjustmentPairedName();
                        if (instrument.Adjustments[tempAdjustmentName] == null)
                        {
                            isPresentationTypeVoiceOrSpeechAlert = true;
                        }
                        else
                        {
                            isPresentationTypeVoiceOrSpeechAlert = (instrument.Adjustments[tempAdjustmentName] as IPresentationAdjustment).CurrentPresentationType == IndicatorPresentationType.VOICE
                                                                    || (instrument.Adjustments[tempAdjustmentName] as IPresentationAdjustment).CurrentPresentationType == IndicatorPresentationType.SPEECH_ALERT;
                        }

                        // Mean of the SPL-converted thresholds at 500, 1000 and 2000 Hz. The curve
                        // values are truncated to long before conversion, so 42.7 dB HL is treated
                        // as 42.
                        double audiogramLTASS = (Corrections.FromHLToSPL(500L, (long)(responseCurveForSide[500]))
                                               + Corrections.FromHLToSPL(1000L, (long)(responseCurveForSide[1000]))
                                               + Corrections.FromHLToSPL(2000L, (long)(responseCurveForSide[2000]))) / 3.0d;

                        if (isPresentationTypeVoiceOrSpeechAlert)
                        {
                            // Voice and speech-alert presentations use the smaller offset and
                            // floor. Example: an average of 50 dB SPL gives max(80, 75) = 80; an
                            // average of 30 gives the floor of 75.
                            calculatedLevel = Math.Max(audiogramLTASS + LEVEL_OFFSET_THRESHOLD_TONE, TONE_MIN_LEVEL);
                        }
                        else
                        {
                            // Tone presentations use the larger offset and floor. Example: an
                            // average of 50 gives max(95, 85) = 95; an average of 30 gives 85.
                            calculatedLevel = Math.Max(audiogramLTASS + LEVEL_OFFSET_THRESHOLD_SPEECH, SPEECH_MIN_LEVEL);
                        }

                        //While the table above indicates that all alerts should use LTASS for speech or max
                        //tone across all frequencies for tone, we will not design for all tones. We have opted
                        //for providing two sets of tone controls: one tied to 500Hz for voice and one tied to
                        //all frequencies for tone. This overwrites the spec above.
                        switch (adjustmentName)
                        {
                            case StandardHIAAdjustmentNames.VOLUME_CONTROL_BEEP_TONES_LEVEL:
                                // Only VOICE reaches this override; SPEECH_ALERT keeps the
                                // averaged level. When the paired frequency adjustment is missing,
                                // the flag defaults to true and the override applies.
                                if (isPresentationTypeVoiceOrSpeechAlert && (instrument.Adjustments[tempAdjustmentName] == null || (instrument.Adjustments[tempAdjustmentName] as IPresentationAdjustment).CurrentPresentationType != IndicatorPresentationType.SPEECH_ALERT))
                                {
                                    calculatedLevel = Math.Max(Corrections.FromHLToSPL(500L, (long)(responseCurveForSide[500])) + LEVEL_OFFSET_THRESHOLD_TONE, TONE_MIN_LEVEL);
                                }
                                break;
                            case StandardHIAAdjustmentNames.MEMORY_CHANGE_BEEP_TONES_LEVEL:
                            case StandardHIAAdjustmentNames.SHUTDOWN_TONE_LEVEL:
                                if (isPresentationTypeVoiceOrSpeechAlert)
                                {
                                    // Memory-change and shutdown tones in voice or speech-alert
                                    // mode key off 1000 Hz alone, with the same +30 and 75 floor.
                                    calculatedLevel = Math.Max((Corrections.FromHLToSPL(1000L, (long)(responseCurveForSide[1000])) + LEVEL_OFFSET_THRESHOLD_TONE), TONE_MIN_LEVEL);
                                }
                                break;
                            default:
                                break;
                        }

                        // adjust for pediatric groups
                        switch (pediatricGroup)
                        {
                            case PediatricGroup.Group1:
                                if (adjustmentName == StandardHIAAdjustmentNames.POWER_ON_BEEP_TONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.DTMF_UNLOCK_BEEP_TONE_LEVEL)
                                {
                                    calculatedLevel = 10;
                                }
                                break;
                            case PediatricGroup.Group2:
                                if (adjustmentName == StandardHIAAdjustmentNames.LOW_BATTERY_BEEPTONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.SHUTDOWN_TONE_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.POWER_ON_BEEP_TONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.DTMF_UNLOCK_BEEP_TONE_LEVEL)
                                {
                                    calculatedLevel = 10;
                                }
                                break;
                            case PediatricGroup.Group3:
                                if (adjustmentName == StandardHIAAdjustmentNames.MEMORY_CHANGE_BEEP_TONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.TELEPHONE_BEEP_TONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.LOW_BATTERY_BEEPTONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.SHUTDOWN_TONE_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.POWER_ON_BEEP_TONES_LEVEL
                                    || adjustmentName == StandardHIAAdjustmentNames.DTMF_UNLOCK_BEEP_TONE_LEVEL)
                                {
                                    calculatedLevel = 10;
                                }
                                break;
                            default:
                                break;
                        }

                        if (instrument.Adjustments[adjustmentName] != null)
                        {
                            // The taper snaps the computed dB value to the nearest available
                            // position, so the stored level can differ from calculatedLevel.
                            instrument.Adjustments[adjustmentName].Position = instrument.Adjustments[adjustmentName].Taper.FindNearestPositionForValue(calculatedLevel);
                        }
                    }
                }
            }

            // Returns false only when a single named adjustment is missing on the legacy path. The
            // fan-out ignores the results of the individual calls.
            return true;
        }

        #endregion //user beep tone adjustments related functions

        #region environment related functions

        public static void SetCommonEnvironmentFlags(HIAInstrument hiaInstrument, int memoryIndex)
        {
            MemoryTypeID fwMemory = GetFirmwareMemory(memoryIndex);
            List<IAdjustment> adjustmentsToCkeck = new List<IAdjustment>();
            List<IAdjustment> beamformingAdjustmentsToCheck = new List<IAdjustment>();
            List<IAdjustment> directionalSpeechEnhancementAdjustmentsToCheck = new List<IAdjustment>();
            List<IAdjustment> oninaAdjustmentsToCheck = new List<IAdjustment>();

            IMemory memory = hiaInstrument.GetMemory(memoryIndex);
            if (memory.Adjustments[StandardHIAAdjustmentNames.WIND_NOISE_GAIN_REDUCTION] != null)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.WIND_NOISE_GAIN_REDUCTION]);
                beamformingAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.WIND_NOISE_GAIN_REDUCTION]);
                oninaAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.WIND_NOISE_GAIN_REDUCTION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.MACHINE_NOISE_GAIN_REDUCTION] != null)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.MACHINE_NOISE_GAIN_REDUCTION]);
                beamformingAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.MACHINE_NOISE_GAIN_REDUCTION]);
                oninaAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.MACHINE_NOISE_GAIN_REDUCTION]);
            }
            // Noise-only, other-speech, quiet, expansion and noise management count toward the
            // noise flag only on non-ZERO firmware. Wind, machine, own speech, single-mic and
            // music count on all firmware.
            if (memory.Adjustments[StandardHIAAdjustmentNames.NOISE_ONLY_GAIN_REDUCTION] != null && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.ZERO)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.NOISE_ONLY_GAIN_REDUCTION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.OTHER_SPEECH_GAIN_REDUCTION] != null && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.ZERO)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.OTHER_SPEECH_GAIN_REDUCTION]);
                directionalSpeechEnhancementAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.OTHER_SPEECH_GAIN_REDUCTION]);
                oninaAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.OTHER_SPEECH_GAIN_REDUCTION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.QUIET_GAIN_REDUCTION] != null && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.ZERO)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.QUIET_GAIN_REDUCTION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.EXPANSION] != null && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.ZERO)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.EXPANSION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.NOISE_MANAGEMENT] != null && hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.ZERO)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.NOISE_MANAGEMENT]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.OWN_SPEECH_GAIN_REDUCTION] != null)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.OWN_SPEECH_GAIN_REDUCTION]);
                oninaAdjustmentsToCheck.Add(memory.Adjustments[StandardHIAAdjustmentNames.OWN_SPEECH_GAIN_REDUCTION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.SINGLE_MIC_NOISE_REDUCTION] != null)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.SINGLE_MIC_NOISE_REDUCTION]);
            }
            if (memory.Adjustments[StandardHIAAdjustmentNames.MUSIC_ADAPTATION] != null)
            {
                adjustmentsToCkeck.Add(memory.Adjustments[StandardHIAAdjustmentNames.MUSIC_ADAPTATION]);
            }

            // set the  Noise on/off
            if (adjustmentsToCkeck.Count > 0)
            {
                bool isNoiseEnvironmentEnabled = false;
                foreach (IAdjustment adjustment in adjustmentsToCkeck)
                {
                    // The flag is on if any listed adjustment is away from position 0. When no
                    // adjustment exists, the parameter is not written at all.
                    isNoiseEnvironmentEnabled |= (adjustment.Position != 0);
                }

                hiaInstrument.SetParamValue(fwMemory, ParamIdentifier.EXP_NOISE_ENVIRONMENT_ENABLE, 0, isNoiseEnvironmentEnabled ? 1 : 0, false);
            }

            // Need to send highest position to FW
            if (hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware == Firmware.ZERO)
            {
                if (beamformingAdjustmentsToCheck.Count > 0)
                {
                    bool isBeamFormingEnabled = false;
                    foreach (IAdjustment adjustment in beamformingAdjustmentsToCheck)
                    {
                        isBeamFormingEnabled |= (adjustment.Position != 0);
                    }

                    hiaInstrument.SetParamValue(fwMemory, ParamIdentifier.EXP_BEAMFORMING_ENABLE, 0, isBeamFormingEnabled ? 1 : 0, false); // the HIGH_POS will always send 0 for non evanston hardware

                    // The second channel is written only when the parameter defines it.
                    if (hiaInstrument.GetParamDefinition(fwMemory, ParamIdentifier.EXP_BEAMFORMING_ENABLE, 1) != null)
                    {
                        hiaInstrument.SetParamValue(fwMemory, ParamIdentifier.EXP_BEAMFORMING_ENABLE, 1, isBeamFormingEnabled ? 1 : 0, false); // LOW_POS
                    }
                }

                if (directionalSpeechEnhancementAdjustmentsToCheck.Count > 0)
                {
                    bool isDirectionalSpeechEnhancementEnabled = false;
                    foreach (IAdjustment adjustment in directionalSpeechEnhancementAdjustmentsToCheck)
                    {
                        isDirectionalSpeechEnhancementEnabled |= (adjustment.Position != 0);
                    }

                    hiaInstrument.SetParamValue(fwMemory, ParamIdentifier.EXP_DIRECTIONAL_SPEECH_ENABLE, 0, isDirectionalSpeechEnhancementEnabled ? 1 : 0, false);
                }

                if (oninaAdjustmentsToCheck.Count > 0)
                {
                    bool isOninaEnabled = false;
                    foreach (IAdjustment adjustment in oninaAdjustmentsToCheck)
                    {
                        isOninaEnabled |= (adjustment.Position != 0);
                    }

                    hiaInstrument.SetParamValue(fwMemory, ParamIdentifier.EXP_IO_NOISE_ENABLE, 0, isOninaEnabled ? 1 : 0, false);
                }
            }
        }
        #endregion //environment related functions

        #region SelfDiagnosis
        /// <summary>
        /// Clears out the self diagnosis values, removing the flags and values reported by the instrument
        /// when the test occurred.  The controlling enable parameters are not reset.
        /// </summary>
        /// <param name="hiaInstrument">The instrument upon which to clear out the self diagnosis data</param>
        public static void ClearSelfDiagnosisData(HIAInstrument hiaInstrument)
        {
            // If self-diagnosis is not supported, then there's nothing to do here.
            if (!hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SELF_DIAGNOSIS))
            {
                return;
            }

            // All parameters that are part of SelfDiagnosis and do not control whether or not the self-diagnosis
            // occurs will be reset back to their default values here.
            EngineeringInstrument instrument = (EngineeringInstrument)hiaInstrument;
            foreach (IParamDefinition parameterDefinition in
                instrument.FirmwareData.GetParameterCollection(MemoryTypeID.SELF_DIAGNOSIS).ParameterDefinitionList)
            {
                // Enable and test-configuration parameters are kept; only the reported results
                // return to their defaults.
                if (parameterDefinition.ParameterIdentifier != ParamIdentifier.EXP_SELFDIAG_ENABLE &&
                    parameterDefinition.ParameterIdentifier != ParamIdentifier.EXP_SELFDIAG_IMPEDANCE &&
                    parameterDefinition.ParameterIdentifier != ParamIdentifier.EXP_SELFDIAG_MAG_REC &&
                    parameterDefinition.ParameterIdentifier != ParamIdentifier.EXP_SELFDIAG_AUTOREC_UPPER_FREQ &&
                    parameterDefinition.ParameterIdentifier != ParamIdentifier.EXP_SELFDIAG_SHIELD_DETECT)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SELF_DIAGNOSIS,
                                                parameterDefinition.ParameterIdentifier,
                                                (int)parameterDefinition.Channel,
                                                parameterDefinition.Default,
                                                false);
                }
            }
        }
        #endregion //SelfDiagnosis

        #region Crossover logic

        public static void SetCrossoverPosition(int memoryIndex, IFittingMdaV1 fittingV1, int position)
        {
            // Crossover is always stored and read on channel 0 of the memory.
            fittingV1.SetMemoryCrossover(memoryIndex, 0, position);
        }

        public static int GetCrossoverPosition(int memoryIndex, IFittingMdaV1 fittingV1)
        {
            return fittingV1.GetMemoryCrossover(memoryIndex, 0);
        }
        #endregion //Crossover logic

        
        #region Kneepoint Raising Logic (KPR)
        public static double CalculateGHI(double loudInput, double loudGain, double compressionThreshhold, double noiseManagementThreshold, double gLO)
        {
            double gHI = 0;
            // Slope of the gain line between the loud-input point and the compression threshold,
            // in dB gain per dB input. Loud input equal to the compression threshold divides by
            // zero; in double math that yields infinity or NaN, not an exception.
            double deltaGainPerDeltaInputLevel = (gLO - loudGain) /
                                                 (compressionThreshhold - loudInput);
            // Straight-line extrapolation through (compressionThreshhold, gLO) evaluated at the
            // noise management threshold. Example: loud input 80, loud gain 10, threshold 50, gLO
            // 25 gives slope -0.5, so at 60 the result is -30 + 50 = 20 dB.
            gHI = deltaGainPerDeltaInputLevel * noiseManagementThreshold +
                  (gLO - deltaGainPerDeltaInputLevel * compressionThreshhold);
            return gHI;
        }
        #endregion //Kneepoint Raising Logic (KPR)

        public static int VoteOnPosition(int[] positions)
        {
            // Starting at -1 means a negative-only or empty array wins nothing and -1 is returned.
            int highestPosition = -1;
            int winningIndex = -1;

            for (int i = 0; i < positions.Length; i++)
            {
                // Strict greater-than keeps the first index on ties, so {2, 5, 5} returns 1.
                if (positions[i] > highestPosition)
                {
                    highestPosition = positions[i];
                    winningIndex = i;
                }
            }

            return winningIndex;
        }
    }
}
