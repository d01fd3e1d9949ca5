using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using MemoryTypeIDs = Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using ParamIDs = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This class contains common functions that can be used to calculate adjustment 
    /// position adjustments such as Mute Ramp Threshold, min/max levels, etc
    /// </summary>
    public partial class CommonAdjustmentFunctions
    {
        /// <summary>
        /// This method calculates the range of the digital volume control adjustment based
        /// on the current position of another adjustment
        /// </summary>
        /// <param name="hia">Current instrument</param>
        /// <param name="adj">Adjustment to calulate digital volume range</param>
        /// <param name="e">Event args containing position back from adjustment</param>
        public static void SetDigitalVCRangeFromPosition(HIAInstrument hia, HIAAdjustmentBase adj, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var dvc = hia.Adjustments["DigitalVolumeControl"] as HIADigitalVolumeControlAdjustment;
            var pvc = hia.Adjustments["PhysicalVolumeControl"] as HIAPhysicalVolumeControlAdjustment;
            var dtmfvc = hia.Adjustments["DTMFVolumeControl"] as HIADTMFVolumeControlAdjustment;
            var csvc = hia.Adjustments["CapSwitchVolumeControl"] as HIACapSwitchVolumeControlAdjustment;
            var dvcRange = hia.Adjustments["DigitalVCRange"] as HIADigitalVCRange;
            var attAdj = hia.Adjustments["VolumeControlAttenuationLimit"] as HIAVolumeControlAttenuationLimitAdjustment;
            var baseTaper = firmwareVolumeControlTaper;

            // This is true only for fitting MDAs of version 2 that report
            // FunctionsLikeDigitalRotaryVC. It switches to the digital taper here and suppresses
            // the cap switch tone handling below.
            bool allowsDigitalRotaryToBeSynced =
                hia.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)hia.FittingMDA).FunctionsLikeDigitalRotaryVC;

            // Use the digital VC taper where a digital control is present
            if (dvc != null || csvc != null || (attAdj != null && !hia.Definition.SupportsCircuitFeature(CircuitFeatures.FirmwareControlledDigitalVC)) || hia.Definition.SupportsAudiologyFeature(AudiologyFeature.NumericDigitalVC) || allowsDigitalRotaryToBeSynced || hia.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalRangeIncreaseEnabled))
            {
                // baseTaper keeps the firmware taper unless one of the digital-VC conditions above
                // holds. Every position below is an index into whichever taper was chosen.
                baseTaper = GetDigitalVolumeControlTaper(hia);
            }

            int rangePosition = 0;
            double rangeMinPositionValue = 0;
            if (adj is HIACapSwitchVolumeControlAdjustment)
            {
                rangePosition = (dvcRange != null) ? dvcRange.Position : 0;
                // The new cap switch position is converted to its taper value and then to the
                // nearest position in baseTaper, so both controls refer to one scale.
                rangeMinPositionValue = baseTaper.FindNearestPositionForValue(csvc.Taper[e.NewPosition]);
            }
            else if (adj is HIADigitalVCRange)
            {
                rangePosition = e.NewPosition;
                rangeMinPositionValue =
                    hia.GetParamValue(MemoryTypeIDs.Current, ParamIDs.VolumeControlAttenuator, 0);
            }
            else if (adj is HIADigitalVolumeControlAdjustment)
            {
                rangePosition = (dvcRange != null) ? dvcRange.Position : 0;
                rangeMinPositionValue = baseTaper.FindNearestPositionForValue(dvc.Taper[e.NewPosition]);
            }
            else if (adj is HIADTMFVolumeControlAdjustment)
            {
                rangePosition = (dvcRange != null) ? dvcRange.Position : 0;
                rangeMinPositionValue = baseTaper.FindNearestPositionForValue(dtmfvc.Taper[e.NewPosition]);
            }
            else if (adj is HIADTMFVolumeControlEnabledAdjustment)
            {
                rangePosition = (dvcRange != null) ? dvcRange.Position : 0;
                rangeMinPositionValue =
                    hia.GetParamValue(MemoryTypeIDs.Current, ParamIDs.VolumeControlAttenuator, 0);            
            }
            else if (adj is HIAPhysicalVolumeControlAdjustment)
            {
                // A physical VC always uses the widest range, the last DigitalVCRange position,
                // rather than the range currently selected.
                rangePosition = (dvcRange != null) ? dvcRange.Taper.Count - 1 : 0;
                rangeMinPositionValue = baseTaper.FindNearestPositionForValue(pvc.Taper[e.NewPosition]);
            }
            else if (adj is HIAPhysicalVolumeControlEnabledAdjustment)
            {
                rangePosition = (dvcRange != null) ? dvcRange.Taper.Count - 1 : 0;
                rangeMinPositionValue =
                    hia.GetParamValue(MemoryTypeIDs.Current, ParamIDs.VolumeControlAttenuator, 0);
            }
            else
            {
                rangePosition = (dvcRange != null) ? dvcRange.Position : 0;
                rangeMinPositionValue =
                    hia.GetParamValue(MemoryTypeIDs.Current, ParamIDs.VolumeControlAttenuator, 0);
            }

            // Both branches of rangeMinPositionValue end up as an index into baseTaper, truncated
            // by the int cast. newAttenuationSetting is the taper value at that index, and the
            // whole range is centred on it.
            double newAttenuationSetting = baseTaper[(int)rangeMinPositionValue];

            // With no DigitalVCRange adjustment the range width defaults to 32, or to 40 when an
            // enabled physical VC is present. Half of it sits on each side of the current
            // attenuation. For example, a width of 32 puts the maximum 16 above the current
            // setting and the minimum 32 below that maximum.
            double dvcRangeValue = (dvcRange != null) ? dvcRange.Taper[rangePosition] : 32;
            if (dvcRange == null && pvc != null && pvc.Enabled)
            {
                dvcRangeValue = 40;
            }

            double dvcRangeValueOffset = dvcRangeValue / 2;

            // The maximum is snapped to the nearest taper position, so maxVolume can differ from
            // attenuation + offset by up to half a taper step.
            double maxVolumePositionValue = baseTaper.FindNearestPositionForValue(newAttenuationSetting + dvcRangeValueOffset);
            double maxVolume = baseTaper[(int)maxVolumePositionValue];

            double minVolumePositionValue = 0;
            if (csvc == null && !hia.Definition.SupportsAudiologyFeature(AudiologyFeature.NumericDigitalVC) &&
                !hia.Definition.SupportsAudiologyFeature(AudiologyFeature.RoundedVolumeControlAnswers) &&
                (hia.UserControlManager.IsAnalogRotaryVolumeControlEnabled ||
                    !hia.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.MateAndElite)))
            {
                // On this path the minimum is measured from the snapped maximum rather than from
                // the attenuation, so the span stays exactly dvcRangeValue when the taper holds
                // that value.
                minVolumePositionValue = baseTaper.FindNearestPositionForValue(maxVolume - dvcRangeValue);
                // The check compares doubles for exact equality. Any taper step that does not land
                // exactly on maxVolume - dvcRangeValue triggers the fallback below.
                if (baseTaper[(int)minVolumePositionValue] != (maxVolume - dvcRangeValue))
                {
                    // No exact value found, start from the lowest position
                    minVolumePositionValue = 1;
                    // In the fallback the range is anchored at position 1 and the maximum is
                    // recomputed one full range width above it, so the span is kept but no longer
                    // centred on the current attenuation.
                    maxVolumePositionValue = baseTaper.FindNearestPositionForValue(baseTaper[(int)minVolumePositionValue] + dvcRangeValue);
                }
            }
            else
            {
                // When an attenuation-limit adjustment exists, its value sets the lower bound
                // instead of half the range width.
                if (attAdj != null)
                {
                    minVolumePositionValue = baseTaper.FindNearestPositionForValue(newAttenuationSetting + attAdj.Value);
                }
                else
                {
                    minVolumePositionValue = baseTaper.FindNearestPositionForValue(newAttenuationSetting - dvcRangeValueOffset);
                }
                // Position 0 is never used as the minimum; the lowest minimum written is 1.
                minVolumePositionValue = Math.Max(1, minVolumePositionValue);
            }

            // Instruments with ModifiedVCTaper get only the minimum written. The maximum stays at
            // whatever the instrument already holds.
            if (hia.Definition.SupportsAudiologyFeature(AudiologyFeature.ModifiedVCTaper))
            {
                hia.SetParamValue(
                    MemoryTypeIDs.Single,
                    ParamIDs.VOLUME_RANGE_CONTROL_MIN,
                    minVolumePositionValue);
            }
            else
            {
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VOLUME_RANGE_CONTROL_MAX, maxVolumePositionValue);
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VOLUME_RANGE_CONTROL_MIN, minVolumePositionValue);
            }

            if (dtmfvc == null)
            {
                return;
            }

            // The names are crossed on purpose. The loudest value (max) maps to the lower DTMF
            // index and the quietest (min) to the higher one. Because of that, the allowed window
            // below is tempMinPositionIndex..tempMaxPositionIndex inclusive.
            int tempMinPositionIndex = dtmfvc.Taper.FindNearestPositionForValue(baseTaper[(int)maxVolumePositionValue]);
            int tempMaxPositionIndex = dtmfvc.Taper.FindNearestPositionForValue(baseTaper[(int)minVolumePositionValue]);

            // The array is sized from the DTMF taper and then shared with the digital and cap
            // switch tapers. Those tapers are assumed to have the same position count.
            bool[] dtmfEnabledStates = new bool[dtmfvc.Taper.Count];
            for (int i = 0; i < dtmfvc.Taper.Count; i++)
            {
                if (i > tempMaxPositionIndex || i < tempMinPositionIndex)
                {
                    dtmfEnabledStates[i] = false;
                }
                else
                {
                    dtmfEnabledStates[i] = true;
                }
            }

            // The same array instance is assigned to every taper, so a later change to one taper's
            // states is seen by the others.
            dtmfvc.Taper.EnabledStates = dtmfEnabledStates;
            if (dvc != null)
            {
                dvc.Taper.EnabledStates = dtmfEnabledStates;
            }
            if (csvc != null)
            {
                csvc.Taper.EnabledStates = dtmfEnabledStates;
            }
            if (dtmfvc != null && allowsDigitalRotaryToBeSynced)
            {
                dtmfvc.Taper.EnabledStates = dtmfEnabledStates;
            }
        }

        /// <summary>
        /// Synchs the beep tones with Volume Control Beep Tones Enabled
        /// for Tatra firmware and related platforms.
        /// </summary>
        /// <param name="hi">The instrument</param>
        public static void TatraSyncVCBeepToneAdjustments(HIAInstrument hi)
        {
            // When firmware owns the beep tones, or the beep tone adjustment is asymmetrical, no
            // beep parameter is written here.
            if (hi.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneManagedByFW) ||
                hi.Definition.SupportsAudiologyFeature(AudiologyFeature.AsymmetricalVCBeepToneAdjustment))
            {
                // Beep tone manged by FW means that the beep tone level is always
                // driven by the online translation layers, not by this sync method
                return;
            }

            // No physical VC, or the DTMF VC is enabled
            if ((hi.Adjustments["PhysicalVolumeControl"] == null)
                || (hi.Adjustments["DTMFVolumeControlEnabled"] != null && hi.Adjustments["DTMFVolumeControlEnabled"].Value == 1))
            {
                // The beep tone position is written as the enable value of every click and tone
                // parameter. A position of 0 turns them all off.
                double vcBeepTonesPosition = hi.Adjustments["VolumeControlBeepTonesEnabled"].Position;
                // Set VC Physical beep through adjust
                hi.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VolumeControlClickEnabled, vcBeepTonesPosition);
                // Set software beep tone enabled
                hi.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VOLUME_CTR_TONE_EN, vcBeepTonesPosition);

                // Set VC Digital beep through adjust if the part required this parameter
                if (hi.Definition.SupportsCircuitFeature(CircuitFeatures.ModVolCtrl2ClickEnabled))
                {
                    hi.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VCClickEnabled, vcBeepTonesPosition);
                    hi.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VC_Digital_Click, vcBeepTonesPosition);
                }
            }
            else
            {
                // Set VC Physical beep through adjust
                hi.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VolumeControlClickEnabled, 0);
                // Set software beep tone enabled
                hi.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VOLUME_CTR_TONE_EN, 0);
            }
        }

        /// <summary>
        /// This is a convenience function that will call SetCapSwitchVCToneIndex method. It will get
        /// the current position from the cap switch (or DTMF as a fallback if the instrument is a
        /// Legacy instrument) and use that in the function call.
        /// </summary>
        /// <param name="hia">Current instrument</param>
        public static void SetCapSwitchVCToneIndex(HIAInstrument hia)
        {
            // A digital rotary-like fitting skips cap switch tone handling completely.
            bool allowsDigitalRotaryToBeSynced = hia.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)hia.FittingMDA).FunctionsLikeDigitalRotaryVC;

            // Only set these params if a CSVC or Digital VC is present.
            if ((hia.Adjustments["CapSwitchVolumeControl"] == null && !hia.Definition.SupportsAudiologyFeature(AudiologyFeature.NumericDigitalVC)) || allowsDigitalRotaryToBeSynced)
            {
                return;
            }

            int position;
            if (hia.Adjustments["CapSwitchVolumeControl"] != null)
            {
                position = hia.Adjustments["CapSwitchVolumeControl"].Position;
            }
            else
            {
                // Without a cap switch this path is reached only with NumericDigitalVC, and the
                // DTMF control's position stands in.
                position = hia.Adjustments["DTMFVolumeControl"].Position;
            }

            // New, old and attempted positions are all the current position, so the tones are
            // chosen as if no movement happened.
            AdjustmentPositionChangeAttemptedEventArgs e = new AdjustmentPositionChangeAttemptedEventArgs(position, position, position);
            SetCapSwitchVCToneIndex(hia, e);
        }

        /// <summary>
        /// This function sets the VC Increase/Decrease Beep Tone indexes for the specific firmware
        /// based on the position of the cap switch.
        /// </summary>
        /// <param name="hia">Current instrument</param>
        /// <param name="e">Event args containing the new position of the cap switch</param>
        public static void SetCapSwitchVCToneIndex(HIAInstrument hia, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            bool allowsDigitalRotaryToBeSynced =
                hia.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)hia.FittingMDA).FunctionsLikeDigitalRotaryVC;

            // Only set these params if a CSVC or Digital VC is present.
            if ((hia.Adjustments["CapSwitchVolumeControl"] == null && !hia.Definition.SupportsAudiologyFeature(AudiologyFeature.NumericDigitalVC)) || allowsDigitalRotaryToBeSynced)
            {
                return;
            }

            // mid is the number of positions next to each end that get the end-region tones. It is
            // 2 normally and 1 for a two-level switch configuration.
            int mid = 2;

            // A two level switch configuration uses a smaller middle range
            if (hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.VCSwitchConfig, 1) != null &&
                hia.GetParamValue(MemoryTypeIDs.Single, ParamIDs.VCSwitchConfig, 1) == 2)
            {
                mid = 1;
            }

            // If no CSVC, then this will be digital VC only
            IAdjustment csvc = hia.Adjustments["CapSwitchVolumeControl"];
            // When there is no cap switch, the DTMF control supplies MaxPosition for the min-end
            // bands.
            if (csvc == null)
            {
                csvc = hia.Adjustments["DTMFVolumeControl"];
            }

            if (csvc == null)
            {
                return;
            }

            // This constant 1 is written as the warn and delay enable for increase and
            // sudden-amplitude tones whenever those parameters exist.
            double maxHLeveldB = 1.0;

            // vcUsed2 is 1 only for ModifiedCapSwitchVC instruments, and vcMiddleUsed is 1 unless
            // NoAlertTones is set.
            bool useModifiedVCLogic = hia.Definition.SupportsAudiologyFeature(AudiologyFeature.ModifiedCapSwitchVC);
            double vcUsed2 = 0.0;
            if (useModifiedVCLogic)
            {
                vcUsed2 = 1.0;
            }

            bool useNoAlerts = hia.Definition.SupportsAudiologyFeature(AudiologyFeature.NoAlertTones);
            double vcMiddleUsed = 0.0;
            if (!useNoAlerts)
            {
                vcMiddleUsed = 1.0;
            }

            hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.SOFTWARE_BEEP_TONE_ENABLE_ANYRANGE, vcUsed2);
            hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.CONFIGURATION_TONE_ENABLE, vcMiddleUsed);
            hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VC_CONFIG_ANYRANGE, vcUsed2);
            hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.CONFIG_TONE, vcMiddleUsed);
            hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.AE_CONFIG_TONE_ANYRANGE, vcUsed2);
            hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.AE_CONFIG_TONE, vcMiddleUsed);

            // Each pair is written only when both parameters are defined for the instrument, so
            // the pair is never left half updated.
            if (hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.PTC_SUDDEN_AMPLITUDE_INCREASE_TONE_ENABLE, 0) != null &&
            hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.PTC_SUDDEN_AMPLITUDE_INCREASE_DELAY_ENABLE, 0) != null)
            {
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.PTC_SUDDEN_AMPLITUDE_INCREASE_TONE_ENABLE, vcUsed2);
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.PTC_SUDDEN_AMPLITUDE_INCREASE_DELAY_ENABLE, maxHLeveldB);
            }

            if (hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.VC_INCREASE_CONF, 0) != null &&
            hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.VC_INCREASE_WARN, 0) != null)
            {
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VC_INCREASE_CONF, vcUsed2);
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VC_INCREASE_WARN, maxHLeveldB);
            }

            if (hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.VC_DECREASE_CONF, 0) != null &&
            hia.GetParamDefinition(MemoryTypeIDs.Single, ParamIDs.VC_DECREASE_WARN, 0) != null)
            {
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VC_DECREASE_CONF, vcUsed2);
                hia.SetParamValue(MemoryTypeIDs.Single, ParamIDs.VC_DECREASE_WARN, vcMiddleUsed);
            }

            ParamIdentifier paramIndex;
            double levelValue, paramValue;

            // Max Beep
            paramIndex = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMaxBeepTonesIndex");
            // A value of -1 marks a parameter the firmware lacks. When either of the pair is -1,
            // the tone is left untouched.
            ParamIdentifierAcoustic paramLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMaxBeepTonesLevel");
            if (paramIndex != (ParamIdentifier)(-1) && (int)paramLevel != -1)
            {
                // if the VC is set to max VC
                if (e.NewPosition == 0)
                {
                    levelValue = useNoAlerts ? 19 : (useModifiedVCLogic ? 14 : 8);
                }
                else if (e.NewPosition <= mid)
                {
                    levelValue = useNoAlerts ? 19 : (useModifiedVCLogic ? 15 : 2);
                }
                else
                {
                    levelValue = useNoAlerts ? 19 : (useModifiedVCLogic ? 16 : 7);
                }
                // Only write the value if it has to change
                if (hia.GetParamValue(MemoryTypeIDs.Single, paramIndex) != levelValue)
                {
                    // The level is read before the index is written and then written back, so
                    // changing the tone index keeps the level it had.
                    paramValue = hia.GetParamValue(MemoryTypeIDs.Single, paramLevel, 0);
                    hia.SetParamValue(MemoryTypeIDs.Single, paramIndex, levelValue);
                    hia.SetParamValue(MemoryTypeIDs.Single, paramLevel, 0, paramValue);
                }
            }

            // Increase Beep
            paramIndex = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCIncreaseBeepTonesIndex");
            paramLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCIncreaseBeepTonesLevel");
            if (paramIndex != (ParamIdentifier)(-1) && (int)paramLevel != -1)
            {
                // if the VC is set to max VC
                if (e.NewPosition == 0)
                {
                    levelValue = useModifiedVCLogic ? 14 : 8;
                }
                else if (e.NewPosition <= mid)
                {
                    levelValue = useModifiedVCLogic ? 15 : 2;
                }
                else
                {
                    levelValue = useModifiedVCLogic ? 10 : 6;
                }

                // Only write the value if it has to change
                if (hia.GetParamValue(MemoryTypeIDs.Single, paramIndex) != levelValue)
                {
                    paramValue = hia.GetParamValue(MemoryTypeIDs.Single, paramLevel, 0);
                    hia.SetParamValue(MemoryTypeIDs.Single, paramIndex, levelValue);
                    hia.SetParamValue(MemoryTypeIDs.Single, paramLevel, 0, paramValue);
                }
            }

            // Volume control beep
            paramIndex = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VolumeControlBeepTonesIndex");
            paramLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VolumeControlBeepTonesLevel");
            if (paramIndex != (ParamIdentifier)(-1) && (int)paramLevel != -1)
            {
                // If the position is at either end, set it to the higher level
                if (e.NewPosition == 0 || e.NewPosition == csvc.MaxPosition)
                {
                    levelValue = useNoAlerts ? 18 : (useModifiedVCLogic ? 14 : 8);
                }
                // if between max and min, set it to a lower level
                else
                {
                    levelValue = useNoAlerts ? 18 : (useModifiedVCLogic ? 9 : 5);
                }

                // Only write the value if it has to change
                if (hia.GetParamValue(MemoryTypeIDs.Single, paramIndex) != levelValue)
                {
                    paramValue = hia.GetParamValue(MemoryTypeIDs.Single, paramLevel, 0);
                    hia.SetParamValue(MemoryTypeIDs.Single, paramIndex, levelValue);
                    hia.SetParamValue(MemoryTypeIDs.Single, paramLevel, 0, paramValue);
                }
            }

            // Decrease Beep
            paramIndex = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCDecreaseBeepTonesIndex");
            // The tone is chosen before the parameters are checked. The -1 and definition checks
            // below decide whether anything is written.
            paramLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCDecreaseBeepTonesLevel");
            {
                // Min Position
                if (e.NewPosition == csvc.MaxPosition)
                {
                    levelValue = useModifiedVCLogic ? 14 : 8;
                }
                else if (e.NewPosition >= csvc.MaxPosition - mid)
                {
                    levelValue = useModifiedVCLogic ? 13 : 9;
                }
                else
                {
                    levelValue = useModifiedVCLogic ? 8 : 4;
                }

                if (paramIndex != (ParamIdentifier)(-1) && (int)paramLevel != -1
                    && hia.GetParamDefinition(MemoryTypeIDs.Single, paramIndex, 0) != null && hia.GetParamDefinition(MemoryTypeIDs.Single, (ParamIdentifier)paramLevel, 0) != null)
                {
                    // Only write the value if it has to change
                    if (hia.GetParamValue(MemoryTypeIDs.Single, paramIndex) != levelValue)
                    {
                        paramValue = hia.GetParamValue(MemoryTypeIDs.Single, paramLevel, 0);
                        hia.SetParamValue(MemoryTypeIDs.Single, paramIndex, levelValue);
                        hia.SetParamValue(MemoryTypeIDs.Single, paramLevel, 0, paramValue);
                    }
                }
            }

            // Min Beep
            paramIndex = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMinBeepTonesIndex");
            paramLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMinBeepTonesLevel");
            {
                // Min Position
                if (e.NewPosition == csvc.MaxPosition)
                {
                    levelValue = useNoAlerts ? 17 : (useModifiedVCLogic ? 14 : 8);
                }
                else if (e.NewPosition >= csvc.MaxPosition - mid)
                {
                    levelValue = useNoAlerts ? 17 : (useModifiedVCLogic ? 13 : 9);
                }
                else
                {
                    levelValue = useNoAlerts ? 17 : (useModifiedVCLogic ? 12 : 3);
                }

                if (paramIndex != (ParamIdentifier)(-1) && (int)paramLevel != -1
                    && hia.GetParamDefinition(MemoryTypeIDs.Single, paramIndex, 0) != null && hia.GetParamDefinition(MemoryTypeIDs.Single, (ParamIdentifier)paramLevel, 0) != null)
                {
                    // Only write the value if it has to change
                    if (hia.GetParamValue(MemoryTypeIDs.Single, paramIndex) != levelValue)
                    {
                        paramValue = hia.GetParamValue(MemoryTypeIDs.Single, paramLevel, 0);
                        hia.SetParamValue(MemoryTypeIDs.Single, paramIndex, levelValue);
                        hia.SetParamValue(MemoryTypeIDs.Single, paramLevel, 0, paramValue);
                    }
                }
            }

            // Intermediate beep is only set when alert tones are disabled
            if (useNoAlerts)
            {
                // With NoAlertTones the intermediate tone is fixed at index 18 whatever the
                // position.
                paramIndex = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCIntermediateBeepTonesIndex");
                paramLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCIntermediateBeepTonesLevel");
                {
                    if (paramIndex != (ParamIdentifier)(-1) && (int)paramLevel != -1
                    && hia.GetParamDefinition(MemoryTypeIDs.Single, paramIndex, 0) != null && hia.GetParamDefinition(MemoryTypeIDs.Single, (ParamIdentifier)paramLevel, 0) != null)
                    {
                        double tempBeep = hia.GetParamValue(MemoryTypeIDs.Single, paramIndex);
                        levelValue = 18;

                        // Only write the value if it has to change
                        if (tempBeep != levelValue)
                        {
                            paramValue = hia.GetParamValue(MemoryTypeIDs.Single, paramLevel, 0);
                            hia.SetParamValue(MemoryTypeIDs.Single, paramIndex, levelValue);
                            hia.SetParamValue(MemoryTypeIDs.Single, paramLevel, 0, paramValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is a convenience function that will call the SetDigitalVC2GToneIndex without passing in
        /// the event args. It will get the current position of the digital VC.
        /// Since the newPos and oldPos are the same, it will be considered as touch and release.
        /// </summary>
        /// <param name="hia">Current instrument</param>
        public static void SetDigitalVC2GToneIndex(HIAInstrument hia)
        {
            // A null flag is passed through unchanged to the overload below.
            SetDigitalVC2GToneIndex(hia, null);
        }

        /// <summary>
        /// This is a convenience function that will call the SetDigitalVC2GToneIndex without passing in
        /// the event args. It will get the current position of the digital VC.
        /// Since the newPos and oldPos are the same, it will be considered as touch and release.
        /// The vcIncreaseAndDecreaseEnable variable when true will enable the VC increase and decrease sounds
        /// if false it will disable the sounds
        /// </summary>
        /// <param name="hia">Current instrument</param>
        /// <param name="vcIncreaseAndDecreaseEnable">False, to set max, mid and min, true to only set max and mid</param>
        public static void SetDigitalVC2GToneIndex(HIAInstrument hia, bool? vcIncreaseAndDecreaseEnable)
        {
            // Verify that we're on a 2G instrument
            if (!hia.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicVolumeController)
                && !hia.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneManagedByFW))
            {
                return;
            }

            // Instruments with a cap switch are handled by SetCapSwitchVCToneIndex instead, so
            // nothing is done here.
            if (hia.Adjustments["CapSwitchVolumeControl"] != null)
            {
                return;
            }

            if (hia.Adjustments["DigitalVolumeControl"] == null && hia.Adjustments["DTMFVolumeControl"] == null)
            {
                return;
            }

            int position;
            // The digital VC position takes precedence. The DTMF position is used only when there
            // is no digital VC.
            if (hia.Adjustments["DigitalVolumeControl"] != null)
            {
                position = hia.Adjustments["DigitalVolumeControl"].Position;
            }
            else
            {
                position = hia.Adjustments["DTMFVolumeControl"].Position;
            }

            // Passing the same position three times makes the call behave as touch and release
            // with no movement.
            AdjustmentPositionChangeAttemptedEventArgs e = new AdjustmentPositionChangeAttemptedEventArgs(position, position, position);
            SetDigitalVC2GToneIndex(hia, e, vcIncreaseAndDecreaseEnable);
        }
    }
}
