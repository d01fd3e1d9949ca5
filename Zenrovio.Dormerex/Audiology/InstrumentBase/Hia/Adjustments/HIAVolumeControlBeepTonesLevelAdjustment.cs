using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// The level the volume control beep tones are played at.
    /// </summary>
    public class HIAVolumeControlBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// The names must match those of the volume control enabled and frequency adjustments.
        /// </summary>
        public HIAVolumeControlBeepTonesLevelAdjustment()
            : base()
        {
            m_name = "VolumeControlBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAVolumeControlBeepTonesLevelAdjustment_ToolTip);
            m_acousticLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.VolumeControlBeepTonesLevel;
            m_indicatorFrequencyAdjustmentName = "VolumeControlBeepTonesFrequency";
        }
    }
}
