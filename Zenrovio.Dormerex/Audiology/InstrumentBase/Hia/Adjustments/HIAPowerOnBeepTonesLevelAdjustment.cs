/*
 * Sets up the level adjustment for the power-on beep by binding its acoustic tone level, acoustic
 * speech-cue level and speech-cue level firmware parameters and naming its partner frequency
 * adjustment. The inherited level base class does the syncing and writing. The adjustment reports
 * two CROS device types.
 */
using System.Collections.Generic;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAPowerOnBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase, ICrosBiCrosAdjustment
     {
        public HIAPowerOnBeepTonesLevelAdjustment()
        {
            m_name = "PowerOnBeepTonesLevel";

            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.PIDPowerOnBeepDbspl;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.PIDPowerOnBeepCueDbspl;
            m_speechLevelFirmwareParameter = ParamIdentifier.PIDPowerOnBeepCueDbspl;
            // Must equal the m_name of the power-on frequency adjustment, which in turn names
            // "PowerOnBeepTonesLevel" as its level adjustment.
            m_indicatorFrequencyAdjustmentName = "PowerOnBeepTonesFrequency";
        }


        #region ICrosBiCrosAdjustment Members

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                // A new array is built on every read of the property.
                return new[] { CrosBiCrosDeviceType.ReceiverInTheCanalCROS, CrosBiCrosDeviceType.StreamCROSTypeIIa };
            }
        }

        #endregion
    }
}
