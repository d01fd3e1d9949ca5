using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This adjustment shows how to create an adjustment
    /// that sets the Reminder Rate Tones frequency
    /// audiologically where the firmware parameter
    /// with the sine generator function is to be set
    /// based on the chip hardware version.
    /// </summary>
    public class TatraSelfDiagFailAndReminderBeepToneFrequency : HIASelfDiagFailAndReminderBeepToneFrequency
    {
        /// <summary>
        /// Instantiate an instance of <see cref="TatraSelfDiagFailAndReminderBeepToneFrequency"/>
        /// </summary>
        public TatraSelfDiagFailAndReminderBeepToneFrequency()
            : base()
        {
            // Tatra Specific
            m_chanIndexFirmwareParameter = ParamIdentifier.Sine_G_freq_index_reminder_TATRA;
            // The reminder beep has its own sine generator parameters, separate from the shared
            // Tatra set.
            m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.FP_SINEG_ENABLE_REMINDER_TATRA;
            // A value of 1 enables the reminder-specific unique tone so the adjusted frequency is
            // heard.
            m_uniqueToneEnableFirmwareParameter = ParamIdentifier.FP_UNIQUE_TONE_ENABLE_REMINDER_TATRA;

            // Fail and reminder beeps share this single adjustment and its parameters.
            m_uniqueEnable = 1.0;
        }
    }
}
