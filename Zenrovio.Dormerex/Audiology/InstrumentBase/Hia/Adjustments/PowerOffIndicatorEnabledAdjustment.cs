/*
 * Configures the on/off switch for the power-off indicator by naming its companion frequency and
 * level adjustments and the firmware parameter and memory block that the inherited beep-tone logic
 * works on. Its one addition runs only when the instrument is a CROS transmitter. In that case the
 * post-cue-off parameter of the same memory block is copied from the enabled parameter.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class PowerOffIndicatorEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        /// <summary>
        /// Constructor fills in all the data members for this class.
        /// </summary>
        public PowerOffIndicatorEnabledAdjustment()
        {
            m_name = "PowerOffIndicatorEnabled";

            m_frequencyAdjustmentName = "PowerOffIndicatorFrequency";
            m_levelAdjustmentName = "PowerOffIndicatorLevel";
            m_enabledFirmwareParameter = ParamIdentifier.PowerOffInd;
            m_memoryTypeID = MemoryTypeID.PowerOffInd;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.spb_HIAPowerOffIndicatorEnabled);
        }

        /// <summary>
        /// OnParentSet event handler sets the position in the taper for this instrument.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.CrosTransmitter)
            {
                // The copied value is read back from the instrument rather than taken from e, so
                // it is whatever the enabled parameter holds when this hook runs.
                var hia = (HIAInstrument) ParentInstrument;
                hia.SetParamValue(m_memoryTypeID, ParamIdentifier.TonesPostCueOff,
                    hia.GetParamValue(m_memoryTypeID, m_enabledFirmwareParameter));
            }
        }
    }
}
