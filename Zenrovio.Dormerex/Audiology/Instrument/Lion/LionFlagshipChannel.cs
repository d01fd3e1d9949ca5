using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Instrument.Lion
{
    /// <summary>
    /// A channel of the Lion flagship: a Tatra channel whose model centre frequency is the centre
    /// of its band on the 24-band Tesla firmware (the Tatra channel knows the Tatra counts only).
    /// </summary>
    public class LionFlagshipChannel : TatraChannel
    {
        private static readonly int[] CenterFrequencies = new TenkHzBandwidthFrequencySetProvider().FirmwareChannelCenterFrequencies;

        protected internal LionFlagshipChannel(AudiologyInstrumentDefinition definition)
            : base(definition)
        {
        }

        public override int ModelCenterFrequency
        {
            get { return CenterFrequencies[ChannelIndex]; }
        }
    }
}
