namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Settings of the telecoil microphone attenuation adjustment.
    /// </summary>
    public static class TelecoilMicAttenuationAdjustment
    {
        /// <summary>
        /// Positions of the telecoil microphone attenuation: off, or attenuated for speech.
        /// </summary>
        public enum TelecoilMicAttenSetting
        {
            Off = 0,
            Speech = 1
        }
    }
}
