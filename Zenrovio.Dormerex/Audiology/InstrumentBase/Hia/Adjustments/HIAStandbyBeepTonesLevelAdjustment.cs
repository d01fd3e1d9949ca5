/*
 * Configures the level adjustment for the standby beep tone. Only the constructor is defined; it
 * names the tone and speech level parameters, the paired frequency adjustment and the
 * SignalProcessing memory type.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust StandbyBeepTonesLevel
    /// </summary>
    public class HIAStandbyBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIAStandbyBeepTonesLevelAdjustment()
        {
            // HIASpecialFeatureUnlockBeepToneLevel looks for this name. When it is missing and
            // speech names are supported, that class writes StandbyToneLevel and
            // StandbyToneSpeechLevel from the global averages instead.
            m_name = "StandbyBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.StandbyBeepTonesLevelToolTip);
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.StandbyToneLevel;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.StandbyToneSpeechLevel;
            m_speechLevelFirmwareParameter = ParamIdentifier.StandbyToneSpeechLevel;
            m_indicatorFrequencyAdjustmentName = "StandbyBeepTonesFrequency";
            m_memoryTypeID = MemoryTypeID.SignalProcessing;
        }
    }
}
