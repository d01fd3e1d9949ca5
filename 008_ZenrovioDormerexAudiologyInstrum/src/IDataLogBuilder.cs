using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Data.FirmwareEnums;
using MemoryEnvironment = Zenrovio.Dormerex.Audiology.Data.FirmwareEnums.MemoryEnvironment;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Holds no state or members beyond the empty constructor.
    /// </summary>
    public class IDataLogBuilder
    {
        /// <summary>
        /// Initializes a new instance of the IDataLogBuilder class.
        /// </summary>
        public IDataLogBuilder()
        {
        }
    }
}
