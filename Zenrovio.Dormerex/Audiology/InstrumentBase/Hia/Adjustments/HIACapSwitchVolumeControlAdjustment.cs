/*
 * Maps a cap switch volume control between its own taper and the digital volume control taper,
 * whose index the firmware stores in VolumeControlPosition. Reading takes the firmware index,
 * looks up the digital taper value and picks the nearest own-taper position. Writing takes the
 * own-taper value, finds the nearest digital taper index, writes it to every memory, then fires a
 * model-changed event for each memory. External changes also update DTMFVolumeControl, the digital
 * VC range, indicator states and the cap switch tone index. The displayed value is the taper value
 * plus VC_MAX, in dB.
 */
using System;
using System.Globalization;
using System.Linq;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACapSwitchVolumeControlAdjustment : HIAPhysicalVolumeControlAdjustment
    {
        /// <summary>
        /// Offset added to the taper value for display; for example, a taper value of -10 is shown
        /// as 20 followed by the translated dB unit.
        /// </summary>
        internal const int VC_MAX = 30;

        /// <summary>
        /// Loaded in OnParentSet. Sync, writes and
        /// ConvertFirmwareTaperPositionToVolumeControlPosition all index it, so the parent must be
        /// set before any of them runs.
        /// </summary>
        private Taper _digitalVCTaper;

        public HIACapSwitchVolumeControlAdjustment()
        {
        }

        public HIACapSwitchVolumeControlAdjustment(Style style)
        {
            m_name = "CapSwitchVolumeControl";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsPhysicalVolumeControlTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsPhysicalVolumeControlUndoText);
        }

        public override AdjustmentType AdjustmentType => AdjustmentType.UserControl;

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(Name);
            _digitalVCTaper = CommonAdjustmentFunctions.GetDigitalVolumeControlTaper(m_parentInstrument);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            int curPosition = m_position;
            double paramValueAsTaperValue = Value;
            double firmwarePos = hiaInstrument.GetParamValue(MemoryTypeID.MemBlockVolumeControl, ParamIdentifier.VolumeControlPosition
                );
            // The raw firmware value, truncated to int, is used as an index into the digital
            // taper, and the value found there replaces firmwarePos.
            firmwarePos = _digitalVCTaper[(int)firmwarePos];
            // The digital value is truncated again before the nearest-position search (for
            // example, -12.5 becomes -12), while the comparison below uses the untruncated value.
            int newPosition = Taper.FindNearestPositionForValue((int)firmwarePos);
            if (curPosition == newPosition)
            {
                if (!trusted)
                {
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
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
                // After any position change, trusted or not, every memory gets a model-changed
                // event.
                foreach (IMemory memory in ParentInstrument.Memories)
                {
                    (m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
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

        private void LookUpTaperBasedOnAidType(Style eStyle)
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("CapSwitchVolumeControl");
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            double value = Taper[e.NewPosition];
            // The nearest-index search means a taper value with no exact match in the digital
            // taper writes the index of the closest entry; the same index goes to every memory.
            int nValue = _digitalVCTaper.FindNearestPositionForValue(value);
            var hiaInstrument = GetHIAInstrument();
            foreach (var m in ParentInstrument.GetAllMemories())
            {
                var memory = m.MemoryIndex.GetFirmwareMemory();
                hiaInstrument.SetParamValue(memory, ParamIdentifier.VolumeControlPosition, nValue);
            }

            // Model-changed events are fired only after all memories have been written.
            foreach (IMemory m in m_parentInstrument.GetAllMemories())
            {
                (m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(m.MemoryIndex);
            }
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private HIAInstrument GetHIAInstrument()
        {
            return (HIAInstrument)ParentInstrument;
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = GetHIAInstrument();

            // DTMFVolumeControl, when present, is moved to the same position index without taper
            // conversion, before the range, indicator and tone-index updates that follow.
            if (hiaInstrument.Adjustments["DTMFVolumeControl"] != null)
            {
                ((HIAAdjustmentBase)hiaInstrument.Adjustments["DTMFVolumeControl"]).SetPositionInternally(e.NewPosition);
            }

            CommonAdjustmentFunctions.SetDigitalVCRangeFromPosition(hiaInstrument, this, e);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
            CommonAdjustmentFunctions.SetCapSwitchVCToneIndex(hiaInstrument, e);
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // Display value is the taper value offset by VC_MAX, formatted in the current culture.
            double dbValue = Taper[position] + VC_MAX;
            string sperformanceString = dbValue.ToString(CultureInfo.CurrentCulture) + " " + AudiologyTranslator.GetString(AudiologyStringKeys.adB);
            SetPerformanceString(sperformanceString);
        }

        /// <summary>
        /// Clamps an out-of-range firmware index to 0 or Count - 1 and logs a warning, then maps
        /// the digital taper value to the nearest own-taper position; for example, with 20 entries,
        /// index 25 is read as 19.
        /// </summary>
        public override int ConvertFirmwareTaperPositionToVolumeControlPosition(int firmwarePosition)
        {
            if (firmwarePosition >= _digitalVCTaper.Count)
            {
                firmwarePosition = _digitalVCTaper.Count - 1;
                BasicLogManager.GetLogger(typeof(HIADigitalVolumeControlAdjustment)).Warn(string.Format(CultureInfo.InvariantCulture, "DigitalVC FirmwarePosition OverRange ({0}), setting to Max", firmwarePosition));
            }
            else if (firmwarePosition < 0)
            {
                firmwarePosition = 0;
                BasicLogManager.GetLogger(typeof(HIADigitalVolumeControlAdjustment)).Warn(string.Format(CultureInfo.InvariantCulture, "DigitalVC FirmwarePosition UnderRange ({0}), setting to Min", firmwarePosition));
            }
            double vcValue = _digitalVCTaper[firmwarePosition];
            return Taper.FindNearestPositionForValue(vcValue);
        }
    }
}
