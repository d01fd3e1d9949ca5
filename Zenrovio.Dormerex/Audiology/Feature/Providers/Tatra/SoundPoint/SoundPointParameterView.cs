namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.SoundPoint
{
    using System.ComponentModel;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// One firmware parameter of one DSP channel of the sound map's memory. Setting ParamValue
    /// writes the value into the instrument's parameters and raises PropertyChanged.
    /// </summary>
    public class SoundPointParameterView : ISoundPointParameterView
    {
        private readonly HIAInstrument m_instrument;
        private readonly MemoryTypeID m_memoryType;
        private double m_value;

        public SoundPointParameterView(HIAInstrument instrument, MemoryTypeID memoryType, ParamIdentifier paramID, int channelIndex)
        {
            m_instrument = instrument;
            m_memoryType = memoryType;
            ParamID = (int)paramID;
            ChannelIndex = channelIndex;
            ParamName = paramID.ToString();
            ReadFromInstrument();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int ParamID { get; private set; }

        public int ChannelIndex { get; private set; }

        public string ParamName { get; private set; }

        /// <summary>
        /// The value the memory held when the sound map was set up (its centre, the fitted
        /// setting).
        /// </summary>
        public double DefaultParamValue { get; private set; }

        public double ParamValue
        {
            get { return m_value; }
            set
            {
                m_instrument.SetParamValue(m_memoryType, (ParamIdentifier)ParamID, ChannelIndex, value, false);
                m_value = value;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("ParamValue"));
                }
            }
        }

        /// <summary>
        /// Takes the instrument's current value as both the value and the default.
        /// </summary>
        internal void ReadFromInstrument()
        {
            m_value = m_instrument.GetParamValue(m_memoryType, (ParamIdentifier)ParamID, ChannelIndex);
            DefaultParamValue = m_value;
        }
    }
}
