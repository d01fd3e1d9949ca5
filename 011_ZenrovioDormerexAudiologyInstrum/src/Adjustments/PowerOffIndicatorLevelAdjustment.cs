using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Level adjustment for the power-off indicator; it is tied to the frequency adjustment by name
    /// and writes the ANSI tone or speech level parameters.
    /// </summary>
    public class PowerOffIndicatorLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// Constructor fills in all the data members for this class.
        /// </summary>
        public PowerOffIndicatorLevelAdjustment()
        {
            m_name = "PowerOffIndicatorLevel";
            m_indicatorFrequencyAdjustmentName = "PowerOffIndicatorFrequency";

            m_acousticLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.Amplifier_Advanced.PwrOffIndToneLevelAnsi;
            m_acousticSpeechLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.Tone.TonesSpeechLevelPressure;
            m_speechLevelFirmwareParameter = ParamIdentifier.Tone.TonesSpeechLevelPressure;
            m_memoryTypeID = MemoryTypeID.Amplifier_Advanced.PowerOffInd;
        }
    }
}
