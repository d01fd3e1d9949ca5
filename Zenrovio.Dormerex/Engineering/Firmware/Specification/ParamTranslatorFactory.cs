using System;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// Hands out the translator for a parameter. Every parameter of a specification is a linear
    /// bit field (ParamDefinition), so one bit field translator serves them all.
    /// </summary>
    public class ParamTranslatorFactory
    {
        private readonly IParamTranslator _bitFieldTranslator = new BitFieldParamTranslator();

        public IParamTranslator Get(IParamDefinition paramDefinition, MemoryTypeID memType, IParameterValues parameterValues)
        {
            if (paramDefinition == null)
                throw new ParamDefNotFoundException(memType, 0, 0);
            return _bitFieldTranslator;
        }
    }
}
