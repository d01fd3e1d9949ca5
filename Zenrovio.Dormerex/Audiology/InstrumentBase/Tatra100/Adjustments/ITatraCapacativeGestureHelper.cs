/*
 * Contract for a helper bound to one settable instrument that writes capacitive touch and sweep
 * functions into parameters, reads the volume-control function back, and adjusts gesture-related
 * settings from a gesture position.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public interface ITatraCapacativeGestureHelper
    {
        IAudiologyInstrument Instrument { get; set; }

        bool RightRaiseLeftLowerSupportedInFirmwareFeatureVersions { get; }

        void SetParametersBasedOnCapacativeGestures(UserControlFunction touchFunction, UserControlFunction sweepFunction);

        void UpdateCapSwitchSleepMode(IGestureAdjustment gestureAdjustment, int newPosition);

        void SetVCTapSprinkerDirectionIfAvailable(IAudiologyInstrument ai, IGestureAdjustment gesture);

        UserControlFunction GetVolumeControlFunctionFromParameters();
    }
}
