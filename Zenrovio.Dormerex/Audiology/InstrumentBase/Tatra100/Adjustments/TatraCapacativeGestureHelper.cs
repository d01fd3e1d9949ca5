/*
 * Translates between the two capacitive gesture choices (touch and sweep) and the firmware
 * parameters that encode them, in both directions. SetParametersBasedOnCapacativeGestures writes
 * one fixed pattern of VC enable, tap-switch and push-button flags for each touch/sweep
 * combination. It then asks the short-press and sweep adjustments to resync if their positions no
 * longer match. GetTouchFunctionFromParameters and GetSweepFunctionFromParameters decode the same
 * pattern back, so each write case must keep producing values that the readers map back to the
 * functions that were written. The sleep-mode and tap-direction helpers are called by the gesture
 * adjustments after a change.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraCapacativeGestureHelper
    {
        /// <summary>
        /// Helper to ensure PBDisable is set properly when using Single/Dual or Dual/Single VC-Control configurations
        /// </summary>
        public static void SetParametersBasedOnCapacativeGestures(UserControlFunction touchFunction, UserControlFunction sweepFunction, HIAInstrument hiaInstrument)
        {
            // Touch as volume control with sweep off: entry 1 of TC_ENABLE_VC is 0 and both
            // tap-switch entries are 1. The touch reader decodes this as a volume function, and
            // the sweep reader returns Disabled because its TC_ENABLE_VC check fails.
            if (touchFunction.IsVolumeControl() && sweepFunction.IsDisabled())
            {
                EnableVcInAllMemories(true, hiaInstrument);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1, 0, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 1, 1, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0, 1, false);               
                // Only this case and the fallback case below write 1 to the push-button flag; the
                // other cases write 0.
                SetPushButtonConfigFlagIfAvailable(1, hiaInstrument);
            }
            else if (touchFunction.IsDisabled() && sweepFunction.IsVolumeControl())
            {
                // Sweep as volume control with touch off: TC_ENABLE_VC 1 and tap switches 1/1,
                // with VC enabled in the memories, reads back as sweep Volume. The touch reader
                // sees TC_ENABLE_VC 1 with tap entry 1 not 0, so touch reads back as Disabled.
                EnableVcInAllMemories(true, hiaInstrument);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1, 1, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 1, 1, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0, 1, false);                
                SetPushButtonConfigFlagIfAvailable(0, hiaInstrument);
            }
            else if (touchFunction.IsMemoryChange() && sweepFunction.IsDisabled())
            {
                // Memory change on touch alone: every flag is 0, which the touch reader decodes as
                // MemoryIncrease.
                EnableVcInAllMemories(false, hiaInstrument);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1, 0, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 1, 0, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0, 0, false);                
                SetPushButtonConfigFlagIfAvailable(0, hiaInstrument);
            }
            else if (touchFunction.IsMemoryChange() && sweepFunction.IsVolumeControl())
            {
                // Both gestures active: tap entry 1 is 0 and entry 0 is 1 with VC on. The touch
                // reader decodes this as MemoryIncrease and the sweep reader as Volume.
                EnableVcInAllMemories(true, hiaInstrument);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1, 1, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 1, 0, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0, 1, false);                
                SetPushButtonConfigFlagIfAvailable(0, hiaInstrument);
            }
            else
            {
                // Every other pair, including both off and both set to volume control, disables VC
                // in every memory. The sweep reader then fails its memory VC check, and the touch
                // reader finds TC_ENABLE_VC 1 with tap entry 1 set, so both read back as Disabled.
                // This is why the gesture adjustments turn one side off when both would be volume
                // control.
                EnableVcInAllMemories(false, hiaInstrument);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1, 1, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 1, 1, false);
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0, 1, false);                
                SetPushButtonConfigFlagIfAvailable(1, hiaInstrument);
            }


            // Expects a 'GestureShortPress' adjustment to be present; the sweep adjustment below
            // is null-checked and may be absent.
            HIAAdjustmentBase gsp = (HIAAdjustmentBase)hiaInstrument.Adjustments["GestureShortPress"];
            // Compares against the enum value cast to int; on a mismatch the adjustment is
            // resynced from the parameters just written, with trusted set to true.
            if (gsp.Position != (int)touchFunction)
            {
                gsp.SyncPositionWithParameters(true);
            }

            HIAAdjustmentBase cSweep = (HIAAdjustmentBase)hiaInstrument.Adjustments["GestureCapacativeSweep"];
            if (cSweep != null && cSweep.Position != (int)sweepFunction)
            {
                cSweep.SyncPositionWithParameters(true);
            }
        }


        public static UserControlFunction GetSweepFunctionFromParameters(HIAInstrument hiaInstrument)
        {
            // When no 'GestureCapacativeSweep' adjustment exists, no parameters are read and
            // Disabled is returned.
            if (hiaInstrument.Adjustments["GestureCapacativeSweep"] != null)
            {
                double vcEnableVc = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1);
                double tcTapFunction = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0);
                double mcEnableVc = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_CC_MEMORY, ParamIdentifier.VC_ENABLE_VC, 0); //Assume that is all CCPVC1/CCPVC2/CCPAHA have set to the same values.
                // All three values must equal exactly 1. For example, the fallback write pattern
                // gives 1, 1, 0 and so returns Disabled.
                if (vcEnableVc == 1 && tcTapFunction == 1 && mcEnableVc == 1)
                {
                    return UserControlFunction.Volume;
                }
            }
            return UserControlFunction.Disabled;
        }

        /// <summary>
        /// Decodes the touch function from TC_ENABLE_VC entry 1, both tap-switch entries and the
        /// memory VC flag; any pattern not matched below returns Disabled.
        /// </summary>
        public static UserControlFunction GetTouchFunctionFromParameters(HIAInstrument hiaInstrument)
        {
            {
                UserControlFunction hiaGesture = UserControlFunction.Disabled;

                double vcEnableVc = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_ENABLE_VC, 1);
                double tcTapFunction = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 1);
                double tcTapFunction2 = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.TC_TAP_SWITCH_FUNCTION, 0);
                double mcEnableVc = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_CC_MEMORY, ParamIdentifier.VC_ENABLE_VC, 0); //Assume that is all CCPVC1/CCPVC2/CCPAHA have set to the same values.

                // With TC_ENABLE_VC at 0, tap entries 1/1 mean touch drives volume, and the exact
                // variant is worked out from the general settings. Entries 0/0 mean a memory
                // change, and mixed entries stay Disabled.
                if (vcEnableVc == 0)
                {
                    if (tcTapFunction == 1 && tcTapFunction2 == 1)
                    {
                        hiaGesture = GetVolumeControlFunctionFromParameters(hiaInstrument);
                    }
                    else if (tcTapFunction == 0 && tcTapFunction2 == 0)
                    {
                        hiaGesture = UserControlFunction.MemoryIncrease;
                    }
                }
                else
                {
                    // Memory change paired with sweep volume needs TC_ENABLE_VC 1, tap entries 0
                    // and 1, and VC on. A TC_ENABLE_VC other than 0 or 1 never matches, so the
                    // result stays Disabled.
                    if (vcEnableVc == 1 && tcTapFunction == 0 && tcTapFunction2 == 1 && mcEnableVc == 1)
                    {
                        hiaGesture = UserControlFunction.MemoryIncrease;
                    }
                }

                return hiaGesture;
            }

        }

        /// <summary>
        /// Picks the volume variant from VC_TAP_DIRECTION, PB_BUTTON_CONFIG and the instrument
        /// side. Each parameter is read only when its definition exists; otherwise pushButtonConfig
        /// stays -1, so the button-config test fails.
        /// </summary>
        private static UserControlFunction GetVolumeControlFunctionFromParameters(HIAInstrument hiaInstrument)
        {
            double pushButtonConfig = -1;
            if (hiaInstrument.GetParamDefinition(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.PB_BUTTON_CONFIG, 0) != null)
            {
                pushButtonConfig = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.PB_BUTTON_CONFIG);
            }

            if (hiaInstrument.GetParamDefinition(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.VC_TAP_DIRECTION, 0) != null)
            {
                double vcTapDirection = hiaInstrument.GetParamValue(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.VC_TAP_DIRECTION);
                // Direction 0 with button config 2 is side-dependent: a non-left instrument
                // reports VolumeLeftRaiseRightLower and a left one VolumeRightRaiseLeftLower, and
                // direction 1 swaps the two. Without config 2, direction 0 gives sprinkler
                // decrease and direction 1 gives sprinkler increase.
                if (vcTapDirection == 0)
                {
                    if (pushButtonConfig == 2)
                    {
                        if (hiaInstrument.Side != Side.Left)
                        {
                            return UserControlFunction.VolumeLeftRaiseRightLower;
                        }
                        return UserControlFunction.VolumeRightRaiseLeftLower;
                    }
                    return UserControlFunction.VolumeSprinklerDecrease;
                }
                if (vcTapDirection == 1)
                {
                    if (pushButtonConfig == 2)
                    {
                        if (hiaInstrument.Side != Side.Left)
                        {
                            return UserControlFunction.VolumeRightRaiseLeftLower;
                        }
                        return UserControlFunction.VolumeLeftRaiseRightLower;
                    }
                    return UserControlFunction.VolumeSprinklerIncrease;
                }
                // Any direction other than 0 or 1 throws instead of falling back to a default.
                throw new NotSupportedException("VolumeControlDirection TapSelect value is not supported");
            }
            // Firmware without a tap-direction parameter always reports the decrease variant.
            return UserControlFunction.VolumeSprinklerDecrease;
        }

        /// <summary>
        /// The Sleep Mode is controlled by both Capacitative Gestures. We need to make sure that it is subtracted from both
        /// </summary>
        public static void UpdateCapSwitchSleepMode(IAudiologyInstrument ai)
        {
            // Sleep mode is enabled only when every sweep and short-press gesture is Disabled.
            // Long press is not counted, and when there are no capacitive gestures at all, All
            // returns true.
            bool sleepModeEnabled = ((HIAInstrument)ai).UserControlManager.GestureAdjustments
                .Where(adj => IsCapacativeGestureType(adj.GestureType)).All(adj => adj.PositionAsUserControlFunction.IsDisabled());
            CommonAdjustmentFunctions.UpdateCapSwitchSleepMode(ai, sleepModeEnabled);
        }

        /// <summary>
        /// The Sleep Mode is controlled by both Capacitative Gestures. We need to make sure that it is subtracted from both
        /// </summary>
        public static void UpdateCapSwitchSleepMode(UserControlFunction touchFunction, UserControlFunction sweepFunction, IAudiologyInstrument ai)
        {
            // Same rule as the overload above, but it uses the given functions instead of the
            // adjustments' current positions, for callers that decoded them from parameters.
            bool sleepModeEnabled = touchFunction.IsDisabled() && sweepFunction.IsDisabled();
            CommonAdjustmentFunctions.UpdateCapSwitchSleepMode(ai, sleepModeEnabled);
        }


        public static void SetVCTapSprinkerDirectionIfAvailable(IAudiologyInstrument ai, IGestureAdjustment gesture)
        {
            HIAInstrument hearingInstrument = (HIAInstrument)ai;
            if (hearingInstrument.GetParamDefinition(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.VC_TAP_DIRECTION, 0) != null)
            {
                // Writes 1 only for a volume-control gesture set to increase; any other function,
                // including Disabled, writes 0.
                int value = gesture.PositionAsUserControlFunction.IsVolumeControl() && gesture.IsDirectionIncrease ? 1 : 0;
                hearingInstrument.SetParamValue(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.VC_TAP_DIRECTION, value);
            }
        }

        private static bool IsCapacativeGestureType(UserControlGesture gesture)
        {
            // CapacativeLongPress is not included, so the long-press gesture never affects sleep
            // mode here.
            return gesture == UserControlGesture.CapacativeSweep || gesture == UserControlGesture.CapacativeShortPress;
        }

        /// <summary>
        /// Writes VC_ENABLE_VC into the firmware memory mapped from each memory index, giving the
        /// same flag in every memory the instrument lists.
        /// </summary>
        private static void EnableVcInAllMemories(bool enableVC, HIAInstrument hiaInstrument)
        {
            var memories = hiaInstrument.GetAllMemories();
            foreach (IMemory memory in memories)
            {
                MemoryTypeID mem = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                hiaInstrument.SetParamValue(mem, ParamIdentifier.VC_ENABLE_VC, enableVC ? 1 : 0);
            }
        }

        /// <summary>
        /// Writes only when the firmware data has PB_BUTTON_CONFIG at index 0; the callers in this
        /// class pass only 0 or 1.
        /// </summary>
        private static void SetPushButtonConfigFlagIfAvailable(double paramValue, HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.FirmwareData.ParamExists(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.PB_BUTTON_CONFIG, 0))
            {
                //This setting is a work around for the Push-Button function. We need to overwrite this setting until the firmware is updated to not need it anymore.
                hiaInstrument.SetParamValue(MemoryTypeID.MEMORY_GENERAL, ParamIdentifier.PB_BUTTON_CONFIG, 0, paramValue, false);
            }
        }
    }
}
