/*
 * Keeps one memory's directional low-frequency roll-off firmware parameter and this adjustment's
 * taper position in step. Setting a position, whether internally or externally, writes the taper
 * value at that position to the parameter and then refreshes the performance string. A sync goes
 * the other way: it reads the parameter, picks the nearest taper position, and either adopts that
 * position silently or writes it back, depending on whether the read is trusted. Performance
 * strings come from the taper lookup, are built once and are then indexed by position.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// Low-frequency roll-off of the directional microphone mode for one memory: Off, Low or
    /// Medium. The directionality adjustment enables it only in its directional positions and
    /// sets its position there; the model adapter disables it for occluded fittings.
    /// </summary>
    public class HIADirectionalLowFrequencyRollOffAdjustment : HIAMemoryAdjustmentBase
    {
        public HIADirectionalLowFrequencyRollOffAdjustment()
        {
            // The name is also the key for the taper and the performance strings, so changing it
            // changes both lookups.
            m_name = "DirectionalLowFrequencyRollOff";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIADirectionalLowFrequencyRollOffAdjustment_ToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIADirectionalLowFrequencyRollOffAdjustment_UndoText);
            m_undoTextType = UndoTextType.AdjustmentValueToString;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Local; }
        }

        /// <summary>
        /// Get the taper (0 Off, 1 Low, 2 Medium).
        /// </summary>
        protected override void OnParentSet()
        {
            // Must run before any set or sync, since both index Taper by position.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // External moves behave the same as internal ones; no other adjustment is moved from
            // here.
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Moves the position to the roll-off value the memory holds. A firmware without the
        /// roll-off parameter keeps the position it has.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            // The roll-off is a single value per memory, held at parameter index 0.
            if (instrument.GetParamDefinition(firmwareMemory, ParamIdentifier.DirectionalLowFrequencyRollOff, 0) == null)
            {
                CalculateAndSetPerformanceString(Position);
                return;
            }

            double firmwareValue = instrument.GetParamValue(firmwareMemory, ParamIdentifier.DirectionalLowFrequencyRollOff, 0);
            // A firmware value between taper steps maps to the closest step, so the position can
            // match while the value differs.
            int position = Taper.FindNearestPositionForValue(firmwareValue);
            if (position == Position)
            {
                // Same position but another value: an untrusted sync writes the taper value again.
                if (!trusted && Value != firmwareValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, position, position));
                }
                CalculateAndSetPerformanceString(position);
            }
            else if (trusted)
            {
                // A trusted sync keeps the firmware as read and only moves the position.
                SetPositionInternallyWithoutParameterChanges(position);
                CalculateAndSetPerformanceString(position);
            }
            else
            {
                // An untrusted sync goes through the normal internal set, so the taper value is
                // written for the new position.
                SetPositionInternally(position);
            }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            if (instrument.GetParamDefinition(firmwareMemory, ParamIdentifier.DirectionalLowFrequencyRollOff, 0) != null)
            {
                instrument.SetParamValue(firmwareMemory, ParamIdentifier.DirectionalLowFrequencyRollOff, 0, Taper[e.NewPosition], false);
            }
            // The string is updated even without the parameter, so the display still follows the
            // position.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once from the current taper, so the position must stay below its
            // count.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
