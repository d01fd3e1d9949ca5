using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This adjustment shows how to create an adjustment
    /// that sets the Shutdown tones frequency
    /// audiologically where the firmware parameter
    /// with the sine generator function is to be set
    /// based on the chip hardware version.
    /// </summary>
    public class TatraShutdownToneFrequency : HIAShutdownToneFrequency
    {
        /// <summary>
        /// Instantiate an instance of <see cref="TatraShutdownToneFrequency"/>
        /// </summary>
        public TatraShutdownToneFrequency()
        {
            // Tatra Specific
            m_chanIndexFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.Sine_G_freq_index_TATRA;
            // The enable parameters are the shared Tatra ones also set by the low battery and
            // memory change beeps.
            m_sineGeneratorEnableFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_SINEG_ENABLE_TATRA;
            // Unlike those beeps, the unique enable written here is 0, so the same parameter gets
            // a different value depending on which adjustment wrote last.
            m_uniqueToneEnableFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_UNIQUE_TONE_ENABLE_TATRA;

            //Set the unique beep enable to 0 so that the adjustment will not be heard for powerup/shutdown
            m_uniqueEnable = 0.0;
        }
    }
}
