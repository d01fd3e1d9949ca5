/*
 * Keeps the telephone beep tone level in step between a taper position and an offset stored in the
 * fitting data, counted in 5 dB steps from 60 dB. OnSyncPositionWithParameters reads the offset,
 * turns it into a level and then into the nearest taper position. ChangeThingsThatAffectMyself
 * goes the other way: it writes the offset back from the taper value and asks the instrument to
 * sync its beep tone parameters. The m_syncingAdjustment flag is shared state that marks position
 * changes made during a sync.
 */
using Zenrovio.Dormerex.Audiology.Feature;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.ComponentModel.Composition;
using Zenrovio.Dormerex.Audiology.BestFit;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Adjusts the Telephone Beep Tones Level
    /// </summary>
    public class TatraTelephoneBeepTonesLevelAdjustment : HIATelephoneBeepTonesLevelAdjustment
    {
        public TatraTelephoneBeepTonesLevelAdjustment() : base()
        {
            m_acousticLevelFirmwareParameter = unchecked((ParamIdentifierAcoustic)(-1));
            m_acousticSpeechLevelFirmwareParameter = unchecked((ParamIdentifierAcoustic)(-1));
            m_speechLevelFirmwareParameter = unchecked((ParamIdentifier)(-1));
        }

        /// <summary>
        /// Synchronizes the adjustment's value with all of the adjustment's firmware parameters.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            double localValue = Value;
            int localPosition = Position;
            int offsetFrom60dB = ((IFittingMdaV1)hiaInstrument.FittingMDA).TatraTelephoneBeepTonesLevelOffsetFrom60dB;
            // The stored offset becomes a level in dB: an offset of 0 gives 60, -2 gives 50 and 3
            // gives 75.
            double adjustmentValue = 60 + offsetFrom60dB * 5;

            // Convert new adjustment level to position
            int newPosition = Taper.FindNearestPositionForValue(adjustmentValue);

            // The position is already right, but an untrusted sync still pushes the parameters
            // again when the taper value differs from the computed level.
            if (localPosition == newPosition)
            {
                if (trusted == false && localValue != adjustmentValue)
                {
                    // While this flag is set, ChangeThingsThatAffectMyself skips its check for
                    // disabled taper positions; the finally block clears the flag even if the call
                    // throws.
                    m_syncingAdjustment = true;
                    try
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(localPosition, newPosition, newPosition));
                    }
                    finally
                    {
                        m_syncingAdjustment = false;
                    }
                }
                return;
            }

            if (trusted)
            {
                // On a trusted sync only the stored position and the performance string change,
                // and no parameter is written.
                base.SetPositionInternallyWithoutParameterChanges(newPosition);

                // Update the Performance String
                CalculateAndSetPerformanceString(newPosition);

                return;
            }
            else
            {
                m_syncingAdjustment = true;
                try
                {
                    // An untrusted sync moves the position through the normal path under the flag,
                    // so the offset and beep tone parameters are rewritten from the new position.
                    SetPositionInternally(newPosition);
                }
                finally
                {
                    m_syncingAdjustment = false;
                }
            }
        }

        /// <summary>
        /// Changes all the firmware parameters associated with this adjustment.
        /// </summary>
        /// <param name="e">The event that triggered this adjustment.</param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {

            // For a change that does not come from a sync, a disabled taper position is refused by
            // restoring the old position before any parameter is touched.
            if (m_syncingAdjustment == false)
            {
                if (Taper.EnabledStates[e.NewPosition] == false)
                {
                    e.NewPosition = e.OldPosition;
                    return;
                }
            }

            ((IFittingMdaV1)m_parentInstrument.FittingMDA).TatraTelephoneBeepTonesLevelOffsetFrom60dB = ((int)(Taper[e.NewPosition]) - 60) / 5;

            // The offset written on the line above uses integer division by 5: a taper value of 50
            // dB stores (50 - 60) / 5 = -2, which a later sync turns back into 50.
            TatraInstrument parentInstrument = (TatraInstrument)m_parentInstrument;
            int memoryChangedBackToIndex = parentInstrument.SyncMemoryChangeAndTelephoneBeepTones(
                TatraInstrument.BeepToneParamsToSync.BeepTonesLevel | TatraInstrument.BeepToneParamsToSync.TelephoneBeepTones);

            // If the memory reverted back to the target memory, we need to change the adjustment's value to reflect both.
            if (memoryChangedBackToIndex > e.NewPosition)
            {
                // Only a returned index above the requested position replaces it; a lower one
                // leaves the position unchanged.
                e.NewPosition = memoryChangedBackToIndex;
            }

            // This and the cue indicator update run after e.NewPosition may have been raised, so
            // both of them see the final position.
            AdditionalPositionChangeLogic();

            SetCueIndicatorLevel();

            // Update the Performance String
            CalculateAndSetPerformanceString(e.NewPosition);
        }
    } // End of TatraTelephoneBeepTonesLevelAdjustment
} // End of Zenrovio.Hia.Audiology.InstrumentBase.Tatra100.Adjustments
