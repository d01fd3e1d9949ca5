/*
 * Configures the level adjustment for telephone beep tones. Only the constructor is defined; it
 * sets the name, tooltip, tone and speech level parameters and the paired frequency adjustment
 * name.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust TelephoneBeepTonesLevel
    /// </summary>
    public class HIATelephoneBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIATelephoneBeepTonesLevelAdjustment()
        {
            m_name = "TelephoneBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TelephoneBeepTonesLevelToolTip);
            // Same acoustic tone and speech level parameters that
            // HIATelephoneBeepTonesFrequencyAdjustment names.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.TelephoneToneLevelMono;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.TelephoneToneSpeechLevelMono;
            m_speechLevelFirmwareParameter = ParamIdentifier.TelephoneToneSpeechLevelMono;
            m_indicatorFrequencyAdjustmentName = "TelephoneBeepTonesFrequency";
        }
    }
}
