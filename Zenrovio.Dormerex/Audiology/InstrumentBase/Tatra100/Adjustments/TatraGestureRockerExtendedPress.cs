using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Class that controls The Extended Hold duration of the Remote button
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAGestureExtendedPress" />
    public class TatraGestureRockerExtendedPress : HIAGestureExtendedPress
    {
        #region Override and Abstract Methods

        protected override string AdjustmentNameForTaper => Name + "Rocker";

        /// <summary>
        /// Gets the type of the user control gesture for which this adjustment determines the function.
        /// </summary>
        /// <returns>Returns the gesture associated with the adjustment</returns>
        public override UserControlGesture GestureType => UserControlGesture.RockerExtendedPress;

        /// <summary>
        /// On reading in of the parameters from firmware sync the position of this adjustment
        /// </summary>
        /// <param name="trusted">indicates if the parameter is trusted.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Named the reverse of their use: newValue holds the current value and oldValue the
            // value read from firmware.
            double newValue = Value;
            double oldValue = ParentHIAInstrument.GetParamValue(MemoryTypeID.TransientHA,
                ParamIdentifier.MMIUserControlFunctionMetadataRockerHoldE2E);
            int oldPosition = Position;
            // Exact match, unlike the nearest match used in the E2E sync; what happens on a value
            // not in the taper depends on FindPositionForValue.
            int newPosition = Taper.FindPositionForValue(oldValue);

            if (oldPosition == newPosition)
            {
                if (!trusted && newValue != oldValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition,
                        newPosition));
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
            // Refreshed on every path, including a trusted position change.
            CalculateAndSetPerformanceString(newPosition);
        }

        /// <summary>
        /// Tell the firmware a change has occurred to the value.
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            double newGestureValue = Taper[e.NewPosition];
            ParentHIAInstrument.SetParamValue(MemoryTypeID.TransientHA,
                ParamIdentifier.MMIUserControlFunctionMetadataRockerHoldE2E, newGestureValue);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // E2E goes to 0 when this gesture is Disabled and to 1 otherwise.
            if (E2EAdjustment != null)
                ((HIAAdjustmentBase)E2EAdjustment).SetPositionInternally(PositionAsUserControlFunction.IsDisabled() ? 0 : 1);

            HIAGMRActiveE2E gmrActiveE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;
            if (gmrActiveE2E != null)
                gmrActiveE2E.SetPositionBasedOnOtherAdjustments();

            // Indicator availability depends on the gesture functions, so it is worked out again
            // after each change.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
        }

        protected override void SetEnabledStates()
        {
            // Sized to the full UserControlFunction enum and indexed by its values; only Disabled
            // and MemoryChange are enabled.
            var enabledPositions = new bool[Enum.GetValues(typeof(UserControlFunction)).Length];
            enabledPositions[(int)UserControlFunction.Disabled] = true;
            enabledPositions[(int)UserControlFunction.MemoryIncrease] = true;
            Taper.EnabledStates = enabledPositions;
        }
        #endregion
    }
}
