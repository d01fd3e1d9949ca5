/*
 * Sweep gesture adjustment for Tatra instruments, limited to Disabled or Volume. A new position is
 * combined with the touch function decoded from parameters and written through
 * TatraCapacativeGestureHelper. Sleep mode, indicators and tap direction are then updated. Syncing
 * goes the other way: it decodes the sweep function from parameters and moves the position to
 * match.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.ComponentModel.Composition;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    internal class TatraGestureCapacativeSweep : HIAGestureCapacativeSweep
    {
        protected override string E2EAdjustmentName
        {
            get { return "GestureCapacativeSweepE2E"; }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            UserControlFunction sweepFunc = (UserControlFunction)e.NewPosition;
            UserControlFunction touchFunc = GetTouchFunctionBasedOnNewSweepFunction(e);
            TatraCapacativeGestureHelper.SetParametersBasedOnCapacativeGestures(touchFunc, sweepFunc, ParentHIAInstrument);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private UserControlFunction GetTouchFunctionBasedOnNewSweepFunction(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            int sweepFunc = e.NewPosition;
            UserControlFunction touchControlFunction = TatraCapacativeGestureHelper.GetTouchFunctionFromParameters(ParentHIAInstrument);
            // Only one capacitive gesture may drive volume. If both would be volume control, the
            // touch side is turned off, because the helper's fallback case for that pair would
            // disable volume on both.
            if (((UserControlFunction)sweepFunc).IsVolumeControl() && touchControlFunction.IsVolumeControl())
            {
                touchControlFunction = UserControlFunction.Disabled;
            }
            return touchControlFunction;
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            TatraCapacativeGestureHelper.UpdateCapSwitchSleepMode(ParentInstrument);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
            TatraCapacativeGestureHelper.SetVCTapSprinkerDirectionIfAvailable(ParentInstrument, this);
        }

        protected override void SetEnabledStates()
        {
            // The array is indexed by enum value, so every UserControlFunction used here must be
            // below the member count; unset entries default to false.
            var d = new Boolean[Enum.GetValues(typeof(UserControlFunction)).Length];
            d[(int)UserControlFunction.Disabled] = true;
            d[(int)UserControlFunction.Volume] = true;
            Taper.EnabledStates = d;
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            double origValue = Value;

            UserControlFunction hiaGesture = TatraCapacativeGestureHelper.GetSweepFunctionFromParameters(ParentHIAInstrument);
            double value = (int)hiaGesture;

            int origPosition = Position;
            // Uses the nearest taper position for the decoded value, whereas the touch adjustment
            // uses its decoded value directly as the position.
            int newPosition = Taper.FindNearestPositionForValue(value);
            if (origPosition == newPosition)
            {
                // Position unchanged but the stored value differs: an untrusted sync reapplies the
                // position through OnSetPositionInternally.
                if (trusted == false && origValue != value)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(origPosition, newPosition, newPosition));
                }
            }
            else
            {
                // A trusted sync only moves the position and refreshes the performance string; an
                // untrusted one goes through SetPositionInternally.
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
            // Sleep mode is based on both functions freshly decoded from parameters, not on the
            // adjustments' positions.
            TatraCapacativeGestureHelper.UpdateCapSwitchSleepMode(TatraCapacativeGestureHelper.GetTouchFunctionFromParameters(ParentHIAInstrument), hiaGesture, ParentInstrument);
        }
    }
}
