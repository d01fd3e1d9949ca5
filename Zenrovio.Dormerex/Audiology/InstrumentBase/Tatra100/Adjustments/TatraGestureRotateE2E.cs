/*
 * Keeps the ear-to-ear rotate adjustment in step with APP parameter 8406. A sync maps the
 * parameter through the taper to a position. A position change writes the taper value back and
 * refreshes the enabled state and the performance string. OnSync is true only while a sync runs,
 * and the other-adjustments hook is empty, so changes here touch no other adjustment.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureRotateE2E : HIAGestureRotateE2E
    {
        #region Overrides of HIAGestureRotateE2E

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            try
            {
                // Cleared in finally, so an exception during the sync cannot leave it set.
                OnSync = true;

                var value = Value;
                var parameterValue = ParentHIAInstrument.GetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier)8406);
                var oldPosition = Position;
                var newPosition = Taper.FindPositionForValue(parameterValue);

                // Trusted syncs move without writing parameters; untrusted ones go through the
                // full change path.
                if (oldPosition != newPosition)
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
                else
                {
                    // An untrusted sync whose stored Value differs from 8406 re-runs the handlers
                    // at the same position.
                    if (!trusted && value != parameterValue)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                    }
                }

                // Computed for the synced position even when nothing moved.
                CalculateAndSetPerformanceString(newPosition);

            }
            finally
            {
                OnSync = false;
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // This taper value is what a later sync maps back to a position with
            // FindPositionForValue.
            var value = Taper[e.NewPosition];
            
            ParentHIAInstrument.SetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier)8406, value);

            // The enabled state is refreshed after the write, so it reflects the new parameter
            // value.
            UpdateEnabledState();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {

        }
        #endregion
    }
}
