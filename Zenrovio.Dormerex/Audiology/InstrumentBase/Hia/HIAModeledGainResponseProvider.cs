/*
 * Supplies no modeled gain response: every request returns null, and reset has nothing to clear.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class HIAModeledGainResponseProvider : IModeledGainResponseProvider
    {
        public static readonly HIAModeledGainResponseProvider Default = new HIAModeledGainResponseProvider();

        /// <summary>
        /// Virtual so that a subclass can supply a curve; here it returns null for every memory and
        /// input level.
        /// </summary>
        public virtual Curve GetModeled2ccResponse(int memoryIndex, int inputLevel)
        {
            return null;
        }

        public void ResetModeledData(int memoryIndex)
        {
            //nothing to do - not storing any data
        }
    }
}
