/*
 * Drives an adjustment whose firmware parameter depends on the function currently assigned to its
 * gesture adjustment: volume control, memory change and tinnitus level control each have their own
 * parameter, and any other function has none. Sync reads that parameter, or uses 0 when there is
 * none, snaps it to the nearest taper position and moves there. OnSync stays set throughout the
 * sync and is cleared in a finally block, even if a call throws. A change writes the taper value
 * to the selected parameter, updates the enabled state and performance string, then asks
 * GMRActiveE2E, if present, to recompute its position.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureExtendedPressE2E : HIAGestureExtendedPressE2E
    {
        /// <summary>
        /// Sentinel meaning that no parameter applies, compared against before any GetParamValue or
        /// SetParamValue call.
        /// </summary>
        private const ParamIdentifier NoParamIdentifier = (ParamIdentifier)(-1);

        #region Overrides
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            try
            {
                OnSync = true;
                ParamIdentifier tcParamId = GetParamIdentifier();
                double oldValue = Value;
                double newValue = tcParamId == NoParamIdentifier ? 0 : ParentHIAInstrument.GetParamValue(MemoryTypeID.TransientHA, tcParamId);
                int oldPosition = Position;
                // A value that falls between taper entries snaps to the nearest position instead
                // of failing to match.
                int newPosition = Taper.FindNearestPositionForValue(newValue);

                if (oldPosition == newPosition)
                {
                    // An untrusted read whose value differs from the cached Value raises a change
                    // with equal old and new positions, so the value difference is still handled.
                    if (!trusted && oldValue != newValue)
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
                // The performance string is recalculated on every path, including when neither
                // position nor value changed.
                CalculateAndSetPerformanceString(newPosition);
            }
            finally
            {
                OnSync = false;
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ParamIdentifier tcParamId = GetParamIdentifier();
            // When no parameter applies, nothing is written, but the enabled state and the
            // performance string are still updated.
            if (tcParamId != NoParamIdentifier)
            {
                // Assume the parameter is a Memory memory type.
                ParentHIAInstrument.SetParamValue(MemoryTypeID.TransientHA, tcParamId, Taper[e.NewPosition]);
            }

            UpdateEnabledState();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // To update GMR when E2E status is changed.
            HIAGMRActiveE2E gmrActiveE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;
            // The as cast yields null when the adjustment is absent or of another type, and in
            // that case the GMR update is skipped.
            if(gmrActiveE2E != null)
                gmrActiveE2E.SetPositionBasedOnOtherAdjustments();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The functions are checked in order and the first match wins; a function that matches
        /// none of them returns the sentinel.
        /// </summary>
        private ParamIdentifier GetParamIdentifier()
        {
            ParamIdentifier ret = NoParamIdentifier;
            var adjacentAdjustment = GestureAdjustment;

            if (adjacentAdjustment.PositionAsUserControlFunction.IsVolumeControl())
            {
                ret = ParamIdentifier.VolumeControl;
            }
            else if (adjacentAdjustment.PositionAsUserControlFunction.IsMemoryChange())
            {
                ret = ParamIdentifier.MemoryChange;
            }
            else if (adjacentAdjustment.PositionAsUserControlFunction.IsTinnitusLevelControl())
            {
                ret = ParamIdentifier.HATinnitusLevelControl;
            }

            return ret;
        } 
        #endregion
    }

}
