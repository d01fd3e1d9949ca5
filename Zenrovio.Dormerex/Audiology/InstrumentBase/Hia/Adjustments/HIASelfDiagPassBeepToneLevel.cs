/*
 * Configures the beep-tone level adjustment for the self-diagnostic pass indicator. The
 * constructor fills in the fields the level base class reads: the adjustment name, the tooltip,
 * the acoustic tone and speech level parameters, the plain speech level parameter, and the name of
 * the paired frequency adjustment. All other behaviour comes from HIABeepTonesLevelAdjustmentBase.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust SelfDiagPassBeepToneLevel
    /// </summary>
    public class HIASelfDiagPassBeepToneLevel : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIASelfDiagPassBeepToneLevel()
        {
            m_name = "SelfDiagPassBeepToneLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.PassTonesLevelToolTip);
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SDPassToneLevelMono;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.SDPassSpeechLevelMono;
            m_speechLevelFirmwareParameter = ParamIdentifier.SDPassSpeechLevelMono;
            // Refers to the companion frequency adjustment only by this name string, so renaming
            // that adjustment means changing this text too.
            m_indicatorFrequencyAdjustmentName = "SelfDiagPassBeepToneFrequency";
        }
    }
}
