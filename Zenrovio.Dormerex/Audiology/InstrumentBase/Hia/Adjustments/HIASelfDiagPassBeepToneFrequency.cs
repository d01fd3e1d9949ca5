/*
 * Sets up the frequency adjustment for the self-diagnostics pass tone, naming its firmware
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
    public class HIASelfDiagPassBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        public HIASelfDiagPassBeepToneFrequency()
        {
            m_name = AdjustmentNames.SelfDiagPassBeepToneFrequency;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagPassBeepToneFrequency);
            m_frequencyFirmwareParameter = ParamIdentifier.SelfDiagPassBeepToneFrequency;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SelfDiagPassBeepToneLevel;
            m_asToneParameter = ParamIdentifier.SelfDiagPassBeepToneAS;
            m_speechIndexParameter = ParamIdentifier.SelfDiagPassSpeechIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.SelfDiagPassSpeechLevel;
            m_indicatorLevelAdjustmentName = AdjustmentNames.SelfDiagPassBeepToneLevel;
            m_indicatorAlertAdjustmentName = AdjustmentNames.SelfDiagPassBeepToneAlert;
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
            // Three fixed values, 1000, 1500 and 2000, where the fail-tone adjustments return two;
            // derived classes may override it.
            return new int[] { 1000, 1500, 2000 };
        }
    }
}
