/*
 * Configures the level adjustment for the shutdown tone. Only the constructor is defined; it
 * supplies the name, tooltip, level parameters and paired frequency adjustment name to
 * HIABeepTonesLevelAdjustmentBase.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust ShutdownToneLevel
    /// </summary>
    public class HIAShutdownToneLevel : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIAShutdownToneLevel()
        {
            m_name = "ShutdownToneLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ShutdownToneLevelToolTipTemplate);
            // HIAShutdownToneFrequency uses the same acoustic tone and speech level parameters, so
            // both adjustments address the same firmware values.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.ShutdownToneLevelMono;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.ShutdownToneSpeechLevelMono;
            m_speechLevelFirmwareParameter = ParamIdentifier.ShutdownToneSpeechLevelMono;
            m_indicatorFrequencyAdjustmentName = "ShutdownToneFrequency";
        }
    }
}
