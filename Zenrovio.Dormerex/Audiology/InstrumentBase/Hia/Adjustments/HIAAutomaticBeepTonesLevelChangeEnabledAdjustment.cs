/*
 * Exposes the automatic beep tones level change flag as a user-control adjustment backed by one
 * parameter in the device features block, not by a per-memory parameter. Position changes write
 * the taper value for the new position to that parameter and refresh the performance string. Sync
 * reads the parameter back and moves the position to the nearest taper entry.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAAutomaticBeepTonesLevelChangeEnabledAdjustment : HIAInstrumentAdjustmentBase
    {
        public HIAAutomaticBeepTonesLevelChangeEnabledAdjustment()
        {
            m_name = "AutomaticBeepTonesLevelChangeEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperAutoBeepTonesLevelChangeEnabledTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperAutoBeepTonesLevelChangeEnabledUndoText);
        }

        public override AdjustmentType AdjustmentType => AdjustmentType.UserControl;

        /// <summary>
        /// Trusted sync adopts the firmware's position without writing anything; untrusted sync
        /// goes through SetPositionInternally, which ends in OnSetPositionInternally and writes the
        /// parameter back.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument ai = ParentInstrument as HIAInstrument;
            double paramValueAsTaperValue = Value;
            double firmwarePos = ai.GetParamValue(MemoryTypeID.MemBlockDeviceFeaturesBlock, ParamIdentifier.AutomaticBeepTonesLevelChangeEnabled);
            int curPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue(firmwarePos);

            if (curPosition == newPosition)
            {
                if (!trusted)
                {
                    // When the position is the same but the raw value differs, for example a value
                    // lying between two taper entries, the parameter is rewritten with the taper
                    // value for the current position.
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
                    // The performance string is refreshed here because the position changed
                    // without the parameter write path that normally refreshes it.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        #region Private Performance Calculations

        /// <summary>
        /// Only e.NewPosition is used: its taper value is written to the single device-features
        /// parameter, then the performance string is refreshed.
        /// </summary>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            (ParentInstrument as HIAInstrument)
                .SetParamValue(MemoryTypeID.MemBlockDeviceFeaturesBlock, ParamIdentifier.AutomaticBeepTonesLevelChangeEnabled, Taper[e.NewPosition]);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        /// <summary>
        /// Performance strings are built once per instance on first use and indexed by position, so
        /// position must lie within the taper's range.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        #endregion
    }
}
