namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// This adjustment shows how to create an adjustment
    /// that sets the Self Diagnostic Pass Beep Tone frequency
    /// audiologically where the firmware parameter
    /// with the sine generator function is to be set
    /// based on the chip hardware version.
    /// </summary>
    public class TatraSelfDiagPassBeepToneFrequency : HIASelfDiagPassBeepToneFrequency
    {
        /// <summary>
        /// Instantiate an instance of <see cref="TatraSelfDiagPassBeepToneFrequency"/>
        /// </summary>
        public TatraSelfDiagPassBeepToneFrequency()
        {
            // Tatra Specific
            m_chanIndexFirmwareParameter = ParamIdentifier.FP_SDIT_PASS_BEEP_SINEG_FREQ_INDEX_TATRA;
            // Self diagnostic pass uses its own dedicated SDIT parameters, so it does not share
            // state with the other beeps.
            m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.FP_SDIT_PASS_BEEP_SINEG_ENABLE_TATRA;
            // The pass beep's own enable is written, not the shared unique-tone enable.
            m_uniqueToneEnableFirmwareParameter = ParamIdentifier.FP_SDIT_PASS_BEEP_ENABLE_TATRA;

            // A value of 1 makes the pass beep audible when the adjustment is applied.
            m_uniqueEnable = 1.0;
        }
    }
}
