/*
 * The level adjustment for CROS stream-start beep tones, on receivers only. It only supplies the
 * shared level base with the stream-start tone and speech level parameters, the name of the
 * companion frequency adjustment and the Cros memory type.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACrosStreamStartBeepTonesLevel : HIABeepTonesLevelAdjustmentBase, ICrosBiCrosAdjustment
    {
        #region Constructor
        public HIACrosStreamStartBeepTonesLevel()
        {
            m_name = "CrosStreamStartBeepTonesLevel";
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.CrosStreamStartTestBeepsLevel;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.CrosStreamStartTestBeepsSpchLevel;
            m_speechLevelFirmwareParameter = ParamIdentifier.CrosStreamStartTestBeepsSpchLevel;

            // This must equal the m_name of HIACrosStreamStartBeepTonesFrequency for the lookup by
            // name to succeed.
            m_indicatorFrequencyAdjustmentName = "CrosStreamStartBeepTonesFrequency";

            m_memoryTypeID = MemoryTypeID.Cros;
        }
        #endregion
        #region ICrosBiCrosAdjustment Members
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // Receiver is the only device type listed.
            get { return new[] { CrosBiCrosDeviceType.Receiver }; }
        }
        #endregion ICrosBiCrosAdjustment Members-----------------------------------
    }
}
