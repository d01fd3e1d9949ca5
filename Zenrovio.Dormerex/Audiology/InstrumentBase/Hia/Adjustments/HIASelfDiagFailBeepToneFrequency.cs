/*
 * Sets up the frequency adjustment for the self-diagnostics fail tone alone, naming its firmware
 * frequency, level, AS tone and speech parameters, plus its level and alert adjustments. Once
 * attached to an instrument, it loads its taper by name and builds display strings with an extra
 * localized off entry. It shows entry 0 first and is enabled only when the taper has more than one
 * position.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIASelfDiagFailBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        public HIASelfDiagFailBeepToneFrequency()
        {
            m_name = AdjustmentNames.SelfDiagFailBeepToneFrequency;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagFailBeepToneFrequency);
            m_frequencyFirmwareParameter = ParamIdentifier.SelfDiagFailBeepToneFrequency;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SelfDiagFailBeepToneLevel;
            m_asToneParameter = ParamIdentifier.SelfDiagFailBeepToneAS;
            m_speechIndexParameter = ParamIdentifier.SelfDiagFailAndReminderSpeechIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.SelfDiagFailAndReminderSpeechLevel;
            m_indicatorLevelAdjustmentName = AdjustmentNames.SelfDiagFailBeepToneLevel;
            m_indicatorAlertAdjustmentName = AdjustmentNames.SelfDiagFailBeepToneAlert;
            m_adjustmentSupportsFrequencies = false; // never talk about frequency
            m_positionsForVoice = new System.Collections.Generic.List<bool>(); // never talk about frequency
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, new string[] {AudiologyTranslator.GetString(AudiologyStringKeys.StringOffKey)}, Taper);
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;
            // With one taper position or none, the adjustment stays disabled.
            this.SetEnabled(Taper.Count > 1);

            // never talk about frequency
            m_positionsForVoice.Clear();
            // One false flag per taper position, refilled on every parent set, keeps every
            // position out of voice output.
            for (int ac = 0; ac < Taper.Count; ac++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        public virtual int[] GetWarbleToneFrequencies()
        {
            // A fixed warble pair of 500 and 1000, the same as the combined fail-and-reminder
            // adjustment; derived classes may override it.
            return new int[] { 500, 1000 };
        }
    }
}
