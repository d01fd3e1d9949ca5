using System;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Word access to a block's data that leaves the parameter values alone, for blocks that
    /// translate between parameters and memory; such blocks serialize their data.
    /// </summary>
    public interface ISetTranslatedData : IGpbSerializable
    {
        ulong GetDataWithoutParameterUpdate(uint dspAddress);

        void SetDataWithoutParameterUpdate(uint dspAddress, ulong value);
    }
}
