/*
 * Sets up the frequency adjustment shared by the self-diagnostics fail tone and the reminder tone.
 * Each firmware parameter and level adjustment name is given twice: the first for the fail tone
 * and the second for the reminder tone. Once the adjustment is attached to an instrument, it loads
 * its taper and builds display strings with an extra localized off entry. It is enabled only when
 * the taper offers more than one position, and frequencies are never voiced.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIASelfDiagFailAndReminderBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        public HIASelfDiagFailAndReminderBeepToneFrequency()
        {
            m_name = AdjustmentNames.SelfDiagFailAndReminderBeepToneFrequency;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagFailBeepToneFrequency);
            m_frequencyFirmwareParameter = ParamIdentifier.SelfDiagFailBeepToneFrequency;
            m_frequencyFirmwareParameter2 = ParamIdentifier.ReminderBeepToneFrequency;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SelfDiagFailBeepToneLevel;
            m_acousticLevelFirmwareParameter2 = ParamIdentifierAcoustic.ReminderBeepToneLevel;
            m_asToneParameter = ParamIdentifier.SelfDiagFailBeepToneAS;
            m_asToneParameter2 = ParamIdentifier.ReminderBeepToneAS;
            m_speechIndexParameter = ParamIdentifier.SelfDiagFailAndReminderSpeechIndex;
            m_speechIndexParameter2 = ParamIdentifier.SelfDiagFailAndReminderSpeechIndex2;
            m_speechLevelParameter = ParamIdentifierAcoustic.SelfDiagFailAndReminderSpeechLevel;
            m_speechLevelParameter2 = ParamIdentifierAcoustic.SelfDiagFailAndReminderSpeechLevel2;
            m_indicatorLevelAdjustmentName = AdjustmentNames.SelfDiagFailBeepToneLevel;
            // Two level adjustments are named, but no alert adjustment name is set, unlike the
            // fail-only frequency adjustment.
            m_indicatorLevelAdjustmentName2 = AdjustmentNames.ReminderBeepTonesLevel;
            m_adjustmentSupportsFrequencies = false; // never talk about frequency
            m_positionsForVoice = new System.Collections.Generic.List<bool>(); // never talk about frequency
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, new string[] {AudiologyTranslator.GetString(AudiologyStringKeys.StringOffKey)}, Taper);
            // The shown text starts at entry 0 of the list, not at the stored position.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;
            // A taper with a single position leaves nothing to choose, so the adjustment is
            // disabled.
            this.SetEnabled(Taper.Count > 1);

            // never talk about frequency
            m_positionsForVoice.Clear();
            // The list gets one false flag per taper position. It is cleared and refilled each
            // time the parent is set, so its length always matches the current taper.
            for (int ac = 0; ac < Taper.Count; ac++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        public virtual int[] GetWarbleToneFrequencies()
        {
            // A fixed pair of 500 and 1000; because the method is virtual, a derived class can
            // return its own set.
            return new int[] { 500, 1000 };
        }
    }
}
