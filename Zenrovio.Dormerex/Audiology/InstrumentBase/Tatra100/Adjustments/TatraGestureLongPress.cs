/*
 * Long-press capacitive gesture adjustment for Tatra instruments, limited to Disabled or Mute.
 * Positions map through the taper to DSP_PERF_CAP_TOUCH_LONG_PRESS. A change writes the taper
 * value at the new position. A sync reads the parameter back, finds the matching position, moves
 * to it and then updates the performance string.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureLongPress : HIAGestureLongPress
    {
        public override UserControlGesture GestureType
        {
            get { return UserControlGesture.CapacativeLongPress; }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            double origValue = Value;
            double value = ParentHIAInstrument.GetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.DSP_PERF_CAP_TOUCH_LONG_PRESS);
            int origPosition = Position;
            // Uses an exact value lookup, unlike the nearest-value search in the sweep adjustment.
            int newPosition = Taper.FindPositionForValue(value);

            try
            {
                // The flag is held for the position update and cleared in finally, even if the
                // update throws.
                InMiddleOfSynchOperation = true;
                if (origPosition == newPosition)
                {
                    if (trusted == false && origValue != value)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(origPosition, newPosition, newPosition));
                    }
                }
                else
                {
                    if (trusted)
                    {
                        SetPositionInternallyWithoutParameterChanges(newPosition);
                    }
                    else
                    {
                        SetPositionInternally(newPosition);
                    }
                }
            }
            finally
            {
                InMiddleOfSynchOperation = false;
            }
            // Runs on every sync, trusted or not, after the flag has been cleared.
            CalculateAndSetPerformanceString(newPosition);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The taper value at the new position is what gets written, so writing and syncing use
            // the same taper to map between positions and parameter values.
            double performanceCalc = this.Taper[e.NewPosition];

            this.ParentHIAInstrument.SetParamValue(MemoryTypeID.MEMORY_LO_CC, ParamIdentifier.DSP_PERF_CAP_TOUCH_LONG_PRESS, performanceCalc);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (E2EAdjustment != null)
            {
                E2EAdjustment.SetPositionInternally(PositionAsUserControlFunction.IsDisabled() ? 0 : 1);
            }
            // Only the mute indicator is recalculated here, whereas the short-press and sweep
            // gestures recalculate all indicators.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForMuteIndicator(ParentInstrument, true);
        }
        protected override void SetEnabledStates()
        {
            var d = new Boolean[Enum.GetValues(typeof(UserControlFunction)).Length];
            d[(int)UserControlFunction.Disabled] = true;
            d[(int)UserControlFunction.Mute] = true;
            Taper.EnabledStates = d;
        }
    }
}
