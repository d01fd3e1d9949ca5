/*
 * Binds a long-press gesture adjustment to the NRStrengthDry value in the instrument's memory
 * configuration. Syncing reads the firmware value, maps it through the taper to the nearest
 * position, and then either moves the adjustment or re-applies it. A user position change writes
 * the taper value back to firmware. A change here never touches any other adjustment.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureLongPressE2E : HIAGestureLongPressE2E
    {
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            try
            {
                // OnSync stays set for the whole sync and is cleared in the finally block, even
                // when reading the firmware value throws.
                OnSync = true;
                double parameterValue = Value;
                double currentFirmwareParameterValue = ParentHIAInstrument.GetParamValue(MemoryTypeID.MemoryConfiguration, ParamIdentifier.NRStrengthDry);

                int curPosition = Position;
                int expPosition = Taper.FindNearestPositionForValue(currentFirmwareParameterValue);

                if (curPosition == expPosition)
                {
                    // The positions can match while the values differ, for example when the
                    // firmware value lies between taper steps; in that case the change is raised
                    // again at that same position instead of moving.
                    if ((trusted == false) && (parameterValue != currentFirmwareParameterValue))
                    {
                        OnSetPositionInternally(
                            new AdjustmentPositionChangeAttemptedEventArgs(curPosition, expPosition, expPosition));
                    }
                }
                else
                {
                    if (trusted)
                    {
                        SetPositionInternallyWithoutParameterChanges(expPosition);
                    }
                    else
                    {
                        SetPositionInternally(expPosition);
                    }
                }
                CalculateAndSetPerformanceString(expPosition);
            }
            finally
            {
                OnSync = false;
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ParentHIAInstrument.SetParamValue(MemoryTypeID.MemoryConfiguration, ParamIdentifier.NRStrengthDry,
                Taper[e.NewPosition]);

            UpdateEnabledState();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // nothing
        }
    }
}
