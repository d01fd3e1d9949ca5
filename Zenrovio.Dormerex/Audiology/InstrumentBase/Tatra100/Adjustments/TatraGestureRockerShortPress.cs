/*
 * Links the rocker short-press gesture to the PUSH_BUTTON_ROCKER_CONFIG parameter in configuration
 * memory. A sync reads that parameter and turns it into a taper position. A position change writes
 * the taper value back, sets LIVE_VOLUME_ENABLE in every memory, and then updates the ear-to-ear
 * adjustment, the GMRActiveE2E adjustment and the indicators.
 */
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureRockerShortPress : HIAGestureShortPress
    {
        protected override String AdjustmentNameForTaper
        {
            // The taper name is the gesture name with "Rocker" appended to it.
            get { return Name + "Rocker"; }
        }

        public override UserControlGesture GestureType
        {
            get { return UserControlGesture.RockerShortPress; }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Value is read before any position change, so the later comparison uses the value
            // held before this sync.
            double value = Value;
            double configParamVal =
                ParentHIAInstrument.GetParamValue(MemoryTypeID.ConfigurationMemory,
                                                  ParamIdentifier.PUSH_BUTTON_ROCKER_CONFIG);
            int oldPosition = Position;
            // A stored value of 0 maps to position 1 instead of being looked up in the taper.
            int newPosition = configParamVal == 0.0 ? 1 : Taper.FindPositionForValue(configParamVal, 0);

            // Trusted syncs only move the position; untrusted syncs also rewrite the parameters
            // from the new position.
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
            else if (!trusted && !value.Equals(configParamVal))
            {
                // When the position is unchanged but the stored value differs, the event args are
                // raised with old and new equal. This makes the position-change handling run even
                // though the position stays the same.
                OnSetPositionInternally(
                    new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
            }

            // The performance string is refreshed on every path through the sync, including when
            // nothing changed.
            CalculateAndSetPerformanceString(newPosition);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The taper indexer maps a position back to its config value, which is the inverse of
            // FindPositionForValue in the sync.
            double value = Taper[e.NewPosition];
            ParentHIAInstrument.SetParamValue(MemoryTypeID.ConfigurationMemory,
                                              ParamIdentifier.PUSH_BUTTON_ROCKER_CONFIG, value);

            // The live volume flag is written into every memory so that all programs agree with
            // the rocker function.
            int isVolumeControl = PositionAsUserControlFunction.IsVolumeControl() ? 1 : 0;
            foreach (IMemory memory in ParentInstrument.GetAllMemories())
            {
                MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                ParentHIAInstrument.SetParamValue(firmwareMemory, ParamIdentifier.LIVE_VOLUME_ENABLE, isVolumeControl);
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (E2EAdjustment != null)
            {
                // The ear-to-ear setting is Off (0) only when the rocker is Disabled, and On (1)
                // otherwise.
                E2EAdjustment.SetPositionInternally(PositionAsUserControlFunction.IsDisabled() ? 0 : 1);
            }

            IAdjustment adjustment = ParentInstrument.Adjustments["GMRActiveE2E"];
            // The as cast gives null when the adjustment is not an HIAGMRActiveE2E, and the update
            // is then skipped.
            var activeE2E = adjustment as HIAGMRActiveE2E;
            if (activeE2E != null)
            {
                activeE2E.SetPositionBasedOnOtherAdjustments();
            }

            // Runs after the other adjustments are updated, so the indicators see the new rocker
            // function.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
        }

        /// <summary>
        /// The rocker offers only Disabled, MemoryIncrease and MemoryDecrease.
        /// </summary>
        protected override void SetEnabledStates()
        {
            // One flag per UserControlFunction member, indexed by its integer value. Any function
            // not set true below stays unavailable.
            var bValues = new bool[Enum.GetValues(typeof(UserControlFunction)).Length];
            bValues[(int)UserControlFunction.Disabled] = true; // Disable is element 0
            bValues[(int)UserControlFunction.MemoryIncrease] = true;
            bValues[(int)UserControlFunction.MemoryDecrease] = true;
            Taper.EnabledStates = bValues;
        }
    }
}
