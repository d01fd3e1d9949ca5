using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This adjustment shows how to create and adjustment
    /// that sets the LowBattery Beep Tone Frequency
    /// audiologically where the firmware parameter
    /// with the sine generator function is to be set
    /// based on the chip hardware version.
    /// </summary>
    public class TatraLowBatteryBeepTonesFrequency : HIALowBatteryBeepTonesFrequency
    {
        /// <summary>
        /// Instantiate an instance of <see cref="TatraLowBatteryBeepTonesFrequency"/>
        /// </summary>
        public TatraLowBatteryBeepTonesFrequency()
            : base()
        {
            // Tatra Specific
            m_sineGeneratorEnableFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_SINEG_ENABLE_TATRA;
            // The sine generator and unique-tone enable both use the shared Tatra parameters, so
            // other beeps that use them write the same firmware values.
            m_uniqueToneEnableFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_UNIQUE_TONE_ENABLE_TATRA;

            // The frequency index is the shared Tatra sine generator index, not a
            // low-battery-specific one.
            m_chanIndexFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.Sine_G_freq_index_TATRA;

            //Enable the unique beep 1 enable to 1 so that the adjustment will be heard
            m_uniqueEnable = 1.0;
        }
    }
}
