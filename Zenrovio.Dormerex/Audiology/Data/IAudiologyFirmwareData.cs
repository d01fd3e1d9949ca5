/*
 * Firmware lookup contract whose results are dictionaries keyed by string with object values, so
 * callers cast each value they read.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyFirmwareData
    {
        Dictionary<string, object> GetFirmwareInfo(int major, int minor, int build, int firmwareGroup);
        List<Dictionary<string, object>> GetFirmwareInfos();
		int GetIdOfProductionFirmwareForGroup(int firmwareGroupId); 
    }
}
