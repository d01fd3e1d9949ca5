using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Controls if beep tones are played when the volume control steps.
    /// </summary>
    public class HIAVolumeControlBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        /// <summary>
        /// The name must match the m_name of the volume control frequency and level adjustments,
        /// and the taper lookup entries.
        /// </summary>
        public HIAVolumeControlBeepTonesEnabledAdjustment()
            : base()
        {
            m_name = "VolumeControlBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.VolumeControlBeepTonesEnabled;
            m_frequencyAdjustmentName = "VolumeControlBeepTonesFrequency";
            m_levelAdjustmentName = "VolumeControlBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAVolumeControlBeepTonesEnabledAdjustment_ToolTip);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
