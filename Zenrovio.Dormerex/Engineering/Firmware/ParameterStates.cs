using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// A set of parameters whose values are being looked for (a value of -99 marks one not found
    /// yet).
    /// </summary>
    public class ParameterStates : List<ParameterState>
    {
    }
}
