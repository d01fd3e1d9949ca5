/*
 * Sets up the level adjustment for the power-off indicator entirely in the constructor. It names
 * the companion frequency adjustment and gives the tone-level and speech-level parameters, in
 * acoustic and plain form, along with the memory block, for the inherited beep-tone level logic to
 * use.
 */
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class PowerOffIndicatorLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// Constructor fills in all the data members for this class.
        /// </summary>
        public PowerOffIndicatorLevelAdjustment()
        {
            m_name = "PowerOffIndicatorLevel";
            m_indicatorFrequencyAdjustmentName = "PowerOffIndicatorFrequency";

            m_acousticLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.PwrOffIndToneLevelAnsi;
            m_acousticSpeechLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.TonesSpeechLevelPressure;
            m_speechLevelFirmwareParameter = ParamIdentifier.TonesSpeechLevelPressure;
            m_memoryTypeID = MemoryTypeID.PowerOffInd;
        }
    }
}
