namespace Zenrovio.Dormerex.Audiology.Instrument {

    using Zenrovio.Dormerex.Audiology.Definition;
    using Adjustment = Zenrovio.Dormerex.Audiology.Instrument.InstrumentAdjustment;

    /// <summary>UserControlSynchronizer class</summary>
    public static class UserControlSynchronizer {
        /// <summary><para>summary: will resolve split fitted DRVC related adjustments that
        ///stem from one side having DRVC and the other not</para></summary>
        /// <param name="aidThatFunctionsLikeDRVC"><para>summary: an Audiology Instrument
        ///that has DRVC enabled in the library or versioner and should therefore not
        ///have any DRUC settings</para></param>
        public static void DiscontinueDRVCLikeBehavior(IAudiologyInstrument aidThatFunctionsLikeDRVC) {
            (aidThatFunctionsLikeDRVC.FittingMDA as IFittingMdaV2).FunctionsLikeDigitalRotaryVC = false;

            // Each adjustment is reverted only when it implements IFunctionLikeDRUC. The numbers
            // passed are the positions it is returned to, and they differ per adjustment.
            if (aidThatFunctionsLikeDRVC.Adjustments["DigitalVCRange"] is IFunctionLikeDRUC) {
                (aidThatFunctionsLikeDRVC.Adjustments["DigitalVCRange"] as IFunctionLikeDRUC).StopFunctioningLikeDRUC(2);
            }

            if (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlStepSize] is IFunctionLikeDRUC) {
                (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlStepSize] as IFunctionLikeDRUC).StopFunctioningLikeDRUC(1);
            }

            if (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.ReserveGain] is IFunctionLikeDRUC) {
                (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.ReserveGain] as IFunctionLikeDRUC).StopFunctioningLikeDRUC(2);
            }

            if (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlAttenuationLimit] is IFunctionLikeDRUC) {
                (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlAttenuationLimit] as IFunctionLikeDRUC).StopFunctioningLikeDRUC(1);
            }

            aidThatFunctionsLikeDRVC.UserControlManager.SetUserControlGesturesToFunctionLikeDRVC(false);

            // adding Increase and Decrease indicators back
            aidThatFunctionsLikeDRVC.ReAddIncreasePlusDecreaseVCIndicatorAdjustments();
            // Same order as in the synchronize method: the increase and decrease indicators are
            // added back first, then the tone index is set and the global indicators are
            // recalculated over the restored set.
            aidThatFunctionsLikeDRVC.SetDigitalVC2GToneIndex(true);
            aidThatFunctionsLikeDRVC.IndicatorMgr.RecalcGlobal();
            // The indicator style is restored last, and its current position is passed in, so the
            // style keeps its present setting rather than taking a fixed default.
            if (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle] is IFunctionLikeDRUC) {
                (aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle] as IFunctionLikeDRUC).StopFunctioningLikeDRUC(
                    aidThatFunctionsLikeDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle].Position);
            }
        }

        /// <summary><para>summary: will resolve split fitted digital rotary tinnitus adjustments that
        ///stem from one side having Digital Rotary Tinnitus and the other not
        ///have this capability</para></summary>
        /// <param name="aidFunctioningLikeDigitalRotaryTinnitus"><para>summary: an Audiology Instrument
        ///that does not normally have digital rotary tinnitus adjustments and gets these settings
        ///synchronized due to an E2E partner having them</para></param>
        public static void DiscontinueDigitalRotaryTinnitusLikeBehavior(IAudiologyInstrument aidFunctioningLikeDigitalRotaryTinnitus) {
            // An aid whose fitting MDA is not IFittingMdaV6 has no tinnitus-like flag. For such an
            // aid the method returns and changes nothing.
            var fittingMDA = aidFunctioningLikeDigitalRotaryTinnitus.FittingMDA as IFittingMdaV6;

            if (fittingMDA == null) return;

            fittingMDA.FunctionsLikeDigitalRotaryTinnitus = false;

            IFunctionLikeDRUC fluDRUC;

            // Each tinnitus adjustment that implements IFunctionLikeDRUC is returned to its own
            // fixed position: 0 for step size, 3 for reserve output and 2 for attenuation limit.
            fluDRUC = aidFunctioningLikeDigitalRotaryTinnitus.Adjustments[Adjustment.TinnitusLevelControlStepSize]
                as IFunctionLikeDRUC;
            if (fluDRUC != null) {
                fluDRUC.StopFunctioningLikeDRUC(0);
            }

            fluDRUC = aidFunctioningLikeDigitalRotaryTinnitus.Adjustments[Adjustment.TinnitusLevelControlReserveOutput]
                as IFunctionLikeDRUC;
            if (fluDRUC != null) {
                fluDRUC.StopFunctioningLikeDRUC(3);
            }

            fluDRUC = aidFunctioningLikeDigitalRotaryTinnitus.Adjustments[Adjustment.TinnitusLevelControlAttenuationLimit]
                as IFunctionLikeDRUC;
            if (fluDRUC != null) {
                fluDRUC.StopFunctioningLikeDRUC(2);
            }
        }

        /// <summary><para>summary: will resolve split fitted digital rotary tinnitus related adjustments that
        ///stem from one side having digital rotary tinnitus and the other not</para></summary>
        /// <param name="aidWithDigitalRotary"><para>summary: an Audiology Instrument
        ///that has digital rotary tinnitus enabled in the library or versioner</para></param>
        /// <param name="aidWithoutDigitalRotary"><para>summary: an Audiology Instrument
        ///that does not have digital rotary tinnitus enabled but should get its settings
        ///synchonnized to behave like it does</para></param>
        public static void SynchronizeTinnitusIfOnlyOneSideHasDigitalRotary(IAudiologyInstrument aidWithDigitalRotary, IAudiologyInstrument aidWithoutDigitalRotary) {
            // Returns with no change when this aid's fitting MDA is not IFittingMdaV6. When it is,
            // the flag is set before any adjustment is touched.
            var fittingMDA = aidWithoutDigitalRotary.FittingMDA as IFittingMdaV6;

            if (fittingMDA == null) return;

            fittingMDA.FunctionsLikeDigitalRotaryTinnitus = true;

            IFunctionLikeDRUC fluDRUC;

            // Each adjustment on this aid starts functioning like DRUC at the partner's current
            // position for the same adjustment, so both sides begin with the same tinnitus
            // settings.
            fluDRUC = aidWithoutDigitalRotary.Adjustments[Adjustment.TinnitusLevelControlStepSize]
                as IFunctionLikeDRUC;
            if (fluDRUC != null) {
                fluDRUC.StartFunctioningLikeDRUC(aidWithDigitalRotary.Adjustments[Adjustment.TinnitusLevelControlStepSize].Position);
            }

            fluDRUC = aidWithoutDigitalRotary.Adjustments[Adjustment.TinnitusLevelControlReserveOutput]
                as IFunctionLikeDRUC;
            if (fluDRUC != null) {
                fluDRUC.StartFunctioningLikeDRUC(aidWithDigitalRotary.Adjustments[Adjustment.TinnitusLevelControlReserveOutput].Position);
            }

            fluDRUC = aidWithoutDigitalRotary.Adjustments[Adjustment.TinnitusLevelControlAttenuationLimit]
                as IFunctionLikeDRUC;
            if (fluDRUC != null) {
                fluDRUC.StartFunctioningLikeDRUC(aidWithDigitalRotary.Adjustments[Adjustment.TinnitusLevelControlAttenuationLimit].Position);
            }
        }

        /// <summary><para>summary: will resolve split fitted DRVC related adjustments that
        ///stem from one side having DRVC and the other not</para></summary>
        /// <param name="aidWithDRVC"><para>summary: an Audiology Instrument
        ///that has DRVC enabled in the library or versioner</para></param>
        /// <param name="aidWithoutDRVC"><para>summary: an Audiology Instrument
        ///that does not have DRVC enabled but should get its settings
        ///synchonnized to behave like it does</para></param>
        public static void SynchronizeVCIfOnlyOneSideHasDRVC(IAudiologyInstrument aidWithDRVC, IAudiologyInstrument aidWithoutDRVC) {
            (aidWithoutDRVC.FittingMDA as IFittingMdaV2).FunctionsLikeDigitalRotaryVC = true;
            // The beep tone adjustments are removed only when this aid has no rotary hardware.
            // Each one is taken out of Adjustments and IndicatorToneAdjustments together, so the
            // two collections stay in step. The ContainsKey checks make a repeated call harmless.
            if (!aidWithoutDRVC.Definition.SupportsAudiologyFeature(AudiologyFeature.RotaryHardware)) {
                if (aidWithoutDRVC.Adjustments.ContainsKey(Adjustment.VCIncreaseBeepTonesFrequency)) {
                    aidWithoutDRVC.Adjustments.Remove(Adjustment.VCIncreaseBeepTonesFrequency);
                    aidWithoutDRVC.IndicatorToneAdjustments.Remove(Adjustment.VCIncreaseBeepTonesFrequency);
                }

                if (aidWithoutDRVC.Adjustments.ContainsKey(Adjustment.VCDecreaseBeepTonesFrequency)) {
                    aidWithoutDRVC.Adjustments.Remove(Adjustment.VCDecreaseBeepTonesFrequency);
                    aidWithoutDRVC.IndicatorToneAdjustments.Remove(Adjustment.VCDecreaseBeepTonesFrequency);
                }

                if (aidWithoutDRVC.Adjustments.ContainsKey(Adjustment.VCIncreaseBeepTonesLevel)) {
                    aidWithoutDRVC.Adjustments.Remove(Adjustment.VCIncreaseBeepTonesLevel);
                    aidWithoutDRVC.IndicatorToneAdjustments.Remove(Adjustment.VCIncreaseBeepTonesLevel);
                }

                if (aidWithoutDRVC.Adjustments.ContainsKey(Adjustment.VCDecreaseBeepTonesLevel)) {
                    aidWithoutDRVC.Adjustments.Remove(Adjustment.VCDecreaseBeepTonesLevel);
                    aidWithoutDRVC.IndicatorToneAdjustments.Remove(Adjustment.VCDecreaseBeepTonesLevel);
                }

                if (aidWithoutDRVC.Adjustments.ContainsKey(Adjustment.VCIncreaseBeepTonesEnabled)) {
                    aidWithoutDRVC.Adjustments.Remove(Adjustment.VCIncreaseBeepTonesEnabled);
                    aidWithoutDRVC.IndicatorToneAdjustments.Remove(Adjustment.VCIncreaseBeepTonesEnabled);
                    // Only the Enabled adjustments also drop their indicator. The frequency and
                    // level adjustments have no indicator entry of their own.
                    aidWithoutDRVC.IndicatorMgr.Indicators.Remove(IndicatorID.VCIncrease);
                }

                if (aidWithoutDRVC.Adjustments.ContainsKey(Adjustment.VCDecreaseBeepTonesEnabled)) {
                    aidWithoutDRVC.Adjustments.Remove(Adjustment.VCDecreaseBeepTonesEnabled);
                    aidWithoutDRVC.IndicatorToneAdjustments.Remove(Adjustment.VCDecreaseBeepTonesEnabled);
                    aidWithoutDRVC.IndicatorMgr.Indicators.Remove(IndicatorID.VCDecrease);
                }
            }

            // The tone index and the global indicator recalculation come after the removals, so
            // the recalculation works on the reduced indicator set.
            aidWithoutDRVC.SetDigitalVC2GToneIndex(false);
            aidWithoutDRVC.IndicatorMgr.RecalcGlobal();
            // The E2E gesture position is written only when the DRVC aid really has a digital
            // rotary volume control. It is 1 when that control is enabled and 0 when it is not,
            // and the other aid's link flag follows the same enabled state, so both sides always
            // agree.
            if (aidWithDRVC.UserControlManager.DeviceHasDigitalRotaryVolumeControl) {
                int e2eGestureLocation = aidWithDRVC.UserControlManager.IsDigitalRotaryVolumeControlEnabled ? 1 : 0;
                aidWithoutDRVC.UserControlManager.SidesLinkedForE2EVolumeControl = aidWithDRVC.UserControlManager.IsDigitalRotaryVolumeControlEnabled;
                aidWithDRVC.Adjustments["GestureRotateE2E"].Position = e2eGestureLocation;
            }

            // The four volume control adjustments take their starting positions from the partner's
            // positions, in the same way as the tinnitus adjustments.
            if (aidWithoutDRVC.Adjustments["DigitalVCRange"] is IFunctionLikeDRUC) {
                (aidWithoutDRVC.Adjustments["DigitalVCRange"] as IFunctionLikeDRUC).StartFunctioningLikeDRUC(
                    aidWithDRVC.Adjustments["DigitalVCRange"].Position);
            }

            if (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlStepSize] is IFunctionLikeDRUC) {
                (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlStepSize] as IFunctionLikeDRUC).StartFunctioningLikeDRUC(
                    aidWithDRVC.Adjustments[Adjustment.VolumeControlStepSize].Position);
            }

            if (aidWithoutDRVC.Adjustments[Adjustment.ReserveGain] is IFunctionLikeDRUC) {
                (aidWithoutDRVC.Adjustments[Adjustment.ReserveGain] as IFunctionLikeDRUC).StartFunctioningLikeDRUC(
                    aidWithDRVC.Adjustments[Adjustment.ReserveGain].Position);
            }

            if (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlAttenuationLimit] is IFunctionLikeDRUC) {
                (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlAttenuationLimit] as IFunctionLikeDRUC).StartFunctioningLikeDRUC(
                    aidWithDRVC.Adjustments[Adjustment.VolumeControlAttenuationLimit].Position);
            }

            // This runs after the volume control adjustments have started to function like DRUC,
            // so the gesture mapping it sets on the other aid rests on the partner's synchronized
            // settings.
            ResolveVolumeControlEnabledStates(aidWithDRVC, aidWithoutDRVC);

            if (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle] is IFunctionLikeDRUC) {
                double oldValue = aidWithoutDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle].Value;
                (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle] as IFunctionLikeDRUC).StartFunctioningLikeDRUC(
                    aidWithDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle].Position);
                // The DRUC start can move the indicator style on this aid, so the value is read
                // before the start and compared after. Only the change from 2 to 1 copies the
                // partner's VC indicator enable and frequency settings; any other pair of values
                // leaves the indicators as they are.
                if (aidWithoutDRVC.Adjustments[Adjustment.VolumeControlIndicatorStyle].Value == 1 && oldValue == 2) {
                    // was "By Frequency", but DRUC is started as "Frequency Lowered" now
                    // if we are using frequencies, this means that need to become same as E2E partner
                    E2ESynchronizer.CopyVCIndicatorsEnableAndFrequencyToDevice(aidWithDRVC, aidWithoutDRVC);
                }
            }
        }

        /// <summary><para>summary: will resolve split fitted DRVC related adjustments that
        ///stem from one side having DRVC and the other not</para></summary>
        /// <param name="aidOne"><para>summary: an Audiology Instrument
        ///of the E2E pair</para></param>
        /// <param name="aidTwo"><para>summary: the other Audiology Instrument
        ///of the E2E pair</para></param>
        public static void ResolveVolumeControlEnabledStates(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo) {
            // Work is done only when exactly one aid has the single E2E volume control sensor.
            // When both have it, or neither has it, there is no split to resolve and the method
            // returns.
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)
                && aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)) {
                return;
            }

            if (!aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)
                && !aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)) {
                return;
            }

            // A pair with a CROS or BiCROS device on either side is left as it is.
            if (aidOne.CrosBiCrosDeviceType != CrosBiCrosDeviceType.None
                || aidTwo.CrosBiCrosDeviceType != CrosBiCrosDeviceType.None) {
                return;
            }

            // After the two checks above, exactly one aid supports the feature, so this condition
            // always holds. The branch below only works out which of the two aids has the sensor.
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)
                || aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)) {
                IAudiologyInstrument DRVCai, notDRVCai;
                if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2EVolumeControlSensor)) {
                    DRVCai = aidOne;
                    notDRVCai = aidTwo;
                } else {
                    DRVCai = aidTwo;
                    notDRVCai = aidOne;
                }

                // note: if DRUC has a setting of 2 and this DRUC has not had these settings adjusted
                // gesture rotate will scale out to 0 no matter what DRVC does on unpaired
                // however, this shouldn't happen since these are bound adjustments
                // since gesture rotate is bound to have a wider range than needed

                bool newDRVCValue = ((UserControlFunction)DRVCai.Adjustments["GestureRotate"].Position).IsVolumeControl();
                // The aid without the sensor behaves like DRVC exactly when the partner's rotate
                // gesture is mapped to a volume control function.
                notDRVCai.UserControlManager.SetUserControlGesturesToFunctionLikeDRVC(newDRVCValue);
            }
        }

        /// <summary><para>summary: will remove tinnitus indicators if not able to be enabled</para></summary>
        /// <param name="ai1">aud inst 1</param>
        /// <param name="ai2">aud inst 2</param>
        public static void ResolveTinnitusIndicatorsForE2E(IAudiologyInstrument ai1, IAudiologyInstrument ai2) {
            // Indicators are removed from both aids only when neither aid could have tinnitus
            // level control enabled. If either side could have it, both aids keep their
            // indicators.
            if (!ai1.UserControlManager.CouldTinnitusLevelControlBeEnabled
                && !ai2.UserControlManager.CouldTinnitusLevelControlBeEnabled) {
                RemoveTinnitusIndicators(ai1);
                RemoveTinnitusIndicators(ai2);
            }
        }

        /// <summary>Checks if the HAIC supports push button</summary>
        /// <param name="ai">AIS instance</param>
        /// <returns>True if pushbutton is supported</returns>
        private static bool SupportsPushButton(IAudiologyInstrument ai) {
            return ai.Definition.SupportsCircuitFeature(CircuitFeatures.OneE2ETinnitusLevelControl);
        }

        /// <summary><para>summary: will remove tinnitus indicators</para></summary>
        /// <param name="ai">aud inst</param>
        private static void RemoveTinnitusIndicators(IAudiologyInstrument ai) {
            // Each tinnitus indicator adjustment is removed only if present, so the method can run
            // more than once. The Enabled entries also take their indicator out of the manager and
            // out of the global tone list.
            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusHomeIndicatorTonesFrequency)) {
                ai.Adjustments.Remove(Adjustment.TinnitusHomeIndicatorTonesFrequency);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusHomeIndicatorTonesFrequency);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusMaxIndicatorTonesFrequency)) {
                ai.Adjustments.Remove(Adjustment.TinnitusMaxIndicatorTonesFrequency);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusMaxIndicatorTonesFrequency);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusMinIndicatorTonesFrequency)) {
                ai.Adjustments.Remove(Adjustment.TinnitusMinIndicatorTonesFrequency);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusMinIndicatorTonesFrequency);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusStepIndicatorTonesFrequency)) {
                ai.Adjustments.Remove(Adjustment.TinnitusStepIndicatorTonesFrequency);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusStepIndicatorTonesFrequency);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusHomeIndicatorTonesLevel)) {
                ai.Adjustments.Remove(Adjustment.TinnitusHomeIndicatorTonesLevel);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusHomeIndicatorTonesLevel);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusMaxIndicatorTonesLevel)) {
                ai.Adjustments.Remove(Adjustment.TinnitusMaxIndicatorTonesLevel);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusMaxIndicatorTonesLevel);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusMinIndicatorTonesLevel)) {
                ai.Adjustments.Remove(Adjustment.TinnitusMinIndicatorTonesLevel);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusMinIndicatorTonesLevel);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusStepIndicatorTonesLevel)) {
                ai.Adjustments.Remove(Adjustment.TinnitusStepIndicatorTonesLevel);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusStepIndicatorTonesLevel);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusHomeIndicatorTonesEnabled)) {
                ai.Adjustments.Remove(Adjustment.TinnitusHomeIndicatorTonesEnabled);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusHomeIndicatorTonesEnabled);
                ai.IndicatorMgr.Indicators.Remove(IndicatorID.TinnitusHome);
                ai.IndicatorMgr.GlobalTones.IndicatorList.Remove(IndicatorID.TinnitusHome);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusMaxIndicatorTonesEnabled)) {
                ai.Adjustments.Remove(Adjustment.TinnitusMaxIndicatorTonesEnabled);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusMaxIndicatorTonesEnabled);
                ai.IndicatorMgr.Indicators.Remove(IndicatorID.TinnitusMax);
                ai.IndicatorMgr.GlobalTones.IndicatorList.Remove(IndicatorID.TinnitusMax);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusMinIndicatorTonesEnabled)) {
                ai.Adjustments.Remove(Adjustment.TinnitusMinIndicatorTonesEnabled);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusMinIndicatorTonesEnabled);
                ai.IndicatorMgr.Indicators.Remove(IndicatorID.TinnitusMin);
                ai.IndicatorMgr.GlobalTones.IndicatorList.Remove(IndicatorID.TinnitusMin);
            }

            if (ai.Adjustments.ContainsKey(Adjustment.TinnitusStepIndicatorTonesEnabled)) {
                ai.Adjustments.Remove(Adjustment.TinnitusStepIndicatorTonesEnabled);
                ai.IndicatorToneAdjustments.Remove(Adjustment.TinnitusStepIndicatorTonesEnabled);
                ai.IndicatorMgr.Indicators.Remove(IndicatorID.TinnitusStep);
                ai.IndicatorMgr.GlobalTones.IndicatorList.Remove(IndicatorID.TinnitusStep);
            }
        }
    }
}
