using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Reminder beep tone adjustment that starts in non-frequency mode with speech cue 1 saved as
    /// the default.
    /// </summary>
    public class HIAReminderBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
     {
        public HIAReminderBeepToneFrequency()
        {
            m_name = "ReminderBeepToneFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToneFrequency);

            m_frequencyFirmwareParameter = ParamIdentifier.PIDReminderBeepToneFrequency;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.PIDReminderBeepToneDBSPL;
            m_asToneParameter = ParamIdentifier.PIDReminderBeepToneASToneEnabled;
            m_speechIndexParameter = ParamIdentifier.PIDReminderBeepToneSpeechCUEIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.PIDReminderBeepToneSpeechCUEDBSPL;
            m_indicatorLevelAdjustmentName = "ReminderBeepTonesLevel";
            m_indicatorAlertAdjustmentName = "ReminderBeepToneAlert";

            m_savedSpeechCue = 1; // Default

            m_adjustmentSupportsFrequencies = false;

            m_positionsForVoice = new List<bool>();
        }

        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // rok/rak positions are ROK so we can use the same look up table entry as ROK
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name,
                new[] { AudiologyTranslator.GetString(AudiologyStringKeys.ROK) }, 
                Taper);
            
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // Taper with one element is allowed for now
            SetEnabled(Taper.Count > 1);

            m_positionsForVoice.Clear();
            for (int i = 0; (i < Taper.Count); ++i)
            {
                // pre populate m_positionsForVoice with false
                // This is so all long running code doesn't have to occur in the taper but just when ever call UpdateTaper occurs
                m_positionsForVoice.Add(false);
            }
        }


        public virtual int[] GetWarbleToneFrequencies()
        {
            // Fixed pair of warble frequencies in Hz; subclasses may override them.
            return new[] { 500, 1000 };
        }
    }
}
