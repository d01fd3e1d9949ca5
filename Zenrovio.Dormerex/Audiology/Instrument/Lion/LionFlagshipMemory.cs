using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Instrument.Lion
{
    /// <summary>
    /// A memory of the Lion flagship: a Tatra memory on the 24 DSP channels of the Tesla firmware
    /// (the Tatra memory counts the sixteen Tatra channels).
    /// </summary>
    public class LionFlagshipMemory : TatraMemory
    {
        private static readonly int ChannelCount = new TenkHzBandwidthFrequencySetProvider().FirmwareChannelCenterFrequencies.Length;

        public override int DSPChannelCount
        {
            get { return ChannelCount; }
        }
    }
}
