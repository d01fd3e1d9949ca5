/*
 * Ties a rotary control to one parameter and allows only two positions, Volume and Disabled.
 * OnSyncPositionWithParameters reads parameter 126 from memory 0. It forces that value to zero
 * when an EEPROM lock flag and the T2 key mapping state are both set, then moves the position from
 * the result. A position change writes the taper value into parameter 126 of every memory and
 * updates the DTMF, volume range and volume indicator adjustments. Trusted syncs and locked syncs
 * move the position without writing parameters back.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.FeatureNotification;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    class TatraGestureAnalogRotate : HIAGestureRotate
    {
        #region Overrides of AdjustmentBase

        public override UserControlGesture GestureType
        {
            get { return UserControlGesture.AnalogRotate; }
        }
        #endregion

        #region Overrides of HIAGestureRotate

        /// <summary>
        /// Derives the position from the stored parameter. When trusted, a position change goes
        /// through SetPositionInternallyWithoutParameterChanges, so nothing is written back to the
        /// instrument.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var value = Value;

            var oldPosition = Position;

            var parameterValue = ParentHIAInstrument.GetParamValue(MemoryTypeID.ASIC_PARAM, (ParamIdentifier)126, 0);
            var controlLockActive = false;
            bool T2State = false;
            // The lock is evaluated only when parameter 1250 has a definition. Otherwise both
            // flags stay false and the lock never applies.
            if (ParentHIAInstrument.GetParamDefinition(MemoryTypeID.EEPROM_PARAM, (ParamIdentifier)1250, 0) != null)
            {
                controlLockActive = ParentHIAInstrument.GetParamValue(MemoryTypeID.EEPROM_PARAM, (ParamIdentifier)1250, 0) == 1;
                T2State = CommonAdjustmentFunctions.GetT2KeyMappingsState(ParentHIAInstrument);
            }

            // With the lock on, the parameter counts as zero, so the position below resolves to
            // Disabled whatever was stored.
            if (controlLockActive & T2State)
            {
                parameterValue = 0;
            }

            // Any positive value selects Volume, and zero or a negative value selects Disabled;
            // e.g. 3 gives Volume and 0 gives Disabled.
            var newPosition = parameterValue > 0 ? (int)UserControlFunction.Volume : (int)UserControlFunction.Disabled;

            if (oldPosition == newPosition)
            {
                // && binds tighter than ||, so this fires for an untrusted sync whose stored Value
                // differs from the parameter, or whenever the lock is active. The attempted change
                // from a position to itself lets the change handlers run without moving the
                // position.
                if (!trusted && value != parameterValue || (controlLockActive & T2State))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // A locked control is moved like a trusted one, without writing parameters.
                if (trusted || (controlLockActive & T2State))
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Writes the same taper value for the new position into parameter 126 of each memory,
        /// converting each memory index to its firmware memory first.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // set the parameters for all memories...we can wholesale ignore any memories that might have different control functions...
            var indexList = ParentInstrument.GetAllMemories();
            foreach (var memory in indexList)
            {
                var memoryIndex = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                ParentHIAInstrument.SetParamValue(memoryIndex, (ParamIdentifier)126, Taper[e.NewPosition]);
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The DTMF and volume range adjustments are touched only when the instrument supports
            // a telephone coil and the new position is a volume control.
            if(ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TelephoneCoil) && PositionAsUserControlFunction.IsVolumeControl())
            {
                ParentInstrument.Adjustments["DTMFVolumeControlEnabled"].Position = 0;

                // set volume control range to max when disabling the DTMF tones
                IInstrumentAdjustment vcControl = ParentInstrument.Adjustments["DigitalVCRange"];
                // Count - 1 is the last taper index; e.g. 8 entries give position 7.
                vcControl.Position = vcControl.Taper.Count - 1;
            }
            
            UserControlFunction oldFunction = (UserControlFunction)e.OldPosition;

            // Indicators are recomputed only when the control switches between volume and
            // non-volume, e.g. Disabled to Volume.
            if (oldFunction.IsVolumeControl() != PositionAsUserControlFunction.IsVolumeControl())
            {
                CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ParentInstrument, true, false);
            }
        }

        protected override void SetEnabledStates()
        {
            // Holds one slot per UserControlFunction member, indexed by enum value. Every slot
            // left false here is unavailable, so the taper offers only Disabled and Volume.
            var enabledStates = new bool[Enum.GetValues(typeof(UserControlFunction)).Length];
            enabledStates[(int)UserControlFunction.Disabled] = true;
            enabledStates[(int)UserControlFunction.Volume] = true;

            Taper.EnabledStates = enabledStates;

        }
        #endregion
    }
}
