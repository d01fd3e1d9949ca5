using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;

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
