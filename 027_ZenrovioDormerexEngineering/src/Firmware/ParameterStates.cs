using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// A set of parameter states (parameter, channel and value) looked up or written together.
    /// </summary>
    public class ParameterStates : List<ParameterState>
    {
    }
}
