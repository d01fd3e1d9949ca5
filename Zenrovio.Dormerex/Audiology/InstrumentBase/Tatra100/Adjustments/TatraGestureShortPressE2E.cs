/*
 * Ear-to-ear companion of the short-press gesture; which configuration parameter it mirrors
 * depends on the linked gesture's current function, and (ParamIdentifier)(-1) means there is none.
 * Sync reads that parameter into a position, a change writes it back and refreshes enabled state,
 * and after each change the GMRActiveE2E adjustment recomputes its position. OnSync is held true
 * throughout a sync and cleared in finally.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureShortPressE2E : HIAGestureShortPressE2E
    {
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            try
            {
                OnSync = true;
                var configParamIdentifier = GetParamIdentifier();
                double value = Value;
                // With no parameter, the value is taken as 0. The nearest taper position is used,
                // so a value between positions still resolves.
                double configParamVal = configParamIdentifier == (ParamIdentifier)(-1) ? 0 : ParentHIAInstrument.GetParamValue(MemoryTypeID.ConfigurationMemory, configParamIdentifier);
                int oldPosition = Position;
                int newPosition = Taper.FindNearestPositionForValue(configParamVal);
                if (oldPosition != newPosition)
                {
                    if (trusted)
                        SetPositionInternallyWithoutParameterChanges(newPosition);
                    else
                        SetPositionInternally(newPosition);
                }
                else if (!trusted && value != configParamVal)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
                CalculateAndSetPerformanceString(newPosition);
            }
            finally
            {
                OnSync = false;
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var parameterIdentifier = GetParamIdentifier();

            ParentInstrument.Memories.Any(memory => memory.MemoryEnvironment.IsAutomaticMemoryEnvironment());
            // The parameter write is skipped when there is none, but enabled state and the
            // performance string are still updated.
            if (parameterIdentifier != (ParamIdentifier) (-1))
            {
                ParentHIAInstrument.SetParamValue(MemoryTypeID.ConfigurationMemory, parameterIdentifier,
                    Taper[e.NewPosition]);
            }
            UpdateEnabledState();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var gmrActiveE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;

            if (gmrActiveE2E != null)
            {
                gmrActiveE2E.SetPositionBasedOnOtherAdjustments();
            }
        }

        /// <summary>
        /// Checks run in order: volume gives VOLUME_CONFIG, memory change gives PUSH_BUTTON_CONFIG,
        /// tinnitus gives MASKER_ENABLE, and any other function keeps -1.
        /// </summary>
        ParamIdentifier GetParamIdentifier()
        {
            ParamIdentifier configParam = (ParamIdentifier) (-1);
            var gestureAdjustment = GestureAdjustment;

            if (gestureAdjustment.PositionAsUserControlFunction.IsVolumeControl())
                configParam = ParamIdentifier.VOLUME_CONFIG;
            else if (gestureAdjustment.PositionAsUserControlFunction.IsMemoryChange())
                configParam = ParamIdentifier.PUSH_BUTTON_CONFIG;
            else if (gestureAdjustment.PositionAsUserControlFunction.IsTinnitusLevelControl())
                configParam = ParamIdentifier.MASKER_ENABLE;

            return configParam;
        }
    }
}
