namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The value of one firmware parameter in one channel, to be loaded into a memory.
    /// </summary>
    public class ParameterState
    {
        public ParameterState(ParamIdentifier paramIdentifier, int channelIndex, double value)
        {
            ParamIdentifier = paramIdentifier;
            ChannelIndex = channelIndex;
            Value = value;
        }

        public ParamIdentifier ParamIdentifier { get; private set; }

        public int ChannelIndex { get; private set; }

        public double Value { get; set; }
    }
}
