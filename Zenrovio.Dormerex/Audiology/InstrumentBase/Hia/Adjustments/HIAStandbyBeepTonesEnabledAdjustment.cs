/*
 * Configures the on/off adjustment for the standby beep tone. The constructor names the enable
 * parameter, the paired frequency and level adjustments, and the SignalProcessing memory type.
 * OnParentSet loads the taper once the parent instrument is set.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust StandbyBeepTonesEnabled 
    /// </summary>
    public class HIAStandbyBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIAStandbyBeepTonesEnabledAdjustment()
        {
            m_name = "StandbyBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.StandbyToneEnabled;
            m_frequencyAdjustmentName = "StandbyBeepTonesFrequency";
            // HIASpecialFeatureUnlockBeepToneLevel checks whether an adjustment with this name
            // exists before it writes the standby levels itself.
            m_levelAdjustmentName = "StandbyBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.StandbyBeepTonesEnabledToolTip);
            // Set explicitly to SignalProcessing, like the standby frequency and level
            // adjustments.
            m_memoryTypeID = MemoryTypeID.SignalProcessing;
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper is looked up by m_name through the parent's lookup, so it needs the parent
            // to be set.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
