using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// One parameter of an instrument on one channel with the value the instrument holds for it.
    /// </summary>
    public class InstrumentParameterWrapper
    {
        public InstrumentParameterWrapper(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value)
        {
            MemType = memType;
            ParamId = paramId;
            Channel = channel;
            Value = value;
        }

        public MemoryTypeID MemType { get; private set; }

        public ParamIdentifier ParamId { get; private set; }

        public int Channel { get; private set; }

        public double Value { get; private set; }
    }
}
