/*
 * Configures the on/off adjustment for the shutdown tone. The constructor names the firmware
 * enable parameter and the frequency and level adjustments tied to this switch. OnParentSet loads
 * the taper once the instrument is attached.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust ShutdownToneEnabled
    /// </summary>
    public class HIAShutdownToneEnabled : HIABeepTonesEnabledAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIAShutdownToneEnabled()
        {
            m_name = "ShutdownToneEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.ShutdownToneEnabledMono;
            m_frequencyAdjustmentName = "ShutdownToneFrequency";
            // These two strings match the m_name values set by HIAShutdownToneFrequency and
            // HIAShutdownToneLevel, so renaming either means updating this text.
            m_levelAdjustmentName = "ShutdownToneLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ShutdownToneEnabledToolTip);
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper comes from the parent instrument's lookup, so it can only be read here and
            // not in the constructor; it is looked up by m_name.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
