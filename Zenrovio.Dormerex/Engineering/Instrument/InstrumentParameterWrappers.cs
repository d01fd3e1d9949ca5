using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The parameters of one memory type of an instrument, in the order of its firmware
    /// definition.
    /// </summary>
    public class InstrumentParameterWrappers : List<InstrumentParameterWrapper>
    {
    }
}
