using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The parameter definitions of one memory type.
    /// </summary>
    public interface IParameterCollection
    {
        List<IParamDefinition> ParameterDefinitionList { get; }
    }
}
