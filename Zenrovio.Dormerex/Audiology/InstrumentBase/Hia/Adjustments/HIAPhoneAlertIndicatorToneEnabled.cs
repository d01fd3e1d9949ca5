/*
 * Configures the enabled switch for the phone alert indicator tone. It ties the switch to the
 * ringer beep enable parameter and to the linked frequency and level adjustments, and it declares
 * which CROS/BiCROS device types the switch applies to.
 */
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAPhoneAlertIndicatorToneEnabled : HIABeepTonesEnabledAdjustmentBase, ICrosBiCrosAdjustment
    {
        public HIAPhoneAlertIndicatorToneEnabled()
        {
            m_name = "PhoneAlertIndicatorToneEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.HINTNOTICESTLTODTPHONERINGERBEEPENABLE;
            m_frequencyAdjustmentName = "PhoneAlertIndicatorToneFrequency";
            m_levelAdjustmentName = "PhoneAlertIndicatorToneLevel";
            m_ToolTipTextBase = "Phone Alert Indicator";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTGENERALPHONEALERTINDICATOR);
        }

        protected override void OnParentSet()
        {
            // The taper comes from the lookup under this adjustment's own name.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // Applies when there is no CROS device or there is a BiCROS device. Each read returns
            // a new array.
            get { return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.BiCros }; }
        }
    }
}
