/*
 * Controls whether the cap switch can put the instrument to sleep, stored in one device-features
 * parameter. When the circuit has a cap switch on a custom receiver and every gesture that could
 * trigger the press is disabled, a request whose taper value is 1 is refused: the position stays
 * at its old value and the parameter is not written. Sync reads the parameter back and picks the
 * nearest taper position, writing only when untrusted.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACapSwitchSleepModeEnabledAdjustment : HIAInstrumentAdjustmentBase
    {
        public HIACapSwitchSleepModeEnabledAdjustment()
        {
            m_name = "CapSwitchSleepModeEnabled";
            m_undoTextType = UndoTextType.IncludesSetting;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperCustomReceiverSleepEnabledIndicatorTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsFeatureCustomReceiverSleepEnabled) + ": "
                + AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsValueCustomReceiverSleepEnabledOn);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments();
        }

        /// <summary>
        /// A trusted sync adopts a differing position without a write and returns early. An
        /// untrusted one goes through SetPositionInternally, so the refusal rule in
        /// ChangeThingsThatAffectMyself applies.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument ai = (HIAInstrument)ParentInstrument;
            double paramValueAsTaperValue = Value;
            double firmwarePos = ai.GetParamValue(MemoryTypeID.MemBlockDeviceFeaturesBlock, ParamIdentifier.CapSwitchSleepModeEnabled);
            int curPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue(firmwarePos);

            if (curPosition == newPosition)
            {
                if (!trusted)
                {
                    // When positions are equal but the raw value differs, the parameter is
                    // rewritten from the current position's taper value.
                    if (paramValueAsTaperValue != firmwarePos)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(curPosition, newPosition, newPosition));
                    }
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                    return;
                }
                SetPositionInternally(newPosition);
            }
        }

        public override AdjustmentType AdjustmentType => AdjustmentType.UserControl;

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            bool disableEntirePress = false;

            // Gestures of type ShortPressBoth or BeepTonesCapSwitch are checked. Because All
            // returns true for an empty sequence, a circuit with a cap switch but no such gestures
            // also counts as fully disabled.
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CustomReceiverHasCapSwitch))
            {
                if (hiaInstrument.UserControlManager.GestureAdjustments.Where(gesture => gesture.GestureType == UserControlGesture.ShortPressBoth || gesture.GestureType == UserControlGesture.BeepTonesCapSwitch).All(gesture => gesture.PositionAsUserControlFunction.IsDisabled()))
                    disableEntirePress = true;
            }
            
            double value = Taper[e.NewPosition];
            // The check compares the taper value, not the position, against 1. On refusal,
            // e.NewPosition is reset to e.OldPosition, so the performance string shows the
            // unchanged setting and callers reading e see the old position.
            if (disableEntirePress && value == 1)
                e.NewPosition = e.OldPosition;
            else
                hiaInstrument.SetParamValue(MemoryTypeID.MemBlockDeviceFeaturesBlock, ParamIdentifier.CapSwitchSleepModeEnabled, value);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        /// <summary>
        /// Per-position strings are built once per instance on first use, so position must be a
        /// valid index into that list.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
