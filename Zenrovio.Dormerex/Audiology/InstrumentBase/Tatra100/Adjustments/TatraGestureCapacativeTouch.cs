/*
 * Short-press capacitive gesture adjustment for Tatra instruments. Selecting a position writes the
 * tap direction and the combined touch/sweep parameter pattern through
 * TatraCapacativeGestureHelper, turning sweep volume off if touch takes volume. Updates to other
 * adjustments cover the E2E adjustment, GMR active E2E, sleep mode and indicators. Which positions
 * are enabled depends on a left/right-raise flag computed from firmware data. That flag is
 * recomputed when the parent is set and at each sync, before the enabled states and position are
 * refreshed.
 */
using System;
using System.ComponentModel.Composition;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureCapacativeTouch : HIAGestureShortPress
    {
        /// <summary>
        /// CapacativeShortPress is one of the two gesture types the helper counts for sleep mode.
        /// </summary>
        public override UserControlGesture GestureType
        {
            get { return UserControlGesture.CapacativeShortPress; }
        }

        protected override void OnParentSet()
        {
            // Set before base.OnParentSet so the flag is already current while the base runs.
            RightRaiseLeftLowerSupportedInFirmwareFeatureVersions = RRLLSupported();
            base.OnParentSet();
        }

        /// <summary>
        /// Runs only the self changes and the sleep-mode update; this override does not call the
        /// base method or ChangeThingsThatAffectOtherAdjustments.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            TatraCapacativeGestureHelper.UpdateCapSwitchSleepMode(ParentInstrument);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            int touchFunction = e.NewPosition;

            // The tap direction is written first, from this adjustment's current state rather than
            // from e.NewPosition.
            TatraCapacativeGestureHelper.SetVCTapSprinkerDirectionIfAvailable(ParentInstrument, this);
            TatraCapacativeGestureHelper.SetParametersBasedOnCapacativeGestures((UserControlFunction)touchFunction, GetSweepFunctionBasedOnNewTouchFunction(e), ParentHIAInstrument);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private UserControlFunction GetSweepFunctionBasedOnNewTouchFunction(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            int touchFunction = e.NewPosition;
            UserControlFunction sweepControlFunction = TatraCapacativeGestureHelper.GetSweepFunctionFromParameters(ParentHIAInstrument);
            // Mirrors the sweep adjustment's rule: choosing volume on touch turns the sweep off,
            // because the helper's fallback case would otherwise disable volume for both.
            if (((UserControlFunction)touchFunction).IsVolumeControl() && sweepControlFunction.IsVolumeControl())
            {
                sweepControlFunction = UserControlFunction.Disabled;
            }
            return sweepControlFunction;
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (ParentInstrument != null)
            {
                if (E2EAdjustment != null)
                {
                    // The E2E position is 0 when this gesture is Disabled and 1 for any other
                    // function.
                    E2EAdjustment.SetPositionInternally(PositionAsUserControlFunction.IsDisabled() ? 0 : 1);
                }

                // 'GMRActiveE2E' is optional; the as-cast yields null when it is missing or of
                // another type, and the update is then skipped.
                HIAGMRActiveE2E gmrE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;
                if (gmrE2E != null)
                {
                    gmrE2E.SetPositionBasedOnOtherAdjustments();
                }

                TatraCapacativeGestureHelper.UpdateCapSwitchSleepMode(ParentInstrument);
                CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
            }
        }
      
        protected override void SetEnabledStates()
        {
            // Plain Volume is not enabled for touch. Sprinkler increase needs the instrument's
            // mute feature, and both left/right variants need
            // RightRaiseLeftLowerSupportedInFirmwareFeatureVersions.
            var d = new Boolean[Enum.GetValues(typeof(UserControlFunction)).Length];
            d[(int)UserControlFunction.Disabled] = true;
            d[(int)UserControlFunction.MemoryIncrease] = true;
            d[(int)UserControlFunction.VolumeSprinklerDecrease] = true;
            d[(int)UserControlFunction.VolumeSprinklerIncrease] = ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MuteFunction);
            d[(int)UserControlFunction.VolumeLeftRaiseRightLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions;
            d[(int)UserControlFunction.VolumeRightRaiseLeftLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions;
            Taper.EnabledStates = d;
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Recomputed on every sync so the enabled states below reflect the current firmware
            // data.
            RightRaiseLeftLowerSupportedInFirmwareFeatureVersions = RRLLSupported();
            SetEnabledStates();
            double origValue = Value;
            int origPosition = Position;

            UserControlFunction hiaGesture = TatraCapacativeGestureHelper.GetTouchFunctionFromParameters(ParentHIAInstrument);
            // The decoded enum value is used directly as the position, with no taper lookup.
            int newPosition = (int)hiaGesture;
            double newValue = newPosition;

            if (origPosition == newPosition)
            {
                // Same position but a different stored value: an untrusted sync reapplies through
                // this class's OnSetPositionInternally, which rewrites the parameter pattern and
                // updates sleep mode.
                if (trusted == false && origValue != newValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(origPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    CalculateAndSetPerformanceString(newPosition);
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
            //This needs to be done after the new touch function is set
            UserControlFunction sweepFunction = TatraCapacativeGestureHelper.GetSweepFunctionFromParameters(ParentHIAInstrument);
            TatraCapacativeGestureHelper.UpdateCapSwitchSleepMode(hiaGesture, sweepFunction, ParentInstrument);

        }


        private bool RightRaiseLeftLowerSupportedInFirmwareFeatureVersions { get; set; }


        /// <summary>
        /// True only when the V2 template block and DSP_PERFORMANCE_NUM_USED exist, and either the
        /// device is simulated or that parameter's index-0 value is nonzero.
        /// </summary>
        bool RRLLSupported()
        {
            bool val = false;
            var firmwareData = ParentHIAInstrument.FirmwareData;
            if (firmwareData.MemoryBlockExists(MemoryTypeID.MEMORY_V2_TEMPLATE) &&
                firmwareData.ParamExists(MemoryTypeID.MEMORY_V2_TEMPLATE, ParamIdentifier.DSP_PERFORMANCE_NUM_USED))
            {
                val = IsSimulatedDevice ||
                      ParentHIAInstrument.GetParamValue(MemoryTypeID.MEMORY_V2_TEMPLATE,
                                                        ParamIdentifier.DSP_PERFORMANCE_NUM_USED, 0) != 0;
            }
            return val;
        }

        bool IsSimulatedDevice
        {
            get
            {
                // A device with no firmware version or with major version 0 is treated as
                // simulated, which makes RRLLSupported return true whenever the firmware parameter
                // exists.
                Version fwVersion = m_parentInstrument.GetFirmwareVersion();
                if (null == fwVersion || fwVersion.Major == 0) return true;
                return false;
            }
        }
    }
}
