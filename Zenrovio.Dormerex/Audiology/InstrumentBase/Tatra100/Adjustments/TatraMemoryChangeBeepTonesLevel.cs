/*
 * Limits and applies a change to the memory-switch beep tone level for Tatra. Outside a sync, a
 * request for a disabled taper position is refused by restoring the old position. Otherwise the
 * instrument syncs the beep tone parameters and reports the position it actually reached. That
 * position replaces the requested one before the cue indicator and performance string are updated.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Represents the position and level settings of the memory switching beep tones.
    /// </summary>
    public sealed class TatraMemoryChangeBeepTonesLevel : HIAMemoryChangeBeepTonesLevel, ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // m_syncingAdjustment lets a sync land on a disabled position. Outside a sync, such a
            // request leaves the position unchanged and nothing is written.
            if ((m_syncingAdjustment == false) && (base.Taper.EnabledStates[e.NewPosition] == false))
            {
                e.NewPosition = e.OldPosition;
            }
            else
            {
                // Keeps the requested position, because NewPosition is overwritten by the position
                // the instrument sync returns.
                int oldNewPosition = e.NewPosition;

                e.NewPosition = ((TatraInstrument)m_parentInstrument).SyncMemoryChangeAndTelephoneBeepTones(TatraInstrument.BeepToneParamsToSync.BeepTonesLevel | TatraInstrument.BeepToneParamsToSync.MemoryChangeBeepTones);

                m_couldNotAchieveMax = false;
                int maxEnabledPosition = this.MaxEnabledPosition;

                if (e.OldPosition > oldNewPosition)
                {
                    // When moving down to a position at most one above MaxEnabledPosition, the
                    // flag is set if the synced result still lies above it. With
                    // MaxEnabledPosition 3, old position 5 and requested 4, a result of 5 sets it.
                    if (oldNewPosition - maxEnabledPosition <= 1)
                    {
                        m_couldNotAchieveMax = e.NewPosition > maxEnabledPosition;
                    }
                }

                this.AdditionalPositionChangeLogic();

                // Set these new values on the indicator
                this.SetCueIndicatorLevel();

                CalculateAndSetPerformanceString(e.NewPosition);
            }
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.Transmitter, CrosBiCrosDeviceType.Receiver };
            }
        }
    }
}
