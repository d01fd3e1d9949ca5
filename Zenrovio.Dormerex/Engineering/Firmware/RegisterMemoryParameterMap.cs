using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Pairs a parameter of the fitting memories with the parameter of the register memory that
    /// takes its value for direct register writes; here both are the same parameter id, read in
    /// the memory and written in the register memory.
    /// </summary>
    public class RegisterMemoryParameterMap
    {
        public RegisterMemoryParameterMap(ParamIdentifier parameter)
        {
            MemoryParameter = parameter;
            RegisterParameter = parameter;
        }

        public ParamIdentifier MemoryParameter { get; private set; }

        public ParamIdentifier RegisterParameter { get; private set; }
    }
}
