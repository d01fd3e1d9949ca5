/*
 * The level adjustment for CROS stream-stop beep tones, on receivers only. It only supplies the
 * shared level base with the stream-stop tone and speech level parameters, the companion frequency
 * adjustment's name and the Cros memory type.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACrosStreamStopBeepTonesLevel : HIABeepTonesLevelAdjustmentBase, ICrosBiCrosAdjustment
    {
        #region Constructor
        public HIACrosStreamStopBeepTonesLevel()
        {
            m_name = "CrosStreamStopBeepTonesLevel";
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.CrosStreamStopTestBeepsLevel;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.CrosStreamStopTestBeepsSpchLevel;
            m_speechLevelFirmwareParameter = ParamIdentifier.CrosStreamStopTestBeepsSpchLevel;

            // This must equal the m_name of HIACrosStreamStopBeepTonesFrequency for the lookup by
            // name to succeed.
            m_indicatorFrequencyAdjustmentName = "CrosStreamStopBeepTonesFrequency";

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
