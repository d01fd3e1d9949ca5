/*
 * Classifies where a hearing instrument's volume control sits relative to its reserve gain, and
 * recalculates the available state and enabled position of the instrument's indicators, mostly
 * beep-tone indicators tied to volume, balance and memory changes. GetVCPositionByReserveGain
 * picks a VCPositionByReserveGain value from circuit and audiology feature flags plus the volume
 * control manager's DistanceFromBottom and StepSize. Most indicator blocks follow one pattern: if
 * the indicator exists, refresh the firmware of its Enabled and Level adjustments, then
 * recalculate the indicator unless the indicator manager suppresses indicator changes. The
 * top-level indicator method runs the groups in a fixed order, and the volume and balance methods
 * call each other one level deep. For a CROS unit with full VC link access, the volume and balance
 * methods act on the other side's instrument, with that instrument's position-changed
 * notifications suppressed meanwhile.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System.Collections.Generic;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.Definition;

    using Instrument;

    public partial class CommonAdjustmentFunctions
    {
        #region Methods

        /// <summary>
        /// Tests device capabilities in priority order and takes the first branch that matches, so
        /// a device that supports the functional matrix never reaches the later analog, T2 or DTMF
        /// rules. Branches that read DistanceFromBottom compare it with
        /// ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE first. Any distance at or above that constant
        /// is therefore OverReservedGain before a finer window is checked. A device that matches no
        /// branch gets AboveZeroDb.
        /// </summary>
        public static Instrument.VCPositionByReserveGain GetVCPositionByReserveGain(Instrument.IAudiologyInstrument ai)
        {
            // NoVC is only the starting value. Every branch below assigns a result, so NoVC is
            // never what the method returns.
            var vcPosition = Instrument.VCPositionByReserveGain.NoVC;
            // The type test short-circuits, so the flag is false for any fitting MDA that does not
            // implement IFittingMdaV2. When true, it sends an analog device to the coarse rule in
            // that branch's else part, and it routes a device without the analog features into the
            // T2 branch.
            var functionsLikeDigitalRotaryVC = (ai.FittingMDA is Instrument.IFittingMdaV2) && ((Instrument.IFittingMdaV2)ai.FittingMDA).FunctionsLikeDigitalRotaryVC;

            // Within the functional matrix, an enabled analog rotary control takes precedence over
            // T2. With that control enabled the distance is never read, and the result is
            // AboveZeroDb.
            if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.VC_Functional_Matrix))
            {
                if (PhysicalVCEnabled(ai))
                {
                    vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                }
                else if (T2Enabled(ai))
                {
                    // The distance matters here only when T2 is enabled. It is split three ways:
                    // at or above the constant, exactly zero, and everything in between.
                    if (ai.VolumeControlManager.DistanceFromBottom >= ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE)
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.OverReservedGain;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom == 0)
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.UnderReservedGain;
                    }
                    else
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                    }
                }
                else
                {
                    // Neither the physical control nor T2 is enabled, so there is no position to
                    // classify and the above-zero result is used.
                    vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                }                
            }
            else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.BTE_Volume_Function_0db_Position) || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AnalogRotaryVolumeControl))
            {
                // Either feature flag leads into this branch. The fine-grained analog rules below
                // apply only while the digital-rotary flag is false.
                if (!functionsLikeDigitalRotaryVC)
                {
                    // The over-reserved test runs first, so the fixed-distance windows below only
                    // apply to distances under the constant.
                    if (ai.VolumeControlManager.DistanceFromBottom >= ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE)
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.OverReservedGain;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom <= 38 && ai.VolumeControlManager.DistanceFromBottom >= 36 &&
                        ai.VolumeControlManager.StepSize == 4)  //0db position
                    {
                        // Example: DistanceFromBottom 37 with StepSize 4, below the constant,
                        // falls in the 36 to 38 window and yields ZeroDb. The same distance with
                        // StepSize 2 fails both zero-dB tests and both near-zero tests, and ends
                        // as AboveZeroDb.
                        vcPosition = Instrument.VCPositionByReserveGain.ZeroDb;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom == 38 && ai.VolumeControlManager.StepSize == 2) //0db position
                    {
                        // With StepSize 2 only the single distance 38 counts, whereas StepSize 4
                        // accepts a three-value window. Any other StepSize can never produce
                        // ZeroDb or UpperNearZeroDb here.
                        vcPosition = Instrument.VCPositionByReserveGain.ZeroDb;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom <= 4 && ai.VolumeControlManager.DistanceFromBottom >= 2 &&
                        ai.VolumeControlManager.StepSize == 4)  //under 0db position
                    {
                        // Example: distance 3 with StepSize 4 gives UpperNearZeroDb. Distance 3
                        // with StepSize 2 matches neither near-zero test and falls through to
                        // AboveZeroDb.
                        vcPosition = Instrument.VCPositionByReserveGain.UpperNearZeroDb;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom == 2 && ai.VolumeControlManager.StepSize == 2) //under 0db position
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.UpperNearZeroDb;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom == 0) //-35db position
                    {
                        // Zero is tested after the windows, but none of the windows contains zero,
                        // so the order does not change this result.
                        vcPosition = Instrument.VCPositionByReserveGain.UnderReservedGain;
                    }
                    else
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                    }

                }
                else //functionsLikeDigitalRotaryVC triggered
                {
                    // A control that acts like a digital rotary VC skips the zero-dB and near-zero
                    // windows and only tells the two ends apart from the middle.
                    if (ai.VolumeControlManager.DistanceFromBottom >= ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE)
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.OverReservedGain;
                    }
                    else if (ai.VolumeControlManager.DistanceFromBottom == 0) //-35db position
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.UnderReservedGain;
                    }
                    else
                    {
                        vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                    }

                }
            }
            else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.BTE_T2_Volume_Control) || functionsLikeDigitalRotaryVC)
            {
                // Reached for a BTE T2 volume control, or for a digital-acting control on a device
                // without the analog features above. It uses the same three-way split.
                if (ai.VolumeControlManager.DistanceFromBottom >= ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE)
                {
                    vcPosition = Instrument.VCPositionByReserveGain.OverReservedGain;
                }
                else if (ai.VolumeControlManager.DistanceFromBottom == 0)
                {
                    vcPosition = Instrument.VCPositionByReserveGain.UnderReservedGain;
                }
                else
                {
                    vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                }                
            }
            else if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DTMFToneAdjAvailable) &&
                    ai.Adjustments["DTMFVolumeControlEnabled"].Position == 1)
            {
                // Taken only when DTMF tone adjustment is supported and the
                // DTMFVolumeControlEnabled position is 1. The && short-circuits, so the adjustment
                // is not looked up on devices without that feature. The split matches the T2
                // branch.
                if (ai.VolumeControlManager.DistanceFromBottom >= ZERO_DB_POSITION_FOR_VOLUME_CONTROL_TABLE)
                {
                    vcPosition = Instrument.VCPositionByReserveGain.OverReservedGain;
                }
                else if (ai.VolumeControlManager.DistanceFromBottom == 0)
                {
                    vcPosition = Instrument.VCPositionByReserveGain.UnderReservedGain;
                }
                else
                {
                    vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
                }
            }
            else
            {
                // Devices with none of the volume control features, or whose DTMF volume control
                // position is not 1, report AboveZeroDb.
                vcPosition = Instrument.VCPositionByReserveGain.AboveZeroDb;
            }

            return vcPosition;
        }

        /// <summary>
        /// Reads the user control manager's analog rotary flag. GetVCPositionByReserveGain checks
        /// it before T2Enabled, so it wins when both are set.
        /// </summary>
        private static bool PhysicalVCEnabled(Instrument.IAudiologyInstrument ai)
        {
            return ai.UserControlManager.IsAnalogRotaryVolumeControlEnabled;
        }

        private static bool T2Enabled(Instrument.IAudiologyInstrument ai)
        {
            var T2Enabled = false;
            // Without a DTMFVolumeControlEnabled adjustment the method returns false, so such a
            // device is treated as having T2 disabled.
            if (ai.Adjustments["DTMFVolumeControlEnabled"] != null)
            {
                // The local starts false, so the OR-assign amounts to a plain assignment: true
                // only when the position is exactly 1.
                T2Enabled |= ((Instrument.IPositionAdjustment)ai.Adjustments["DTMFVolumeControlEnabled"]).Position == 1 ?
                    true : false;
            }

            return T2Enabled;
        }

        /// <summary>
        /// This method is called by each device adjustment implementation to calculate available state and enabled postion for all indicators supports by the device.
        ///</summary>
        public static void CalculateAvailableStateAndEnabledPositionForIndicators(Instrument.IAudiologyInstrument ai)
        {
            // Nothing runs unless the device supports volume settings or listening modes. The
            // order is fixed: volume first, then balance, mute, tinnitus and memory change, then
            // the optional beep-tone indicators and the T2 wake indicator, and
            // SetCueIndicatorSpeechLevel last.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Volume_Settings)
                || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Listening_Modes))
            {
                // The suppression flag is read once here and reused for every check in this method
                // body. The memory change method reads the flag again on its own.
                bool SuppressIndicatorChanges = ai.IndicatorMgr.SuppressIndicatorChanges;

                // Volume related indicators.
                CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ai, true, false);

                //Balance related indicators
                if (ai.Has(AudiologyFeature.CrossVolumeControl))
                {
                    // Balance indicators run directly only with cross volume control. Without it,
                    // the volume method above already calls the balance method when its target
                    // instrument lacks cross volume control, so this avoids running the balance
                    // group twice.
                    CalculateAvailableStateAndEnabledPositionForBalanceIndicators(ai, true, false);
                }


                // memory change related indicators(except the wake up indicator)
                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating IndicatorMute");
                CalculateAvailableStateAndEnabledPositionForMuteIndicator(ai, true);
                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating IndicatorTinnitus");
                CalculateAvailableStateAndEnabledPositionForTinnitusIndicators(ai, true);
                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating IndicatorMemoryChange visual");
                // The memory change method does its own suppression check against the live flag,
                // so no snapshot check wraps this call.
                CalculateAvailableStateAndEnabledPositionForMemoryChangeIndicators(ai, true);

                // Phone switch indicator
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.PhoneSwitchIndicator) && !SuppressIndicatorChanges)
                {
                    // Phone switch and autosensor have no adjustments refreshed here, so
                    // suppression skips them entirely. They use the overload that takes only the
                    // pediatric group.
                    System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating PhoneSwitchIndicator");
                    ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.PhoneSwitchIndicator] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                }

                // Autosensor indicator
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.AutosensorIndicator) && !SuppressIndicatorChanges)
                {
                    System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating AutoSensorIndicator");
                    ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.AutosensorIndicator] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                }


                // Truelink stream boost memory change beeptones
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.TruLinkStreamBoostMemoryChangeBeepTones))
                {
                    ((ai.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneEnabled"] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneLevel"] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                    // The Enabled and Level adjustments above are refreshed even when indicator
                    // changes are suppressed. Suppression only skips recalculating the indicator
                    // itself.
                    if (!SuppressIndicatorChanges)
                    {
                        System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating TruLinkStreamBoostMemoryChangeBeepTones");
                        ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.TruLinkStreamBoostMemoryChangeBeepTones] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                    }
                }
                // Runs whatever the suppression snapshot says, since this method applies no check
                // around it.
                CalculateAvailableStateAndEnabledPositionForT2WakeIndicator(ai, true);

                // The ANCS, special feature, noise control, phone alert and generic fail blocks
                // below repeat the TruLink refresh-then-recalculate pattern, each with its own
                // indicator ID and pair of adjustment names.
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.ANCSBeepTones))
                {
                    ((ai.Adjustments["ANCSBeepToneEnabled"] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["ANCSBeepToneLevel"] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                    if (!SuppressIndicatorChanges)
                    {
                        System.Diagnostics.Trace.WriteLine("** CommonAdjustmentFunctions ** Updating Indicator ANCSBeepTones");
                        ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.ANCSBeepTones] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                    }
                }
                // Special feature beeptones
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.SpecialFeatureBeepTone))
                {
                    ((ai.Adjustments["SpecialFeatureBeepToneEnabled"] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["SpecialFeatureBeepToneLevel"] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                    if (!SuppressIndicatorChanges)
                    {
                        System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating SpecialFeatureBeepTone");
                        ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.SpecialFeatureBeepTone] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                    }
                }

                // NoiseControl beeptones
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.NoiseControlBeepTone))
                {
                    ((ai.Adjustments["NoiseControlBeepToneEnabled"] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["NoiseControlBeepToneLevel"] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                    if (!SuppressIndicatorChanges)
                    {
                        System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating NoiseControlBeepTone");
                        ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.NoiseControlBeepTone] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                    }
                }

                // Phone alert indicator
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.PhoneAlertIndicator))
                {
                    ((ai.Adjustments["PhoneAlertIndicatorToneEnabled"] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["PhoneAlertIndicatorToneLevel"] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                    if (!SuppressIndicatorChanges)
                    {
                        System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating PhoneAlertIndicatorTone");
                        ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.PhoneAlertIndicator] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                    }
                }

                // Generic fail beeptones
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.GenericFailBeepTone))
                {
                    ((ai.Adjustments["GenericFailBeepToneEnabled"] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["GenericFailBeepToneLevel"] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                    if (!SuppressIndicatorChanges)
                    {
                        System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating GenericFailBeepTone");
                        ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.GenericFailBeepTone] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                    }
                }

                // Called last, after every indicator handled in this method has been recalculated.
                SetCueIndicatorSpeechLevel(ai);
            }
        }

        /// <summary>
        /// This method is called by each device's average gain output table adjustment 's PositionChanged event handler 
        ///  and each device's edit composite adjustment implementation to calculate available state and enabled postion. 
        ///</summary>
        public static void CalculateAvailableStateAndEnabledPositionForVolumeIndicators(Instrument.IAudiologyInstrument ai, bool setEnabledPosition = true,
            bool skipRelatedIndicators = false)
        {
            // Works on the instrument passed in, unless the device has full VC link access and is
            // a CROS unit; then every indicator below belongs to the other side's instrument.
            // setEnabledPosition is passed to each indicator, while skipRelatedIndicators only
            // controls the follow-up balance call.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Volume_Settings)
                || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Listening_Modes))
            {
                // The as-cast leaves HIAnst null for an instrument that is not an HIAInstrument,
                // and then the whole method does nothing.
                HIAInstrument HIAnst = ai as HIAInstrument;
                bool SuppressIndicatorChanges = ai.IndicatorMgr.SuppressIndicatorChanges;
                bool otherSideChanged = false;
                if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.VCLinkFullAccess)
                    && ai.CrosBiCrosDeviceType == Definition.CrosBiCrosDeviceType.Cros)
                {
                    // If the other side's instrument is not an HIAInstrument, HIAnst becomes null
                    // and nothing is updated.
                    HIAnst = ai.GetOtherSideInstrument() as HIAInstrument;
                    otherSideChanged = true;
                }
                if (HIAnst != null)
                {
                    if (otherSideChanged)
                    {
                        // The other side's position-changed notifications stay suppressed while
                        // its adjustments are refreshed. The matching End call at the bottom of
                        // the block closes this bracket under the same flag.
                        HIAnst.BeginSuppressionOfPositionChangedNotificationsForChangesFromOtherSide();
                    }

                    // Applied to the instrument passed in, not to the possibly swapped HIAnst, and
                    // before any indicator block runs.
                    SetDigitalVC2GToneIndex((HIAInstrument)ai);

                    // Every block reads adjustments and indicators from HIAnst, and the pediatric
                    // group from HIAnst's fitting MDA, so for a CROS unit all of them come from
                    // the other side.
                    if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.VolumeControlChangeBeepTones))
                    {
                        ((HIAnst.Adjustments[AdjustmentID.VolumeControlBeepTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                        ((HIAnst.Adjustments[AdjustmentID.VolumeControlBeepTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                        if (!SuppressIndicatorChanges)
                        {
                            System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating VolumeControlBeepToneIndicator");
                            ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.VolumeControlChangeBeepTones] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((HIAnst.FittingMDA as IFittingMdaV1).PediatricGroup));
                        }
                    }
                    // The two zero-dB blocks also refresh a Frequency adjustment; the near-zero
                    // and reserved-gain blocks refresh only Enabled and Level.
                    if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.VCReachesZeroDb))
                    {
                        ((HIAnst.Adjustments[AdjustmentID.VCDecreaseBeepTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                        ((HIAnst.Adjustments[AdjustmentID.VCDecreaseBeepTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                        (HIAnst.Adjustments[AdjustmentID.VCDecreaseBeepTonesFrequency.ToString()] as HIABeepTonesFrequencyAdjustmentBase)?.RefreshFirmwareParameterBasedOnVCIndex();
                        // The Frequency lookup above uses ?., so a missing or differently typed
                        // frequency adjustment is skipped and the block carries on.
                        if (!SuppressIndicatorChanges)
                        {
                            System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating VCReachesZeroDbIndicator");
                            ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.VCReachesZeroDb] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((HIAnst.FittingMDA as IFittingMdaV1).PediatricGroup));
                        }
                    }
                    if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.VCLeavesZeroDb))
                    {
                        ((HIAnst.Adjustments[AdjustmentID.VCIncreaseBeepTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                        ((HIAnst.Adjustments[AdjustmentID.VCIncreaseBeepTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                        (HIAnst.Adjustments[AdjustmentID.VCIncreaseBeepTonesFrequency.ToString()] as HIABeepTonesFrequencyAdjustmentBase)?.RefreshFirmwareParameterBasedOnVCIndex();
                        if (!SuppressIndicatorChanges)
                        {
                            System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating VCLeavesZeroDbIndicator");
                            ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.VCLeavesZeroDb] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((HIAnst.FittingMDA as IFittingMdaV1).PediatricGroup));
                        }
                    }
                    if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.UpperNearZeroDb))
                    {
                        ((HIAnst.Adjustments[AdjustmentID.VCIntermediateBeepTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                        ((HIAnst.Adjustments[AdjustmentID.VCIntermediateBeepTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                        if (!SuppressIndicatorChanges)
                        {
                            System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating UpperNearZeroDbIndicator");
                            ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.UpperNearZeroDb] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((HIAnst.FittingMDA as IFittingMdaV1).PediatricGroup));
                        }
                    }
                    if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.VCReachesReservedGain))
                    {
                        ((HIAnst.Adjustments[AdjustmentID.VCMaxBeepTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                        ((HIAnst.Adjustments[AdjustmentID.VCMaxBeepTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                        if (!SuppressIndicatorChanges)
                        {
                            System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating VCReachesReservedGainIndicator");
                            ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.VCReachesReservedGain] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((HIAnst.FittingMDA as IFittingMdaV1).PediatricGroup));
                        }
                    }
                    if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.VCLeavesReservedGain))
                    {
                        ((HIAnst.Adjustments[AdjustmentID.VCMinBeepTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                        ((HIAnst.Adjustments[AdjustmentID.VCMinBeepTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                        if (!SuppressIndicatorChanges)
                        {
                            System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating VCLeavesReservedGainIndicator");
                            ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.VCLeavesReservedGain] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((HIAnst.FittingMDA as IFittingMdaV1).PediatricGroup));
                        }
                    }

                    // The nested call passes skipRelatedIndicators as true, so the balance method
                    // does not call back here, which limits the mutual recursion to one level. It
                    // receives HIAnst, so its own CROS check runs against that instrument, and
                    // setEnabledPosition is fixed to true rather than passed on.
                    if (!HIAnst.Has(AudiologyFeature.CrossVolumeControl) && !skipRelatedIndicators)
                    {
                        CalculateAvailableStateAndEnabledPositionForBalanceIndicators(HIAnst, true, true);
                    }
                    if (otherSideChanged)
                    {
                        // Closes the suppression opened above only in the other-side case, after
                        // any nested balance update has also run on that instrument.
                        HIAnst.EndSuppressionOfPositionChangedNotificationsForChangesFromOtherSide();
                    }
                }
            }
        }

        /// <summary>
        /// This method is called by each device's average gain output table adjustment 's PositionChanged event handler 
        ///  and each device's edit composite adjustment implementation to calculate available state and enabled postion for balance indicators.
        /// </summary>
        public static void CalculateAvailableStateAndEnabledPositionForBalanceIndicators(Instrument.IAudiologyInstrument ai,
            bool setEnabledPosition = true, bool skipRelatedIndicators = false)
        {
            // Picks the target the same way as the volume method: the instrument passed in, or the
            // other side's instrument for a CROS unit with full VC link access.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Volume_Settings)
                || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Listening_Modes))
            {
                HIAInstrument HIAnst = ai as HIAInstrument;
                bool SuppressIndicatorChanges = ai.IndicatorMgr.SuppressIndicatorChanges;
                bool otherSideChanged = false;
                if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.VCLinkFullAccess)
                    && ai.CrosBiCrosDeviceType == Definition.CrosBiCrosDeviceType.Cros)
                {
                    HIAnst = ai.GetOtherSideInstrument() as HIAInstrument;
                    otherSideChanged = true;
                }
                if (HIAnst != null)
                {
                    if (otherSideChanged)
                    {
                        HIAnst.BeginSuppressionOfPositionChangedNotificationsForChangesFromOtherSide();
                    }

                    //Balance related indicators
                    if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.VCLinkFullAccess))
                    {
                        // All four balance indicators are gated by full VC link access on the
                        // instrument passed in, not on HIAnst. They take the pediatric group from
                        // that instrument's fitting MDA, while the indicators and adjustments come
                        // from HIAnst.
                        if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.BalanceHome))
                        {
                            ((HIAnst.Adjustments[AdjustmentID.BalanceHomeIndicatorTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                            ((HIAnst.Adjustments[AdjustmentID.BalanceHomeIndicatorTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                            if (!SuppressIndicatorChanges)
                            {
                                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating BalanceHomeIndicator");
                                ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.BalanceHome] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                            }
                        }
                        if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.BalanceStep))
                        {
                            ((HIAnst.Adjustments[AdjustmentID.BalanceStepIndicatorTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                            ((HIAnst.Adjustments[AdjustmentID.BalanceStepIndicatorTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                            if (!SuppressIndicatorChanges)
                            {
                                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating BalanceStepIndicator");
                                ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.BalanceStep] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                            }
                        }
                        if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.BalanceMax))
                        {
                            ((HIAnst.Adjustments[AdjustmentID.BalanceMaxIndicatorTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                            ((HIAnst.Adjustments[AdjustmentID.BalanceMaxIndicatorTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                            if (!SuppressIndicatorChanges)
                            {
                                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating BalanceMaxIndicator");
                                ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.BalanceMax] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                            }
                        }
                        if (HIAnst.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.BalanceMin))
                        {
                            ((HIAnst.Adjustments[AdjustmentID.BalanceMinIndicatorTonesEnabled.ToString()] as HIABeepTonesEnabledAdjustmentBase)).RefreshFirmwareParameterBasedOnVCIndex();
                            ((HIAnst.Adjustments[AdjustmentID.BalanceMinIndicatorTonesLevel.ToString()] as HIABeepTonesLevelAdjustmentBase)).ReCalculateFirmware();
                            if (!SuppressIndicatorChanges)
                            {
                                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating BalanceMinIndicator");
                                ((HIAnst.IndicatorMgr.Indicators[Instrument.IndicatorID.BalanceMin] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                            }
                        }
                    }
                    // Without cross volume control, the volume indicators are refreshed
                    // afterwards, with skip set to true so the volume method does not call back.
                    // When this method was itself called from the volume method,
                    // skipRelatedIndicators is true and this step is skipped.
                    if (!HIAnst.Has(AudiologyFeature.CrossVolumeControl) && !skipRelatedIndicators)
                    {
                        CalculateAvailableStateAndEnabledPositionForVolumeIndicators(HIAnst, true, true);
                    }
                    if (otherSideChanged)
                    {
                        HIAnst.EndSuppressionOfPositionChangedNotificationsForChangesFromOtherSide();
                    }
                }

            }
        }

        /// <summary>
        /// This method is called by each device adjustment implementation to calculate available state and enabled postion for memory change indicators. 
        ///  It is also called after programmer has done with reading instrument configuration code, freq table, gain output tables from instrument.
        ///</summary>
        public static void CalculateAvailableStateAndEnabledPositionForMemoryChangeIndicators(Instrument.IAudiologyInstrument ai, bool setEnabledPosition = true)
        {
            // The visual indicator needs volume settings or listening modes. The beep-tone loop
            // below is gated only by memory change signals, so it can run on a device where this
            // block does not.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Volume_Settings)
                || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Listening_Modes))
            {
                // Memory change visual indicator
                if (ai.IndicatorMgr.Indicators.ContainsKey(Instrument.IndicatorID.MemoryChangeIndicator) && !ai.IndicatorMgr.SuppressIndicatorChanges)
                {
                    System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating MemoryChangeIndicator");
                    ((ai.IndicatorMgr.Indicators[Instrument.IndicatorID.MemoryChangeIndicator] as Instrument.IndicatorBase)).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                }

            }

            // Memory change beeptones indicator
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryChangeSignals) && !ai.IndicatorMgr.SuppressIndicatorChanges)
            {
                // Recalculates every indicator whose ID reports IsMemoryIndicator, in the
                // dictionary's enumeration order. Unlike the volume groups, no adjustments are
                // refreshed first.
                foreach (KeyValuePair<Instrument.IndicatorID, Instrument.IIndicator> memoryChangeIndicator in
                    ai.IndicatorMgr.Indicators.Where(i => i.Key.IsMemoryIndicator()))
                {
                    System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating MemoryChangeIndicator");
                    (memoryChangeIndicator.Value as Instrument.IndicatorBase).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
                }

            }
        }

        /// <summary>
        /// This method is called by powered off indicator adjustment implementation to calculate available state and enabled postion. 
        /// </summary>
        public static void CalculateAvailableStateAndEnabledPositionForPowerOffIndicators(Instrument.IAudiologyInstrument ai,
            bool setEnabledPosition = true)
        {
            // Powered off indicator
            if (ai.Has(AudiologyFeature.PowerOffIndication) && !ai.IndicatorMgr.SuppressIndicatorChanges)
            {
                // Unlike the other groups, this one does not require volume settings or listening
                // modes. The ?. skips the call when the stored indicator is not an IndicatorBase.
                System.Diagnostics.Trace.WriteLine("** StepCommon ** Updating PowerOffIndicator");
                (ai.IndicatorMgr.Indicators[Instrument.IndicatorID.PowerOffIndicator] as Instrument.IndicatorBase)?.CalculateAvailableStateAndEnabledPosition(setEnabledPosition, ((ai.FittingMDA as IFittingMdaV1).PediatricGroup));
            }
        }
        #endregion
    }
}
