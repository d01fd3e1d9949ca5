/*
 * Digital rotate variant of the analog rotate adjustment. It reuses the inherited writes of
 * parameter 126 to every memory and the Disabled/Volume-only taper. It syncs without the EEPROM
 * lock check, and on a position change it updates the ear-to-ear adjustment instead of the DTMF
 * and volume range adjustments.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    class TatraGestureDigitalRotate : TatraGestureAnalogRotate
    {
        #region Overrides of AdjustmentBase

        public override UserControlGesture GestureType
        {
            get { return UserControlGesture.DigitalRotate; }
        }

        #endregion

        #region Overrides of HIAGestureRotate

        /// <summary>
        /// Same derivation as the analog version but without the lock: a positive parameter 126
        /// gives Volume, anything else gives Disabled.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var value = Value;

            var oldPosition = Position;

            var parameterValue = ParentHIAInstrument.GetParamValue(MemoryTypeID.ASIC_PARAM, (ParamIdentifier)126, 0);
            var newPosition = parameterValue > 0 ? (int)UserControlFunction.Volume : (int)UserControlFunction.Disabled;

            if (oldPosition == newPosition)
            {
                // Only an untrusted sync whose stored Value differs from the parameter re-runs the
                // change handlers at the unchanged position.
                if (!trusted && value != parameterValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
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

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The ear-to-ear adjustment follows this control. It is set to position 0 when this
            // control is Disabled and 1 otherwise, then its enabled state is refreshed to match.
            if (E2EAdjustment != null)
            {
                E2EAdjustment.Position = PositionAsUserControlFunction.IsDisabled() ? 0 : 1;
                E2EAdjustment.UpdateEnabledState();
            }

            UserControlFunction oldFunction = (UserControlFunction)e.OldPosition;

            // Volume indicators are recomputed only when the control moves between volume and
            // non-volume functions.
            if (oldFunction.IsVolumeControl() != PositionAsUserControlFunction.IsVolumeControl())
            {
                CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ParentInstrument, true, false);
            }
        }

        #endregion
    }
}
