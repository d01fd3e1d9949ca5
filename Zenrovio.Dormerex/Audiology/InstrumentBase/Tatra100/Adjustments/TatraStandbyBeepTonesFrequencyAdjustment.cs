using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This adjustment shows how to create an adjustment
    /// that sets the Standby tones frequency
    /// audiologically where the firmware parameter
    /// with the sine generator function is to be set
    /// based on the chip hardware version.
    /// </summary>
    public class TatraStandbyBeepTonesFrequencyAdjustment : HIAStandbyBeepTonesFrequencyAdjustment
    {
        /// <summary>
        /// Instantiate an instance of <see cref="TatraStandbyBeepTonesFrequencyAdjustment"/>
        /// </summary>
        public TatraStandbyBeepTonesFrequencyAdjustment()
        {
            // Tatra Specific
            m_chanIndexFirmwareParameter = ParamIdentifier.FP_SINE_G_FREQ_INDEX_STANDBY_TONE_TATRA;
            // Standby uses dedicated parameters, so changing it leaves the other beep tones
            // untouched.
            m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.FP_SINEG_EN_STANDBY_TONE_TATRA;
            // This is the standby-specific unique-tone enable, not the shared Tatra one.
            m_uniqueToneEnableFirmwareParameter = ParamIdentifier.FP_UNIQUE_TONE_ENABLE_STANDBY_TONE_TATRA;

            // Enable the unique tones to 1 so that the adjustment will be heard
            m_uniqueEnable = 1.0;
        }
    }
}
